namespace PelneRix.Resources
{
    // Names the string table TextTranslationResources.resx beside it, which Translation reads.
    public class TextTranslationResources
    {
    }
}
