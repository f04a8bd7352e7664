/*
 * Grid-based icon that keeps Width and Height in step with Size and Ratio, raising PropertyChanged
 * so derived icons can bind to Size, Color and Top. Mouse handlers added in the constructor swap
 * Color between a normal and a hover brush and turn a left-button press into Click, with a hand
 * cursor only when Click has handlers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalneTro.DocumentParameter.Designer.Icons
{
    public abstract class IconBase : Grid, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event RoutedEventHandler Click;

        private double size;
        public double Size
        {
            get => size;
            set
            {
                if (!Equals(value, size))
                {
                    size = value;
                    Width = size;
                    // Height is Size divided by Ratio, so Size 15 with Ratio 2 gives 15 wide by
                    // 7.5 high.
                    Height = size/Ratio;
                    NotifyPropertyChanged(nameof(Size));
                    NotifyPropertyChanged(nameof(Width));
                    NotifyPropertyChanged(nameof(Height));
                    // Top is computed from Width and Height, so it is announced whenever they
                    // change.
                    NotifyPropertyChanged(nameof(Top));
                }
            }
        }

        private Brush color;
        public Brush Color
        {
            get => color;
            set
            {
                if (!Equals(value, color))
                {
                    color = value;
                    NotifyPropertyChanged(nameof(Color));
                }
            }
        }

        private double ratio;
        public double Ratio
        {
            // The getter is private, so only this class reads Ratio.
            private get => ratio;
            set
            {
                if (!Equals(value, ratio))
                {
                    ratio = value;
                    Width = size;
                    Height = size/Ratio;
                    NotifyPropertyChanged(nameof(Ratio));
                    NotifyPropertyChanged(nameof(Width));
                    NotifyPropertyChanged(nameof(Height));
                    NotifyPropertyChanged(nameof(Top));
                }
            }
        }

        /// <summary>
        /// Half the gap between Width and Height, so 15 by 7.5 gives 3.75.
        /// </summary>
        public double Top => (Width - Height) / 2;
        /// <summary>
        /// Each read parses a new brush rather than reusing one instance.
        /// </summary>
        private static SolidColorBrush NormalColor => (SolidColorBrush)new BrushConverter().ConvertFrom("#070707");
        private static SolidColorBrush HoverColor => (SolidColorBrush)new BrushConverter().ConvertFrom("#990000");

        protected IconBase()
        {
            // Ratio is set before Size so Height is 0/1 then 15/1; the reverse order would divide
            // 15 by the initial ratio of 0.
            Ratio = 1;
            Size = 15;
            Margin = new Thickness(4, 4, 4, 4);
            Color = NormalColor;
            Background = new SolidColorBrush(Colors.Transparent);
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;

            // Click is raised with this icon as sender and the mouse button arguments.
            MouseLeftButtonDown += (sender, args) => Click?.Invoke(this, args);
            MouseEnter += (sender, args) =>
            {
                Color = HoverColor;
                // The hand cursor only appears when something is listening to Click.
                if (Click != null)
                {
                    Mouse.OverrideCursor = Cursors.Hand;
                }
            };
            MouseLeave += (sender, args) =>
            {
                Color = NormalColor;
                // OverrideCursor applies to the whole application, so it is cleared on leave
                // whether or not it was set.
                Mouse.OverrideCursor = null;
            };
        }
    }
}
