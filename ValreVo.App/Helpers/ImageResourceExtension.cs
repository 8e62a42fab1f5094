/*
 * XAML markup extension that turns a Source string, which can be given as element content, into an
 * image loaded from an embedded resource of the assembly holding this class.
 */
using System;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValreVo.App.Helpers
{ 
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no Source set, no image is produced.
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
