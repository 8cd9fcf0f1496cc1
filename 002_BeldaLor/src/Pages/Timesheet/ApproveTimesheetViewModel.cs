/*
 * Holds the state for approving one worker's timesheet: scalar fields that data binding watches,
 * plus collections of event rows, year/month keys and year options. Each scalar setter stores its
 * value and then calls notifyPropertyChanged with the property's own name. The setters do not
 * compare old and new values, so assigning an equal value still makes the call. ItemEvento and
 * ItemAno are plain rows with no change notification, so edits to a row after it is added are not
 * announced.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BeldaLor.CustomUIComponents.Inputs;

namespace BeldaLor.Pages.Timesheet
{
    public class ApproveTimesheetViewModel : BaseViewModel
    {
        private int _CdiContratado;
        private int _CdiConBatidaRealClassif;
        private string _DssNome;
        private string _DataMarcacaoStr;
        /// <summary>
        /// Nothing keeps this in step with DataMarcacaoStr; whoever sets one must set the other.
        /// </summary>
        private System.DateTime _DataMarcacao;
        private int _Mes;
        private int _Ano;
        private int _CdiStatus;
        private string _HoraBatidaReal1;
        private string _DssCargo;
        private byte[] _DsbFoto;
        private string _TituloAnexo;
        private string _EventoSelecionado;

        /// <summary>
        /// Every property below follows the same store-then-notify pattern, so a property added
        /// later needs the same notifyPropertyChanged call to refresh bound views.
        /// </summary>
        public int CdiContratado
        {
            get => _CdiContratado;
            set
            {
                _CdiContratado = value;
                notifyPropertyChanged(nameof(CdiContratado));
            }
        }

        public int CdiConBatidaRealClassif
        {
            get => _CdiConBatidaRealClassif;
            set
            {
                _CdiConBatidaRealClassif = value;
                notifyPropertyChanged(nameof(CdiConBatidaRealClassif));
            }
        }

        public string DssNome
        {
            get => _DssNome;
            set
            {
                _DssNome = value;
                notifyPropertyChanged(nameof(DssNome));
            }
        }

        public string DataMarcacaoStr
        {
            get => _DataMarcacaoStr;
            set
            {
                _DataMarcacaoStr = value;
                notifyPropertyChanged(nameof(DataMarcacaoStr));
            }
        }

        public System.DateTime DataMarcacao
        {
            get => _DataMarcacao;
            set
            {
                _DataMarcacao = value;
                notifyPropertyChanged(nameof(DataMarcacao));
            }
        }

        public int Mes
        {
            get => _Mes;
            set
            {
                _Mes = value;
                notifyPropertyChanged(nameof(Mes));
            }
        }

        public int Ano
        {
            get => _Ano;
            set
            {
                _Ano = value;
                notifyPropertyChanged(nameof(Ano));
            }
        }

        public int CdiStatus
        {
            get => _CdiStatus;
            set
            {
                _CdiStatus = value;
                notifyPropertyChanged(nameof(CdiStatus));
            }
        }

        public string HoraBatidaReal1
        {
            get => _HoraBatidaReal1;
            set
            {
                _HoraBatidaReal1 = value;
                notifyPropertyChanged(nameof(HoraBatidaReal1));
            }
        }

        public string DssCargo
        {
            get => _DssCargo;
            set
            {
                _DssCargo = value;
                notifyPropertyChanged(nameof(DssCargo));
            }
        }

        public byte[] DsbFoto
        {
            get => _DsbFoto;
            set
            {
                _DsbFoto = value;
                notifyPropertyChanged(nameof(DsbFoto));
            }
        }

        public string TituloAnexo
        {
            get => _TituloAnexo;
            set
            {
                _TituloAnexo = value;
                notifyPropertyChanged(nameof(TituloAnexo));
            }
        }

        public string EventoSelecionado
        {
            get => _EventoSelecionado;
            set
            {
                _EventoSelecionado = value;
                notifyPropertyChanged(nameof(EventoSelecionado));
            }
        }

        /// <summary>
        /// The collections are get-only and built by their initializers, so views bound to them
        /// keep the same instance; refill them with Clear and Add rather than replacing them.
        /// </summary>
        public ObservableCollection<ItemEvento> lstEventos { get; } = new ObservableCollection<ItemEvento>();

        public ObservableCollection<ItemEvento> lstFilterEventos { get; } = new ObservableCollection<ItemEvento>();

        /// <summary>
        /// A HashSet rather than an observable collection, so adding to it raises no
        /// collection-changed event. Duplicates are judged by YearMonth's own Equals and
        /// GetHashCode, and adding an equal key leaves the set unchanged.
        /// </summary>
        public ISet<YearMonth> lstAnosMeses { get; } = new HashSet<YearMonth>();

        public ObservableCollection<ItemAno> lstAno { get; } = new ObservableCollection<ItemAno>();

        /// <summary>
        /// Nothing needs setting here because every collection is already created by its
        /// initializer.
        /// </summary>
        public ApproveTimesheetViewModel()
        {
            
        }
    }

    public class ItemEvento
    {
        public int CdiConRCDiaPontoEvento { get; set; }
        public int DtiAno { get; set; }
        public int CdiMes { get; set; }
        /// <summary>
        /// The formatted strings in this class are stored apart from DtdDataDia and
        /// QtnEventoPonto_Jus and are never derived from them.
        /// </summary>
        public string FormatDtdDataDia { get; set; }
        public System.DateTime DtdDataDia { get; set; }
        public int CdiEventoPonto { get; set; }
        public string DssEventoPonto { get; set; }
        public string FormatQtnEventoPonto_Jus { get; set; }
        public double QtnEventoPonto_Jus { get; set; }
        public byte[] ArbArquivoAnexo { get; set; }
        /// <summary>
        /// Computed on each read: null gives false, a zero-length array gives false, and a 3-byte
        /// array gives true. No notification is raised when ArbArquivoAnexo changes.
        /// </summary>
        public bool HasAttachment => ArbArquivoAnexo != null && ArbArquivoAnexo.Length != 0;
    }

    public class ItemAno
    {
        /// <summary>
        /// The year is kept as a string, not as an int like ApproveTimesheetViewModel.Ano.
        /// </summary>
        public string Ano { get; set; }
    }
}
