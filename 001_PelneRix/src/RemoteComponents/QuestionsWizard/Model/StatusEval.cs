using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.QuestionsWizard.Model
{
    /// <summary>
    /// Enum que representa o status da avaliação de um questionario
    /// </summary>
    public enum statusEval
    {
        seOpen = 0,
        seInProgress = 1,
        seFinalized = 2,
    }
}
