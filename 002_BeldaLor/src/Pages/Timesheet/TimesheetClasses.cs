/*
 * Plain data classes for timesheet lists. The first pairs a point event with an exchange id and
 * derives an icon glyph and color from that id. The second holds a justification entry with a
 * boolean flag. The third holds a month and year with a blocked value.
 */
namespace BeldaLor.Pages.Timesheet {
    public class itemLstEventosPxEventosPTrocas
    {

        public int CdiEventoPxEventoPTroca { get; set; }
        public int CdiEventoPonto { get; set; }
        public string D1sEventoPonto { get; set; }
        public int CdiEventoPontoOrigem { get; set; }
        /// <summary>
        /// Any nonzero CdiEventoPxEventoPTroca (e.g. 5) gives the first glyph, and 0 gives the
        /// second.
        /// </summary>
        public string D1sIconEvento { get { 
            if (CdiEventoPxEventoPTroca != 0 )
                return "\uf054";
            return "\uf00c"; } }
        /// <summary>
        /// Uses the same test as D1sIconEvento, so the glyph and the color always switch together.
        /// </summary>
        public Xamarin.Forms.Color ColorIconEvento { get {  
            if (CdiEventoPxEventoPTroca != 0)
                return Xamarin.Forms.Color.FromHex("#E69317");
            return Xamarin.Forms.Color.Green;
            } }

    }

    public class itemLstEventosPontoxJustifsPonto
    {
        public itemLstEventosPontoxJustifsPonto() { }
        /// <summary>
        /// CdiEventoPontoxJustifPonto and CdiEventoPontoOrigem keep their default of 0.
        /// </summary>
        public itemLstEventosPontoxJustifsPonto(int _CdiJustificativaPonto, string _D1sJustificativaPonto) { 
            this.CdiJustificativaPonto = _CdiJustificativaPonto;
            this.D1sJustificativaPonto = _D1sJustificativaPonto;
            this.OplJustificaID = false;
        }
        public int CdiEventoPontoxJustifPonto { get; set; }
        public int CdiJustificativaPonto { get; set; }
        public string D1sJustificativaPonto { get; set; }
        public int CdiEventoPontoOrigem { get; set; }
        public bool OplJustificaID { get; set; }
    }

    public class itemLstMesAnoCompetencia
    {
        public int DtiAno { get; set; }
        public int CdiMes { get; set; }
        public string D1sMes { get; set; }
        public int OplBloqueado { get; set;  }
    }

}
