using System.Collections.ObjectModel;
using System.Windows.Input;
using BeldaLor.Pages.SecurityQuestions;

namespace BeldaLor.Pages.Password
{
    /// <summary>
    /// What the forgotten-password popups bind: the e-mail or phone typed, the security questions
    /// with their answers, and the command that asks the server to reset the password.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private string _emailOrPhone;

        public string emailOrPhone { get => _emailOrPhone; set => this.setProperty(ref _emailOrPhone, value); }

        public ICommand resetPassowrdCommand { get; set; }

        public ObservableCollection<ItemPerguntas> _LstPerguntas { get; } = new ObservableCollection<ItemPerguntas>();
    }
}
