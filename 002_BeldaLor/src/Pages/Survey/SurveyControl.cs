/*
 * Subclasses WizardBaseControl without adding members, so all behaviour comes from the base class.
 */
using BeldaLor.Pages.WizardBase;

namespace BeldaLor.Pages.Survey
{
    public class SurveyControl : WizardBaseControl
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public SurveyControl(string pServerContext, WizardBaseControlParameter parameters)
            : base(pServerContext, parameters)
        {
        }
    }
}
