// Stand-in for FontAwesome.WPF (not served): ImageAwesome and the FontAwesomeIcon members the XAML
// names. The icon font is not shipped, so each icon is shown as a plain symbol in the element's
// Foreground.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None,
        Edit,
        Play,
        Wrench
    }

    public class ImageAwesome : Viewbox
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new PropertyMetadata(FontAwesomeIcon.None, (o, e) => ((ImageAwesome)o).glyph.Text = Symbol((FontAwesomeIcon)e.NewValue)));

        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(typeof(ImageAwesome));

        private readonly TextBlock glyph = new TextBlock();

        public ImageAwesome()
        {
            glyph.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding("Foreground") { Source = this });
            Child = glyph;
        }

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private static string Symbol(FontAwesomeIcon icon)
        {
            switch (icon)
            {
                case FontAwesomeIcon.Edit: return "\u270E";
                case FontAwesomeIcon.Play: return "\u25B6";
                case FontAwesomeIcon.Wrench: return "\u2692";
                default: return string.Empty;
            }
        }
    }
}
