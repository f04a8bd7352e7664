/*
 * Wraps a Word document for the add-in. It inserts content controls, bookmarks, images, text boxes
 * and hyperlinks at the application's current selection, and reads and writes document properties
 * and custom XML parts. Data-linked insertions look up a node by XPath in the JalneTro custom XML
 * part, place an element, then record the link in a JalneTro part (snippets or image definitions)
 * that is written back through SetJalneTroDocumentPart. Rich text and pictures are inserted
 * through the system clipboard, which replaces its contents. The property helpers map .NET value
 * types to Office property types and add a property when none with that name exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;
using Clipboard = System.Windows.Clipboard;
using TextDataFormat = System.Windows.TextDataFormat;

namespace JalneTro.AddIn.Shared.Binding
{
	public class Document : OfficeBase
	{
		#region Constructor

		/// <summary>
		/// The wrapped COM document; every operation here acts on it or on its Application's
		/// current selection.
		/// </summary>
		private readonly NetOffice.WordApi.Document wordDocument;

		public NetOffice.WordApi.Document WordDocument
		{
			get { return this.wordDocument; }
		}

		/// <summary>
		/// Path and name of the file the document was opened from or saved to.
		/// </summary>
		public string ServerFilename
		{
			get { return this.wordDocument.FullName; }
		}

		public Document(NetOffice.WordApi.Document wordDocument)
		{
			this.ShowBuiltInXmlParts = false;
			this.wordDocument = wordDocument;
			// The collection wrapper is built from this document's CustomXMLParts;
			// GetJalneTroSubDocumentPart searches it by namespace.
			this.xmlParts = new CustomXmlPartCollection(this, this.wordDocument.CustomXMLParts);
		}

		#endregion

		/// <summary>
		/// Returns null for a null Word document instead of letting the constructor throw, since
		/// the constructor dereferences it.
		/// </summary>
		public static Document CreateDocument(NetOffice.WordApi.Document wordDocument)
		{
			if (wordDocument != null)
			{
				return new Document(wordDocument);
			}
			return null;
		}

		/// <summary>
		/// A document counts as a JalneTro document only if it carries a custom XML part in the
		/// JalneTroDocumentPart namespace; any COM or access failure is logged and treated as false.
		/// </summary>
		public static bool IsJalneTroDocument(NetOffice.WordApi.Document wordDocument)
		{
			try
			{
				return wordDocument != null && wordDocument.CustomXMLParts.Any(x => x.NamespaceURI == "http://schema.jalnetro.com/JalneTroDocumentPart/1");
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Can't evaluate oneffixx document: {0} \n {1}", e.ToMessageStack(), e.ToFullStackTrace());
				return false;
			}
		}

		public JalneTroDocumentSubDocumentPart GetJalneTroSubDocumentPart()
		{
			// Only the first part with this namespace is read; when none exists the method returns
			// null instead of deserializing.
			var subDocumentPart = this.xmlParts.FirstOrDefault(t => t.NamespaceUri == "http://schema.jalnetro.com/JalneTroDocumentSubDocumentPart/1");
			if (subDocumentPart == null)
			{
				return null;
			}
			return XmlHelper.DeserializeNotStrict<JalneTroDocumentSubDocumentPart>(subDocumentPart.OfficeCustomXmlPart.XML);
		}

		public override void SetCustomXmlPart(string xmlPart, string ns)
		{
			// The loop runs from Count down to 1 because CustomXMLParts is 1-based and each
			// deletion shifts later indexes; counting upward would skip the part that follows a
			// deleted one. Every part in ns is removed before the new one is added.
			for (var i = this.wordDocument.CustomXMLParts.Count; i > 0; i--)
			{
				var part = this.wordDocument.CustomXMLParts[i];
				if (part.NamespaceURI == ns)
				{
					part.Delete();
				}
			}

			this.wordDocument.CustomXMLParts.Add(xmlPart);
		}

		public NetOffice.WordApi.ContentControl InsertControl(WdContentControlType wdContentControlType)
		{
			Range range = wordDocument.Application.Selection.Range;
			// A selection that already holds content controls is refused with
			// InvalidOperationException, and no control is added.
			if (range.ContentControls.Count > 0)
			{
				throw new InvalidOperationException("Can not insert this content control because the current selection contains one or more Content Controls.");
			}

			return wordDocument.ContentControls.Add(wdContentControlType, range);
		}

		public void InsertBookmark(string id, string xPath)
		{
			if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(xPath))
			{
				return;
			}

			try
			{
				// Nothing is inserted when the XPath matches no node in the JalneTro part.
				var node = GetJalneTroCustomXmlPart().OfficeCustomXmlPart.SelectSingleNode(xPath);
				if (node == null)
				{
					return;
				}

				var nodeId = Guid.NewGuid();
				// The GUID loses its four hyphens, leaving 32 hex digits, so each name is "cs_"
				// plus 32 characters, 35 in all.
				var snippetName = "cs_" + nodeId.ToString().Replace("-", "");
				var bookmark = this.wordDocument.Bookmarks.Add(snippetName, this.wordDocument.Application.Selection.Range);
				var range = bookmark.Range;
				// Only a range outside any content control receives the id text and a snippet
				// entry; inside a control the bookmark is still added, but the user gets an error
				// message.
				if (range.ParentContentControl == null)
				{
					range.Text = id;
					// Setting Text replaces the selection, and the bookmark is then re-ended at
					// its start plus the new text length. For example, a bookmark starting at 100
					// with a 7-character id ends at 107.
					var syncedPartLength = range.End - range.Start;
					bookmark.End = bookmark.Start + syncedPartLength;
					// Reuses the existing snippets part or starts a new one, appends the entry,
					// and writes the whole part back.
					var snippets = this.GetJalneTroCustomXmlPart<JalneTroSnippetsPart>() ?? new JalneTroSnippetsPart();
					snippets.Snippets.Add(new Snippet { Bookmark = snippetName, NodeId = id });
					this.SetJalneTroDocumentPart(snippets);
				}
				else
				{
					// Content Control within output document - not pasteable feedback
					System.Windows.Forms.MessageBox.Show(Resource.SnippetNotPasteableIntoContentControl, Resource.SnippetPasteError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
			catch (Exception e)
			{
				// Any failure, including a missing JalneTro part, is reported to the user instead
				// of being thrown.
				Trace.TraceWarning("InsertBookmark error: {0}", e);
				// Insertion area not supported - not pasteable feedback
				System.Windows.Forms.MessageBox.Show(Resource.SnippetNotPasteableIntoArea, Resource.SnippetPasteError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		public void InsertImage(string xPath)
		{
			// The temp file is created before the try, so the finally block removes it on every
			// path, including the early returns and exceptions.
			var tempFile = Path.GetTempFileName();
			try
			{
				var node = GetJalneTroCustomXmlPart().OfficeCustomXmlPart.SelectSingleNode(xPath);
				if (node == null)
				{
					return;
				}
				// The image is read as base64 from the node's first text child; a missing or empty
				// value returns without inserting anything.
				var imageNode = node.ChildNodes.FirstOrDefault(x => x.NodeType == NetOffice.OfficeApi.Enums.MsoCustomXMLNodeType.msoCustomXMLNodeText);
				if (imageNode == null || string.IsNullOrEmpty(imageNode.NodeValue))
				{
					return;
				}
				// The random id ties the picture's shape name to its entry in the image definition
				// part.
				var id = RandomEx.R.Next(int.MaxValue);

				var bytes = Convert.FromBase64String(imageNode.NodeValue);
				File.WriteAllBytes(tempFile, bytes);

				int width;
				int height;
				using (var stream = new MemoryStream(bytes))
				{
					var image = new System.Drawing.Bitmap(stream);
					// Convert image size from 96 dpi to 72 dpi.
					width = image.Width * 72 / 96;
					// Integer arithmetic truncates. For example, a 400 x 300 pixel image becomes
					// 300 x 225 points.
					height = image.Height * 72 / 96;
				}

				var selection = wordDocument.Application.Selection;
				var range = selection.Range;
				// In the main story the picture is anchored to the range at 0,0. In a header or
				// footer it is placed at the selection's position relative to the text boundary.
				var headerFooterPicture = selection.HeaderFooter == null
					? this.wordDocument.Shapes.AddPicture(tempFile, false, true, 0, 0, width, height, range)
					: selection.HeaderFooter.Shapes.AddPicture(tempFile, false, true, selection.Information(WdInformation.wdHorizontalPositionRelativeToTextBoundary), selection.Information(WdInformation.wdVerticalPositionRelativeToTextBoundary), width, height, range);
				headerFooterPicture.Name = "ooImg_" + id;
				headerFooterPicture.LockAspectRatio = NetOffice.OfficeApi.Enums.MsoTriState.msoTrue;

				// Prevent alteration of image size postprocessing
				headerFooterPicture.ScaleWidth(1, NetOffice.OfficeApi.Enums.MsoTriState.msoTrue);
				headerFooterPicture.ScaleHeight(1, NetOffice.OfficeApi.Enums.MsoTriState.msoTrue);

				// Follows the same read, append and write-back pattern as the snippets part,
				// recording the random id with the XPath.
				var imageDefinitionPart = this.GetJalneTroCustomXmlPart<JalneTroImageDefinitionPart>() ?? new JalneTroImageDefinitionPart();
				imageDefinitionPart.ImageDefinitions.Add(new ImageSizeDefinition { Id = id, XPath = xPath });
				this.SetJalneTroDocumentPart(imageDefinitionPart);
			}
			finally
			{
				if (File.Exists(tempFile))
				{
					// A failed deletion is only traced, so it cannot replace an exception already
					// thrown by the insertion.
					try
					{
						File.Delete(tempFile);
					}
					catch (Exception)
					{
						Trace.TraceWarning("Cannot remove temporary image file: {0}", tempFile);
					}
				}
			}
		}

		public NetOffice.WordApi.ContentControl FindControlByTag(string tag)
		{
			// Returns the first control whose Tag equals the argument by ordinal string
			// comparison, or null when none matches.
			return this.wordDocument.ContentControls.FirstOrDefault(contentControl => contentControl.Tag == tag);
		}

		public void InsertText(string text)
		{
			var range = this.wordDocument.Application.Selection.Range;
			range.Text = text;
		}

		public void InsertRichText(string text)
		{
			var range = this.wordDocument.Application.Selection.Range;
			// The clipboard is cleared and loaded with the text in RTF format, then pasted over
			// the selection, so whatever the user had copied is lost.
			Clipboard.Clear();
			Clipboard.SetText(text, TextDataFormat.Rtf);
			range.Paste();
		}

		public event EventHandler ToolboxesChanged;

		public void InsertToolbox(string type)
		{
			var selection = this.wordDocument.Application.Selection;
			var range = selection.Range;

			// No nested toolboxes.
			if (range.StoryType == WdStoryType.wdTextFrameStory)
			{
				MessageBox.Show(Resource.ToolboxInsertNestedBoxesNotAllowed, Resource.ToolboxInsert, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// Place new element and set properties.
			object missingValue = range;
			// Follows the same placement rule as InsertImage: a 50 x 50 box at 0,0 anchored to the
			// range in the main story, or at the selection's position in a header or footer.
			var textBox = selection.HeaderFooter == null
				? this.wordDocument.Shapes.AddTextbox(NetOffice.OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 50, 50, missingValue)
				: selection.HeaderFooter.Shapes.AddTextbox(NetOffice.OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, (float)selection.Information(WdInformation.wdHorizontalPositionRelativeToTextBoundary), (float)selection.Information(WdInformation.wdVerticalPositionRelativeToTextBoundary), 50, 50, missingValue);
			textBox.TextFrame.MarginLeft = 0;
			textBox.TextFrame.MarginRight = 0;
			textBox.TextFrame.MarginTop = 0;
			textBox.TextFrame.MarginBottom = 0;
			textBox.Line.Visible = NetOffice.OfficeApi.Enums.MsoTriState.msoFalse;
			// The name carries the toolbox type and shape ID between ### markers. For example,
			// type Address with ID 5 gives "###Address###5".
			textBox.Name = string.Format("###{0}###{1}", type, textBox.ID);

			// Insert default content.
			textBox.TextFrame.TextRange.Text = string.Format("{0} Placeholder", type);
			// Raised with a null sender, and only after the box's name and placeholder text have
			// been set.
			if (this.ToolboxesChanged != null)
			{
				this.ToolboxesChanged(null, EventArgs.Empty);
			}
		}

		public NetOffice.WordApi.ContentControl InsertEmail()
		{
			// Both public overloads insert a fixed placeholder address, which the user is expected
			// to edit inside the returned control.
			return this.InsertHyperlink("mailto:placeholder@company.example");
		}

		public NetOffice.WordApi.ContentControl InsertHyperlink()
		{
			return this.InsertHyperlink("http://www.company.example");
		}

		private NetOffice.WordApi.ContentControl InsertHyperlink(string address)
		{
			var range = (Range)wordDocument.Application.Selection.Range;

			// Add a hyperlink
			range = range.Hyperlinks.Add(range, address, " ", " ", "  ").Range;
			range.Select();
			range.Collapse(WdCollapseDirection.wdCollapseStart);

			range.MoveStart(WdUnits.wdCharacter, 1);
			range.SetRange(range.Start + 1, range.End -1);

			// Add a content control around the link
			return range.ContentControls.Add(WdContentControlType.wdContentControlText);
		}

		public void InsertPicture(System.Windows.Media.Imaging.BitmapImage image)
		{
			var range = this.wordDocument.Application.Selection.Range;
			Clipboard.Clear();
			Clipboard.SetImage(image);
			range.Paste();
		}

		/// <summary>
		/// Times the delegated binding work and traces the elapsed milliseconds; every parameter
		/// goes unchanged to ExtendedBindingHelper.
		/// </summary>
		public void BindScriptingControls(Action opFinishedAction, string controlTag = null, string orginalDoc = null, bool setStyle = false, bool updateComObj = false)
		{
			var myStopWatch = new Stopwatch();
			Trace.TraceInformation("BindScriptingControlsAndResizePictures Begin");
			myStopWatch.Start();
			ExtendedBindingHelper.BindScriptingControls(this, opFinishedAction, controlTag, orginalDoc, setStyle, updateComObj);
			myStopWatch.Stop();
			Trace.TraceInformation(@"BindScriptingControlsAndResizePictures End " + myStopWatch.ElapsedMilliseconds + "ms");
		}

		#region Properties

		public T GetCustomProperty<T>(string name, T defaultValue)
		{
			return GetProperty(this.wordDocument.CustomDocumentProperties, name, defaultValue);
		}

		public T GetCustomProperty<T>(string name)
		{
			return GetProperty<T>(this.wordDocument.CustomDocumentProperties, name);
		}

		public T GetBuiltInProperty<T>(string name, T defaultValue)
		{
			return GetProperty(this.wordDocument.BuiltInDocumentProperties, name, defaultValue);
		}

		public T SetCustomProperty<T>(string name, T value)
		{
			return SetProperty(this.wordDocument.CustomDocumentProperties, name, value);
		}

		public void UpdateCustomProperties(Dictionary<string, object> properties)
		{
			// Works on a copy, so the caller's dictionary is left untouched. Entries are removed
			// as existing properties are updated, leaving only the ones to add in the second loop.
			var propertiesToWrite = new Dictionary<string, object>(properties);
			var customDocumentProperties = (NetOffice.OfficeApi.DocumentProperties)this.wordDocument.CustomDocumentProperties;
			foreach (NetOffice.OfficeApi.DocumentProperty prop in customDocumentProperties)
			{
				if (propertiesToWrite.ContainsKey(prop.Name))
				{
					var propValue = propertiesToWrite[prop.Name];
					// Types are tested in the order bool, int, DateTime, double or float, then
					// string. A long or decimal value therefore gets the string property type.
					var type = propValue is bool
						? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeBoolean
						: propValue is int
							? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeNumber
							: propValue is DateTime
								? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeDate
								: propValue is double || propValue is float
									? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeFloat
									: NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeString;
					prop.Type = type;
					prop.Value = propValue;
					propertiesToWrite.Remove(prop.Name);
				}
			}

			foreach (var prop in propertiesToWrite)
			{
				var type = prop.Value is bool
					? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeBoolean
					: prop.Value is int
						? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeNumber
						: prop.Value is DateTime
							? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeDate
							: prop.Value is double || prop.Value is float
								? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeFloat
								: NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeString;
				customDocumentProperties.Add(prop.Key, false, type, prop.Value);
			}
		}

		public void RemoveCustomProperty(string name)
		{
			// Only the first property with the name is deleted; nothing happens when none matches.
			var property = ((NetOffice.OfficeApi.DocumentProperties)this.wordDocument.CustomDocumentProperties).FirstOrDefault(prop => prop.Name == name);
			if (property != null)
			{
				property.Delete();
			}
		}

		public T SetBuiltInProperty<T>(string name, T value)
		{
			return SetProperty(this.wordDocument.BuiltInDocumentProperties, name, value);
		}

		private T GetProperty<T>(object collection, string name, T defaultValue)
		{
			// Returns the first match cast to T. The cast throws InvalidCastException when the
			// stored type differs, for example a double read as int.
			foreach (var prop in ((NetOffice.OfficeApi.DocumentProperties)collection).Where(prop => prop.Name == name))
			{
				return (T)prop.Value;
			}

			return defaultValue;
		}

		/// <summary>
		/// Like the overload above, but falls back to default(T), such as null for string or 0 for
		/// int.
		/// </summary>
		private T GetProperty<T>(object collection, string name)
		{
			foreach (var prop in ((NetOffice.OfficeApi.DocumentProperties)collection).Where(prop => prop.Name == name))
			{
				return (T)prop.Value;
			}

			return default(T);
		}

		private T SetProperty<T>(object collection, string name, T value)
		{
			var properties = (NetOffice.OfficeApi.DocumentProperties)collection;

			foreach (var prop in properties.Where(prop => prop.Name == name))
			{
				// Writes only when the stored value differs, so an unchanged value leaves the
				// property untouched; the requested value is returned either way.
				var propValue = (T)prop.Value;
				if (!propValue.Equals(value))
				{
					prop.Value = value;
				}

				return value;
			}

			// Here int is tested after double and float rather than before, but each value matches
			// only one branch, so the mapping equals the one in UpdateCustomProperties.
			var type = value is bool
				? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeBoolean
				: value is DateTime
					? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeDate
					: value is double || value is float
						? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeFloat
						: value is int
							? NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeNumber
							: NetOffice.OfficeApi.Enums.MsoDocProperties.msoPropertyTypeString;
			properties.Add(name, false, type, value);
			return value;
		}

		#endregion
	}
}
