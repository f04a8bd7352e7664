/*
 * Ribbon callbacks for the Word document wrapper: each one takes RibbonFactoryActionArgs and
 * returns an object that the ribbon reads as a label, image, enabled or pressed state, menu XML or
 * action result. The formatting buttons (bold, italic, underline, headings 1 to 4, standard and
 * custom styles) forward to the shared formatCtrl controller against Document.WordDocument, and
 * most of their enabled callbacks also require that the document is not protected. The custom
 * style menu is built as dynamic XML whose button tags carry a category and a style name, and the
 * image and action callbacks split these back apart. Shape toggles, color mode cycling and the XPS
 * preview all run in the same order: InitDocumentProtectionSettings, then Unprotect, then the
 * change, then RestoreProtectionAndResumeTracking in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Helper;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.AddIn.Word
{
	public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
	{
		/// <summary>
		/// Reports the stored numbering behavior index only when the ribbon parameter is marked
		/// Internal; otherwise the first item (0) is shown as selected.
		/// </summary>
		private object NumberingBehaviorSelectedItemIndex(RibbonFactoryActionArgs arg)
		{
			return (arg.Parameter != null && arg.Parameter.Internal) ? selectedNumberingBehaviorIndex : 0;
		}

		private object BoldTextAction(RibbonFactoryActionArgs arg) => BoldTextAction();
		/// <summary>
		/// The ribbon overload above boxes this controller result; the bool form lets the action be
		/// called directly from code.
		/// </summary>
		private bool BoldTextAction()
		{
			return formatCtrl.Bold(Document.WordDocument);
		}

		private object IsBoldTextEnabled(RibbonFactoryActionArgs arg)
		{
				return formatCtrl.IsBoldEnabled() && !IsProtected();
		}


		private object ItalicTextAction(RibbonFactoryActionArgs arg) => ItalicTextAction();

		private bool ItalicTextAction()
		{
			return formatCtrl.Italic(Document.WordDocument);
		}
		
		private object IsItalicTextEnabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsItalicEnabled() && !IsProtected();
		}

		private object UnderlineTextAction(RibbonFactoryActionArgs arg) => UnderlineTextAction();

		private bool UnderlineTextAction()
		{
			return formatCtrl.Underline(Document.WordDocument);
		}

		private object IsUnderlineTextEnabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsUnderlineEnabled() && !IsProtected();
		}

		/// <summary>
		/// Builds the dynamic menu XML: theme font buttons come first, then one separator per
		/// custom style category, followed by that category's style buttons.
		/// </summary>
		private object CustomStylesMenuContent(RibbonFactoryActionArgs arg)
		{
			var categories = formatCtrl.Config.GetCustomStyles(Thread.CurrentThread.CurrentUICulture.LCID).ToList();
			var customUiContent = new StringBuilder(@"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui"">");
			int imgIndex = 0;
			// The index returned by the theme font step continues the numbering, so custom style
			// button ids stay unique after the theme font buttons. For example, a returned value
			// of 3 makes the first style button CustomStyles-3.
			imgIndex = AddInThemeHelper.AddThemeFontsToCustomStyleMenu(Document.WordDocument, customUiContent, imgIndex);

			if (formatCtrl.Config != null)
			{

				foreach (var category in categories)
				{
					// Titles are escaped for the XML, so quotes or angle brackets in them keep the
					// menu XML valid.
					customUiContent.AppendFormat(@"<menuSeparator id=""{0}"" title=""{1}""/>", category.Id, System.Security.SecurityElement.Escape(category.Title));

					foreach (var style in category.CustomStyleConfig.ToList())
					{
						// The tag is "customStyle:" plus the style name; GetCustomStyleTagParts
						// later splits it so CustomStylesImage and CustomStylesAction can tell
						// these entries apart from theme font entries.
						customUiContent.AppendFormat(@"<button id=""CustomStyles-{0}"" label=""{1}"" onAction=""OnAction"" getImage=""GetControlImage"" screentip=""{1}"" tag=""{2}""/>",
							imgIndex++,
							System.Security.SecurityElement.Escape(style.Title),
							"customStyle:"+ style.Style
						);
					}
				}
			}

			customUiContent.Append(@"</menu>");
			return customUiContent.ToString();

		}

		/// <summary>
		/// Picks the icon from the style's Word type. Theme font entries always get the paragraph
		/// icon without a document lookup.
		/// </summary>
		private object CustomStylesImage(RibbonFactoryActionArgs arg)
		{
			var (category, styleName) = AddInThemeHelper.GetCustomStyleTagParts(arg.Tag);
			var type = category == "themeFont" ? WdStyleType.wdStyleTypeParagraph : formatCtrl.GetImageByStyle(Document.WordDocument, styleName);

			switch (type)
			{
				case WdStyleType.wdStyleTypeParagraph:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeParagraphImage);	
				case WdStyleType.wdStyleTypeCharacter:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeCharacterImage);
				case WdStyleType.wdStyleTypeTable:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeTableImage);
				case WdStyleType.wdStyleTypeList:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
				// ParagraphOnly and Linked styles reuse the list icon. Any other type returns
				// null, so the button shows no image.
				case WdStyleType.wdStyleTypeParagraphOnly:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
				case WdStyleType.wdStyleTypeLinked:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.StyleTypeListImage);
				default:
					return null;
			}
		}
		private object CustomStylesAction(RibbonFactoryActionArgs arg)
		{
			var (category, styleName) = AddInThemeHelper.GetCustomStyleTagParts(arg.Tag);

			// A "themeFont" tag applies a font through the static controller method; every other
			// category is applied as a named custom style.
			if (category == "themeFont")
			{
				FormattingController.SetFont(Document.WordDocument, styleName);
			}
			else
			{
				formatCtrl.SetCustomStyle(Document.WordDocument, styleName);
			}

			return null;
		}

		/// <summary>
		/// Uses the same UI culture LCID lookup as CustomStylesMenuContent, so the menu is enabled
		/// only when it would list at least one category.
		/// </summary>
		private object IsCustomStylesEnabled(RibbonFactoryActionArgs arg)
		{
			return !IsProtected() && formatCtrl.Config != null && formatCtrl.Config.GetCustomStyles(Thread.CurrentThread.CurrentUICulture.LCID).ToList().Any();
		}

		

		/// <summary>
		/// Reports the pressed state of the heading 4 toggle. Unlike the enabled check, it does not
		/// look at protection.
		/// </summary>
		private object IsHeadline4Selected(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeading(Document.WordDocument, 4);
		}

		private object IsHeadline4Enabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeadingEnabled(4) && !IsProtected();
		}

		private object Headline4Action(RibbonFactoryActionArgs arg) => Headline4Action();

		private bool Headline4Action()
		{
			return formatCtrl.Heading(Document.WordDocument, 4);
		}

		private object IsHeadline3Selected(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeading(Document.WordDocument, 3);
		}

		private object IsHeadline3Enabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeadingEnabled(3) && !IsProtected();
		}

		private object Headline3Action(RibbonFactoryActionArgs arg) => Headline3Action();

		private bool Headline3Action()
		{
			return formatCtrl.Heading(Document.WordDocument, 3);
		}

		private object IsHeadline2Selected(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeading(Document.WordDocument, 2);
		}

		private object IsHeadline2Enabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeadingEnabled(2) && !IsProtected();
		}

		private object Headline2Action(RibbonFactoryActionArgs arg) => Headline2Action();

		private bool Headline2Action()
		{
			return formatCtrl.Heading(Document.WordDocument, 2);
		}

		private object IsHeadline1Selected(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeading(Document.WordDocument, 1);
		}

		private object IsHeadline1Enabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsHeadingEnabled(1) && !IsProtected();
		}

		private object Headline1Action(RibbonFactoryActionArgs arg) => Headline1Action();

		private bool Headline1Action()
		{
			return formatCtrl.Heading(Document.WordDocument, 1);
		}

		private object StandardAction(RibbonFactoryActionArgs arg) => StandardAction();

		private object IsStandardEnabled(RibbonFactoryActionArgs arg)
		{
			return formatCtrl.IsStandardEnabled() && !IsProtected();
		}



		/// <summary>
		/// Returns null without calling Standard when the controller reports that standard
		/// formatting cannot be applied; otherwise it returns the controller's result.
		/// </summary>
		private object StandardAction()
		{
			if (formatCtrl.CanStandard())
				return formatCtrl.Standard(Document.WordDocument);
			else
				return null;
		}

		/// <summary>
		/// The ###...### titles identify the shapes that shapeStateHolder manages. Enabled, visible
		/// and toggle calls for each shape only forward that title.
		/// </summary>
		private object IsCampaignEnabled(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeEnabled("###Campaign###");
		}

		private object IsCampaignVisible(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeVisible("###Campaign###");
		}

		private object ToggleCampaign(RibbonFactoryActionArgs arg)
		{
			ToggleShape("###Campaign###");
			return null;
		}

		/// <summary>
		/// Enabled only when the "Themes" document function is assigned and the client service
		/// reports modes other than plain Color. The proxy is disposed once the query returns.
		/// </summary>
		private object IsColorModeEnabled(RibbonFactoryActionArgs arg)
		{
			if (IsDocumentFunctionAssigned("Themes"))
			{
				using (var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
				{
					// With no profiles loaded or none selected, Guid.Empty is sent as the profile
					// id. A missing template tree sends creation mode 0.
					var selectedProfileId = ((profiles != null) && (SelectedProfileIndex >= 0)) ? profiles[SelectedProfileIndex].Id : Guid.Empty;

					var templatePart = Document.GetJalneTroDocumentPart();

					var availableModes = client.Service.GetAvailableColorModes(TemplateIds.Create(templatePart.TemplateId, templatePart.InternalTemplateId), selectedProfileId, templatePart.TemplateTree?.CreationMode ?? 0);
					// The button is offered unless the service returns Normal alone. A combination
					// of several flags enables it, since the toggle cycles through each of them.
					return (availableModes != DocumentColorMode.Color);
				}
			}

			return false;
		}

		/// <summary>
		/// Any mode other than GrayScale or BlackWhite, including a combination of flags, is
		/// labelled as Color.
		/// </summary>
		private object GetColorModeLabel(RibbonFactoryActionArgs arg)
		{
			DocumentColorMode colorMode = Document.GetJalneTroDocumentPart().ColorMode;
			switch (colorMode)
			{
				case DocumentColorMode.GrayScale:
					return JalneTro.AddIn.Shared.Resource.ColorModeGrayScale;
				case DocumentColorMode.BlackWhite:
					return JalneTro.AddIn.Shared.Resource.ColorModeBlackWhite;
				default:
					return JalneTro.AddIn.Shared.Resource.ColorModeColor;
			}
		}

		/// <summary>
		/// Moves the document to the next available color mode, stores it in the document part,
		/// then re-runs the Themes command. Nothing happens if Unprotect fails.
		/// </summary>
		private object ToggleColorMode(RibbonFactoryActionArgs arg)
		{
			InitDocumentProtectionSettings();
			if (Unprotect(true, true, true))
			{
				try
				{
					JalneTroDocumentPart documentPart = Document.GetJalneTroDocumentPart();
					int availableModes;
					using (var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
					{
						var selectedProfileId = (profiles != null && SelectedProfileIndex >= 0) ? profiles[SelectedProfileIndex].Id : Guid.Empty;
						availableModes = (int)client.Service.GetAvailableColorModes(TemplateIds.Create(documentPart.TemplateId, documentPart.InternalTemplateId), selectedProfileId, documentPart.TemplateTree?.CreationMode ?? 0);
					}
					// The next mode is found by shifting the current flag one bit up and
					// continuing to shift while that flag is not in the available set. The search
					// moves only upward, so a lower mode is reached only through the wrap to Color
					// below.
					DocumentColorMode nextCandidate = (DocumentColorMode)((int)documentPart.ColorMode << 1);
					while (((int)nextCandidate & availableModes) != (int)nextCandidate && nextCandidate <= DocumentColorMode.BlackWhite)
						nextCandidate = (DocumentColorMode)((int)nextCandidate << 1);
					// Once the shift passes BlackWhite, the mode wraps to Color whether or not the
					// service listed Color, so repeated toggles cycle back to the start.
					if (nextCandidate > DocumentColorMode.BlackWhite)
						nextCandidate = DocumentColorMode.Color;
					documentPart.ColorMode = nextCandidate;
					Document.SetJalneTroDocumentPart(documentPart);
					// Invalidating "ColorMode" makes the ribbon call GetColorModeLabel again for
					// the new label.
					RibbonUi.InvalidateControl("ColorMode");
				}
				finally
				{
					RestoreProtectionAndResumeTracking();
				}

				// The Themes command is sent after protection has been restored, with this wrapper
				// as the callback target, so the theme is reapplied for the newly stored color
				// mode.
				var serviceProxy = new JalneTroClientServiceProxy(this);
				var callbackArgs = new DocumentFunctionArgs();
				SetDocumentFunctionArgs(callbackArgs, false);
				callbackArgs.Commands = new[] { "Themes" };
				serviceProxy.CommandDelegate(callbackArgs);
			}

			return null;
		}

		private object IsVectorSignatureEnabled(RibbonFactoryActionArgs arg)
		{
			// Besides the shape holder's state, the vector signature also needs a selected
			// profile.
			return shapeStateHolder.IsShapeEnabled("###VectorSignature###") && selectedProfileIndex >= 0;
		}

		private object IsVectorSignatureVisible(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeVisible("###VectorSignature###");
		}

		private object ToggleVectorSignature(RibbonFactoryActionArgs arg)
		{
			ToggleShape("###VectorSignature###");
			return null;
		}

		private object IsDraftModeVisible(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeVisible("###DraftMode###");
		}

		private object IsDraftModeEnabled(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeEnabled("###DraftMode###");
		}

		private object ToggleDraftMode(RibbonFactoryActionArgs arg)
		{
			ToggleShape("###DraftMode###");
			return null;
		}

		private object IsStamperEnabled(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeEnabled("###FaxStamper###");
		}

		private object IsStamperVisible(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeVisible("###FaxStamper###");
		}

		private object ToggleStamper(RibbonFactoryActionArgs arg)
		{
			ToggleShape("###FaxStamper###");
			return null;
		}

		private object IsLogoEnabled(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeEnabled("###Logo###");
		}

		private object IsLogoVisible(RibbonFactoryActionArgs arg)
		{
			return shapeStateHolder.IsShapeVisible("###Logo###");
		}

		private object ToggleLogo(RibbonFactoryActionArgs arg)
		{
			ToggleShape("###Logo###");
			return null;
		}

		/// <summary>
		/// Switches to print view for the toggle with screen updating off. The view is read before
		/// unprotecting, so it can be restored afterwards.
		/// </summary>
		private void ToggleShape(string shapeTitle)
		{
			InitDocumentProtectionSettings();
			var originalView = JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type;

			if (Unprotect(true, true, true))
			{
				try
				{
					ScreenUpdating = false;
					JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type = WdViewType.wdPrintView;
					shapeStateHolder.Toggle(shapeTitle);
				}
				finally
				{
					// The window is first set to a view that differs from the original (Web if it
					// was Normal, otherwise Normal), so the next assignment is always a real
					// change back to the original view.
					JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type = (originalView == WdViewType.wdNormalView) ? WdViewType.wdWebView : WdViewType.wdNormalView;
					JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type = originalView;
					ScreenUpdating = true;
					// Protection is restored last, after the view and screen updating are back.
					RestoreProtectionAndResumeTracking();

				}
			}
		}

		/// <summary>
		/// Matches the function name with ordinal, case-sensitive string equality and traces every
		/// lookup together with its result.
		/// </summary>
		private bool IsDocumentFunctionAssigned(string functionName)
		{
			bool result = documentFunctionsEnabled.Any(func => func.Name == functionName);
			Trace.TraceInformation("IsDocumentFunctionAssigned called for '{0}': {1}", functionName, result);
			return result;
		}

		/// <summary>
		/// Exports only page 1 of the document content as XPS, optimized for screen and without
		/// bookmarks, to the temporary templating folder. The file is named after the template
		/// part's InternalTemplateId.
		/// </summary>
		private object SaveDocumentPreview(RibbonFactoryActionArgs arg)
		{
			InitDocumentProtectionSettings();

			if (Unprotect(true, true, true))
			{
				try
				{
					JalneTroDocumentPart documentPart = Document.GetJalneTroDocumentPart();
					Document.WordDocument.ExportAsFixedFormat(
						Path.Combine(JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(), documentPart.InternalTemplateId + ".xps"),
						WdExportFormat.wdExportFormatXPS, false, WdExportOptimizeFor.wdExportOptimizeForOnScreen,
						WdExportRange.wdExportFromTo, 1, 1, WdExportItem.wdExportDocumentContent, false, true,
						WdExportCreateBookmarks.wdExportCreateNoBookmarks, false, true, false, Type.Missing);
				}
				finally
				{
					RestoreProtectionAndResumeTracking();
				}
			}

			return null;
		}

		/// <summary>
		/// A null sub-template list counts as zero items, so the ribbon gallery shows nothing
		/// instead of failing.
		/// </summary>
		private object SubTemplateItemCount(RibbonFactoryActionArgs arg)
		{
			if (assignedSubTemplates == null)
				return 0;
			else
				return assignedSubTemplates.Count;
		}
	}
}
