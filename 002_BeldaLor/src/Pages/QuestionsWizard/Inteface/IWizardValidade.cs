/*
 * Declares a validation call that returns a tuple of an ok flag and a message.
 */
using System;

namespace BeldaLor.Pages.QuestionsWizard.Inteface
{
    public interface IWizardValidade
    {
        (Boolean ok, String msg) IsValid();
    }
}
