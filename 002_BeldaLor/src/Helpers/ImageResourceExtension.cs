/*
 * A XAML markup extension that turns a resource name into an ImageSource loaded from the assembly
 * that holds this class.
 */
using System;
using System.Reflection;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace BeldaLor.Helpers
{
    [ContentProperty(nameof(source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string source { get; set; }

        public object ProvideValue(IServiceProvider pServiceProvider)
        {
            // A missing source yields null instead of an image.
            if (source == null)
                return null;

            return ImageSource.FromResource(source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
