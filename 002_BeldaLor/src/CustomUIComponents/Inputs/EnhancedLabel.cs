/*
 * Extends Label with three bindable properties (letterSpacing, shadowRadius, shadowColor), each
 * stored through GetValue/SetValue so XAML, styles and data bindings can set them; nothing in this
 * class reads the values itself.
 */
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Inputs
{
    public class EnhancedLabel : Label
    {
        /// <summary>
        /// Bindable property to control character spacing in the label text
        /// </summary>
        public static readonly BindableProperty letterSpacingProperty = BindableProperty.Create(nameof(letterSpacing), typeof(double), typeof(EnhancedLabel), 0.0);

		/// <summary>
		/// The default 0.0 is written as a double because BindableProperty.Create rejects a default
		/// whose type differs from the declared double.
		/// </summary>
		public double letterSpacing
		{
			// The wrappers only forward to the bindable store; XAML bindings call SetValue
			// directly and skip these setters, so any logic belongs in a property-changed
			// callback.
			get { return (double)GetValue(letterSpacingProperty); }
			set { SetValue(letterSpacingProperty, value); }
		}


        /// <summary>
        /// Bindable property to control shadowRadius
        /// </summary>
        public static readonly BindableProperty shadowRadiusProperty =
            BindableProperty.Create(nameof(shadowRadius), typeof(double), typeof(EnhancedLabel), 0.0);

        public double shadowRadius
        {
            get { return (double)GetValue(shadowRadiusProperty); }
            set { SetValue(shadowRadiusProperty, value); }
        }


        /// <summary>
        /// Bindable property to control shadowColor
        /// </summary>
        public static readonly BindableProperty shadowColorProperty =
            BindableProperty.Create(nameof(shadowColor), typeof(Color), typeof(EnhancedLabel), Color.Transparent);

        public Color shadowColor
        {
            get { return (Color)GetValue(shadowColorProperty); }
            set { SetValue(shadowColorProperty, value); }
        }
    }
}
