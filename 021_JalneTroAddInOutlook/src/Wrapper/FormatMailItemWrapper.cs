/*
 * Connects the formatting controls on the ribbon of an Outlook mail editor to a
 * FormattingController that acts on the mail's Word document. RegisterCallback binds each pair of
 * control id and callback name to a private handler. Init swaps in a controller built from a
 * formatting part, and until then a controller with no part answers, so handlers check its Config
 * for null. After Loaded, a DispatcherTimer polls the mail's body format and invalidates the whole
 * ribbon when it changes, because most GetEnabled handlers depend on HTML or RTF format. The two
 * gallery selections are remembered in index fields and reported back through
 * GetSelectedItemIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Extends the signature wrapper with ribbon callbacks for headings, indentation, numbering,
    /// character formatting, custom styles and theme colors.
    /// </summary>
    internal class FormatMailItemWrapper : SignatureMailItemWrapper
    {
        #region Fields
        /// <summary>
        /// Constructed with the wrapper, but its interval and Tick handler are only set, and it is
        /// only started, in Loaded when a mail item exists. Close stops it.
        /// </summary>
        private readonly DispatcherTimer bodyFormatObserveTimer = new DispatcherTimer();
        /// <summary>
        /// Body format seen at the last check. Each tick compares the current format with it to
        /// detect a change.
        /// </summary>
        private OlBodyFormat bodyFormat;      
        /// <summary>
        /// Index of the numbering style gallery item clicked last. It starts at 0 and is stored on
        /// every click, even when applying the style then fails.
        /// </summary>
        private int selectedNumberingStyleIndex;
        /// <summary>
        /// Index of the numbering behavior gallery item clicked last. It is stored before it is
        /// checked against the list, so an out-of-range click is still remembered.
        /// </summary>
        private int selectedNumberingBehaviorIndex;
        #endregion
        #region Constructors
        public FormatMailItemWrapper(IMailItemContext context) : base(context) { }
        #endregion

        #region Overrides of WrapperBase
        protected override void Loaded()
        {
            // Base loading runs first. The polling below reads mailItem, so it is only set up when
            // a mail item is present.
            base.Loaded();

            if (mailItem != null)
            {
                // Seeds the cached format, so the first tick invalidates only after a real change
                // and not merely because the cache was empty.
                bodyFormat = mailItem.BodyFormat;
                // Polls four times a second. A DispatcherTimer ticks on the dispatcher of the
                // thread that created it, so the handler runs on that thread.
                bodyFormatObserveTimer.Interval = TimeSpan.FromMilliseconds(250);
                bodyFormatObserveTimer.Tick += TestBodyFormatChangeEvent;
                bodyFormatObserveTimer.Start();
            }
        }

        /// <summary>
        /// Reads the current body format and, when it differs from the cached one, stores it and
        /// invalidates the whole ribbon, so every GetEnabled callback that tests IsHtmlFormat or
        /// IsRtfFormat is asked again.
        /// </summary>
        private void TestBodyFormatChangeEvent(object sender, EventArgs e)
        {
            // A failing read is traced and swallowed, so the exception never leaves the timer
            // callback, the timer keeps running and the next tick tries again.
            try
            {
                OlBodyFormat format = mailItem.BodyFormat;

                if (this.bodyFormat != format)
                {
                    this.bodyFormat = format;
                    RibbonUi.Invalidate();
                }
            } catch (System.Exception ex)
            {
                System.Diagnostics.Trace.TraceError("TestBodyFormatChangeEvent Exception:" + ex.ToString());
            }
        }

        protected override void Close()
        {
            // The timer is stopped before base closing, so no later tick reads the mail item's
            // body format.
            bodyFormatObserveTimer.Stop();
            base.Close();
        }
        #endregion

        /// <summary>
        /// Each AddCallback maps a control id and a ribbon callback name to a handler. The same id
        /// can carry several callbacks, for example an action, an enabled state and a pressed
        /// state.
        /// </summary>
        public override void RegisterCallback(Invoker invoker)
        {
            invoker.Invoke().AddCallback("Standard", "OnAction", StandardAction);
            invoker.Invoke().AddCallback("Standard", "GetEnabled", IsStandardEnabled);
            invoker.Invoke().AddCallback("Headline1", "OnAction", Headline1Action);
            invoker.Invoke().AddCallback("Headline1", "GetPressed", IsHeadline1Selected);
            invoker.Invoke().AddCallback("Headline1", "GetEnabled", IsHeadline1Enabled);
            invoker.Invoke().AddCallback("Headline2", "OnAction", Headline2Action);
            invoker.Invoke().AddCallback("Headline2", "GetPressed", IsHeadline2Selected);
            invoker.Invoke().AddCallback("Headline2", "GetEnabled", IsHeadline2Enabled);
            invoker.Invoke().AddCallback("Headline3", "OnAction", Headline3Action);
            invoker.Invoke().AddCallback("Headline3", "GetPressed", IsHeadline3Selected);
            invoker.Invoke().AddCallback("Headline3", "GetEnabled", IsHeadline3Enabled);
            invoker.Invoke().AddCallback("Headline4", "OnAction", Headline4Action);
            invoker.Invoke().AddCallback("Headline4", "GetPressed", IsHeadline4Selected);
            invoker.Invoke().AddCallback("Headline4", "GetEnabled", IsHeadline4Enabled);

            invoker.Invoke().AddCallback("IncrementIndentation", "OnAction", IncrementIndentationAction);
            invoker.Invoke().AddCallback("IncrementIndentation", "GetEnabled", IsIncrementIndentationEnabled);
            invoker.Invoke().AddCallback("DecrementIndentation", "OnAction", DecrementIndentationAction);
            invoker.Invoke().AddCallback("DecrementIndentation", "GetEnabled", IsDecrementIndentationEnabled);

            // Galleries use GalleryOnAction together with item count, image, label and
            // selected-index getters, which the ribbon calls per item index.
            invoker.Invoke().AddCallback("NumberingStyle", "GalleryOnAction", NumberingStyleAction);
            invoker.Invoke().AddCallback("NumberingStyle", "GetEnabled", IsNumberingStyleEnabled);
            invoker.Invoke().AddCallback("NumberingStyle", "GetItemCount", NumberingStyleItemCount);
            invoker.Invoke().AddCallback("NumberingStyle", "GetItemImage", NumberingStyleItemImage);
            invoker.Invoke().AddCallback("NumberingStyle", "GetItemLabel", NumberingStyleItemLabel);
            invoker.Invoke().AddCallback("NumberingStyle", "GetSelectedItemIndex", NumberingStyleSelectedItemIndex);

            invoker.Invoke().AddCallback("NumberingBehavior", "GalleryOnAction", NumberingBehaviorAction);
            invoker.Invoke().AddCallback("NumberingBehavior", "GetEnabled", IsNumberingBehaviorEnabled);
            invoker.Invoke().AddCallback("NumberingBehavior", "GetItemCount", NumberingBehaviorItemCount);
            invoker.Invoke().AddCallback("NumberingBehavior", "GetItemImage", NumberingBehaviorItemImage);
            invoker.Invoke().AddCallback("NumberingBehavior", "GetItemLabel", NumberingBehaviorItemLabel);
            invoker.Invoke().AddCallback("NumberingBehavior", "GetSelectedItemIndex", NumberingBehaviorSelectedItemIndex);

            invoker.Invoke().AddCallback("BoldText", "OnAction", BoldTextAction);
            invoker.Invoke().AddCallback("BoldText", "GetEnabled", IsBoldTextEnabled);
            invoker.Invoke().AddCallback("ItalicText", "OnAction", ItalicTextAction);
            invoker.Invoke().AddCallback("ItalicText", "GetEnabled", IsItalicTextEnabled);
            invoker.Invoke().AddCallback("UnderlineText", "OnAction", UnderlineTextAction);
            invoker.Invoke().AddCallback("UnderlineText", "GetEnabled", IsUnderlineTextEnabled);

            // The menu content is generated at runtime. Its buttons all call back into the
            // "CustomStyles" handlers registered just below.
            invoker.Invoke().AddCallback("CustomStylesMenu", "GetContent", CustomStylesMenuContent);
            invoker.Invoke().AddCallback("CustomStylesMenu", "GetEnabled", IsCustomStylesEnabled);
            invoker.Invoke().AddCallback("CustomStyles", "OnAction", CustomStylesAction);
            invoker.Invoke().AddCallback("CustomStyles", "GetControlImage", CustomStylesImage);

            // The theme color gallery has no GetEnabled callback registered here, and
            // InvalidateFormatControls does not refresh it.
            invoker.Invoke().AddCallback("ThemeColorMenu", "GetItemCount", ThemeColorMenu_GetItemCount);
            invoker.Invoke().AddCallback("ThemeColorMenu", "GetItemImage", ThemeColorMenu_GetItemImage);
            invoker.Invoke().AddCallback("ThemeColorMenu", "GalleryOnAction", ThemeColorMenu_GalleryOnAction);
            invoker.Invoke().AddCallback("ThemeColorMenu", "GetItemSupertip", ThemeColorMenu_GetItemSupertip);
            invoker.Invoke().AddCallback("ThemeColorMenu", "GetSelectedIndex", ThemeColorMenu_GetSelectedIndex);

            // Base callbacks are registered after this class's own.
            base.RegisterCallback(invoker);
        }

        #region Init
        /// <summary>
        /// A null part is ignored and the current controller stays. Otherwise the controller is
        /// replaced, and every format control is invalidated so its state is read from the new
        /// configuration.
        /// </summary>
        protected internal void Init(JalneTroFormattingPart formattingPart)
        {
            if (formattingPart == null)
            {
                return;
            }

            formatCtrl = new FormattingController(formattingPart);
            InvalidateFormatControls();
        }
        #endregion

        #region Document Formatting

        /// <summary>
        /// Default controller built without a formatting part, so handlers have an object to call
        /// before Init. Its Config may be null, which is why several handlers test it.
        /// </summary>
        private FormattingController formatCtrl = new FormattingController(null);

        /// <summary>
        /// Refreshes the format controls so the ribbon asks again for their enabled, pressed and
        /// selected state. ThemeColorMenu is not among them.
        /// </summary>
        private void InvalidateFormatControls()
        {
            RibbonUi.InvalidateControl("Standard");
            RibbonUi.InvalidateControl("Headline1");
            RibbonUi.InvalidateControl("Headline2");
            RibbonUi.InvalidateControl("Headline3");
            RibbonUi.InvalidateControl("Headline4");

            RibbonUi.InvalidateControl("IncrementIndentation");
            RibbonUi.InvalidateControl("DecrementIndentation");

            RibbonUi.InvalidateControl("NumberingStyle");
            RibbonUi.InvalidateControl("NumberingBehavior");

            RibbonUi.InvalidateControl("BoldText");
            RibbonUi.InvalidateControl("ItalicText");
            RibbonUi.InvalidateControl("UnderlineText");

            RibbonUi.InvalidateControl("CustomStylesMenu");
            RibbonUi.InvalidateControl("CustomStyles");
        }

        #region IncrementIndentation
        /// <summary>
        /// Returns the controller's Indent result to the ribbon. Any exception is turned into
        /// false.
        /// </summary>
        private object IncrementIndentationAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                return formatCtrl.Indent(Document.WordDocument);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Both indentation buttons share IsIndentEnabled and, unlike the other format controls, do
        /// not check the body format.
        /// </summary>
        private object IsIncrementIndentationEnabled(RibbonFactoryActionArgs arg)
        {
            return formatCtrl.IsIndentEnabled();
        }
        #endregion

        #region DecrementIndentation
        /// <summary>
        /// Same pattern as indenting: the Outdent result is returned, and any exception becomes
        /// false.
        /// </summary>
        private object DecrementIndentationAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                return formatCtrl.Outdent(Document.WordDocument);
            }
            catch
            {
                return false;
            }
        }

        private object IsDecrementIndentationEnabled(RibbonFactoryActionArgs arg)
        {
            return formatCtrl.IsIndentEnabled();
        }
        #endregion

        #region NumberingStyle
        /// <summary>
        /// Maps the clicked gallery index to a style name from the configuration, turns the name
        /// into a ListStyleType and applies it to the Word document.
        /// </summary>
        private object NumberingStyleAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                this.selectedNumberingStyleIndex = arg.Parameter.Index;

                IEnumerable<string> styles = formatCtrl.Config.GetNumberingStyles();
                // ElementAtOrDefault yields null past the end. For example, with three configured
                // styles and index 5, style is null, no case matches, the default throws and the
                // catch returns null without applying anything.
                string style = styles.ElementAtOrDefault((int)arg.Parameter.Index);

                ListStyleType type;

                // Only these four names are understood. Any other configured name reaches the
                // default branch and is treated like a missing one.
                switch (style)
                {
                    case "Numeric":
                        type = ListStyleType.Numeric;
                        break;
                    case "Alphabetic":
                        type = ListStyleType.Alphabetic;
                        break;
                    case "Bullet":
                        type = ListStyleType.Bullet;
                        break;
                    case "Line":
                        type = ListStyleType.Line;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                formatCtrl.ApplyListStyle(Document.WordDocument, type);

                // Invalidation makes the ribbon ask again for the selected item index, which now
                // returns the stored index.
                RibbonUi.InvalidateControl("NumberingStyle");
            }
            catch
            {
                // Errors are swallowed, and both the failing and the successful path return null.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Enabled only for HTML or RTF bodies, when a configuration exists and it lists at least
        /// one numbering style.
        /// </summary>
        private object IsNumberingStyleEnabled(RibbonFactoryActionArgs arg)
        {
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.Config != null
                   && formatCtrl.Config.GetNumberingStyles().Any();
        }

        /// <summary>
        /// The gallery has no items when there is no configuration.
        /// </summary>
        private object NumberingStyleItemCount(RibbonFactoryActionArgs arg)
        {
            return formatCtrl.Config != null ? formatCtrl.Config.GetNumberingStyles().Count() : 0;
        }

        /// <summary>
        /// Without a configuration the numeric image is used. An index past the list gives null,
        /// and an unknown style name falls back to the numeric image.
        /// </summary>
        private object NumberingStyleItemImage(RibbonFactoryActionArgs arg)
        {
            if (formatCtrl.Config == null)
            {
                return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleNumericImage);
            }

            IEnumerable<string> styles = formatCtrl.Config.GetNumberingStyles();
            string style = styles.ElementAtOrDefault((int)arg.Parameter.Index);

            if (string.IsNullOrEmpty(style))
            {
                return null;
            }

            switch (style)
            {
                case "Numeric":
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleNumericImage);
                case "Alphabetic":
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleAlphabeticImage);
                case "Bullet":
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleBulletImage);
                case "Line":
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleLineImage);
                default:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleNumericImage);
            }
        }

        /// <summary>
        /// No label is given for any numbering style item.
        /// </summary>
        private object NumberingStyleItemLabel(RibbonFactoryActionArgs arg)
        {
            return null;
        }

        /// <summary>
        /// The stored index is reported only when the parameter and its Internal value are both
        /// present. Otherwise item 0 is reported as selected.
        /// </summary>
        private object NumberingStyleSelectedItemIndex(RibbonFactoryActionArgs arg)
        {
            return (arg.Parameter != null && arg.Parameter.Internal != null)
                       ? this.selectedNumberingStyleIndex
                       : 0;
        }
        #endregion

        #region NumberingBehavior
        /// <summary>
        /// Stores the index, looks up the behavior at that position in the configuration and runs
        /// the matching controller operation on the Word document.
        /// </summary>
        private object NumberingBehaviorAction(RibbonFactoryActionArgs arg)
        {
            this.selectedNumberingBehaviorIndex = arg.Parameter.Index;

            var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();

            // Out-of-range clicks do nothing. For example, with two behaviors, index 2 returns
            // null before any behavior is read.
            if (selectedNumberingBehaviorIndex >= behaviors.Count)
            {
                return null;
            }

            var behavior = behaviors[selectedNumberingBehaviorIndex];

            // Each NumberingBehaviors value maps to exactly one controller method. A value outside
            // these six throws ArgumentOutOfRangeException.
            switch (behavior)
            {
                case NumberingBehaviors.Increment:
                    formatCtrl.IncNumber(Document.WordDocument);
                    break;
                case NumberingBehaviors.Decrement:
                    formatCtrl.DecNumber(Document.WordDocument);
                    break;
                case NumberingBehaviors.RestartMain:
                    formatCtrl.RestartMainNumber(Document.WordDocument);
                    break;
                case NumberingBehaviors.RestartSub:
                    formatCtrl.RestartSubNumber(Document.WordDocument);
                    break;
                case NumberingBehaviors.ResetChapter:
                    formatCtrl.ResetChapter(Document.WordDocument);
                    break;
                case NumberingBehaviors.ResetList:
                    formatCtrl.ResetList(Document.WordDocument);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Invalidation makes the gallery ask again for its selected index after the behavior
            // has been applied.
            RibbonUi.InvalidateControl("NumberingBehavior");

            return null;
        }

        /// <summary>
        /// Same rule as the numbering style gallery, but it checks the configured behaviors instead
        /// of the styles.
        /// </summary>
        private object IsNumberingBehaviorEnabled(RibbonFactoryActionArgs arg)
        {
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.Config != null
                   && formatCtrl.Config.GetNumberingBehaviors().Any();
        }

        /// <summary>
        /// The gallery has no items when there is no configuration.
        /// </summary>
        private object NumberingBehaviorItemCount(RibbonFactoryActionArgs arg)
        {
            return formatCtrl.Config == null ? 0 : formatCtrl.Config.GetNumberingBehaviors().Count();
        }

        /// <summary>
        /// Picks the image for the behavior at the given index by indexing the list directly. A
        /// value not handled below falls back to the increment image.
        /// </summary>
        private object NumberingBehaviorItemImage(RibbonFactoryActionArgs arg)
        {
            if (formatCtrl.Config == null)
            {
                return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
            }

            var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();

            switch (behaviors[(int)arg.Parameter.Index])
            {
                case NumberingBehaviors.Increment:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
                case NumberingBehaviors.Decrement:
                    return
                        ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorDecrementImage);
                case NumberingBehaviors.RestartMain:
                    return
                        ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartMainImage);
                case NumberingBehaviors.RestartSub:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartSubImage);
                case NumberingBehaviors.ResetChapter:
                    return
                        ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetChapterImage);
                case NumberingBehaviors.ResetList:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetListImage);
                default:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
            }
        }

        /// <summary>
        /// Maps the behavior at the given index to its resource text. A value not handled below
        /// yields an empty label.
        /// </summary>
        private object NumberingBehaviorItemLabel(RibbonFactoryActionArgs arg)
        {
            if (formatCtrl.Config == null)
            {
                return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
            }

            var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();

            switch (behaviors[(int)arg.Parameter.Index])
            {
                case NumberingBehaviors.Increment:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorsIncrement;
                case NumberingBehaviors.Decrement:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorDecrement;
                case NumberingBehaviors.RestartMain:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartMain;
                case NumberingBehaviors.RestartSub:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartSub;
                case NumberingBehaviors.ResetChapter:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetChapter;
                case NumberingBehaviors.ResetList:
                    return JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetList;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reports the stored behavior index under the same rule as the numbering style gallery,
        /// and 0 otherwise.
        /// </summary>
        private object NumberingBehaviorSelectedItemIndex(RibbonFactoryActionArgs arg)
        {
            return (arg.Parameter != null && arg.Parameter.Internal != null)
                       ? this.selectedNumberingBehaviorIndex
                       : 0;
        }
        #endregion

        #region ThemeColorMenu
        /// <summary>
        /// Reads the theme color of the font in the current Word selection. A color that is not a
        /// theme color gives -1. Any other color is converted to an Office scheme index and then to
        /// a gallery position by the helper.
        /// </summary>
        private object ThemeColorMenu_GetSelectedIndex(RibbonFactoryActionArgs arg)
        {
            WdThemeColorIndex schema = Document.WordDocument.Application.Selection.Font.TextColor.ObjectThemeColor;

            if (schema == WdThemeColorIndex.wdNotThemeColor)
            {
                return -1;
            }

            return AddInThemeHelper.GetThemeColorSchmeIndex(schema.ToMsoThemeColorSchemeIndex());
        }

        /// <summary>
        /// The tooltip is the resource string of the scheme index that the helper derives from the
        /// gallery item.
        /// </summary>
        private object ThemeColorMenu_GetItemSupertip(RibbonFactoryActionArgs arg)
        {
            return AddInThemeHelper.GetThemeColorSchmeIndex(arg).GetResourceString();
        }

        /// <summary>
        /// Turns the clicked item into an Office scheme index, converts it to Word's theme color
        /// index and applies it through the static SetColor.
        /// </summary>
        private object ThemeColorMenu_GalleryOnAction(RibbonFactoryActionArgs arg)
        {
            MsoThemeColorSchemeIndex schemeIndex = AddInThemeHelper.GetThemeColorSchmeIndex(arg);

            FormattingController.SetColor(
             Document.WordDocument,
             schemeIndex.ToWdThemeColorIndex());

            return null;
        }

        /// <summary>
        /// Looks up the document theme's color for the item's scheme index, converts Word's RGB
        /// value to ARGB and renders a swatch image with the helper instance.
        /// </summary>
        private object ThemeColorMenu_GetItemImage(RibbonFactoryActionArgs arg)
        {
            MsoThemeColorSchemeIndex schemeIndex = AddInThemeHelper.GetThemeColorSchmeIndex(arg);
            var themeColor = Document.WordDocument.DocumentTheme.ThemeColorScheme.Colors(schemeIndex);
            return ImageConverter.Convert(_addinColorHelper.GetColorImage(AddInThemeHelper.WordRGBToARGB(themeColor.RGB)));
        }

        /// <summary>
        /// One gallery item per value defined in MsoThemeColorSchemeIndex.
        /// </summary>
        private object ThemeColorMenu_GetItemCount(RibbonFactoryActionArgs arg)
        {
            var schemeIndexList = Enum.GetValues(typeof(MsoThemeColorSchemeIndex));
            return schemeIndexList.Length;
        }
        #endregion

        #region CustomStyles

        /// <summary>
        /// Helper instance used only to draw the theme color swatches. The other theme operations
        /// use static helper members.
        /// </summary>
        private readonly AddInThemeHelper _addinColorHelper = new AddInThemeHelper();


        /// <summary>
        /// Builds the dynamic menu XML. The helper adds theme font entries first, starting at
        /// counter 0, and its returned count seeds the counter for the style buttons, so ids do not
        /// repeat. For example, if it returns 2, the first style button is CustomStyles-2 and the
        /// next is CustomStyles-3. Styles are chosen by the UI culture's LCID.
        /// </summary>
        private object CustomStylesMenuContent(RibbonFactoryActionArgs arg)
        {
            IEnumerable<CategoryCustomStyleConfig> configs = formatCtrl.Config.GetCustomStyles(Thread.CurrentThread.CurrentUICulture.LCID);

            List<CategoryCustomStyleConfig> configurations = configs.ToList();
            StringBuilder sb = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">");

            var itemCount = AddInThemeHelper.AddThemeFontsToCustomStyleMenu(Document.WordDocument, sb, 0);

            foreach (var customStyleCategory in configurations)
            {
                // One titled separator per category. The category title is XML-escaped, and the
                // buttons follow in configured order.
                sb.AppendFormat("<menuSeparator id=\"{0}\" title=\"{1}\"/>", customStyleCategory.Id, System.Security.SecurityElement.Escape(customStyleCategory.Title));
                foreach (var customStyle in customStyleCategory.CustomStyleConfig)
                {
                    // Every button shares the "CustomStyles" callbacks and is told apart only by
                    // its tag. "customStyle:" marks a configured style, while theme-font entries
                    // carry "themeFont". The title is escaped for the XML, so it is
                    // used as label, supertip and screentip exactly as configured.
                    sb.AppendFormat("<button id=\"CustomStyles-{0}\" label=\"{1}\" onAction=\"OnAction\" getImage=\"GetControlImage\" supertip=\"{1}\" screentip=\"{1}\" tag=\"{2}\"/>", itemCount++, System.Security.SecurityElement.Escape(customStyle.Title), "customStyle:" + customStyle.Style);
                }
            }

            // The menu element is closed only after all categories have been written, so the
            // returned string is one complete menu element.
            sb.Append("</menu>");

            return sb.ToString();
        }

        /// <summary>
        /// Splits the button's tag into a type and a value. Theme font entries always show the
        /// paragraph image. For configured styles, the controller reports the style type.
        /// ParagraphOnly and Linked reuse the list image, and unhandled types give no image.
        /// </summary>
        private object CustomStylesImage(RibbonFactoryActionArgs arg)
        {
            (var tagType, var itemTagPart) = AddInThemeHelper.GetCustomStyleTagParts(arg.Tag);
            WdStyleType styleType;
            if (tagType == "themeFont")
            {
                styleType = WdStyleType.wdStyleTypeParagraph;
            }
            else
            {
                styleType = formatCtrl.GetImageByStyle(Document.WordDocument, itemTagPart);
            }

            switch (styleType)
            {
                case WdStyleType.wdStyleTypeParagraph:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeParagraphImage);
                case WdStyleType.wdStyleTypeCharacter:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeCharacterImage);
                case WdStyleType.wdStyleTypeTable:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeTableImage);
                case WdStyleType.wdStyleTypeList:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
                case WdStyleType.wdStyleTypeParagraphOnly:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
                case WdStyleType.wdStyleTypeLinked:
                    return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Theme font entries apply a font by name through the static SetFont. Any other tag type
        /// is treated as a configured style and applied by the controller.
        /// </summary>
        private object CustomStylesAction(RibbonFactoryActionArgs arg)
        {
            (var tagType, var itemTagPart) = AddInThemeHelper.GetCustomStyleTagParts(arg.Tag);
            if (tagType == "themeFont")
            {
                FormattingController.SetFont(
                 Document.WordDocument,
                 itemTagPart);
            }
            else
            {
                formatCtrl.SetCustomStyle(
                 Document.WordDocument,
                 itemTagPart);
            }

            return null;
        }

        /// <summary>
        /// Unlike the other format controls, custom styles are enabled only for HTML bodies, not
        /// RTF. They also need a configuration that returns styles for the current UI culture.
        /// </summary>
        private object IsCustomStylesEnabled(RibbonFactoryActionArgs arg)
        {
            return IsHtmlFormat()
                   && formatCtrl.Config != null
                   && formatCtrl.Config.GetCustomStyles(Thread.CurrentThread.CurrentUICulture.LCID).Any();
        }

        #endregion

        #region TextStyles

        // IsHeadline4 Controls

        private object IsHeadline4Selected(RibbonFactoryActionArgs arg)
        {
            // The pressed state comes from whether the selection in the Word document is at
            // heading level 4.
            return formatCtrl.IsHeading(
                Document.WordDocument,
                4);
        }

        private object IsHeadline4Enabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows level 4.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsHeadingEnabled(4);
        }

        private object Headline4Action(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Applies heading level 4 and returns the controller's result. Any exception
                // becomes false.
                return formatCtrl.Heading(Document.WordDocument, 4);
            }
            catch
            {
                return false;
            }
        }

        // IsHeadline3 Controls

        private object IsHeadline3Selected(RibbonFactoryActionArgs arg)
        {
            // The pressed state comes from whether the selection in the Word document is at
            // heading level 3.
            return formatCtrl.IsHeading(
                Document.WordDocument,
                3);
        }

        private object IsHeadline3Enabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows level 3.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsHeadingEnabled(3);
        }

        private object Headline3Action(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Applies heading level 3. Failures become false.
                return formatCtrl.Heading(Document.WordDocument, 3);
            }
            catch
            {
                return false;
            }
        }

        // IsHeadline2 Controls

        private object IsHeadline2Selected(RibbonFactoryActionArgs arg)
        {
            // The pressed state comes from whether the selection in the Word document is at
            // heading level 2.
            return formatCtrl.IsHeading(
                Document.WordDocument,
                2);
        }

        private object IsHeadline2Enabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows level 2.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsHeadingEnabled(2);
        }

        private object Headline2Action(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Applies heading level 2. Failures become false.
                return formatCtrl.Heading(Document.WordDocument, 2);
            }
            catch
            {
                return false;
            }
        }

        // IsHeadline1 Controls

        private object IsHeadline1Selected(RibbonFactoryActionArgs arg)
        {
            // The pressed state comes from whether the selection in the Word document is at
            // heading level 1.
            return formatCtrl.IsHeading(Document.WordDocument, 1);
        }

        private object IsHeadline1Enabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows level 1.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsHeadingEnabled(1);
        }

        private object Headline1Action(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Applies heading level 1. Failures become false.
                return formatCtrl.Heading(Document.WordDocument, 1);
            }
            catch
            {
                return false;
            }
        }

        // IsStandard Controls

        private object StandardAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Standard formatting is applied only when CanStandard allows it. Otherwise, and
                // on any exception, null is returned, not false as in the other actions.
                if (formatCtrl.CanStandard())
                {
                    return formatCtrl.Standard(Document.WordDocument);
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        private object IsStandardEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller reports standard formatting as
            // enabled.
            return (IsHtmlFormat() || IsRtfFormat())
                && formatCtrl.IsStandardEnabled();
        }

        #endregion

        #region BoldText

        private object BoldTextAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Returns the controller's Bold result. Any exception becomes false.
                return formatCtrl.Bold(Document.WordDocument);
            }
            catch
            {
                return false;
            }
        }

        private object IsBoldTextEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows bold.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsBoldEnabled();
        }

        #endregion

        #region ItalicText

        private object ItalicTextAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Returns the controller's Italic result. Any exception becomes false.
                return formatCtrl.Italic(Document.WordDocument);
            }
            catch
            {
                return false;
            }
        }

        private object IsItalicTextEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows italic.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsItalicEnabled();
        }

        #endregion

        #region UnderlineText

        private object UnderlineTextAction(RibbonFactoryActionArgs arg)
        {
            try
            {
                // Returns the controller's Underline result. Any exception becomes false.
                return formatCtrl.Underline(Document.WordDocument);
            }
            catch
            {
                return false;
            }
        }

        private object IsUnderlineTextEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled for HTML or RTF bodies when the controller allows underline.
            return (IsHtmlFormat() || IsRtfFormat())
                   && formatCtrl.IsUnderlineEnabled();
        }

        #endregion

        #endregion
    }
}
