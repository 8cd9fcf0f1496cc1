/*
 * Lets the user pick a question from the view model's filtered list to fill one answer slot.
 * Tapping an item copies its id and text into that slot, tells the view model the question
 * changed, and closes the page.
 */
using System;
using System.Collections.Generic;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.SecurityQuestions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListQuestions : ContentPageBase
    {
        private readonly SecurityQuestionsViewModel _SecQuestVM;
        /// <summary>
        /// Slot in _LstPerguntasRespostas that a tap overwrites; it is not range-checked here.
        /// </summary>
        private readonly int _IdxPergunta;


        public ListQuestions(String pSeverContext, SecurityQuestionsViewModel pSecQuestVM, int pIdxPergunta) : base(pSeverContext)
        {
            _SecQuestVM = pSecQuestVM;
            _IdxPergunta = pIdxPergunta;

            InitializeComponent();

            LstPerguntas.ItemsSource = _SecQuestVM._LstPerguntasFilter;
        }



        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        private async void LstPerguntas_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // A tapped item that is not an ItemPerguntas throws InvalidCastException before either
            // field is written.
            _SecQuestVM._LstPerguntasRespostas[_IdxPergunta].CdiPerguntaResetSenha = ((ItemPerguntas)e.ItemData).CdiPerguntaResetSenha;
            _SecQuestVM._LstPerguntasRespostas[_IdxPergunta].D1sPerguntaResetSenha = ((ItemPerguntas)e.ItemData).D1sPerguntaResetSenha;

            // Runs after both fields are set, so the view model sees the complete new pair.
            _SecQuestVM.DoOnChangeQuestion();


            await App.getNavigationPage().Navigation.PopAsync();
        }
    }
}
