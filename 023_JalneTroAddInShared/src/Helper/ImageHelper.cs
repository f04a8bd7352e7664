/*
 * Replaces the pictures in an open Word document with images that are stored as base64 in the
 * document's bound data part, so that the visible pictures match the data. UpdateImages does this
 * in three passes: first picture content controls mapped under the image prefix, then floating
 * shapes whose names start with the prefix, then inline pictures named the same way. For each
 * image it writes the bytes to one reused temp file, inserts that file, copies the old picture's
 * size and layout, and deletes the old picture. A per-call dictionary of image hashes skips images
 * whose stored hash has not changed, and is then written back into the image definitions. A
 * finally block saves the custom XML parts and removes the temp file, while private iterators find
 * controls and inline pictures across every story range and inside text-box shapes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using NetOffice.OfficeApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using ContentControl = NetOffice.WordApi.ContentControl;
using Document = NetOffice.WordApi.Document;

namespace JalneTro.AddIn.Shared.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Tolerance for treating a float height, width or scale as zero; Word returns these sizes
        /// as floats.
        /// </summary>
        public const double Epsilon = 0.00000001;
        /// <summary>
        /// Shared name prefix: floating and inline picture names must start with it, and bound
        /// controls need an XPath that starts with "/" plus this prefix plus "/". GetImageId skips
        /// six characters, this five-character prefix and one more, before it parses the id.
        /// </summary>
        public const string ImageNamePrefix = "ooImg";

        /// <summary>
        /// Loops through image controls and shapes whether an image has to be exchanged
        /// </summary>
        /// <param name="document">The document to update images in</param>
        /// <param name="isInvokedByDeFinalizeAction">Value indicating whether updating has to be done or not</param>
        public static void UpdateImages(JalneTro.AddIn.Shared.Binding.Document document, bool isInvokedByDeFinalizeAction)
        {
            // When an early return below is hit, control never reaches the try, so the finally
            // block does not run and neither part is written back.
            Trace.TraceInformation("Update bound images start");
            // Declared outside the try so that the finally block can delete the temp file even
            // when a replacement throws.
            string filename = null;
            var jalneTroDocumentPart = document.GetJalneTroDocumentPart();
            // Skips the whole update when there is no document part, when the document is
            // finalized, or when the caller says it is running the de-finalize action.
            if (jalneTroDocumentPart == null || jalneTroDocumentPart.IsFinalized || isInvokedByDeFinalizeAction)
                return;

            // Maps image name to new hash for each image that is actually replaced during this
            // call. A non-empty dictionary is also what makes the finally block save the
            // definition part.
            Dictionary<string, string> imageHashes = new Dictionary<string, string>();
            var jalneTroImageDefinitionPart = document.GetJalneTroCustomXmlPart<JalneTroImageDefinitionPart>();
            // There is nothing to match when there is no definition part or when no definition
            // carries an XPath.
            if (jalneTroImageDefinitionPart == null || jalneTroImageDefinitionPart.ImageDefinitions.All(x => string.IsNullOrEmpty(x.XPath)))
                return;

            try
            {
                // Collect images
                var images = jalneTroDocumentPart.ExtractImages(jalneTroDocumentPart.BindingMode != JalneTroDocumentModeEnum.EditTemplate);
                // This return is inside the try, so the finally block still saves the document
                // part and has no temp file to delete.
                if (!images.Any())
                    return;

                // Temp path for new images to add
                filename = Path.GetTempFileName();

                Document wDoc = document.WordDocument;
                // The selection and view type are captured here and restored once all three passes
                // are done.
                Range savedRange = wDoc.Application.Selection.Range;
                WdViewType savedView = wDoc.ActiveWindow.View.Type;

                // MARK: BindingMode=1 (Document Content Control)
                foreach (ContentControl cc in GetAllImageControls(wDoc))
                {
                    // Only controls that already hold a picture are handled, because that old
                    // picture supplies the size the new one must match.
                    if (cc.Range.InlineShapes.Count > 0)
                    {
                        // GetAllImageControls guarantees the XPath starts with the seven
                        // characters "/ooImg/", so cutting them off leaves the image name; for
                        // example "/ooImg/logo" gives "logo".
                        string imageName = cc.XMLMapping.XPath.Substring(7, cc.XMLMapping.XPath.Length - 7);
                        if (images.ContainsKey(imageName) &&
                            !string.IsNullOrEmpty(images[imageName].ImageBase64))
                        {
                            // The definition is matched on the full XPath, not on the shortened
                            // name.
                            var imageDef = jalneTroImageDefinitionPart.ImageDefinitions.FirstOrDefault(x => x.XPath == cc.XMLMapping.XPath);
                            if (imageDef != null)
                            {
                                byte[] binary = Convert.FromBase64String(images[imageName].ImageBase64);

                                // The hash is computed only the first time a name is seen. If it
                                // equals the stored hash the control is skipped and the name is
                                // not recorded, so the next occurrence is hashed again. Once a
                                // name is recorded, every later occurrence is replaced without any
                                // comparison.
                                if (!imageHashes.ContainsKey(imageName))
                                {
                                    // Generate image hash to prevent reading image binaries every time from document.
                                    string imageHash = JalneTro.DocumentEngine.Helpers.ImageHelper.GenerateImageHash(binary);

                                    if (!string.IsNullOrEmpty(imageDef.ImageHash) && imageDef.ImageHash == imageHash)
                                        continue;

                                    imageHashes[imageName] = imageHash;
                                }

                                // The old picture stays in place until the end of this block: its
                                // height is the reference for the new scale, and only then is it
                                // deleted.
                                InlineShape ils = cc.Range.InlineShapes.First();
                                float currentScaleHeight, currentScaleWidth;
                                // The returned width is ignored here. Only the image's pixel
                                // dimensions are used, as a fallback size if Word reports zero.
                                CreateTemporaryImage(filename, binary, ils.Height, out currentScaleHeight, out currentScaleWidth);

                                try
                                {
                                    // A failed scroll is only logged. The replacement goes ahead
                                    // without it.
                                    wDoc.ActiveWindow.ScrollIntoView(cc.Range);
                                }
                                catch (Exception e)
                                {
                                    Trace.TraceError("ImageHelper exception when scrolling to content control: {0}", e);
                                }

                                // The new picture is added inside the control's range next to the
                                // old one. It is not inserted in place of it.
                                var newShape = cc.Range.InlineShapes.AddPicture(filename, false, true);

                                try
                                {
                                    // Word can report a zero size for a freshly added picture, so
                                    // the pixel height of the decoded image is used instead.
                                    if (Math.Abs(newShape.Height - 0) <= Epsilon)
                                    {
                                        newShape.Height = currentScaleHeight;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.TraceInformation("ImageHelper: Cannot set inlineShape.Height to {0}. Exception: {1}", currentScaleHeight, e);
                                }

                                try
                                {
                                    // Must be called after setting the height because image will be deformed otherwise in Word 2013
                                    if (Math.Abs(newShape.Width - 0) <= Epsilon)
                                    {
                                        newShape.Width = currentScaleWidth;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Trace.TraceInformation("can not set inlineShape.Width {0} ex:{1}", currentScaleWidth, ex.ToMessageStack());
                                }

                                // To keep aspect ratio recalculate scales
                                float oldHeight = ils.Height;
                                float oldWidth = ils.Width;
                                float shapeHeight = newShape.Height;
                                float shapeScaleHeight = newShape.ScaleHeight;
                                // Gives the scale percentage that makes the new picture as tall as
                                // the old one. For example, old height 50 and new height 200 at
                                // scale 100 gives 50*100/200 = 25. A zero new height falls back to
                                // 100, and the result is rounded away from zero.
                                float newScaleWidth = Convert.ToSingle(Math.Round(Math.Abs(shapeHeight - 0) <= ImageHelper.Epsilon ? 100 : oldHeight * shapeScaleHeight / shapeHeight, MidpointRounding.AwayFromZero));

                                // The aspect lock is cleared only when the old height truncates to
                                // at least 1; otherwise Word's lock is left as it is.
                                UnlockAspectRatio((int) oldHeight > 0, newShape);
                                // The height scale is also set to the width value, so both axes
                                // use the same percentage and the new image keeps its own
                                // proportions at the old height.
                                SetScaleWidth(newShape, newScaleWidth);
                                SetScaleHeight(newShape, newScaleWidth);

                                Trace.TraceInformation("Updated bound image '{0}': Old dimensions {1}/{2}", imageName, oldWidth, oldHeight);
                                // Deleting the old picture last leaves only the new one inside the
                                // control.
                                ils.Delete();
                            }
                        }
                    }
                }

                // MARK: BindingMode=0 (Shape)
                var imageShapes = document.WordDocument.GetAllShapes(
                        shape => shape.Type == MsoShapeType.msoPicture &&
                        shape.Name.StartsWith(ImageHelper.ImageNamePrefix), true, false);

                // Second pass: floating pictures. They are matched to definitions by the numeric
                // id in their name, not by XPath.
                foreach (NetOffice.WordApi.Shape shape in imageShapes)
                {
                    // GetImageId returns -1 when the name has no numeric tail. Such a shape is
                    // then skipped unless some definition has the id -1.
                    int imageid = GetImageId(shape.Name);
                    var imageid2 = jalneTroImageDefinitionPart.ImageDefinitions.FirstOrDefault(x => x.Id == imageid);
                    // The length check guarantees that the substring below stays in range: it
                    // needs at least 13 leading plus 2 trailing characters.
                    if (imageid2 != null && !string.IsNullOrEmpty(imageid2.XPath) &&
                        imageid2.XPath.Length >= 16)
                    {
                        // Drops the first 13 and last 2 characters of the XPath to get the image
                        // name. For example, an XPath of length 20 yields the 5 characters
                        // starting at index 13.
                        string imageName = imageid2.XPath.Substring(13, imageid2.XPath.Length - (13 + 0 + 2));
                        if (images.ContainsKey(imageName) &&
                            !string.IsNullOrEmpty(images[imageName].ImageBase64))
                        {
                            byte[] binary = Convert.FromBase64String(images[imageName].ImageBase64);

                            if (!imageHashes.ContainsKey(imageName))
                            {
                                // Generate image hash to prevent reading image binaries every time from document.
                                string imageHash = JalneTro.DocumentEngine.Helpers.ImageHelper.GenerateImageHash(binary);

                                if (!string.IsNullOrEmpty(imageid2.ImageHash) && imageid2.ImageHash == imageHash)
                                    continue;

                                imageHashes[imageName] = imageHash;
                            }

                            float newWidth, currentScaleHeight, currentScaleWidth;
                            // newWidth is the width that keeps the new image's proportions at the
                            // old shape's height. It is 0 when that height is zero.
                            newWidth = CreateTemporaryImage(filename, binary, shape.Height, out currentScaleHeight, out currentScaleWidth);

                            // Scroll to shape to make shape visible, otherwise setting location to not-visible shapes is unreliable
                            try
                            {
                                wDoc.ActiveWindow.ScrollIntoView(shape);
                            }
                            catch(Exception e)
                            {
                                Trace.TraceError("ImageHelper exception when scrolling to shape: {0}", e);
                            }
                            
                            Range anchor = shape.Anchor;
                            // The picture is inserted through the story that holds the anchor, so
                            // a shape anchored in a header or footer gets its replacement in that
                            // same story.
                            Range anchorContainer = wDoc.StoryRanges[anchor.StoryType];

                            bool addPageBreak = false;
                            // Add Page break to document if document is empty, otherwise Exception is thrown
                            if (anchor.StoryType == WdStoryType.wdPrimaryHeaderStory || 
                                anchor.StoryType == WdStoryType.wdPrimaryFooterStory)
                            {
                                try
                                {
                                    // With fewer than two pages, a paragraph and then a page break
                                    // are inserted at the end of the first section. addPageBreak
                                    // records this so they can be removed after the shape is
                                    // swapped. On Office 2007 with more pages, only the selection
                                    // is moved to that point.
                                    if (wDoc.ActiveWindow.ActivePane.Pages.Count < 2)
                                    {
                                        wDoc.Sections.First.Range.Select();
                                        wDoc.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                                        wDoc.ActiveWindow.Selection.InsertParagraphAfter();

                                        wDoc.Sections.First.Range.Select();
                                        wDoc.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                                        wDoc.ActiveWindow.Selection.InsertBreak(WdBreakType.wdPageBreak);

                                        addPageBreak = true;
                                    }
                                    else if (AddInBase.OfficeVersion.IsOffice2007)
                                    {
                                        wDoc.Sections.First.Range.Select();
                                        wDoc.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.TraceError("UpdateImages: Exception on inserting page break: {0}", e);
                                }
                            }
                                
                            // Inserted inline at the old shape's anchor, then converted to a
                            // floating shape so that the old shape's position and wrapping can be
                            // copied onto it.
                            var newShape = anchorContainer.InlineShapes
                                .AddPicture(filename, false, true, anchor)
                                .ConvertToShape();

                            UnlockAspectRatio((int) shape.Height > 0, newShape);

                            // Position, wrapping and rotation are copied from the old shape.
                            // Height is also copied from the old shape, but width comes from
                            // newWidth so the new image is not distorted.
                            newShape.RelativeHorizontalPosition = shape.RelativeHorizontalPosition;
                            newShape.RelativeVerticalPosition = shape.RelativeVerticalPosition;
                            newShape.Left = shape.Left;
                            newShape.Top = shape.Top;
                            newShape.Height = shape.Height;
                            newShape.Width = newWidth;
                            newShape.WrapFormat.Type = shape.WrapFormat.Type;
                            newShape.WrapFormat.Side = shape.WrapFormat.Side;
                            newShape.WrapFormat.DistanceTop = shape.WrapFormat.DistanceTop;
                            newShape.WrapFormat.DistanceBottom = shape.WrapFormat.DistanceBottom;
                            newShape.WrapFormat.DistanceLeft = shape.WrapFormat.DistanceLeft;
                            newShape.WrapFormat.DistanceRight = shape.WrapFormat.DistanceRight;
                            newShape.Rotation = shape.Rotation;
                            // Reusing the old name keeps the prefix and id, so a later run finds
                            // and matches this shape again.
                            newShape.Name = shape.Name;

                            Trace.TraceInformation("Updated unbound image '{0}': Old dimensions {1}/{2}, new dimensions {3}/{4}",
                                imageName, shape.Width, shape.Height, newShape.Width, newShape.Height);

                            // The old shape is deleted only after all of its properties have been
                            // read for the new one.
                            DeleteShape(shape, wDoc);
                            if (addPageBreak)
                            {
                                // Moves left three characters from the end of the first section
                                // and deletes them, removing what the page-break step above
                                // inserted.
                                wDoc.Sections.First.Range.Select();
                                wDoc.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                                wDoc.ActiveWindow.Selection.MoveLeft(WdUnits.wdCharacter, 3);
                                wDoc.ActiveWindow.Selection.Delete(WdUnits.wdCharacter, 3);
                            }
                            // Releases the wrapper of the old, now-deleted shape.
                            shape.Dispose();
                        }
                    }
                }

                // MARK: Old Images created by GetCopyInlineShapesByTag
                var imageInlineShapes = ImageHelper.GetAllInlineShapes(document.WordDocument, ImageHelper.ImageNamePrefix);
                // Third pass: Item1 is the inline picture's name, which carries the id, and Item2
                // is the InlineShape itself.
                foreach (var tuple in imageInlineShapes)
                {
                    int imageid = GetImageId(tuple.Item1);
                    var imageid2 = jalneTroImageDefinitionPart.ImageDefinitions.FirstOrDefault(x => x.Id == imageid);
                    if (imageid2 != null && !string.IsNullOrEmpty(imageid2.XPath) &&
                        imageid2.XPath.Length >= 16)
                    {
                        string imageName = imageid2.XPath.Substring(13, imageid2.XPath.Length - (13 + 0 + 2));
                        if (images.ContainsKey(imageName) &&
                            !string.IsNullOrEmpty(images[imageName].ImageBase64))
                        {
                            byte[] binary = Convert.FromBase64String(images[imageName].ImageBase64);

                            if (!imageHashes.ContainsKey(imageName))
                            {
                                // Generate image hash to prevent reading image binaries every time from document.
                                string imageHash = JalneTro.DocumentEngine.Helpers.ImageHelper.GenerateImageHash(binary);

                                if (!string.IsNullOrEmpty(imageid2.ImageHash) && imageid2.ImageHash == imageHash)
                                    continue;

                                imageHashes[imageName] = imageHash;
                            }

                            // Scale Height to Original no matter if ScaleHeight and ScaleWidth is 100
                            float currentScaleHeight, currentScaleWidth;
                            // newWidth is the width that keeps the new image's proportions at the
                            // old inline picture's height.
                            float newWidth = CreateTemporaryImage(filename, binary, tuple.Item2.Height, out currentScaleHeight, out currentScaleWidth);

                            try
                            {
                                wDoc.ActiveWindow.ScrollIntoView(tuple.Item2.Range);
                            }
                            catch(Exception e)
                            {
                                Trace.TraceError("ImageHelper exception when scrolling to shape: {0}", e);
                            }

                            // Set manually to InlineShape maybe resize is not allowed
                            if (!AddInBase.OfficeVersion.IsOffice2010)
                            {
                                ReplaceInlineShapeUsingShape(tuple.Item2, tuple.Item1, filename, newWidth, wDoc);
                            }
                            else
                            {
                                Shape s = null;
                                InlineShape newInShape = null;
                                try
                                {
                                    Range range = tuple.Item2.Range;
                                    // The picture is inserted at the old picture's range. It is
                                    // then converted to a shape and back because the name can only
                                    // be set on the Shape.
                                    newInShape = wDoc.StoryRanges[range.StoryType].InlineShapes.AddPicture(filename, false, true, range);
                                    s = newInShape.ConvertToShape();
                                    s.Name = tuple.Item1;
                                    newInShape = s.ConvertToInlineShape();
                                    UnlockAspectRatio((int)tuple.Item2.Height > 0, newInShape);
                                    newInShape.Height = tuple.Item2.Height;
                                    newInShape.Width = newWidth;
                                }
                                catch (Exception)
                                {
                                    Trace.TraceInformation("Cannot insert inline shape -> try using shape");
                                    if (s != null)
                                    {
                                        try { s.Delete(); } catch {}
                                    }
                                    if (newInShape != null)
                                    {
                                        try { newInShape.Delete(); } catch { }
                                    }
                                    ReplaceInlineShapeUsingShape(tuple.Item2, tuple.Item1, filename, newWidth, wDoc);
                                }
                            }

                            Trace.TraceInformation("Updated bound inline image '{0}'", imageName);
                            // The old inline picture is removed once its replacement is in place.
                            tuple.Item2.Delete();
                        }
                    }
                }
                // Each recorded hash is written to every definition whose XPath contains the image
                // name. This is a substring test, so one image hash updates all definitions that
                // share that name.
                foreach (var node in imageHashes)
                {
                    jalneTroImageDefinitionPart.ImageDefinitions.Where(x => !string.IsNullOrEmpty(x.XPath) &&
                                                                          x.XPath.Contains(node.Key)).ToList().ForEach(x => 
                                                                                {
                                                                                    x.ImageHash = node.Value;
                                                                                });
                }

                try
                {
                    // The selection is collapsed to the end of the saved range. Failures, for
                    // example if the range no longer exists, are ignored.
                    wDoc.Range(savedRange.End, savedRange.End).Select();
                }
                catch { }
                // Word2013 workaround to secure correct visibility of images in document
                wDoc.ActiveWindow.View.Type = savedView == WdViewType.wdNormalView ? WdViewType.wdReadingView : WdViewType.wdNormalView;
                // Switching to another view type and straight back makes Word redraw the view with
                // the user's original view type.
                wDoc.ActiveWindow.View.Type = savedView;
            }
            finally
            {
                // Runs whenever the try was entered. The document part is always written back, but
                // the definition part is saved only when at least one image was replaced.
                document.SetJalneTroDocumentPart<JalneTroDocumentPart>(jalneTroDocumentPart);
                if (jalneTroImageDefinitionPart != null && imageHashes.Count > 0)
                {
                    document.SetJalneTroDocumentPart<JalneTroImageDefinitionPart>(jalneTroImageDefinitionPart);
                }

                // Remove temporary file
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    try
                    {
                        // A failed delete only logs a warning; the update itself has already
                        // finished.
                        File.Delete(filename);
                    }
                    catch (Exception)
                    {
                        Trace.TraceWarning("Cannot remove temporary image file: {0}", filename);
                    }
                }
                Trace.TraceInformation("Update images end");
            }
        }

        /// <summary>
        /// Replaces an inline picture by adding a floating picture at the current selection's
        /// position and then converting it back to inline. It is used as the route outside Office
        /// 2010 and as the fallback there. The caller deletes originalShape afterwards, and callers
        /// ignore the returned shape.
        /// </summary>
        private static NetOffice.WordApi.InlineShape ReplaceInlineShapeUsingShape(InlineShape originalShape, string shapeName, string picture, float newWidth, Document doc)
        {
            // Select the original shape...
            originalShape.Range.Select();
            // Selecting the original picture first makes the selection's header/footer test and
            // its position relative to the text boundary describe where the old picture sits.
            NetOffice.WordApi.Selection selection = doc.Application.Selection;
            // add the new picture...
            NetOffice.WordApi.Shape shape = ((NetOffice.COMObject)selection.HeaderFooter == (NetOffice.COMObject)null ? doc.Shapes.AddPicture(picture, false, true, selection.Information(WdInformation.wdHorizontalPositionRelativeToTextBoundary), selection.Information(WdInformation.wdVerticalPositionRelativeToTextBoundary), null, null, originalShape.Range) : selection.HeaderFooter.Shapes.AddPicture(picture, false, true, selection.Information(WdInformation.wdHorizontalPositionRelativeToTextBoundary), selection.Information(WdInformation.wdVerticalPositionRelativeToTextBoundary), null, null, originalShape.Range));
            // Height is copied from the original and width comes from the proportional value, so
            // the aspect lock has to be cleared first.
            UnlockAspectRatio((int)originalShape.Height > 0, shape);
            shape.Height = originalShape.Height;
            shape.Width = newWidth;
            // rename the object to the original one...
            shape.Name = shapeName;
            // Converting back to inline lets the new picture take the original's place in the text
            // flow.
            return shape.ConvertToInlineShape();
        }

        /// <summary>
        /// Deletes a shape
        /// </summary>
        /// <param name="shape">The shape to be deleted</param>
        /// <param name="document">The document containing the shape</param>
        public static void DeleteShape(
            NetOffice.WordApi.Shape shape,
            Document document)
        {
            // Null arguments are ignored. Errors are logged and not rethrown, so a delete that
            // fails leaves the shape in place.
            if (shape == null || document == null)
            {
                return;
            }
            try
            {
                // The shape is deleted through the application selection.
                shape.Select();
                document.Application.Selection.Delete();
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error deleting shape: {0}", ex);
            }
        }

        /// <summary>
        /// Callers pass whether the reference height truncates to at least 1. The lock is cleared
        /// only then, and only if it is not already off.
        /// </summary>
        private static void UnlockAspectRatio(bool isVisible, InlineShape inlineShape)
        {
            try
            {
                if (isVisible && inlineShape.LockAspectRatio != MsoTriState.msoFalse)
                {
                    inlineShape.LockAspectRatio = MsoTriState.msoFalse;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("ImageHelper Exception LockAspectRatio InlineShape {0}", ex.Message);
            }
        }

        /// <summary>
        /// The same rule as the inline overload, applied to a floating shape.
        /// </summary>
        private static void UnlockAspectRatio(bool isVisible, NetOffice.WordApi.Shape shape)
        {
            try
            {
                if (isVisible && shape.LockAspectRatio != MsoTriState.msoFalse)
                {
                    shape.LockAspectRatio = MsoTriState.msoFalse;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("ImageHelper Exception LockAspectRatio Shape {0}", ex.Message);
            }
        }

        /// <summary>
        /// When Word rejects the computed scale, it falls back to a scale of 1. If that fails too,
        /// the error is only logged.
        /// </summary>
        private static void SetScaleWidth(InlineShape inlineShape, float newScaleWidth)
        {
            try
            {
                inlineShape.ScaleWidth = newScaleWidth;
            }
            catch
            {
                try
                {
                    inlineShape.ScaleWidth = 1;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("Error setting scale width: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Mirrors SetScaleWidth for the height scale, with the same fallback to 1.
        /// </summary>
        private static void SetScaleHeight(InlineShape inlineShape, float newScaleHeight)
        {
            try
            {
                inlineShape.ScaleHeight = newScaleHeight;
            }
            catch
            {
                try
                {
                    inlineShape.ScaleHeight = 1;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("Error setting scale height: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Parses the characters from index 6 onward as an int. For example, the prefix, one more
        /// character and then "42" gives 42. Null names, names of six characters or fewer, and
        /// names with a non-numeric tail give -1.
        /// </summary>
        private static int GetImageId(string shapeName)
        {
            int id;
            if (!Int32.TryParse(
                !string.IsNullOrEmpty(shapeName) && shapeName.Count() > 6 
                    ? shapeName.Substring(6) 
                    : string.Empty, 
                out id))
            {
                return -1;
            }
            return id;
        }

        /// <summary>
        /// Creates a temporary image
        /// </summary>
        /// <param name="filename">The create image has to be located to</param>
        /// <param name="imageBytes">The image bytes</param>
        /// <param name="imageHeight">The image height</param>
        /// <param name="tempImageHeight">The height of the image</param>
        /// <param name="tempImageWidth">The width of the image</param>
        /// <returns>returns the new width of the image</returns>
        public static float CreateTemporaryImage(string filename, byte[] imageBytes, float imageHeight, out float tempImageHeight, out float tempImageWidth)
        {
            // Stays 0 when imageHeight is within Epsilon of zero, because then no target height is
            // known.
            float newWidth = 0f;
            using (MemoryStream ms = new MemoryStream(imageBytes))
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                {
                    // Calc height based on top
                    if (Math.Abs(imageHeight - 0f) > ImageHelper.Epsilon)
                    {
                        // Scales the pixel width by the target height over the pixel height. For
                        // example, a 400x200 image with imageHeight 50 gives 400*50/200 = 100.
                        newWidth = (image.Width * imageHeight) / image.Height;
                    }

                    // Both out values are pixel sizes of the decoded image, not points.
                    tempImageHeight = image.Height;
                    tempImageWidth = image.Width;
                }

                // The original bytes are written unchanged. Decoding them first makes data that is
                // not a readable image throw before any file is written, which aborts UpdateImages
                // and sends it to its finally block.
                ms.Position = 0;
                File.WriteAllBytes(filename, ms.ToArray());
            }
            return newWidth;
        }

        /// <summary>
        /// A lazy iterator over the document's picture-type inline shapes and their names, limited
        /// to names that start with token when a token is given. It walks each story range and its
        /// NextStoryRange chain, then the text of shapes that have a text range. Names already
        /// returned are skipped in the story pass only.
        /// </summary>
        private static IEnumerable<Tuple<string, InlineShape>> GetAllInlineShapes(NetOffice.WordApi.Document document,
            string token = null, bool includeAllSections = false)
        {
            var foundIds = new List<string>();

            using (NetOffice.WordApi.StoryRanges ranges = document.StoryRanges)
            {
                foreach (NetOffice.WordApi.Range storyRange in ranges)
                {
                    NetOffice.WordApi.Range rangeStory = storyRange;
                    do
                  {
                        IEnumerable<InlineShape> iInlineShapes = null;
                        try
                        {
                            // A failure while reading the story's inline shapes leaves the list
                            // null, so that story is skipped.
                            iInlineShapes = rangeStory.InlineShapes.Where(x => x.Type == WdInlineShapeType.wdInlineShapePicture);
                        }
                        catch (COMException)
                        {
                            //ignore
                        }

                        if (iInlineShapes != null)
                        {
                            foreach (InlineShape iShapeObject in iInlineShapes)
                            {
                                string iShapeName;
                                try
                                {
                                    iShapeName = GetInlineShapeName(iShapeObject);
                                    // When the XML holds no VML shape, the name is read by
                                    // converting the picture to a shape and back.
                                    if (iShapeName == null)
                                    {
                                        NetOffice.WordApi.Shape shapeObject = iShapeObject.ConvertToShape();
                                        iShapeName = shapeObject.Name;
                                        shapeObject.ConvertToInlineShape();
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.TraceWarning("GetAllInlineShapes error: {0}", e);
                                    continue;
                                }

                                // Empty names, including the "" that GetInlineShapeName returns
                                // for a VML shape without an id, are never returned.
                                if (!string.IsNullOrEmpty(iShapeName) && !foundIds.Contains(iShapeName) &&
                                    (string.IsNullOrEmpty(token) || iShapeName.StartsWith(token)))
                                {
                                    foundIds.Add(iShapeName);

                                    yield return new Tuple<string, InlineShape>(iShapeName, iShapeObject);
                                }
                            }
                        }
                        // Headers, footers and similar stories are chained, so every linked story
                        // is visited before moving to the next story type.
                        rangeStory = rangeStory.NextStoryRange;
                    } while (rangeStory != null);
                }
            }

            // Second pass: pictures inside text frames of shapes. Names are not checked against
            // foundIds here.
            foreach (NetOffice.WordApi.Shape shape in document.GetAllShapes(
                DocumentExtension.ShapeHasTextRange, false, includeAllSections))
            {
                IEnumerable<InlineShape> iInlineShapes;

                try
                {
                    // Shapes whose text range cannot be read are skipped entirely.
                    iInlineShapes = shape
                        .TextFrame
                        .TextRange
                        .InlineShapes
                        .Where(x => x.Type == WdInlineShapeType.wdInlineShapePicture);
                }
                catch (COMException)
                {
                    //ignore
                    continue;
                }
                
                foreach (InlineShape iShapeObject in iInlineShapes)
                {
                    string iShapeName;

                    try
                    {
                        // Passing the parent shape lets the name lookup fall back to the text
                        // frame's XML.
                        iShapeName = GetInlineShapeName(iShapeObject, shape);
                        if (iShapeName == null)
                        {
                            NetOffice.WordApi.Shape shapeObject = iShapeObject.ConvertToShape();
                            iShapeName = shapeObject.Name;
                            shapeObject.ConvertToInlineShape();
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceWarning("GetAllInlineShapes error: {0}", e);
                        continue;
                    }

                    if (!string.IsNullOrEmpty(iShapeName) &&
                        (string.IsNullOrEmpty(token) || iShapeName.StartsWith(token)))
                    {
                        yield return new Tuple<string, InlineShape>(iShapeName, iShapeObject);
                    }
                }
            }
            
        }

        /// <summary>
        /// A lazy iterator over picture content controls whose XML mapping XPath starts with "/"
        /// plus the prefix plus "/". It searches every story range chain, then shape text frames
        /// without the all-sections option. Control IDs are tracked in both passes, so each control
        /// is yielded at most once.
        /// </summary>
        private static IEnumerable<ContentControl> GetAllImageControls(
            NetOffice.WordApi.Document document)
        {
            var foundIds = new List<string>();

            using (StoryRanges ranges = document.StoryRanges)
            {
                foreach (NetOffice.WordApi.Range storyRange in ranges)
                {
                    NetOffice.WordApi.Range rangeStory = storyRange;
                    do
                {
                        foreach (ContentControl cc in rangeStory.ContentControls)
                    {
                        try
                        {
                            // Controls of another type, already yielded, unmapped or mapped
                            // outside the image prefix are skipped. If reading these properties
                            // throws a COMException, the control is logged and skipped.
                            if (cc.Type != WdContentControlType.wdContentControlPicture ||
                                    foundIds.Contains(cc.ID) || cc.XMLMapping == null ||
                                string.IsNullOrEmpty(cc.XMLMapping.XPath) ||
                                !cc.XMLMapping.XPath.StartsWith("/" + ImageNamePrefix + "/"))
                                continue;
                        }
                        catch (COMException e)
                        {
                            Trace.TraceWarning("GetAllImageControls error: {0}", e);
                            continue;
                        }

                        yield return cc;
                        // The ID is recorded after the caller has handled the control, and the
                        // caller may have changed the range.
                        foundIds.Add(cc.ID);
                    }
                    rangeStory = rangeStory.NextStoryRange;
                    } while (rangeStory != null);
                }
            }

            // Second pass: content controls inside text frames of shapes that have a text range.
            foreach (NetOffice.WordApi.Shape shape in document.GetAllShapes(DocumentExtension.ShapeHasTextRange, false, false))
            {
                foreach (ContentControl cc in shape.TextFrame.TextRange.ContentControls)
                {
                    try
                    {
                        if (cc.Type != WdContentControlType.wdContentControlPicture ||
                            foundIds.Contains(cc.ID) || cc.XMLMapping == null ||
                            string.IsNullOrEmpty(cc.XMLMapping.XPath) ||
                            !cc.XMLMapping.XPath.StartsWith("/" + ImageNamePrefix + "/"))
                            continue;
                    }
                    catch (COMException e)
                    {
                        Trace.TraceWarning("GetAllImageControls error: {0}", e);
                        continue;
                    }

                    yield return cc;
                    foundIds.Add(cc.ID);
                }
            }
        }

        /// <summary>
        /// Trys to determine the inline shape name using its its XML content.
        /// </summary>
        /// <param name="shape">Shape object</param>
        /// <param name="parentShape">Shape if the inline shape is located in a Shape (case of GetAllInlineShapes)</param>
        /// <returns>id of shape</returns>
        private static string GetInlineShapeName(InlineShape shape, NetOffice.WordApi.Shape parentShape = null)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                var nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
                // The VML namespace must be registered so that the "//v:shape" query resolves.
                nsmgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");

                // Range.XML returns the range as WordprocessingML, which still carries VML for
                // pictures.
                xmlDocument.LoadXml(shape.Range.XML);
                var shapeNode = xmlDocument.SelectSingleNode("//v:shape", nsmgr);
                if (shapeNode == null && parentShape != null)
                {
                    xmlDocument.LoadXml(parentShape.TextFrame.TextRange.XML);
                    shapeNode = xmlDocument.SelectSingleNode("//v:shape", nsmgr);
                }

                if (shapeNode == null)
                {
                    return null;
                }

                if (shapeNode.Attributes != null)
                {
                    XmlAttribute nameAttribute = shapeNode.Attributes["id"];
                    if (nameAttribute != null)
                    {
                        return nameAttribute.Value;
                    }
                }

            }
            catch (Exception e)
            {
                Trace.TraceWarning("GetInlineShapeName exception: {0}", e);
                return null;
            }
            // Reached only when a v:shape exists but has no id attribute; the callers then skip
            // the picture.
            return "";
        }
    }
}
