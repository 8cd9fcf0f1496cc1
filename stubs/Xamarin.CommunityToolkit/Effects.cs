// Stand-in for Xamarin.CommunityToolkit's SemanticEffect and CornerRadiusEffect attached
// properties. Description becomes the element's AutomationProperties.Name and SemanticInclusion
// its AutomationProperties.IsInAccessibleTree; HeadingLevel and CornerRadius are only kept
// (Xamarin.Forms 5 has no heading API, and no renderer draws corners on this machine).
using Xamarin.CommunityToolkit.Effects.Semantic;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects.Semantic
{
    public enum HeadingLevel { NotSet, H1, Level1 }
    public enum SemanticInclusion { Default, Include, Exclude, ExcludeWithChildren }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class SemanticEffect
    {
        public static readonly BindableProperty DescriptionProperty = BindableProperty.CreateAttached("Description", typeof(string), typeof(SemanticEffect), null,
            propertyChanged: (b, o, n) => AutomationProperties.SetName(b, (string)n));

        public static readonly BindableProperty HeadingLevelProperty = BindableProperty.CreateAttached("HeadingLevel", typeof(HeadingLevel), typeof(SemanticEffect), HeadingLevel.NotSet);

        public static readonly BindableProperty SemanticInclusionProperty = BindableProperty.CreateAttached("SemanticInclusion", typeof(SemanticInclusion), typeof(SemanticEffect), SemanticInclusion.Default,
            propertyChanged: (b, o, n) => AutomationProperties.SetIsInAccessibleTree(b, (SemanticInclusion)n == SemanticInclusion.Default ? (bool?)null : (SemanticInclusion)n == SemanticInclusion.Include));

        public static string GetDescription(BindableObject view) => (string)view.GetValue(DescriptionProperty);
        public static void SetDescription(BindableObject view, string value) => view.SetValue(DescriptionProperty, value);
        public static HeadingLevel GetHeadingLevel(BindableObject view) => (HeadingLevel)view.GetValue(HeadingLevelProperty);
        public static void SetHeadingLevel(BindableObject view, HeadingLevel value) => view.SetValue(HeadingLevelProperty, value);
        public static void SetSemanticInclusion(BindableObject view, SemanticInclusion value) => view.SetValue(SemanticInclusionProperty, value);
    }

    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));
    }
}
