using System.Windows;
using System.Windows.Media;
using FontAwesome.WPF;

namespace JalneTro.Controls
{
    /// <summary>
    /// The body of a message box: a Font Awesome icon beside the title, the text, the message and
    /// a help link text.
    /// </summary>
    public partial class IconMessageBox
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(IconMessageBox));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(IconMessageBox));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            nameof(Message), typeof(string), typeof(IconMessageBox));

        public static readonly DependencyProperty LinkProperty = DependencyProperty.Register(
            nameof(Link), typeof(string), typeof(IconMessageBox));

        public static readonly DependencyProperty FontAwesomeIconProperty = DependencyProperty.Register(
            nameof(FontAwesomeIcon), typeof(FontAwesomeIcon), typeof(IconMessageBox),
            new PropertyMetadata(FontAwesomeIcon.None, (d, e) => ((IconMessageBox)d).IconText.Text = ((char)(FontAwesomeIcon)e.NewValue).ToString()));

        public static readonly DependencyProperty FontAwesomeIconVisibilityProperty = DependencyProperty.Register(
            nameof(FontAwesomeIconVisibility), typeof(Visibility), typeof(IconMessageBox));

        public static readonly DependencyProperty IconBrushProperty = DependencyProperty.Register(
            nameof(IconBrush), typeof(Brush), typeof(IconMessageBox));

        public IconMessageBox()
        {
            this.InitializeComponent();
        }

        public string Title
        {
            get => (string)this.GetValue(TitleProperty);
            set => this.SetValue(TitleProperty, value);
        }

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public string Message
        {
            get => (string)this.GetValue(MessageProperty);
            set => this.SetValue(MessageProperty, value);
        }

        public string Link
        {
            get => (string)this.GetValue(LinkProperty);
            set => this.SetValue(LinkProperty, value);
        }

        public FontAwesomeIcon FontAwesomeIcon
        {
            get => (FontAwesomeIcon)this.GetValue(FontAwesomeIconProperty);
            set => this.SetValue(FontAwesomeIconProperty, value);
        }

        public Visibility FontAwesomeIconVisibility
        {
            get => (Visibility)this.GetValue(FontAwesomeIconVisibilityProperty);
            set => this.SetValue(FontAwesomeIconVisibilityProperty, value);
        }

        public Brush IconBrush
        {
            get => (Brush)this.GetValue(IconBrushProperty);
            set => this.SetValue(IconBrushProperty, value);
        }
    }
}
