using PelneRix.RemoteComponents.Workflow;

namespace BeldaLor.Pages.PendingRequests
{
    using FFImageLoading.Forms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>Modelo de views do menu de ações do item da página (swipe)</summary>
    public class PendingRequestsSwipeViewModel : BindableObject
    {
        /// <summary>Indica que o swipe está aberto</summary>
        public bool swipeOpen { get; set; } = false;

        /// <summary>Id do item sendo carregado no menu (se houver)</summary>
        public int currentEntryId { get; set; } = -1;

        
        /// <summary>Indica se o item atual possui uma aprovação atrelada</summary>
        public bool hasApproval { get; set; } = false;

        /// <summary>Informações sobre a transação de aprovação atrelada ao item atual (se houver)</summary>
        public WorkflowTransactionInfo? transactionInfo { get; set; } = null;

        /// <summary>Indica se a página está carregando assuntos atrelados ao swipe atual (qualquer menu)</summary>
        public bool loading { get; set; } = false;
    }
}
