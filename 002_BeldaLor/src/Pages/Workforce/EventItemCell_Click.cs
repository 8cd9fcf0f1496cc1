namespace BeldaLor.Pages.Workforce
{
    /// <summary>
    /// Receives the tapped ItemLstDatas item; TipoOcorrencia defaults to Folgas.
    /// </summary>
    public delegate void EventItemCell_Click(ItemLstDatas itemSelecionado);

    public enum TipoOcorrencia
    {
        Folgas,
        Alertas,
        Aprovacoes
    }

    /// <summary>
    /// Day codes of a day-off swap (UserPanelWFMViewModel.TrocarFolga): Folga is a day off given
    /// up, NovaFolga the day off taken in its place.
    /// </summary>
    public enum TipoDiaWFM
    {
        Folga = 1,
        NovaFolga = 3
    }
}
