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
}
