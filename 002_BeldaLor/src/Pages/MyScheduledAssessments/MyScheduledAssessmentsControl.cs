/*
 * Subclasses WizardBaseControl without adding members, so every behavior comes from the base
 * class.
 */
using Xamarin.Forms;
using PelneRix;
using BeldaLor.Pages.WizardBase;

namespace BeldaLor.Pages.MyScheduledAssessments
{
    public class MyScheduledAssessmentsControl : WizardBaseControl
    {
        /// <summary>
        /// Passes the server context and parameters unchanged to the base constructor.
        /// </summary>
        public MyScheduledAssessmentsControl(string pServerContext, WizardBaseControlParameter parameters) : base(pServerContext, parameters)
        {

        }
    }
}
