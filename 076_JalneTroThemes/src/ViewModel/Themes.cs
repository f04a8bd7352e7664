using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// The themes and images of one colour mode (the type attribute).
    /// </summary>
    public class Themes
    {
        private bool _isDefault;

        /// <summary>
        /// Raised when this group becomes the default, so the other groups can drop their flag.
        /// </summary>
        public event EventHandler DefaultColorModeChanged;

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("default")]
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                _isDefault = value;
                if (value)
                {
                    DefaultColorModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Groups switched off in the dialog are dropped before the configuration is saved.
        /// </summary>
        [XmlIgnore]
        public bool IsActive { get; set; } = true;

        [XmlElement("Theme")]
        public ObservableCollection<Theme> ThemeItems { get; set; } = new ObservableCollection<Theme>();

        [XmlArray("Images")]
        [XmlArrayItem("Image")]
        public ObservableCollection<Image> Images { get; set; } = new ObservableCollection<Image>();

        public void AddTheme()
        {
            ThemeItems.Add(new Theme());
        }

        public void RemoveTheme(Theme theme)
        {
            ThemeItems.Remove(theme);
        }

        public void AddImage()
        {
            Images.Add(new Image());
        }

        public void RemoveImage(Image image)
        {
            Images.Remove(image);
        }
    }
}
