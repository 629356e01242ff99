/*
 * Lets XAML load an embedded-resource image from its Source string; a null Source yields null
 * instead of an ImageSource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.XamlExtensions
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (this.Source == null)
            { return null; }

            return ImageSource.FromResource(this.Source);
        }
    }
}
