/*
 * Shows the user's security question slots, lets them pick a question for each slot from a
 * filtered list, and saves the answers through a single view model. Questions are loaded
 * asynchronously after initialization, and the full-page activity indicator stays up until that
 * load ends. The finish button's enabled state is recomputed after loading, whenever the view
 * model raises OnChangeQuestion, and on every answer edit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.SecurityQuestions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Questions : ContentPageBase
    {
        readonly string _SeverContext;
        /// <summary>
        /// The same view model instance is handed to ListQuestions, so that page works on these
        /// lists directly.
        /// </summary>
        readonly SecurityQuestionsViewModel _SecQuestVM = new SecurityQuestionsViewModel();
        public Questions(string pSeverContext) : base(pSeverContext)
        {
            #region Configurações do form
            _SeverContext = pSeverContext;
            #endregion

            #region Inicialização Componentes

            InitializeComponent();
            PerguntasRespostas.ItemsSource = _SecQuestVM._LstPerguntasRespostas;
            _SecQuestVM.OnChangeQuestion += DoOnChangeQuestion;
            #endregion

        }

        private void DoOnChangeQuestion()
        {
            HabilitaBotaoFinalizar();
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
            _SecQuestVM.Finaliza();
        }

        protected override bool internalInitialize()
        {
            // Keeps the indicator visible after this returns, because CarregaPerguntas is async
            // void and returns true before loading completes; its finally hides the indicator
            // whether the load succeeds or throws.
            canHideActivityIndicatorAfterInitialize = false;
            CarregaPerguntas();
            return true;
        }

        async void CarregaPerguntas()
        {
            try
            {
                await _SecQuestVM.CarregaPerguntas();
                HabilitaBotaoFinalizar();
            }
            finally
            {
                this.showOrHideFullPageActivityIndicator(false);
            }
        }

        private void BtEscolherPergunta_Clicked(object sender, EventArgs e)
        {
            #region Filtra perguntas

            // Rebuilds the pick list with only questions whose code no slot already holds, so a
            // question can't be chosen twice. Example: questions 1, 2, 3 with slots holding 2 and
            // 0 leave 1 and 3.
            _SecQuestVM._LstPerguntasFilter.Clear();
            foreach (ItemPerguntas itemPergunta in _SecQuestVM._LstPerguntas)
            {
                var ok = false;
                foreach (var RespDef in _SecQuestVM._LstPerguntasRespostas)
                {
                    if (itemPergunta.CdiPerguntaResetSenha == RespDef.CdiPerguntaResetSenha)
                    {
                        ok = true;
                    }
                }
                if (!ok)
                {
                    _SecQuestVM._LstPerguntasFilter.Add(itemPergunta);
                }
            }

            // The slot index comes from the tapped label's first gesture recognizer's
            // CommandParameter; int.Parse throws if it is not an integer.
            Xamarin.Forms.TapGestureRecognizer Tgr = (Xamarin.Forms.TapGestureRecognizer)((Xamarin.Forms.Label)sender).GestureRecognizers[0];
            App.pushPage(new ListQuestions(_SeverContext, _SecQuestVM, int.Parse(Tgr.CommandParameter.ToString())));
            #endregion
        }

        async void BtFinalizar_Clicked(object sender, EventArgs e)
        {
            this.showOrHideFullPageActivityIndicator(true);
            try
            {
                await _SecQuestVM.SalvarRespostas();
            }
            finally
            {
                this.showOrHideFullPageActivityIndicator(false);
            }
        }

        void HabilitaBotaoFinalizar()
        {
            var ok = true;
            foreach (var RespDef in _SecQuestVM._LstPerguntasRespostas)
            {
                // A slot is incomplete when its question code is 0 or its answer is empty, and one
                // incomplete slot disables the button; an empty slot list leaves it enabled.
                if (RespDef.CdiPerguntaResetSenha == 0 || RespDef.D1sRespostaResetSenha.Length == 0)
                {
                    ok = false;
                }
            }
            btFinalizar.IsEnabled = ok;
        }

        private void Editor_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            HabilitaBotaoFinalizar();
        }

    }
}
