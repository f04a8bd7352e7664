/*
 * Code-behind for a WPF settings window where the user positions and sizes a stamp image and a
 * stamp label on a paper canvas and picks the stamp font. A preview mouse-down handler works out
 * which element was clicked. It then attaches a single ResizeAndDragAdorner to that element in the
 * shared adorner layer. The adorner's thumbs move and resize the element through its Canvas
 * coordinates and its Width and Height. The view model is reached through DataContext; a
 * StampImage change notification from it clears the handles, and the font button edits its font
 * properties through a Windows Forms font dialog.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Interop;


using System.ComponentModel;


namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    public partial class StampSettingsWindow : Window
    {

        /// <summary>
        /// Adorner layer found above StampImage; adorners for both StampImage and StampLabel are
        /// added to and removed from this one layer.
        /// </summary>
        private AdornerLayer adLayer;
        /// <summary>
        /// The adorner the click handler last attached, or null; it is removed before a new one is
        /// added, so the handler keeps at most one adorner of its own on the layer.
        /// </summary>
        private Adorner currentAdorner;
        public StampSettingsWindow()
        {
            InitializeComponent();            
            // Runs after InitializeComponent because StampImage exists only once the XAML is
            // loaded; the lookup walks up StampImage's visual tree to the nearest adorner layer.
            adLayer = AdornerLayer.GetAdornerLayer(StampImage);
            

        }
        /// <summary>
        /// Typed access to DataContext; the setter also subscribes to the view model's
        /// PropertyChanged so that a new stamp image clears the resize handles.
        /// </summary>
        public JalneTro.AddIn.Word.OfferOfEvidence.ViewModel.StampSettingsWindowViewModel ViewModel
        {

            get
            {
                return (JalneTro.AddIn.Word.OfferOfEvidence.ViewModel.StampSettingsWindowViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
                (this.DataContext as StampSettingsWindowViewModel).PropertyChanged += ViewModel_PropertyChanged;
            }
        }
        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the StampImage property affects the handles; notifications for
            // every other property return here.
            if (e.PropertyName != "StampImage")
            {
                return;
            }
            // A new stamp image makes the old handles out of date, so every adorner on StampImage
            // is dropped, and currentAdorner no longer points at a removed one.
            Adorner[] adorners = adLayer.GetAdorners(StampImage);
            if (adorners != null)
            {
                foreach (Adorner adorner in adorners)
                {
                    adLayer.Remove(adorner);
                }
            }
            if (currentAdorner != null && currentAdorner.AdornedElement == StampImage)
            {
                currentAdorner = null;
            }
        }
        private void AdornerDecorator_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event stays unhandled unless a new adorner is attached below, so presses on
            // existing thumbs and other controls still reach them.
            e.Handled = false;
            // The first hit test runs against the decorator's adorner layer, where the thumbs
            // live, before the canvas itself is tested.
            var hitResult = VisualTreeHelper.HitTest(
                (sender as AdornerDecorator).AdornerLayer,
                e.GetPosition((sender as AdornerDecorator).AdornerLayer));
            var toBeResized = (hitResult == null ? null : hitResult.VisualHit) as FrameworkElement;
            var twig = toBeResized;
            while (twig != null)
            {
                // Only corner thumbs carry CornerThumbIdentifier in Tag; the drag thumb's Tag is
                // null, so a press on it carries on to the canvas test below.
                if ((twig is Thumb) && (twig.Tag == ResizeAndDragAdorner.CornerThumbIdentifier))
                {
                    //clicking on the resize handle, let it handle it.
                    return;
                }
                twig = VisualTreeHelper.GetParent(twig) as FrameworkElement;
            }
            // The second hit test finds what was pressed on the canvas.
            hitResult = VisualTreeHelper.HitTest(PaperCanvas, e.GetPosition(PaperCanvas));
            toBeResized = (hitResult == null ? null : hitResult.VisualHit) as FrameworkElement;
            FrameworkElement actualElement = null;
            twig = toBeResized;
            // Walks up from the hit visual until it reaches StampImage, StampLabel or the canvas,
            // or leaves the FrameworkElement chain; a press on a child inside the stamp image
            // therefore resolves to StampImage.
            while (twig != null && twig != PaperCanvas && twig != StampImage && twig != StampLabel)
            {
                twig = VisualTreeHelper.GetParent(twig) as FrameworkElement;
            }

            actualElement = twig as FrameworkElement;
            // Pressing the element that already has the handles keeps them and leaves the event
            // unhandled, so the drag thumb can start the move.
            if (currentAdorner != null && currentAdorner.AdornedElement == actualElement)
            {
                return;
            }
            // A press on empty canvas leaves the current adorner where it is; only the two stamp
            // elements get new handles.
            if (actualElement == StampImage || actualElement == StampLabel)
            {
                if (currentAdorner != null)
                {
                    adLayer.Remove(currentAdorner);
                }
                currentAdorner = new ResizeAndDragAdorner(actualElement);
                // The ratio is the image source's width over its height, e.g. a 300 by 150 source
                // gives 2.0, and it is used while Shift is held during a resize. The label gets no
                // ratio, so it stays 0 and the Shift lock is off for it.
                if (actualElement.Name == "StampImage" && StampImageControl.Source != null)
                {
                    (currentAdorner as ResizeAndDragAdorner).AspectRatioWH = StampImageControl.Source.Width / StampImageControl.Source.Height;
                }
                adLayer.Add(currentAdorner);
                // Marks the press as consumed so the newly selected element does not also act on
                // it.
                e.Handled = true;
            }

        }

        
        /// <summary>
        /// Adorner that lays an invisible full-size drag thumb and four corner thumbs over a canvas
        /// child; each drag delta rewrites the element's Width, Height, Canvas.Left and Canvas.Top,
        /// clamped to its min and max and to the parent's size.
        /// </summary>
        private class ResizeAndDragAdorner : Adorner
        {
            /// <summary>
            /// Shared marker object placed in the Tag of the corner thumbs, so the window's click
            /// handler can recognise them by reference.
            /// </summary>
            public static readonly Object CornerThumbIdentifier = new Object();
            Thumb topLeft, topRight, bottomLeft, bottomRight;
            Thumb dragThumb;
            /// <summary>
            /// Visual children of the adorner; WPF reaches the thumbs only through
            /// VisualChildrenCount and GetVisualChild.
            /// </summary>
            VisualCollection              children;
            private FrameworkElement adornedElement;
            public ResizeAndDragAdorner(FrameworkElement adornedElement)
                : base(adornedElement)
            {
                
                this.adornedElement = adornedElement;
                Initialize();
            }
            void Initialize()
            {
                children = new VisualCollection(this);

                // The drag thumb is built first, so the corner thumbs come later in the
                // collection, draw on top of it and win hit tests at the corners. It is fully
                // transparent but still hit-testable, so pressing anywhere on the element drags
                // it.
                dragThumb = BuildThumb(Cursors.SizeAll, null);
                dragThumb.Opacity = 0;
                dragThumb.Width = adornedElement.ActualWidth;
                dragThumb.Height = adornedElement.ActualHeight;
                dragThumb.IsHitTestVisible = true;
                topLeft = BuildThumb(Cursors.SizeNWSE, CornerThumbIdentifier);
                topRight = BuildThumb(Cursors.SizeNESW, CornerThumbIdentifier);
                bottomLeft = BuildThumb(Cursors.SizeNWSE, CornerThumbIdentifier);
                bottomRight = BuildThumb(Cursors.SizeNESW, CornerThumbIdentifier);
            }
            protected override Size ArrangeOverride(Size finalSize)
            {
                // Each corner thumb is centred on its corner by shifting it back half of
                // cornerWidth and cornerHeight; for a 120 by 80 element the bottom-right rectangle
                // starts at (120 - cornerWidth/2, 80 - cornerHeight/2).
                double actualHorizontalOffset = adornedElement.ActualWidth;
                double actualVerticalOffset = adornedElement.ActualHeight;
                double cornerWidth = DesiredSize.Width;
                double cornerHeight = DesiredSize.Height;
                // arrange the items.
                SetPosition(topLeft, new Rect(
                        -cornerWidth / 2,
                        -cornerHeight / 2,
                        cornerWidth, cornerHeight));
                SetPosition(topRight,
                    new Rect(
                        actualHorizontalOffset - (cornerWidth / 2),
                        -cornerHeight / 2,
                        cornerWidth, cornerHeight));
                SetPosition(bottomLeft, new Rect(
                        -cornerWidth / 2,
                        actualVerticalOffset - (cornerHeight / 2),
                        cornerWidth, cornerHeight));
                SetPosition(bottomRight, new Rect(
                        actualHorizontalOffset - (cornerWidth / 2),
                        actualVerticalOffset - (cornerHeight / 2),
                        cornerWidth, cornerHeight));

                // The drag thumb is resized on every arrange so it keeps covering the element
                // after a resize.
                dragThumb.Width = actualHorizontalOffset;
                dragThumb.Height = actualVerticalOffset;

                SetPosition(dragThumb, new Rect(
                        0, 0, actualHorizontalOffset, actualVerticalOffset));
                return finalSize;
            }

            void SetPosition(Thumb thumb, Rect rect)
            {
                thumb.Arrange(rect);
            }
            Thumb BuildThumb(Cursor cursor, Object tag)
            {
                var thumb = new Thumb();
                // Every thumb starts as a 10 by 10 semi-transparent blue square and shares one
                // DragDelta handler, which tells the thumbs apart by reference.
                thumb.Width = thumb.Height = 10;
                thumb.Opacity = 0.4;
                thumb.Background = Brushes.MediumBlue;
                thumb.DragDelta += thumb_DragDelta;

                thumb.Tag = tag;

                children.Add(thumb);
                return thumb;
            }
            public double AspectRatioWH { get;  set; }

            void thumb_DragDelta(object sender, DragDeltaEventArgs e)
            {
                Thumb hitThumb = sender as Thumb;

                // The horizontal and vertical multipliers say whether Left and Top shift with the
                // drag, and the width and height multipliers give the sign applied to the size
                // change. Dragging topLeft by (+10, +5) shrinks the element by 10 and 5 and moves
                // it right 10 and down 5, so the bottom-right corner stays put.
                int horizontalMultiplier = 0;
                int verticalMultiplier = 0;
                int widthMultiplier = 0;
                int heightMultiplier = 0;

                if (hitThumb == topLeft)
                {
                    horizontalMultiplier = 1;
                    verticalMultiplier = 1;
                    widthMultiplier = -1;
                    heightMultiplier = -1;
                }
                else if (hitThumb == topRight)
                {
                    horizontalMultiplier = 0;
                    verticalMultiplier = 1;
                    widthMultiplier = 1;
                    heightMultiplier = -1;
                }
                else if (hitThumb == bottomLeft)
                {
                    horizontalMultiplier = 1;
                    verticalMultiplier = 0;
                    widthMultiplier = -1;
                    heightMultiplier = 1;
                }
                else if (hitThumb == bottomRight)
                {
                    horizontalMultiplier = 0;
                    verticalMultiplier = 0;
                    widthMultiplier = 1;
                    heightMultiplier = 1;
                }
                else if (hitThumb == dragThumb)
                {
                    horizontalMultiplier = 1;
                    verticalMultiplier = 1;
                    widthMultiplier = 0;
                    heightMultiplier = 0;
                }

                FrameworkElement parentElement = VisualTreeHelper.GetParent(this.AdornedElement) as FrameworkElement;
                // The upper size bound is the smaller of the element's MaxWidth and the parent's
                // Width; without a FrameworkElement parent, only MaxWidth applies.
                double maxWidth = Math.Min(adornedElement.MaxWidth, (parentElement == null ? double.MaxValue : parentElement.Width));
                double maxHeight = Math.Min(adornedElement.MaxHeight, (parentElement == null ? double.MaxValue : parentElement.Height)); ;

                // The new size is the old size plus the signed drag, clamped into the range from
                // MinWidth to maxWidth.
                adornedElement.Width = Math.Max(adornedElement.MinWidth, Math.Min(maxWidth, adornedElement.Width + widthMultiplier * e.HorizontalChange));
                adornedElement.Height = Math.Max(adornedElement.MinHeight, Math.Min(maxHeight, adornedElement.Height + heightMultiplier * e.VerticalChange));
                double transX = 0;
                double transY = 0;

                // With Shift held and a ratio set, one dimension is recomputed from the other to
                // keep the image's proportions; which one is chosen depends on which drag
                // component is larger.
                if ((this.AspectRatioWH > 0) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    
                    if (e.HorizontalChange > e.VerticalChange)
                    {
                        var newWidth = Math.Max(adornedElement.MinWidth, Math.Min(maxWidth, this.AspectRatioWH * adornedElement.Height));
                        // transX is how much the ratio step shrank the width, negative if it grew.
                        // Adding it to the shift of left-edge handles keeps the right edge fixed.
                        // Example: ratio 2, width 110 and height 50 give newWidth 100 and transX
                        // 10, so Left moves a further 10.
                        transX = adornedElement.Width - newWidth;
                        adornedElement.Width = newWidth;                       
                    }
                    else
                    {
                        var newHeight = Math.Max(adornedElement.MinHeight, Math.Min(maxHeight, adornedElement.Width / this.AspectRatioWH));
                        transY = adornedElement.Height - newHeight;
                        adornedElement.Height = newHeight;
                    }
                   
                }
               
                // Position moves only for handles whose multiplier is 1. It is clamped between 0
                // and the parent bound minus the element's own size, so the element stays inside.
                Canvas.SetLeft(adornedElement, Math.Max(0, Math.Min(maxWidth - adornedElement.Width, Canvas.GetLeft(adornedElement) + horizontalMultiplier * (e.HorizontalChange+transX))));
                Canvas.SetTop(adornedElement, Math.Max(0, Math.Min(maxHeight - adornedElement.Height, Canvas.GetTop(adornedElement) + verticalMultiplier * (e.VerticalChange+transY))));
            }
            protected override void OnMouseEnter(MouseEventArgs e)
            {
                base.OnMouseEnter(e);
            }


            /// <summary>
            /// These overrides expose the thumbs as the adorner's visual children so that they
            /// render and receive input.
            /// </summary>
            protected override int VisualChildrenCount { get { return children.Count; } }
            protected override Visual GetVisualChild(int index) { return children[index]; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to its
            // caller.
            this.DialogResult = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Apply lets the user preview a font while the dialog is still open; fontDialog_Apply
            // writes those interim choices into the view model.
            System.Windows.Forms.FontDialog dialog = new System.Windows.Forms.FontDialog();
            dialog.ShowColor = true;
            dialog.ShowApply = true;
            dialog.Apply += fontDialog_Apply;
            var oldColor = this.ViewModel.FontColor.Color;
            // WPF and System.Drawing colors are converted channel by channel, in both directions.
            dialog.Color = System.Drawing.Color.FromArgb(oldColor.A, oldColor.R, oldColor.G, oldColor.B);
            // Bold and italic are combined as flags; Regular is zero, so a bold italic font gives
            // Bold | Italic and a plain one gives Regular.
            dialog.Font = new System.Drawing.Font(this.ViewModel.FontFamily, (float)this.ViewModel.FontSize, (this.ViewModel.FontWeight == FontWeights.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular) | (this.ViewModel.FontStyle == FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular));

            // The original values are captured before the dialog opens because Apply can change
            // the view model while it is shown; cancelling puts them back.
            var oldFontColor = this.ViewModel.FontColor.Color;
            var oldFontFamily = this.ViewModel.FontFamily;
            var oldFontSize = this.ViewModel.FontSize;
            var oldFontStyle = this.ViewModel.FontStyle;
            var oldFontWeight = this.ViewModel.FontWeight;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.ViewModel.FontColor.Color = System.Windows.Media.Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                this.ViewModel.FontFamily = dialog.Font.FontFamily.Name;
                this.ViewModel.FontSize = dialog.Font.Size;
                this.ViewModel.FontStyle = (dialog.Font.Italic ? FontStyles.Italic : FontStyles.Normal);
                this.ViewModel.FontWeight = (dialog.Font.Bold ? FontWeights.Bold : FontWeights.Normal);

            }
            else
            {
                this.ViewModel.FontColor.Color = oldFontColor;
                this.ViewModel.FontFamily = oldFontFamily;
                this.ViewModel.FontSize = oldFontSize;
                this.ViewModel.FontStyle = oldFontStyle;
                this.ViewModel.FontWeight = oldFontWeight;
            }
        }

        private void fontDialog_Apply(object sender, EventArgs e)
        {
            // The sender is the dialog that raised Apply; the same conversion as on OK is used, so
            // the preview matches the final result.
            System.Windows.Forms.FontDialog dialog = sender as System.Windows.Forms.FontDialog;
            this.ViewModel.FontColor.Color = System.Windows.Media.Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
            this.ViewModel.FontFamily = dialog.Font.FontFamily.Name;
            this.ViewModel.FontSize = dialog.Font.Size;
            this.ViewModel.FontStyle = (dialog.Font.Italic ? FontStyles.Italic : FontStyles.Normal);
            this.ViewModel.FontWeight = (dialog.Font.Bold ? FontWeights.Bold : FontWeights.Normal);
        }

        private void ChooseProfileImageTextBox_Click(object sender, RoutedEventArgs e)
        {
            // Embedded images are chosen through ChooseEmbeddedImage, and every other image type
            // through ChooseProfileImage.
            if (this.ViewModel.StampImageType==Word.OfferOfEvidence.Data.StampImageType.Embedded)
            {
                this.ViewModel.ChooseEmbeddedImage();
            }
            else
            {
                this.ViewModel.ChooseProfileImage();
            }
            
        }
    }



    
}
