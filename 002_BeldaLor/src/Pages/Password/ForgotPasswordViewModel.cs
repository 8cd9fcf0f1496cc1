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

        private ICommand _resetPassowrdCommand;

        // Set by UserLogin after the popup is built, so the OK button's binding must hear of it.
        public ICommand resetPassowrdCommand { get => _resetPassowrdCommand; set => this.setProperty(ref _resetPassowrdCommand, value); }

        public ObservableCollection<ItemPerguntas> _LstPerguntas { get; } = new ObservableCollection<ItemPerguntas>();
    }
}
