/*
 * Holds the state of one job opening for a Xamarin.Forms page, and defines two plain record types
 * for lists of opening types and opening summaries. SelectionProcessModel is itself a ContentPage.
 * Most of its setters write a backing field and then call OnPropertyChanged with the property's
 * own name, so bindings on the page refresh. TiposVagasList and JobsResumeList derive from
 * BaseViewModel but use auto-properties, so none of their setters raises a change event.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BeldaLor.Helpers;
using Syncfusion.SfListView.XForms;
using Rg.Plugins.Popup;
using Syncfusion.SfBusyIndicator.XForms;

namespace BeldaLor.Pages.SelectionProcess
{
    public class SelectionProcessModel : ContentPage
    {
        private int _cdivaga;
        private int _cdiTiporesumo;
        private int _cdiTipovaga;
        /// <summary>
        /// These backing fields are public, so code that writes them directly skips the
        /// OnPropertyChanged call made by the matching property setter.
        /// </summary>
        public string _titulovaga;
        public string _titutipolovaga;
        public DateTime _DataPublicacao;
        public string _Salario;
        public string _local;
        public Boolean _HabilitaBotao;
        public string _carta;

        /// <summary>
        /// Starts as an empty string rather than null, so callers can concatenate or compare it
        /// before anything assigns a value.
        /// </summary>
        public string serverContext { get; set; } = "";
        /// <summary>
        /// Built once per instance when the page is constructed, so both entries use the display
        /// language active at that moment. The property has no setter, but items can still be added
        /// to or removed from the list itself.
        /// </summary>
        public List<string> trainingListTypes { get; } = new List<string>
        {
            LocalizationExtension.getDisplayString("Availables"),
            LocalizationExtension.getDisplayString("Subscribers")
        };

        public int cdivaga
        {
            get
            {
                return _cdivaga;
            }
            set
            {
                _cdivaga = value;
                // The field is assigned before the notification so handlers that read cdivaga see
                // the new value; the notifying setters below keep the same order.
                OnPropertyChanged(nameof(cdivaga));
            }
        }

        public int cdiTiporesumo
        {
            get
            {
                return _cdiTiporesumo;
            }
            set
            {
                _cdiTiporesumo = value;
                OnPropertyChanged(nameof(cdiTiporesumo));
            }
        }
        public int cdiTipovaga
        {
            get
            {
                return _cdiTipovaga;
            }
            set
            {
                _cdiTipovaga = value;
                OnPropertyChanged(nameof(cdiTipovaga));
            }
        }
        public string titulovaga
        {
            get
            {
                return _titulovaga;
            }
            set
            {
                _titulovaga = value;
                OnPropertyChanged(nameof(titulovaga));
            }
        }
        public string titutipolovaga
        {
            get
            {
                return _titutipolovaga;
            }
            set
            {
                _titutipolovaga = value;
                OnPropertyChanged(nameof(titutipolovaga));
            }
        }
        public DateTime DataPublicacao
        {
            get
            {
                return _DataPublicacao;
            }
            set
            {
                // Only the field is written here; no OnPropertyChanged is raised, so a view bound
                // to DataPublicacao is not told of the change.
                _DataPublicacao = value;
            }
        }

        public string Salario
        {
            get
            {
                return _Salario;
            }
            set
            {
                _Salario = value;
                OnPropertyChanged(nameof(Salario));
            }
        }
        public string local
        {
            get
            {
                return _local;
            }
            set
            {
                _local = value;
                OnPropertyChanged(nameof(local));
            }
        }
        public Boolean HabilitaBotao
        {
            get
            {
                return _HabilitaBotao;
            }
            set
            {
                // As with DataPublicacao, this setter writes the field without raising a change
                // notification.
                _HabilitaBotao = value;
            }
        }

        public string carta
        {
            get
            {
                return _carta;
            }
            set
            {
                _carta = value;
                OnPropertyChanged(nameof(carta));
            }
        }
    }

    public class TiposVagasList : BaseViewModel
    {
        public string nome { get; set; }
        public string qtd { get; set; }
        public int cdi { get; set; }
    }

    public class JobsResumeList : BaseViewModel
    {
        public int cdiVaga { get; set; }
        public int cdiTipoVaga { get; set; }
        public string tituloVaga { get; set; }
        public string resumoVaga { get; set; }
        public string localVaga { get; set; }
        public string vlrSalario { get; set; }
        public string vlrSalarioAte { get; set; }
        public DateTime dataPublicacao { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public string localRef { get; set; }
        public string requisitos { get; set; }
        public Boolean destaque { get; set; }
        public Boolean jaInscrito { get; set; }
        /// <summary>
        /// String counterpart of dataPublicacao, assigned separately; nothing in this class derives
        /// one from the other or keeps them in step.
        /// </summary>
        public string DataPublicacaoStr { get; set; }

        /// <summary>
        /// Likewise set on its own, independent of vlrSalario and vlrSalarioAte.
        /// </summary>
        public string SalarioStr { get; set; }

        public byte[] photo { get; set; }

        /// <summary>
        /// The same item is held both as raw bytes here and as cartastr below; neither is computed
        /// from the other in this class.
        /// </summary>
        public byte[] carta { get; set; }

        public string cartastr { get; set; }

    }
}
