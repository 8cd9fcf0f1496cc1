/*
 * Plain data classes for the workforce day-off screens: occurrence entries, day rows, employees,
 * dates available for a swap, a swap request and approval rows. Some classes compute display
 * values on read. Day rows derive their colour, column span and a visibility flag from the Titulo
 * and Tipo fields. Approval rows prefix each stored text with a localized label.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.Pages.Workforce
{
    public class ItemLstOcorrencias
    {
        public int CdiQuadroPessoaWFMItem { get; set; }

        public int CdiCriterioEleicaoWFM { get; set; }

        public string D1sCriterioEleicaoWFM { get; set; }
    }

    /// <summary>
    /// One row of a day's list, which holds both title rows and item rows; only Titulo and Tipo
    /// drive the computed properties.
    /// </summary>
    public class ItemLstFolgasOcorrenciasDia
    {
        public bool Titulo { get; set; }
        public TipoOcorrencia Tipo { get; set; }
        public string DssItem { get; set; }
        /// <summary>
        /// Derived from Tipo: Folgas and Alertas have their own colours, and Aprovacoes shares the
        /// fallback colour returned for any other value.
        /// </summary>
        public Color FontColor
        {
            get
            {
                switch (Tipo)
                {
                    case TipoOcorrencia.Folgas:
                        return Color.FromHex("#00b2e5");
                    case TipoOcorrencia.Aprovacoes:
                        return Color.FromHex("#f6d743");
                    case TipoOcorrencia.Alertas:
                        return Color.FromHex("#ff9d95");
                }
                return Color.FromHex("#f6d743");
            }
        }
        public int SpanTitulo
        {
            get
            {
                // Title rows span two columns and item rows one, so Titulo = true gives 2.
                return Titulo == false ? 1 : 2;
            }
        }
        public bool ConfigTitulo
        {
            get
            {
                // This is the inverse of Titulo, true only for item rows.
                return Titulo == false;
            }
        }
    }

    public class ItemLstContratadosFolgasDia
    {
        public int IdContratado { get; set; }
        public string DssNome { get; set; }
    }

    public class ItemLstDatasDisponiveisTroca
    {
        public DateTime DtdTrabalho { get; set; }
        public string DtdTrabalhoFormat
        {
            get
            {
                // The "/" in a custom format is replaced by the current culture's date separator,
                // so the output can differ by device culture.
                return DtdTrabalho.ToString("dd/MM/yyyy");
            }
        }
        public bool ExibeMotivo { get; set; }
    }

    public class ItemSolicitacaoTrocaFolga
    {
        public int CdiContratadoTroca { get; set; }
        /// <summary>
        /// Unset dates hold 1 January of year 200, not DateTime.MinValue.
        /// </summary>
        public DateTime DtdFolgaPretendida { get; set; } = new DateTime(200, 01, 01);
        public DateTime DtdTrabalhoTroca { get; set; } = new DateTime(200, 01, 01);
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public String DssMotivo { get; set; }  = "";
    }

    public class ItemLstAprovacoes
    {
        public int IdLogTransacao { get; set; }
        public String DssNome { get; set; }
        private String _DataFolgaCedida;
        public String DataFolgaCedida
        {
            // The setter keeps the raw value and the getter adds the localized "DayOffGive" label
            // and ": " each time, so reading returns more than was written; a null value yields
            // the label alone.
            get { return BeldaLor.Helpers.LocalizationExtension.getDisplayString("DayOffGive") + ": " + _DataFolgaCedida; }
            set { _DataFolgaCedida = value; }
        }
        private String _DataNovaFolga;
        public String DataNovaFolga
        {
            // Same pattern with the "NewDayOff" label.
            get { return BeldaLor.Helpers.LocalizationExtension.getDisplayString("NewDayOff") + ": " + _DataNovaFolga; }
            set { _DataNovaFolga = value; }
        }
        private String _Motivo;
        public String Motivo
        {
            // Same pattern with the "Reason" label.
            get { return BeldaLor.Helpers.LocalizationExtension.getDisplayString("Reason") + ": " + _Motivo; }
            set { _Motivo = value; }
        }
    }
}
