using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.Shared.Helper
{
	public static class XmlExtensions
	{
		/// <summary>
		/// Index-based XPath does not work properly with xml documents that belong to OpenXML parts (they seem to contain some namespace
		/// information that breaks processing index-based XPath attributes). This is why we use two helpers methods.
		/// UpdateIds() updates all ids of zip parts that are NOT customxml parts. Where customxml parts are present, UpdateCustomXmlPartsIds() is
		/// explicitly called afterwards. The two operations cannot be done in reverse order because bookmarks ids that exist in OpenXML parts
		/// must not be duplicated in customxml parts (at least according to schema validation).
		/// </summary>
		public static uint UpdateIds(this XDocument document, uint startid = 1)
		{
			// The order matters: each step continues from the id the previous step returned, so
			// ids never collide across docPr, controls and bookmarks.
			var id = document.UpdateDocPrId(startid);
			id = document.UpdateControlNames(id);
			id = document.UpdateBookmarkAndInsertionIds(id);

			return id;
		}

		public static uint UpdateDocPrId(this XDocument document, uint id)
		{
			var newId = id;
			var namespaceManager = XmlHelper.CreateNamespaceManager();

			// recreate list after each modification, to support Linq lazy query evaluation
			foreach (var docPr in document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]//wp:docPr", namespaceManager).ToList())
			{
				// The id attribute here has no namespace, unlike the w:id used for bookmarks.
				var idAttr = docPr.Attribute(IdAttrName);
				if (idAttr != null)
				{
					// For example, three docPr elements with startid 1 get ids 1, 2 and 3, and 4
					// is returned.
					idAttr.SetValue(newId++);
				}
			}

			return newId;
		}
		public static uint UpdateControlNames(this XDocument document, uint id)
		{
			var newId = id;
			var namespaceManager = XmlHelper.CreateNamespaceManager();
			// recreate list after each modification, to support Linq lazy query evaluation
			foreach (var control in document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]//w:control", namespaceManager).ToList())
			{
				var nameAttr = control.Attribute(NameAttrName);
				// The counter moves for every named control, so no two controls share a number.
				if (nameAttr != null)
				{
					nameAttr.SetValue("Control" + newId);
					newId++;
				}
			}
			return newId;
		}

		/// <summary>Start with given id, update doc PR element and then starts and ends of bookmarks, starts and ends of insertions, starts and ends of deletions per unique ids</summary>
		/// <param name="document">OpenXML XDocument</param>
		/// <param name="id">Start with given id</param>
		/// <returns>Next available id</returns>
		public static uint UpdateBookmarkAndInsertionIds(this XDocument document, uint id)
		{
			// A start id of 0 is raised to 1.
			var newId = id == 0 ? 1 : id;
			var namespaceManager = XmlHelper.CreateNamespaceManager();
			foreach (var part in document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]", namespaceManager).ToList())
			{
				List<XElement> updatedEndNodes = new List<XElement>();
				foreach (var idAttr in part.XPathSelectElements(".//w:bookmarkStart", namespaceManager).Select(el => el.Attribute(IdAttrFullName)).Where(at => at != null))
				{
					var currentStartBookmarkId = Convert.ToInt32(idAttr.Value);
					var relatedStartBookmarks = part.Descendants(BookmarkEndNodeName).Where(
						endNode =>
						{
							// Each end is paired only once, so two starts with the same old id get
							// separate ends instead of both taking the first one.
							if (updatedEndNodes.Contains(endNode))
							{
								return false;
							}
							
							var endNodeIdAttr = endNode.Attribute(IdAttrFullName);

							// Pairing uses the old ids, while ends paired earlier already carry
							// new ids; an old id equal to an earlier new id could pair wrongly,
							// which the updatedEndNodes check partly prevents.
							return (endNodeIdAttr != null) && Convert.ToInt32(endNodeIdAttr.Value) == currentStartBookmarkId;
						})
						.ToList();

					if (relatedStartBookmarks.Count() == 0)
					{
						System.Diagnostics.Trace.TraceWarning("Inconsistent bookmark with id {0}: No end bookmark", currentStartBookmarkId);
					}
					else
					{
						if (relatedStartBookmarks.Count() > 1)
						{
							System.Diagnostics.Trace.TraceWarning("Inconsistent bookmark with id {0}: Multiple end bookmarks", currentStartBookmarkId);
						}

						var endBookmark = relatedStartBookmarks.First();
						updatedEndNodes.Add(endBookmark);

						endBookmark.Attribute(IdAttrFullName).SetValue(newId);
					}

					// A start without an end still gets a fresh id.
					idAttr.SetValue(newId);
					newId++;
				}
			}

			// Process incomplete bookmarks that we haven't visited above
			foreach (var idAttr in
				document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]//w:bookmarkEnd", namespaceManager).ToList()
					.Select(el => el.Attribute(IdAttrFullName)).Where(at => at != null))
			{
				var bookmarkId = Convert.ToInt32(idAttr.Value);
				
				// Unpaired ends keep their ids; newId is moved past any id above it, so later
				// ins/del ids do not reuse it.
				if (bookmarkId > newId)
				{
					System.Diagnostics.Trace.TraceWarning("Inconsistent bookmark with id {0}: No corresponding start bookmark found", bookmarkId);
					newId = (uint)(bookmarkId + 1);
				}
			}

			// Insertions and then deletions take the ids that follow, across all non-customXml
			// parts.
			foreach (var idAttr in
				document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]//w:ins", namespaceManager).ToList()
					.Select(el => el.Attribute(IdAttrFullName)).Where(at => at != null))
			{
				idAttr.SetValue(newId++);
			}

			foreach (var idAttr in
				document.XPathSelectElements("//pkg:part[not(contains(@pkg:name, 'customXml'))]//w:del", namespaceManager).ToList()
					.Select(el => el.Attribute(IdAttrFullName)).Where(at => at != null))
			{
				idAttr.SetValue(newId++);
			}
			return newId;
		}

		/// <summary>
		/// Removes bookmarks starting with "oo_" (one of many element selectionnames container by the snippet)
		/// </summary>
		public static void RemoveJalneTroSnippetBookmarks(this XElement element)
		{
			var namespaceManager = XmlHelper.CreateNamespaceManager();
			var toBeRemoved = new List<XElement>();
			foreach (var startBookmark in element.XPathSelectElements(".//w:bookmarkStart", namespaceManager))
			{
				var nameAttr = startBookmark.Attribute(NameAttrName);
				// Only bookmarks with a w:name starting with "oo_" and a w:id are removed; their
				// ends are matched by id anywhere under the element.
				if (nameAttr != null && nameAttr.Value.StartsWith("oo_"))
				{
					var idAttr = startBookmark.Attribute(IdAttrFullName);
					if (idAttr != null)
					{
						var currentStartBookmarkId = Convert.ToInt32(idAttr.Value);

						var relatedStartBookmarks = element.Descendants(BookmarkEndNodeName).Where(
							endNode =>
							{
								var endNodeIdAttr = endNode.Attribute(IdAttrFullName);
								return (endNodeIdAttr != null) && Convert.ToInt32(endNodeIdAttr.Value) == currentStartBookmarkId;
							})
							.ToList();

						if (relatedStartBookmarks.Count == 0)
						{
							System.Diagnostics.Trace.TraceWarning("RemoveBookmarks: Inconsistent bookmark with id {0} (no end bookmark)", currentStartBookmarkId);
						}
						else
						{
							if (relatedStartBookmarks.Count > 1)
							{
								System.Diagnostics.Trace.TraceWarning("RemoveBookmarks: Inconsistent bookmark with id {0} (multiple end bookmarks)", currentStartBookmarkId);
							}

							// When there are several ends, only the first is removed; the rest
							// stay.
							relatedStartBookmarks.First().Remove();
						}

						toBeRemoved.Add(startBookmark);
					}
				}
			}

			// Starts are removed after the loop, because removing them during the lazy XPath
			// enumeration would change the sequence being read.
			toBeRemoved.ForEach(x =>
			{
				x.Remove();
			});
		}

		/// <summary>
		/// Removes headers and footers from an OpenXML element
		/// </summary>
		public static void RemoveHeadersAndFooters(this XElement element)
		{
			var namespaceManager = XmlHelper.CreateNamespaceManager();
			var toBeRemoved = new List<XElement>();
			toBeRemoved.AddRange(element.XPathSelectElements(".//w:headerReference", namespaceManager));
			toBeRemoved.AddRange(element.XPathSelectElements(".//w:footerReference", namespaceManager));
			// Only the reference elements are removed; the header and footer parts they point to
			// are left in place.
			toBeRemoved.ForEach(x=> 
			{
				x.Remove(); 
			});

			System.Diagnostics.Trace.TraceInformation("Removed {0} headers/footers from openxml snippet", toBeRemoved.Count);
		}

		private static readonly XName IdAttrName = "id";
		private static readonly XName TypeAttrName = "type";
		private static readonly XName IdAttrFullName = XName.Get("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		private static readonly XName NameAttrName = XName.Get("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		private static readonly XName BookmarkEndNodeName = XName.Get("bookmarkEnd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

		/// <summary>
		/// Get attribute of XML element ignoring bad case
		/// </summary>
		/// <remarks>
		/// Attempts to find attribute in following order
		/// - exact match (i.e. name="name")
		/// - lowercase match (name="Name" but Name=="name" requested, found)
		/// - case insensitive match (name="NAME" but Name=="name" requested, found)
		/// </remarks>
		public static T AttributeCaseIrrelevant<T>(this XElement element, string name, T defaultValue = default(T))
		{
			var attr = element.Attribute(name);
			var stringValue = attr?.Value;

			// Missing attributes fall back first to the lowercased name, then to a
			// case-insensitive match on the full name, namespace included.
			if (stringValue == null)
			{
				attr = element.Attribute(name.ToLower());
				stringValue = attr?.Value;
			}

			if (stringValue == null)
			{
				var other = element.Attributes().FirstOrDefault(x => x.Name.ToString().ToLowerInvariant() == name.ToLowerInvariant());
				if (other != null)
				{
					stringValue = other.Value;
				}
			}

			if (stringValue == null)
			{
				return defaultValue;
			}

			try
			{
				// The conversion uses the invariant culture; a FormatException from bad text is
				// not caught, only InvalidCastException falls back to the default.
				return (T)Convert.ChangeType(stringValue, typeof(T), CultureInfo.InvariantCulture);
			}

			catch (InvalidCastException)
			{
				return defaultValue;
			}
		}

	}
}
