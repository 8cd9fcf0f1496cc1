/*
 * Shows a password-reset view that lists security questions with answer editors. The constructor
 * builds question items from a flat string list into the view model's list, which is also the list
 * view's item source. Every text change re-checks the answers, and the proceed button hands the
 * list to the reset command. The back tap closes the owning popup.
 */
using BeldaLor.Pages.PopUp;
using BeldaLor.Pages.SecurityQuestions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordSecQuestion : ContentView
    {
        readonly Popup _PopupOwner;
        private readonly List<string> _Perguntas;
        public ICommand ResetPassowrdCommand { get => _ViewModel.resetPassowrdCommand; set => _ViewModel.resetPassowrdCommand = value; }
        readonly ForgotPasswordViewModel _ViewModel = new ForgotPasswordViewModel();

        public ForgotPasswordSecQuestion(Popup pPopupOwner, List<string> pPerguntas)
        {
            this._PopupOwner = pPopupOwner;
            this._Perguntas = pPerguntas;
            InitializeComponent();
            LstPerguntasRespostas.ItemsSource = _ViewModel._LstPerguntas;
            CarregarPerguntas();

        }

        private void CarregarPerguntas()
        {
            // Index 0 is skipped, and from index 1 the entries alternate between id and text. For
            // example, ["x","7","Pet?"] gives item 7 with the text "1.  Pet?". Odd indexes are
            // parsed as ids, and a non-numeric value throws.
            for (int i = 1; i < _Perguntas.Count; i++)
            {
                if (i % 2 > 0)
                {
                    _ViewModel._LstPerguntas.Add(new ItemPerguntas()
                    {
                        CdiPerguntaResetSenha = int.Parse(_Perguntas[i]),
                        D1sPerguntaResetSenha = "",
                        Resposta = ""
                    });
                }
                else
                {
                    // Sets the text of the most recent item, numbered by the current item count.
                    _ViewModel._LstPerguntas[_ViewModel._LstPerguntas.Count - 1].D1sPerguntaResetSenha = _ViewModel._LstPerguntas.Count.ToString() + ".  " + _Perguntas[i];
                }
            }
        }
        void Voltar_Tapped(System.Object sender, System.EventArgs e)
        {
            this._PopupOwner.closePopup();
        }
        private void HabilitaBotaoFinalizar()
        {
            var finalizar = true;
            foreach (var pergunta in _ViewModel._LstPerguntas)
            {
                // Resposta is read as non-null, which holds because each item starts with "".
                if (pergunta.Resposta.Length == 0)
                {
                    finalizar = false;
                }
            }

            BtProsseguir.IsEnabled = finalizar;
        }

        private void BtProsseguir_Clicked(object sender, EventArgs e)
        {
            ResetPassowrdCommand.Execute(_ViewModel._LstPerguntas);
        }

        /// <summary>
        /// Any editor's change re-runs the check over all answers.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            HabilitaBotaoFinalizar();
        }
        public VisualElement getTitleElement()
        {
            return this.lblTitulo;
        }
    }

}
