using PelneRix.RemoteComponents.QuestionsWizard.Model;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.Inteface;
using BeldaLor.Pages.QuestionsWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard.QuestionTypes {
    /// <summary>
    /// Control para campos combobox
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Combo : ContentView, IWizardValidade {
        /// <summary>
        /// The same Question instance is handed to the view model, so IsValid reads the selection
        /// state the combo box writes through that model.
        /// </summary>
        Question _question;

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="pQuestion">Opções de questão</param> 
        public Combo(Question pQuestion) {
            this._question = pQuestion;
            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // at load.
            this.BindingContext = new ComboViewModel(_question);

            InitializeComponent();
        }

        /// <summary>
        /// Validar se o que foi preenchido está correto e/ou completo
        /// </summary>
        /// <returns>true se ok</returns>  
        public (bool, string) IsValid() {
            // Optional questions always pass, even with nothing chosen.
            if (this._question.isObrigatory) {
                // One selected alternative is enough; an empty alternatives list fails a required
                // question.
                foreach (var r in this._question.alternatives) {
                    if (r.isSelected) {
                        return (true, "");
                    }
                }
                return (false, LocalizationExtension.getDisplayString("ObrigatoryAnswerMsg"));
            }
            return (true, "");
        }
        /// <summary>
        /// Retorna a label do title
        /// </summary>
        public VisualElement getTitleElement() {
            return this.lblTitulo;
        }
    }
}
