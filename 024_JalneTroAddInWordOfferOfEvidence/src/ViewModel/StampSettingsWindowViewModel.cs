/*
 * Holds the settings for placing a stamp on a page: a stamp image and a stamp text label, each
 * with its own rectangle, plus the image source, label font, page size and page spacing, all
 * exposed for WPF binding. Each rectangle is stored once as a Rect and exposed both whole and as
 * four component properties, and every setter raises change notifications for both forms so
 * bindings to either stay in step. An image comes either from a file, loaded in the ImageFileName
 * setter, or from a profile picked in a dialog, and both paths end in FixImageSize, which shrinks
 * the image rectangle to fit the page. Changing PositionOrigin converts both rectangles so their
 * coordinates are measured from the chosen page corner.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JalneTro.AddIn.Word.OfferOfEvidence.View;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using System.IO;
using Microsoft.Win32;
using Microsoft.Practices.Prism.ViewModel;
using System.Linq.Expressions;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    /// <summary>
    /// Derives from Prism's NotificationObject, whose expression-based RaisePropertyChanged takes
    /// the property name from the lambda, so renaming a property keeps its notifications correct.
    /// </summary>
    public class StampSettingsWindowViewModel : NotificationObject
    {
        public StampSettingsWindowViewModel()
        {
        }


        private bool stampFirstPageOnly;

        /// <summary>
        /// Both rectangles start at the top-left corner with equal width and height; the same
        /// values are used for the text rectangle below.
        /// </summary>
        private Rect imageRectangle = new Rect(0,0,188.97637795275588, 188.97637795275588);

        private Rect textRectangle = new Rect(0, 0, 188.97637795275588, 188.97637795275588);

        private StampImageType stampImageType;
        public StampImageType StampImageType
        {
            get
            {
                return stampImageType;
            }
            set
            {
                stampImageType = value;
                RaisePropertyChanged(() => StampImageType);
                // IsEmbeddedImage and IsProfileImage are computed from this field on each read, so
                // bindings to them must be told they changed too.
                RaisePropertyChanged(() => IsEmbeddedImage);
                RaisePropertyChanged(() => IsProfileImage);
            }
        }
      
        public double StampWidth
        {
            get
            {
                return imageRectangle.Width;
            }
            set
            {
                // Rect is a struct held in a field, so assigning its Width changes the stored
                // rectangle in place; WPF's Rect throws ArgumentException for a negative width or
                // height. ImageRectangle is notified as well because it returns this same field.
                imageRectangle.Width = value;
                RaisePropertyChanged(() => StampWidth);
                RaisePropertyChanged(() => ImageRectangle);
            }
        }

        public double StampHeight
        {
            get
            {
                return imageRectangle.Height;
            }
            set
            {
                imageRectangle.Height = value;
                RaisePropertyChanged(() => StampHeight);
                RaisePropertyChanged(() => ImageRectangle);
            }
        }
        
        /// <summary>
        /// X and Y are in the frame of the current PositionOrigin, measured from the chosen corner,
        /// not always from the top-left.
        /// </summary>
        public double StampLeft
        {
            get
            {
                return imageRectangle.X;
            }
            set
            {
                imageRectangle.X = value;
                RaisePropertyChanged(() => StampLeft);
                RaisePropertyChanged(() => ImageRectangle);
            }
        }

        public double StampTop
        {
            get
            {
                return imageRectangle.Y;
            }
            set
            {
                imageRectangle.Y = value;
                RaisePropertyChanged(() => StampTop);
                RaisePropertyChanged(() => ImageRectangle);
            }
        }

        private ImageSource stampImage;
        public ImageSource StampImage
        {
            get
            {
                return stampImage;
            }
            set
            {
                stampImage = value;
                RaisePropertyChanged(() => StampImage);
            }
        }

        private string stampText;
        public string StampText
        {
            get
            {
                return stampText;
            }
            set
            {
                stampText = value;
                RaisePropertyChanged(() => StampText);
            }
        }

        /// <summary>
        /// The four StampLabel properties follow the same pattern as the Stamp ones, but edit
        /// textRectangle and notify TextRectangle.
        /// </summary>
        public double StampLabelWidth
        {
            get
            {
                return textRectangle.Width;
            }
            set
            {
                textRectangle.Width = value;
                RaisePropertyChanged(() => StampLabelWidth);
                RaisePropertyChanged(() => TextRectangle);
            }
        }

        public double StampLabelHeight
        {
            get
            {
                return textRectangle.Height;
            }
            set
            {
                textRectangle.Height = value;
                RaisePropertyChanged(() => StampLabelHeight);
                RaisePropertyChanged(() => TextRectangle);
            }
        }

        public double StampLabelLeft
        {
            get
            {
                return textRectangle.X;
            }
            set
            {
                textRectangle.X = value;
                RaisePropertyChanged(() => StampLabelLeft);
                RaisePropertyChanged(() => TextRectangle);
            }
        }

        public double StampLabelTop
        {
            get
            {
                return textRectangle.Y;
            }
            set
            {
                textRectangle.Y = value;
                RaisePropertyChanged(() => StampLabelTop);
                RaisePropertyChanged(() => TextRectangle);
            }
        }

        private string imageFileName;
        /// <summary>
        /// Holds a file path for embedded images, or a profile field definition ID when
        /// IsProfileImage is true; the setter branches on StampImageType, so callers must set the
        /// type before the name.
        /// </summary>
        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
            set
            {
                // In profile mode the value is stored without touching the file system, since it
                // is an ID and not a path. Otherwise only an existing path that differs from the
                // current one is taken; a null, missing or repeated path changes nothing except
                // raising the notification at the end.
                if (IsProfileImage)
                {
                    imageFileName = value;
                }
                else if (File.Exists(value) && value != imageFileName)
                {
                    imageFileName = value;
                    try
                    {
                        // BitmapImage requires BeginInit and EndInit around setting UriSource;
                        // Freeze makes the loaded image read-only so it can be shared across
                        // threads.
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(imageFileName);
                        image.EndInit();
                        image.Freeze();

                        StampImage = image;
                        // FixImageSize reads StampImage, so it must come after the assignment
                        // above.
                        FixImageSize();
                    }
                    catch
                    {
                        // Any load failure clears the preview image but keeps the new file name.
                        StampImage = null;
                    }
                }
                RaisePropertyChanged(() => ImageFileName);
            }
        }

        /// <summary>
        /// Resizes the image rectangle to the image's own Width and Height at its current position,
        /// then shrinks it, keeping the aspect ratio, until it fits inside PageSize. Requires
        /// StampImage to be non-null; both callers set it first.
        /// </summary>
        private void FixImageSize()
        {
            StampWidth = StampImage.Width;
            StampHeight = StampImage.Height;

            // Example: page width 793.7, left 100, image 1000 by 500, so the ratio is 2. The right
            // edge lands at 1100, so width becomes 693.7 and height becomes 346.85. The bottom
            // then fits and the loop ends.
            var ratio = StampWidth / StampHeight;
            // Each fix shrinks both dimensions, so it never pushes the other edge further out; the
            // while re-checks both edges after each pass.
            while (StampLeft + StampWidth > PageSize.Width || StampTop + StampHeight > PageSize.Height)
            {
                if (StampLeft + StampWidth > PageSize.Width)
                {
                    StampWidth = PageSize.Width - StampLeft;
                    StampHeight = StampWidth / ratio;
                }

                if (StampTop + StampHeight > PageSize.Height)
                {
                    StampHeight = PageSize.Height - StampTop;
                    StampWidth = StampHeight * ratio;
                }
            }
        }


        public bool StampFirstPageOnly
        {
            get
            {
                return stampFirstPageOnly;
            }
            set
            {
                stampFirstPageOnly = value;
                RaisePropertyChanged(() => StampFirstPageOnly);
            }
        }

        private PositionOrigin positionOrigin;
        public PositionOrigin PositionOrigin
        {
            get
            {
                return positionOrigin;
            }
            set
            {
                // The old origin is kept so RecalcPosition can first undo its mapping.
                var oldValue = positionOrigin;
                positionOrigin = value;
                RaisePropertyChanged(() => PositionOrigin);
                RecalcPosition(oldValue, value);
            }
        }

        /// <summary>
        /// Converts both rectangles from old-origin coordinates back to top-left coordinates,
        /// written to the fields without notifications, then to the new origin through the
        /// properties, which notify every bound component. Example with page width 800 and a
        /// rectangle at X 100, width 200 under TopLeft: switching to TopRight keeps X at 100 in the
        /// first step, then gives 800 - 100 - 200 = 500, the gap to the right edge. Switching back
        /// gives 800 - 500 - 200 = 100 again.
        /// </summary>
        void RecalcPosition(PositionOrigin oldValue, PositionOrigin newValue)
        {
            textRectangle = MakeRelativeOrAbsolute(oldValue, textRectangle);
            imageRectangle = MakeRelativeOrAbsolute(oldValue, imageRectangle);
            
            TextRectangle = MakeRelativeOrAbsolute(newValue, textRectangle);
            ImageRectangle= MakeRelativeOrAbsolute(newValue, imageRectangle);
        }

        /// <summary>
        /// Mirrors X for right-hand origins and Y for bottom origins against pageSize, so one call
        /// converts both ways: applying it twice with the same origin returns the original
        /// rectangle. Width and height are copied unchanged, and TopLeft or any unlisted value
        /// returns rect as it is.
        /// </summary>
        public Rect MakeRelativeOrAbsolute(PositionOrigin origin, Rect rect)
        {
            switch(origin)
            {
                case PositionOrigin.TopLeft:
                    {
                        return rect;
                    }
                case PositionOrigin.TopRight:
                    {
                        var ret = rect;
                        ret.X = pageSize.Width - rect.X - rect.Width;
                        return ret;
                    }
                case PositionOrigin.BottomRight:
                    {
                        var ret = rect;
                        ret.X = pageSize.Width - rect.X - rect.Width;
                        ret.Y = pageSize.Height - rect.Y - rect.Height;
                        return ret;
                    }
                case PositionOrigin.BottomLeft:
                    {
                        var ret = rect;
                        ret.Y = pageSize.Height - rect.Y - rect.Height;
                        return ret;
                    }
            }
            return rect;
        }

        public Rect ImageRectangle
        {
            get
            {
                return imageRectangle;
            }
            set
            {
                imageRectangle = value;
                // Assigning the whole rectangle notifies all four component properties, since they
                // read this field.
                RaisePropertyChanged(() => ImageRectangle);
                RaisePropertyChanged(() => StampHeight);
                RaisePropertyChanged(() => StampWidth);
                RaisePropertyChanged(() => StampLeft);
                RaisePropertyChanged(() => StampTop);
            }
        }

        public Rect TextRectangle
        {
            get
            {
                return textRectangle;
            }
            set
            {
                textRectangle = value;
                RaisePropertyChanged(() => TextRectangle);
                RaisePropertyChanged(() => StampLabelHeight);
                RaisePropertyChanged(() => StampLabelWidth);
                RaisePropertyChanged(() => StampLabelLeft);
                RaisePropertyChanged(() => StampLabelTop);
            }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }
        /// <summary>
        /// Each of the four spacing setters also notifies PageMatrix, which is computed from the
        /// spacings on every read.
        /// </summary>
        private double leftSideSpacing;
        public double LeftSideSpacing
        {
            get
            {
                return leftSideSpacing;
            }
            set
            {
                leftSideSpacing = value;
                RaisePropertyChanged(() => LeftSideSpacing);
                RaisePropertyChanged(() => PageMatrix);
            }
        }

        private double topSideSpacing;
        public double TopSideSpacing
        {
            get
            {
                return topSideSpacing;
            }
            set
            {
                topSideSpacing = value;
                RaisePropertyChanged(() => TopSideSpacing);
                RaisePropertyChanged(() => PageMatrix);
            }
        }

        private double rightSideSpacing;
        public double RightSideSpacing
        {
            get
            {
                return rightSideSpacing;
            }
            set
            {
                rightSideSpacing = value;
                RaisePropertyChanged(() => RightSideSpacing);
                RaisePropertyChanged(() => PageMatrix);
            }
        }

        private double bottomSideSpacing;
        public double BottomSideSpacing
        {
            get
            {
                return bottomSideSpacing;
            }
            set
            {
                bottomSideSpacing = value;
                RaisePropertyChanged(() => BottomSideSpacing);
                RaisePropertyChanged(() => PageMatrix);
            }
        }

        /// <summary>
        /// Default page size until a caller sets PageSize; MakeRelativeOrAbsolute and FixImageSize
        /// read it. Changing it does not move rectangles already stored relative to an origin.
        /// </summary>
        private Size pageSize = new Size(793.7007874015748, 1122.51968503937);
        public Size PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
                RaisePropertyChanged(() => PageMatrix);
            }
        }


        private FontWeight fontWeigth;
        public FontWeight FontWeight
        {
            get
            {
                return fontWeigth;
            }
            set
            {
                fontWeigth = value;
                RaisePropertyChanged(() => FontWeight);
            }
        }

        private FontStyle fontStyle;
        public FontStyle FontStyle
        {
            get
            {
                return fontStyle;
            }
            set
            {
                fontStyle = value;
                RaisePropertyChanged(() => FontStyle);
            }
        }

        private double fontSize;
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
                RaisePropertyChanged(() => FontSize);
            }
        }

        private string fontFamily;
        public string FontFamily
        {
            get
            {
                return fontFamily;
            }
            set
            {
                fontFamily = value;
                RaisePropertyChanged(() => FontFamily);
            }
        }

        private SolidColorBrush fontColor;
        public SolidColorBrush FontColor
        {
            get
            {
                return fontColor;
            }
            set
            {
                fontColor = value;
                RaisePropertyChanged(() => FontColor);
            }
        }

        /// <summary>
        /// Builds a new matrix on each read: X and Y scale factors come from StampingUtilities
        /// using the spacings and page size, with no shear, and a translation by the left and top
        /// spacing. A point (x, y) maps to (x * M11 + leftSideSpacing, y * M22 + topSideSpacing).
        /// </summary>
        public Matrix PageMatrix
        {
            get
            {
                return new Matrix()
                {
                    M11 = StampingUtilities.GetXScale(leftSideSpacing, rightSideSpacing, pageSize.Width),
                    M12 = 0,
                    M21 = 0,
                    M22 = StampingUtilities.GetYScale(bottomSideSpacing, topSideSpacing, pageSize.Height),
                    OffsetX = leftSideSpacing,
                    OffsetY = topSideSpacing
                };
            }
        }

        private ImageSource stampImageSource;
        public ImageSource StampImageSource
        {
            get
            {
                return stampImageSource;
            }
            set
            {
                stampImageSource = value;
                RaisePropertyChanged(() => StampImageSource);
            }
        }

        /// <summary>
        /// Opens a file dialog preset to the current name; on OK it switches to embedded mode and
        /// loads the chosen file, and on Cancel nothing changes.
        /// </summary>
        public void ChooseEmbeddedImage()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            // OpenFileDialog expects a filter in the form "label|patterns"; the label comes from
            // localized resources.
            dlg.Filter = Resources.AllImageFiles + "|*.png;*.jpg;*.jpeg;*.bmp";
            dlg.Title = Resources.StampImage;
            dlg.FileName = ImageFileName;
            
            var res = dlg.ShowDialog();

            if (res.Value)
            {
                // The type is set before the file name, so ImageFileName runs its file check and
                // load path instead of storing the path as a profile field definition ID.
                StampImageType = StampImageType.Embedded;
                ImageFileName = dlg.FileName;
            }
        }

        /// <summary>
        /// Shows the profile image picker with a fresh ChooseProfileImageViewModel; on OK it takes
        /// the selected image directly and stores its FieldDefinitionID as the image name.
        /// </summary>
        public void ChooseProfileImage()
        {
            ChooseProfileImage window = new ChooseProfileImage();
            window.ViewModel = new ChooseProfileImageViewModel();                
            var res = window.ShowDialog();

            if (res.Value)
            {
                StampImage = window.ViewModel.SelectedProfileImage.Image;
                // The field is written directly because the ImageFileName setter, with the type
                // not yet Profile, would treat the ID as a file path and try to load it, so the
                // notification is raised by hand.
                imageFileName = window.ViewModel.SelectedProfileImage.FieldDefinitionID;
                RaisePropertyChanged(() => ImageFileName);
                StampImageType = StampImageType.Profile;
                // Runs last, once StampImage holds the chosen image.
                FixImageSize();
            }
        }

        /// <summary>
        /// The setter serves two-way option bindings: setting true when not already embedded opens
        /// the file dialog, and the type changes only if the user confirms, so a cancelled dialog
        /// leaves the getter false. Setting false does nothing; selecting the other option changes
        /// the type through its own setter.
        /// </summary>
        public bool IsEmbeddedImage
        {
            get
            {
                return stampImageType == StampImageType.Embedded;
            }
            set
            {
                if(value == true && stampImageType != StampImageType.Embedded)
                {
                    this.ChooseEmbeddedImage();
                }
            }
        }

        /// <summary>
        /// Same behaviour for the profile option, opening the profile picker instead.
        /// </summary>
        public bool IsProfileImage
        {
            get
            {
                return stampImageType == StampImageType.Profile;
            }
            set
            {
                if (value == true && stampImageType != StampImageType.Profile)
                {
                    this.ChooseProfileImage();
                }
            }
        }

        private bool isJalneTroDFMode;

        public bool IsJalneTroDFMode
        {
            get
            {
                return isJalneTroDFMode;
            }
            set
            {
                isJalneTroDFMode = value;
                RaisePropertyChanged(() => IsJalneTroDFMode);
            }
        }
    }
}
