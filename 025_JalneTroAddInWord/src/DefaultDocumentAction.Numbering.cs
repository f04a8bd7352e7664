/*
 * Ribbon callbacks for the indentation buttons and for two galleries: numbering styles and
 * numbering behaviors. Each gallery has an action plus enabled, count, image, label and selection
 * callbacks, and all of them read the same list from formatCtrl.Config. A chosen position is
 * looked up in that list and turned into an edit of Document.WordDocument through formatCtrl. The
 * two actions store the clicked position in selectedNumberingStyleIndex and
 * selectedNumberingBehaviorIndex. Every enabled callback returns false while IsProtected() reports
 * true.
 */
using System;
using System.Linq;
using NetOffice.OfficeApi;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Word;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Resource = JalneTro.AddIn.Shared.Resource;

namespace JalneTro.AddIn.Word
{
	public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
	{
		/// <summary>
		/// Returns the boolean from formatCtrl.Indent, boxed as the callback's object result.
		/// </summary>
		private object IncrementIndentationAction(RibbonFactoryActionArgs arg) {
			return IndentAction();
		}

		private bool IndentAction() {
			return formatCtrl.Indent(Document.WordDocument);
		}

		/// <summary>
		/// Both conditions must hold: formatCtrl must allow indenting and the document must not be
		/// protected.
		/// </summary>
		private object IsIncrementIndentationEnabled(RibbonFactoryActionArgs arg) {
			return formatCtrl.IsIndentEnabled() && !IsProtected();
		}

		private object DecrementIndentationAction(RibbonFactoryActionArgs arg) {
			return OutdentAction();
		}

		private bool OutdentAction() {
			return formatCtrl.Outdent(Document.WordDocument);
		}

		private object IsDecrementIndentationEnabled(RibbonFactoryActionArgs arg) {
			return formatCtrl.IsIndentEnabled() && !IsProtected();
		}
		private object NumberingStyleAction(RibbonFactoryActionArgs arg) {
			// The position is stored before the lookup, so it stays stored even when the switch
			// below throws.
			selectedNumberingStyleIndex = arg.Parameter.Index;
			var styles = formatCtrl.Config.GetNumberingStyles();
			// Example: styles ["Bullet", "Numeric"] with Index 1 applies Numeric. With Index 2,
			// ElementAtOrDefault yields null, which reaches the default branch and throws.
			switch (styles.ElementAtOrDefault((int)arg.Parameter.Index)) {
				case "Numeric":
					formatCtrl.ApplyListStyle(Document.WordDocument, ListStyleType.Numeric);
					break;
				case "Alphabetic":
					formatCtrl.ApplyListStyle(Document.WordDocument, ListStyleType.Alphabetic);
					break;
				case "Bullet":
					formatCtrl.ApplyListStyle(Document.WordDocument, ListStyleType.Bullet);
					break;
				case "Line":
					formatCtrl.ApplyListStyle(Document.WordDocument, ListStyleType.Line);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// Invalidating the control makes the ribbon call this gallery's callbacks again,
			// including the selected-index callback.
			this.RibbonUi.InvalidateControl("NumberingStyle");
			return null;
		}

		private object IsNumberingStyleEnabled(RibbonFactoryActionArgs arg) {
			// The null check short-circuits, so GetNumberingStyles is only called when a Config
			// exists.
			return !IsProtected() && formatCtrl.Config != null && formatCtrl.Config.GetNumberingStyles().Any();
		}

		private object NumberingStyleItemCount(RibbonFactoryActionArgs arg) {
			return formatCtrl.Config != null ? formatCtrl.Config.GetNumberingStyles().Count() : 0;
		}

		private object NumberingStyleItemImage(RibbonFactoryActionArgs arg) {
			// With no Config there is no list to index, so the numeric image is returned.
			if (formatCtrl.Config == null) {
				return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingStyleNumericImage);
			}
			var styles = formatCtrl.Config.GetNumberingStyles();
			var index = (int)arg.Parameter.Index;
			var style = styles.ElementAtOrDefault(index);
			// A position past the list end gives null from ElementAtOrDefault, and no image is
			// shown. A name that matches no case falls back to the numeric image.
			if (String.IsNullOrEmpty(style)) {
				return null;
			}

			switch (style) {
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
		/// Gallery items carry no label text and are shown by image alone.
		/// </summary>
		private object NumberingStyleItemLabel(RibbonFactoryActionArgs arg) {
			return null;
		}

		private object NumberingStyleSelectedItemIndex(RibbonFactoryActionArgs arg) {
			// The stored position is returned only when the parameter is present and flagged
			// Internal. A null parameter, or an unflagged one, selects position 0.
			return arg.Parameter != null && arg.Parameter.Internal ? selectedNumberingStyleIndex : 0;
		}

		private object NumberingBehaviorAction(RibbonFactoryActionArgs arg) {
			// The position is stored before the bounds check. An out-of-range position is
			// therefore kept, but it applies no edit and skips the invalidation.
			selectedNumberingBehaviorIndex = arg.Parameter.Index;
			var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();
			if (selectedNumberingBehaviorIndex >= behaviors.Count) {
				return null;
			}

			// Example: behaviors [Increment, ResetList] with position 1 calls formatCtrl.ResetList
			// on the Word document.
			switch (behaviors[selectedNumberingBehaviorIndex]) {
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
			this.RibbonUi.InvalidateControl("NumberingBehavior");
			return null;
		}

		private object IsNumberingBehaviorEnabled(RibbonFactoryActionArgs arg) {
			// This mirrors the style check, but over the behavior list.
			return !IsProtected() && formatCtrl.Config != null && formatCtrl.Config.GetNumberingBehaviors().Any();
		}

		private object NumberingBehaviorItemCount(RibbonFactoryActionArgs arg) {
			return formatCtrl.Config == null ? 0 : formatCtrl.Config.GetNumberingBehaviors().Count();
		}

		private object NumberingBehaviorItemImage(RibbonFactoryActionArgs arg) {
			if (formatCtrl.Config == null) {
				return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
			}
			var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();

			// The list is indexed directly, so a position past its end makes the List indexer
			// throw, whereas the style image callback returns null in that case.
			switch (behaviors[(int)arg.Parameter.Index]) {
				case NumberingBehaviors.Increment:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
				case NumberingBehaviors.Decrement:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorDecrementImage);
				case NumberingBehaviors.RestartMain:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartMainImage);
				case NumberingBehaviors.RestartSub:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorRestartSubImage);
				case NumberingBehaviors.ResetChapter:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetChapterImage);
				case NumberingBehaviors.ResetList:
					return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorResetListImage);
				default:
					return null;
			}
		}

		private object NumberingBehaviorItemLabel(RibbonFactoryActionArgs arg) {
			if (formatCtrl.Config == null) {
				return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.NumberingBehaviorIncrementImage);
			}

			var behaviors = formatCtrl.Config.GetNumberingBehaviors().ToList();

			// Each behavior maps to its resource string. An unmatched value returns an empty
			// string, so the item shows no text.
			switch (behaviors[(int)arg.Parameter.Index]) {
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
	}
}
