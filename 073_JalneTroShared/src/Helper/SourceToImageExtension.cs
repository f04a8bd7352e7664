/*
 * XAML markup extension that wraps an ImageSource in a new Image control on every ProvideValue
 * call, so the same source can be shown in several places.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace JalneTro.Shared.Helper
{
     /// <summary>
    /// Converts an image source into an image element
    /// </summary>
    public class SourceToImageExtension : MarkupExtension
    {
        /// <summary>
        /// Stays null when the object constructor is used, which gives an Image with no source.
        /// </summary>
        private ImageSource source;

        public SourceToImageExtension(ImageSource source)
        {
            this.source = source;
        }

        [Obsolete("Use SourceToImageExtension(ImageSource). This is only a work around to suppress error messages from the XAML editor")]
        public SourceToImageExtension(object obj)
        {
            // do nothing
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Image { Source = source };
        }
    }
}
