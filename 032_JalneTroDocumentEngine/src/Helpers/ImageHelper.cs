/*
 * Replaces pictures in a Word package with base64 image data taken from a dictionary of image
 * nodes, and keeps a list of image size definitions in step with the drawings. Two paths lead in.
 * UpdateImages finds drawings whose DocProperties name carries the image prefix and an id, and
 * maps each id through a definition's XPath to a node. ManuallyBindImages follows content-control
 * data bindings whose XPath names the node directly. Both paths run the main document, then every
 * header, then every footer. They share the ReplaceImage logic: find the blip's image part, split
 * it off if another image already claimed it, keep the height and scale the width to the new
 * aspect ratio, store the bytes, and record an MD5 hash on the definition.
 */
namespace JalneTro.DocumentEngine.Helpers
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.IO;
  using System.Linq;
  using System.Security.Cryptography;
  using System.Text;
  using System.Xml;
  using System.Xml.Linq;

  using DocumentFormat.OpenXml;
  using DocumentFormat.OpenXml.Drawing;
  using DocumentFormat.OpenXml.Drawing.Wordprocessing;
  using DocumentFormat.OpenXml.Packaging;
  using DocumentFormat.OpenXml.Wordprocessing;

  using JalneTro.Shared.Document;
  using JalneTro.Shared.Helper;
  using JalneTro.Shared.NetStandard.Infrastructure;
  using JalneTro.Shared.Utilities;

  /// <summary>
  /// Helper class to update the images in a document from the images defined in the document part.
  /// </summary>
  public static class ImageHelper
  {
    /// <summary>
    /// An epsilon value for checking double equality.
    /// </summary>
    public const double Epsilon = 1e-08;

    /// <summary>
    /// The name prefix for all JalneTro objects (used as a prefix for the doc properties 'name' attribute).
    /// IMPORTANT NOTE: must always used in combination with a non standard character (currently underscore is used) because the .ToLower() function changes the chars to lowercase. Becasue of that the IDs cannot be extracted.
    /// </summary>
    public const string ImageNamePrefix = "ooImg";

    /// <summary>
    /// The empty image base64.
    /// </summary>
    public const string EmptyImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=";

    /// <summary>
    /// Updates the images.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="imageDefinitionPart">The image definition part.</param>
    /// <param name="imageNodes">The image nodes.</param>
    /// <returns><see cref="ExecutionResult"/> which indicates if there where warnings.</returns>
    public static ExecutionResult UpdateImages(WordprocessingDocument document, JalneTroImageDefinitionPart imageDefinitionPart, Dictionary<string, ImageNode> imageNodes)
    {
      // The result starts as OK, and warnings from every replaced drawing are merged into it; a
      // null argument or an empty node dictionary returns it untouched.
      ExecutionResult retVal = ExecutionResult.OK();

      if (document == null)
      {
        return retVal;
      }

      if (imageDefinitionPart == null)
      {
        return retVal;
      }

      if (imageNodes == null)
      {
        return retVal;
      }

      if (imageNodes.Count == 0)
      {
        return retVal;
      }

      // Shared by every ReplaceImage call below. imageRelations maps each part's URI to a table of
      // relationship id to node name, so a part can tell when one image part is already filled for
      // another node. processedImageIds holds the definition ids already used by a drawing.
      Dictionary<Uri, Dictionary<string, string>> imageRelations = new Dictionary<Uri, Dictionary<string, string>>();
      HashSet<int> processedImageIds = new HashSet<int>();

      Dictionary<int, ImageSizeDefinition> imageDefinitions = new Dictionary<int, ImageSizeDefinition>();
      foreach (ImageSizeDefinition imageDef in imageDefinitionPart.ImageDefinitions)
      {
        // The first definition seen for an id wins. Later duplicates are dropped with a warning,
        // so drawings named with that id bind to the first one.
        if (!imageDefinitions.ContainsKey(imageDef.Id))
        {
          imageDefinitions[imageDef.Id] = imageDef;
        }
        else
        {
          // Fatal! Usually there are problems with document.xml.rels
          // This was a template bug, fixed now but migrate old templates to new structure.
          // Do not merge/overwrite because then markups will break in document.xml!
          string warning = $"ImageHelper found a duplicated key '{imageDef.Id}' in the imagepart, which was ignored. Should not occure with new templates.";
          retVal.AddWarning(warning, warning);
        }
      }

      // Keys are the main document part, each header part and each footer part. Values are their
      // drawings whose name starts with the prefix.
      Dictionary<OpenXmlPart, IEnumerable<DocProperties>> docProperties = GetDocProperties(document.MainDocumentPart, ImageNamePrefix);
      foreach (var part in docProperties)
      {
        foreach (var docProperty in part.Value)
        {
          // The += on ExecutionResult merges each drawing's warnings into the running result.
          retVal += ReplaceImage(docProperty, part.Key, imageDefinitions, imageNodes, imageRelations, processedImageIds);
        }
      }

      // Writing the values back drops the duplicates skipped above. It also keeps any cloned
      // definitions ReplaceImage added for drawings that shared an id.
      imageDefinitionPart.ImageDefinitions = imageDefinitions.Values.ToList();

      return retVal;
    }

    /// <summary>
    /// Extracts the images from the document part.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="removeImagesAndUpdatePart">if set to <c>true</c> [remove images and update part].</param>
    /// <returns>Dictionary with imageNodes</returns>
    public static Dictionary<string, ImageNode> ExtractImagesFromDocumentPart(WordprocessingDocument document, bool removeImagesAndUpdatePart)
    {
      // The document part is the custom XML part whose root is in the JalneTro namespace.
      CustomXmlPart customXmlPart = document.MainDocumentPart.CustomXmlParts.FirstOrDefault(
        t =>
        {
          // Each custom XML part's stream is loaded only to test its root namespace; the first
          // part that matches is used.
          var root = XDocument.Load(t.GetStream()).Root;
          return root is { Name.NamespaceName: JalneTroDocumentPart.Namespace };
        });
      // With no matching part, or a null deserialization, the method returns an empty dictionary
      // instead of throwing.
      var documentPart = customXmlPart == null ? null : XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(customXmlPart.GetStream());
      if (documentPart == null)
      {
        return new Dictionary<string, ImageNode>();
      }

      Dictionary<string, ImageNode> imageNodes = documentPart.ExtractImages(removeImagesAndUpdatePart);

      // The custom XML part is rewritten only when removal was requested, so the stripped document
      // part replaces the stored one.
      if (removeImagesAndUpdatePart)
      {
        using (var ms = new MemoryStream())
        {
          using (var xtw = new XmlTextWriter(ms, Encoding.UTF8))
          {
            XmlHelper.Serialize(xtw, documentPart);
            // Rewinding is needed because serializing leaves the position at the end. FeedData
            // replaces the part's whole content with the stream read from its current position.
            ms.Seek(0, SeekOrigin.Begin);
            customXmlPart.FeedData(ms);
          }
        }
      }

      return imageNodes;
    }

    /// <summary>
    /// Updates the manual image bindings in the document.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="imageDefinitionPart">The image definition part.</param>
    /// <param name="imageNodes">The image nodes.</param>
    /// <returns><see cref="ExecutionResult"/> which indicates if there where warnings.</returns>
    public static ExecutionResult ManuallyBindImages(WordprocessingDocument document, JalneTroImageDefinitionPart imageDefinitionPart, Dictionary<string, ImageNode> imageNodes)
    {
      // The same guards as UpdateImages apply: any null input or an empty node dictionary yields a
      // plain OK.
      ExecutionResult retVal = ExecutionResult.OK();

      if (document == null)
      {
        return retVal;
      }

      if (imageDefinitionPart == null)
      {
        return retVal;
      }

      if (imageNodes == null)
      {
        return retVal;
      }

      if (imageNodes.Count == 0)
      {
        return retVal;
      }

      // This table maps relationship id to node id for one part only. Relationship ids are scoped
      // per part, so it is cleared before each header and each footer.
      Dictionary<string, string> imageRelations = new Dictionary<string, string>();
      // Both XPath forms are picked up: the older "//Image[@id='x']" form and the "/ooImg/x" form
      // that ReplaceImage rewrites every found binding to.
      IEnumerable<DataBinding> dataBindings = document.MainDocumentPart.Document.Descendants<DataBinding>()
        .Where(x => x.XPath != null && x.XPath.HasValue && (x.XPath.Value.StartsWith("//Image[@id='") || x.XPath.Value.StartsWith("/ooImg/")));
      foreach (DataBinding element in dataBindings)
      {
        retVal += ReplaceImage(element, document.MainDocumentPart, imageDefinitionPart, imageNodes, imageRelations);
      }

      foreach (HeaderPart header in document.MainDocumentPart.HeaderParts)
      {
        imageRelations.Clear();
        IEnumerable<DataBinding> headerDataBindings = header.Header.Descendants<DataBinding>()
          .Where(x => x.XPath != null && x.XPath.HasValue && (x.XPath.Value.StartsWith("//Image[@id='") || x.XPath.Value.StartsWith("/ooImg/")));
        foreach (DataBinding element in headerDataBindings)
        {
          retVal += ReplaceImage(element, header, imageDefinitionPart, imageNodes, imageRelations);
        }
      }

      foreach (FooterPart footer in document.MainDocumentPart.FooterParts)
      {
        imageRelations.Clear();
        IEnumerable<DataBinding> footerDataBindings = footer.Footer.Descendants<DataBinding>()
          .Where(x => x.XPath != null && x.XPath.HasValue && (x.XPath.Value.StartsWith("//Image[@id='") || x.XPath.Value.StartsWith("/ooImg/")));
        foreach (DataBinding element in footerDataBindings)
        {
          retVal += ReplaceImage(element, footer, imageDefinitionPart, imageNodes, imageRelations);
        }
      }

      return retVal;
    }

    /// <summary>
    /// Cleans the image definition part and removes all items which are not linked anywhere anymore (For example if an image was deleted).
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="imageDefinitionPart">The image definition part.</param>
    /// <returns>True if there are changes.</returns>
    public static bool CleanImageDefinitionPart(WordprocessingDocument document, JalneTroImageDefinitionPart imageDefinitionPart)
    {
      // Only definitions with an XPath are candidates. A definition without one is never deleted
      // here, and if there are no candidates the package is not scanned at all.
      var imageDefinitionsToDelete = new List<ImageSizeDefinition>(imageDefinitionPart.ImageDefinitions.Where(x => !string.IsNullOrEmpty(x.XPath)));
      if (imageDefinitionsToDelete.Count == 0)
      {
        return false;
      }

      Dictionary<OpenXmlPart, IEnumerable<DocProperties>> docProperties = GetDocProperties(document.MainDocumentPart, ImageNamePrefix);
      foreach (var part in docProperties)
      {
        foreach (var docProperty in part.Value)
        {
          // A prefixed drawing whose name parses to an id protects the definition with that id. A
          // name that does not parse gives -1 and protects nothing.
          int elementId = GetImageId(docProperty);
          if (elementId >= 0)
          {
            imageDefinitionsToDelete.RemoveAll(x => x.Id == elementId);
          }
        }
      }

      // Bindings in the "/ooImg/" form protect the definition whose XPath is the same string.
      // Bindings still in the "//Image[@id=" form are not compared here.
      document.MainDocumentPart.Document.Descendants<DataBinding>().Where(x => x.XPath.Value.StartsWith("/ooImg/")).ToList()
        .ForEach(y => imageDefinitionsToDelete.RemoveAll(z => z.XPath == y.XPath.Value));
      document.MainDocumentPart.HeaderParts.ToList().ForEach(header => header.Header.Descendants<DataBinding>().Where(x => x.XPath.Value.StartsWith("/ooImg/")).ToList()
        .ForEach(y => imageDefinitionsToDelete.RemoveAll(z => z.XPath == y.XPath.Value)));
      document.MainDocumentPart.FooterParts.ToList().ForEach(footer => footer.Footer.Descendants<DataBinding>().Where(x => x.XPath.Value.StartsWith("/ooImg/")).ToList()
        .ForEach(y => imageDefinitionsToDelete.RemoveAll(z => z.XPath == y.XPath.Value)));

      // Whatever is left in the candidate list is linked by no drawing and no binding. It is
      // removed, and true tells the caller the part changed.
      if (imageDefinitionsToDelete.Count > 0)
      {
        imageDefinitionPart.ImageDefinitions.RemoveAll(new List<ImageSizeDefinition>(imageDefinitionsToDelete).Contains);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Generates the image hash.
    /// </summary>
    /// <param name="imageBytes">The image bytes.</param>
    /// <returns>MD5 hash as string.</returns>
    public static string GenerateImageHash(byte[] imageBytes)
    {
      // MD5 always yields 16 bytes, so the hash string is always 32 characters.
      byte[] hashBytes;
      using (var md5 = new MD5CryptoServiceProvider())
      {
        hashBytes = md5.ComputeHash(imageBytes);
      }

      var builder = new StringBuilder(hashBytes.Length * 2);
      foreach (byte b in hashBytes)
      {
        // The "x2" format gives two lowercase hex digits per byte with a leading zero; for
        // example, byte 10 becomes "0a" and byte 255 becomes "ff".
        builder.Append(b.ToString("x2"));
      }

      return builder.ToString();
    }

    private static int GetImageId(DocProperties properties)
    {
      int result;
      // The id is whatever follows "ooImg_". For example, "ooImg_42" has length 8, Substring(6)
      // gives "42", and the result is 42. A name of six characters or fewer, or one with
      // non-numeric text after the prefix, gives -1.
      string imageIdString = properties.Name.Value.Count() > 6 ? properties.Name.Value.Substring((ImageNamePrefix + "_").Length) : string.Empty;
      return int.TryParse(imageIdString, out result) ? result : -1;
    }

    private static ExecutionResult ReplaceImage(DocProperties element, OpenXmlPart part, Dictionary<int, ImageSizeDefinition> imageDefinitions, Dictionary<string, ImageNode> imageNodes, Dictionary<Uri, Dictionary<string, string>> imageRelations, ISet<int> processedImageIds)
    {
      ExecutionResult retVal = ExecutionResult.OK();

      // A missing name or an empty input returns OK with no warning.
      if (imageNodes == null || imageNodes.Count == 0 || imageDefinitions == null || !element.Name.HasValue)
      {
        return retVal;
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper processing '{0}'", element.Name);

      // -1 from GetImageId means the name held no parsable id; this is reported as a warning and
      // the drawing is left unchanged.
      int elementId = GetImageId(element);
      if (elementId < 0)
      {
        return retVal.AddWarning("Negative Image ID", "Negative Image ID");
      }

      ImageSizeDefinition imageDefinition;
      // A drawing whose id has no definition, or whose definition has no XPath, is skipped without
      // a warning.
      if (!imageDefinitions.TryGetValue(elementId, out imageDefinition) || string.IsNullOrEmpty(imageDefinition.XPath))
      {
        return retVal;
      }

      // The node name is cut out of the "//Image[@id='…']" form. For example,
      // "//Image[@id='logo']" has 19 characters; skipping the 13-character prefix and the
      // 2-character suffix leaves Substring(13, 4) = "logo".
      string elementName = imageDefinition.XPath.Substring("//Image[@id='".Count(), imageDefinition.XPath.Count() - "//Image[@id='".Count() - "']".Count());
      if (!imageNodes.ContainsKey(elementName) || string.IsNullOrEmpty(imageNodes[elementName].ImageBase64))
      {
        string warning = $"ImageHelper no image node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      // DocProperties sits inside the drawing, so climbing its ancestors reaches the enclosing
      // Drawing.
      Drawing drawingElement = GetParentDrawing(element);
      if (drawingElement == null)
      {
        string warning = $"ImageHelper no drawing node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      // Only the first blip in the drawing is replaced.
      Blip blip = drawingElement.Descendants<Blip>().FirstOrDefault();
      if (blip == null)
      {
        string warning = $"ImageHelper no blip node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper found blip element for '{0}'", element.Name);

      StringValue embed = blip.Embed;
      if (embed == null)
      {
        string warning = $"ImageHelper no embed node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      // The blip's r:embed is a relationship id local to the containing part, so it is resolved
      // among that part's child parts.
      IdPartPair idPartPair = part.Parts.FirstOrDefault(pa => pa.RelationshipId == embed);
      if (idPartPair == null)
      {
        string warning = $"ImageHelper no idPartPair node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      var imagePart = idPartPair.OpenXmlPart as ImagePart;
      if (imagePart == null)
      {
        string warning = $"ImageHelper no imagePart node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      // Several drawings can point at one image part. If this relationship already carries another
      // node's image in this part, feeding the bytes here would overwrite that image, so the blip
      // must be moved to its own part.
      if (imageRelations.ContainsKey(part.Uri) && imageRelations[part.Uri].ContainsKey(embed) && imageRelations[part.Uri][embed] != elementName)
      {
        if (imageRelations[part.Uri].ContainsValue(elementName))
        {
          // A relationship already filled with this node's image is reused, so identical images
          // share one part.
          blip.Embed = imageRelations[part.Uri].First(x => x.Value == elementName).Key;
          imagePart = part.Parts.First(pa => pa.RelationshipId == blip.Embed).OpenXmlPart as ImagePart;
          System.Diagnostics.Trace.TraceInformation($"Changed image part relation for '{elementName}': {embed} -> {blip.Embed}");
        }
        else
        {
          // Otherwise a new empty image part with the same content type is added to the containing
          // part, and the blip is pointed at it. For any part type other than these three,
          // imagePart stays the shared one.
          if (part is MainDocumentPart documentPart)
          {
            imagePart = documentPart.AddImagePart(imagePart.ContentType);
            blip.Embed = documentPart.GetIdOfPart(imagePart);
          }
          else if (part is HeaderPart headerPart)
          {
            imagePart = headerPart.AddImagePart(imagePart.ContentType);
            blip.Embed = headerPart.GetIdOfPart(imagePart);
          }
          else if (part is FooterPart footerPart)
          {
            imagePart = footerPart.AddImagePart(imagePart.ContentType);
            blip.Embed = footerPart.GetIdOfPart(imagePart);
          }

          System.Diagnostics.Trace.TraceInformation($"Missing image part for '{elementName}', relation '{embed}'. Created new part with relation '{blip.Embed}'.");
        }
      }

      // The reuse branch casts with as, so a relationship that does not lead to an ImagePart ends
      // here with a warning.
      if (imagePart == null)
      {
        string warning = $"ImageHelper no imagePart node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      // The relationship now in the blip is recorded for this node, so later drawings in the same
      // part can reuse it or avoid it.
      if (!imageRelations.ContainsKey(part.Uri))
      {
        imageRelations.Add(part.Uri, new Dictionary<string, string>());
      }

      if (!imageRelations[part.Uri].ContainsKey(blip.Embed))
      {
        imageRelations[part.Uri].Add(blip.Embed, elementName);
      }

      // Both size elements are needed. Extent sets the layout size of the drawing and Extents sets
      // the picture shape's size, and both receive the same new width.
      Extent extent = drawingElement.Descendants<Extent>().FirstOrDefault();
      Extents extents = drawingElement.Descendants<Extents>().FirstOrDefault();
      if (extent == null || extents == null)
      {
        string warning = $"ImageHelper no imagePart node found for element '{element.Name}' with name '{elementName}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper old image size for {0}: {1}/{2}", element.Name, extent.Cx, extent.Cy);

      // The height is kept and the width follows the new image's aspect ratio. For example, a
      // 400×200 pixel image with cy = 1,000,000 gives newCx = 400 × 1,000,000 / 200 = 2,000,000.
      double cy = Convert.ToDouble(extent.Cy.Value);
      double newCx = 0;
      var imageBytes = Convert.FromBase64String(imageNodes[elementName].ImageBase64);
      using (MemoryStream ms = new MemoryStream(imageBytes))
      {
        Image img = new Bitmap(ms);
        // When the height is zero (within Epsilon), newCx stays 0 and the width is set to 0.
        if (Math.Abs(cy - 0) > Epsilon)
        {
          newCx = img.Width * cy / img.Height;
        }
      }

      // Rounding is away from zero, so a computed width of 2.5 becomes 3.
      extent.Cx = (long)Math.Round(newCx, MidpointRounding.AwayFromZero);
      extents.Cx = extent.Cx;

      System.Diagnostics.Trace.TraceInformation("ImageHelper new image size for {0}: {1}/{2}", element.Name, extent.Cx, extent.Cy);

      // A second stream over the same bytes is opened because the Bitmap consumed the first one.
      // FeedData replaces the image part's content.
      using (MemoryStream image = new MemoryStream(imageBytes))
      {
        imagePart.FeedData(image);
      }

      // A second drawing bound to an id already used in this run gets a copy of the definition
      // with a new id. The copy keeps the hash from the first drawing and is not rehashed here.
      if (processedImageIds.Contains(imageDefinition.Id))
      {
        // Fatal! this can happen if the image definitions have duplicated XPaths and only the image hashes are different.
        // Migrate template in this case!

        imageDefinition = new ImageSizeDefinition
        {
          Height = imageDefinition.Height,
          Width = imageDefinition.Width,
          ImageHash = imageDefinition.ImageHash,
          XPath = imageDefinition.XPath,
          Id = RandomEx.R.Next(int.MaxValue)
        };
        imageDefinitions.Add(imageDefinition.Id, imageDefinition);
        // Renaming the drawing to the new id binds it to the copy on later runs instead of sharing
        // the first definition.
        element.Name = ImageNamePrefix + "_" + imageDefinition.Id;
      }
      else
      {
        // The hash is taken from the bytes just written, so the definition reflects the current
        // image.
        imageDefinition.ImageHash = GenerateImageHash(imageBytes);
      }

      // Marking the id makes any later drawing with the same id take the clone branch above.
      processedImageIds.Add(imageDefinition.Id);

      System.Diagnostics.Trace.TraceInformation("ImageHelper replaced image for '{0}'", element.Name);

      return retVal;
    }

    private static ExecutionResult ReplaceImage(DataBinding element, OpenXmlPart part, JalneTroImageDefinitionPart imageDefinitionPart, Dictionary<string, ImageNode> imageNodes, Dictionary<string, string> imageRelations)
    {
      ExecutionResult retVal = ExecutionResult.OK();

      System.Diagnostics.Trace.TraceInformation("ImageHelper processing dataBinding '{0}'", element.XPath);

      // The node id comes from either XPath form. For example, "/ooImg/logo" gives "logo" from
      // Substring(7), and "//Image[@id='logo']" gives "logo" as in the other overload.
      string nodeId = element.XPath.Value.StartsWith("/ooImg/") ? element.XPath.Value.Substring("/ooImg/".Count()) : element.XPath.Value.Substring("//Image[@id='".Count(), element.XPath.Value.Count() - "//Image[@id='".Count() - "']".Count());

      if (!imageNodes.ContainsKey(nodeId) || string.IsNullOrEmpty(imageNodes[nodeId].ImageBase64))
      {
        string warning = $"ImageHelper no node found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      // The binding is rewritten to the "/ooImg/" form only after a node was found. Bindings
      // without data keep their old XPath.
      element.XPath.Value = "/ooImg/" + nodeId;

      // The search starts at the binding itself and climbs to the content control that holds it.
      var bindingParent = GetParentElement<SdtElement>(element);
      if (bindingParent == null)
      {
        string warning = $"ImageHelper no bindingParent found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      // The block-level content is tried first and the run-level content second.
      var contentElement = bindingParent.ChildElements.First<SdtContentBlock>() ?? (OpenXmlElement)bindingParent.ChildElements.First<SdtContentRun>();
      if (contentElement == null)
      {
        string warning = $"ImageHelper no contentElement found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      // Only the first drawing inside the control's content is updated.
      var drawingElement = contentElement.Descendants<Drawing>().FirstOrDefault();
      if (drawingElement == null)
      {
        string warning = $"ImageHelper no drawingElement found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper found drawing element for '{0}'", element.XPath);

      Blip blip = drawingElement.Descendants<Blip>().FirstOrDefault();
      if (blip == null)
      {
        string warning = $"ImageHelper no blip found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper found blip element for '{0}'", element.XPath);

      StringValue embed = blip.Embed;
      if (embed == null)
      {
        string warning = $"ImageHelper no embed found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      // The relationship id is looked up in the part that owns this binding, which is why the
      // caller passes the header or footer part.
      IdPartPair idPartPair = part.Parts.FirstOrDefault(pa => pa.RelationshipId == embed);
      if (idPartPair == null)
      {
        string warning = $"ImageHelper no idPartPair found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      var imagePart = idPartPair.OpenXmlPart as ImagePart;
      if (imagePart == null)
      {
        string warning = $"ImageHelper no imagePart found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      // This follows the same sharing rule as the DocProperties overload, but keyed only by
      // relationship id, because the caller keeps one table per part.
      if (imageRelations.ContainsKey(embed) && imageRelations[embed] != nodeId)
      {
        if (imageRelations.ContainsValue(nodeId))
        {
          blip.Embed = imageRelations.First(x => x.Value == nodeId).Key;
          imagePart = part.Parts.First(pa => pa.RelationshipId == blip.Embed).OpenXmlPart as ImagePart;
          System.Diagnostics.Trace.TraceInformation($"Changed image part relation for '{nodeId}': {embed} -> {blip.Embed}");
        }
        else
        {
          if (part is MainDocumentPart documentPart)
          {
            imagePart = documentPart.AddImagePart(imagePart.ContentType);
            blip.Embed = documentPart.GetIdOfPart(imagePart);
          }
          else if (part is HeaderPart headerPart)
          {
            imagePart = headerPart.AddImagePart(imagePart.ContentType);
            blip.Embed = headerPart.GetIdOfPart(imagePart);
          }
          else if (part is FooterPart footerPart)
          {
            imagePart = footerPart.AddImagePart(imagePart.ContentType);
            blip.Embed = footerPart.GetIdOfPart(imagePart);
          }

          // Unlike the DocProperties overload, creating a new part here is reported to the caller
          // as a warning, not only traced.
          string warning = $"Missing image part for '{nodeId}', relation '{embed}'." +
                           $"Created new part with relation '{blip.Embed}'.";
          retVal.AddWarning(warning, warning);
        }
      }

      if (imagePart == null)
      {
        string warning = $"ImageHelper no imagePart found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper found image part for '{0}'", element.XPath);

      // The actual image is linked by an extra indirection through the r:embed-Value: so setting the image size in docProperties does not work.
      // in order to find out wich image is binded to which XPath, we have to build a dictionary with all dataBindings in the document first.
      if (!imageRelations.ContainsKey(blip.Embed))
      {
        // The first node recorded for a relationship id keeps it; a later entry under the same id
        // is not overwritten.
        imageRelations.Add(blip.Embed, nodeId);
      }

      // Now the normal image scaling stuff.
      var extent = drawingElement.Descendants<Extent>().FirstOrDefault();
      var extents = drawingElement.Descendants<Extents>().FirstOrDefault();
      if (extent == null || extents == null)
      {
        string warning = $"ImageHelper no extent/extents found for element '{nodeId}'";
        return retVal.AddWarning(warning, warning);
      }

      System.Diagnostics.Trace.TraceInformation("ImageHelper old image size for {0}: {1}/{2}", element.XPath, extent.Cx, extent.Cy);

      // Same scaling as the other overload: keep cy and set Cx = width × cy / height, or 0 when cy
      // is zero.
      double cy = Convert.ToDouble(extent.Cy.Value);
      double newCx = 0;
      var imageBytes = Convert.FromBase64String(imageNodes[nodeId].ImageBase64);
      using (MemoryStream memoryStream = new MemoryStream(imageBytes, 0, imageBytes.Length))
      {
        Image img = new Bitmap(memoryStream);
        if (Math.Abs(cy - 0) > Epsilon)
        {
          newCx = img.Width * cy / img.Height;
        }
      }

      extent.Cx = (long)Math.Round(newCx, MidpointRounding.AwayFromZero);
      extents.Cx = extent.Cx;

      System.Diagnostics.Trace.TraceInformation("ImageHelper new image size for {0}: {1}/{2}", element.XPath, extent.Cx, extent.Cy);

      // The first stream was consumed by the Bitmap, so the bytes are read again for FeedData.
      using (MemoryStream imageStream = new MemoryStream(imageBytes, 0, imageBytes.Length))
      {
        imagePart.FeedData(imageStream);
      }

      // Definitions are matched by the normalized "/ooImg/" XPath. When none matches, a new one is
      // added with that XPath and without size values.
      var image = imageDefinitionPart.ImageDefinitions.FirstOrDefault(x => x.XPath == element.XPath.Value);
      if (image == null)
      {
        image = new ImageSizeDefinition
        {
          Id = RandomEx.R.Next(int.MaxValue),
          XPath = element.XPath.Value,
        };
        imageDefinitionPart.ImageDefinitions.Add(image);
      }

      // The hash is recomputed on every binding, so a definition always carries the hash of the
      // last image written for its XPath.
      image.ImageHash = GenerateImageHash(imageBytes);

      System.Diagnostics.Trace.TraceInformation("ImageHelper replaced image for '{0}'", element.XPath);

      return retVal;
    }

    private static Drawing GetParentDrawing(OpenXmlElement element)
    {
      return GetParentElement<Drawing>(element);
    }

    private static T GetParentElement<T>(OpenXmlElement element)
      where T : OpenXmlElement
    {
      // The walk includes the starting element, so an element that is already a T is returned as
      // is. Reaching the root without a match gives null.
      OpenXmlElement currentElement = element;
      while (currentElement != null)
      {
        if (currentElement is T)
        {
          return currentElement as T;
        }

        currentElement = currentElement.Parent;
      }

      return null;
    }

    private static Dictionary<OpenXmlPart, IEnumerable<DocProperties>> GetDocProperties(MainDocumentPart documentPart, string namePrefix)
    {
      // The main document part is entered first, then each header part, then each footer part;
      // each part appears once as a key.
      var retVal = new Dictionary<OpenXmlPart, IEnumerable<DocProperties>>
      {
        { documentPart, GetDocProperties(documentPart.Document, namePrefix) }
      };
      foreach (HeaderPart header in documentPart.HeaderParts)
      {
        retVal.Add(header, GetDocProperties(header.Header, namePrefix));
      }

      foreach (FooterPart footer in documentPart.FooterParts)
      {
        retVal.Add(footer, GetDocProperties(footer.Footer, namePrefix));
      }

      return retVal;
    }

    private static IEnumerable<DocProperties> GetDocProperties(OpenXmlElement element, string namePrefix)
    {
      // The match is a case-sensitive prefix test on the name. The sequence is deferred, so it is
      // evaluated when the caller iterates it.
      return element.Descendants<DocProperties>().Where(x => x.Name.Value.StartsWith(namePrefix));
    }
  }
}
