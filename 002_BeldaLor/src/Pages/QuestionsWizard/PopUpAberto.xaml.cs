/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard
{
    public class PopUpAberto
    {
        public PopUpAberto() { }
    }
}
