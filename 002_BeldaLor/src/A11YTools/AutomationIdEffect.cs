/*
 * Adds an attachable AutomationId property to Xamarin.Forms objects. Each change runs
 * OnAutomationIdChanged. On platforms other than Android, it copies the value into the element's
 * own AutomationId. On Android, it instead attaches a NativeAutomationIdEffect to the view. The
 * two RoutingEffect classes only carry the resolution names that Xamarin.Forms uses to look up
 * platform effect implementations.
 */
using System.Linq;
using Xamarin.Forms;

namespace BeldaLor.A11YTools
{
    public static class AutomationIdEffect
    {
        public static readonly BindableProperty AutomationIdProperty =
                BindableProperty.CreateAttached("AutomationId",
                                         typeof(string),
                                        typeof(AutomationIdEffect),
                                         default(string),
                                         propertyChanged: OnAutomationIdChanged);

        public static string GetAutomationId(BindableObject view)
        {
            return (string)view.GetValue(AutomationIdProperty);
        }

        public static void SetAutomationId(BindableObject view, string value)
        {
            view.SetValue(AutomationIdProperty, value);
        }

        static void OnAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Off Android, an AutomationId that is already set is never overwritten. A null new
            // value becomes an empty string through the interpolation.
            if (Device.RuntimePlatform != Device.Android)
            {
                if (bindable is Element element && element.AutomationId == null)
                {
                    element.AutomationId = $"{newValue}";
                }

                return;
            }

            if (!(bindable is View view))
            {
                return;
            }

            var automationId = (string)newValue;

            // This check stops a second effect from being added when the value changes again.
            // Non-View bindables were already skipped above.
            if (view.Effects.FirstOrDefault(x => x is NativeAutomationIdEffect) == null)
            {
                view.Effects.Add(new NativeAutomationIdEffect());
            }
        }
    }

    public class NativeAutomationIdEffect : RoutingEffect
    {
        public NativeAutomationIdEffect() : base("A11YTools.NativeAutomationIdEffect")
        {
        }
    }

    public class NativeSemanticEffect : RoutingEffect
    {
        public NativeSemanticEffect() : base("A11YTools.NativeSemanticEffect")
        {
        }
    }
}
