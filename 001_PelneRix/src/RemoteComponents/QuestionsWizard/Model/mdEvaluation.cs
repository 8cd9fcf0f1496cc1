/*
 * Evaluation modes; implicit members follow the previous value, so Rule_Satisfaction is 12, Combo
 * is 7, and 8 and 10 are unassigned.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelneRix.RemoteComponents.QuestionsWizard.Model
{
    public enum mdEvaluation
    {
        Qualitative_Check = 1,
        Qualitative_Radio,
        Quantitative,
        Dissertative,
        Qualitative_Tabulated,
        Rule,
        Text_Single_Line = 9,
        Rule_Rating = 11,
        Rule_Satisfaction,
        Combo = 7,
        Slider = 13,
        Evaluation_Matrix = 14
    }
}
