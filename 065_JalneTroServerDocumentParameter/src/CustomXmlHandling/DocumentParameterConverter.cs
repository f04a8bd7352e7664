/*
 * Turns a parameter document, given either as a CustomContentSection or as its XML string, into a
 * new CustomContentSection. The XML is run through an embedded XSLT stylesheet, with any header
 * command parameters passed as XSLT arguments. The transform's output is deserialized into the
 * section that gets returned. Each child of the original DataNodes element other than
 * CustomDataNode is then turned into a visible node. That node either gets design-time image
 * handling for the GetDesignData command or is filled from a matching Arguments/Value entry, and
 * is then appended to the result.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.Server.DocumentParameter.CustomXmlHandling
{
	/// <summary>
	/// XML Parameter Converter
	/// </summary>
	public class DocumentParameterConverter
	{
		/// <summary>
		/// Compiled once in the static constructor and reused by every Convert call; a loaded
		/// XslCompiledTransform can serve concurrent Transform calls.
		/// </summary>
		private static readonly XslCompiledTransform Transformer;

		static DocumentParameterConverter()
		{
			Transformer = new XslCompiledTransform();
			// If no manifest resource has this exact name, the stream is null, XmlReader.Create
			// throws and the type initializer fails, so every later use of the class throws
			// TypeInitializationException.
			Transformer.Load(System.Xml.XmlReader.Create(typeof(DocumentParameterConverter).Assembly.GetManifestResourceStream("JalneTro.Server.DocumentParameter.CustomXmlHandling.JalneTroDocParamToCustomXmlPart.xsl")));
		}

		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any value that is not a CustomContentSection must be a string; another type makes
			// the cast throw InvalidCastException.
			var xml = value is CustomContentSection
				? XmlHelper.Serialize((CustomContentSection)value)
				: (string)value;

			var xslArg = new XsltArgumentList();

			// Only a collection of string/object pairs becomes XSLT parameters, each in the empty
			// namespace; any other parameter adds none.
			if (parameter is System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, object>> headerCommandParams)
			{
				// A repeated key makes AddParam throw ArgumentException.
				headerCommandParams.ToList().ForEach(x => xslArg.AddParam(x.Key, string.Empty, x.Value));
			}

			var xmlDocument = XDocument.Parse(xml);
			// Taken from the untransformed document, so the loop reads the original data nodes; if
			// the element is absent this is null and the loop throws.
			var viewDataNodes = xmlDocument.XPathSelectElement("./CustomContentSection/DataNodes");

			var writer = new StringWriter();

			Transformer.Transform(xmlDocument.CreateReader(), xslArg, writer);

			// The transformed XML becomes the returned section; nodes built below are appended to
			// its DataNodes.
			var input = writer.ToString().DeserializeNotStrict<CustomContentSection>();

			// When parameter is itself an XsltArgumentList, its Cmd is read; otherwise Cmd comes
			// from the list just built, and is null if no pair had that key.
			var cmd = (parameter as XsltArgumentList ?? xslArg).GetParam("Cmd", string.Empty);

			foreach (var node in viewDataNodes.Elements())
			{
				// CustomDataNode elements are skipped; CustomDataNode.ConvertFrom builds a typed
				// node from every other child.
				if (node.Name != "CustomDataNode")
				{
					var viewContentNode = CustomDataNode.ConvertFrom(node);

					viewContentNode.Visible = true;

					// Case-insensitive match; a null Cmd falls through to the value lookup below.
					if (cmd?.ToString().ToLowerInvariant() == "GetDesignData".ToLowerInvariant())
					{
						if (viewContentNode is ImageNode imageNode)
						{
							// In design mode, an empty image or one equal to this fixed Base64
							// value is replaced by a second fixed Base64 value.
							if (string.IsNullOrWhiteSpace(imageNode.ImageBase64) || imageNode.ImageBase64 == "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=")
							{
								imageNode.ImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAAEgAAABICAYAAABV7bNHAAAABmJLR0QA/wD/AP+gvaeTAAAACXBI\r\nWXMAAABIAAAASABGyWs+AAAJl0lEQVR42u2bTYgU2xXH/+fequqe8c2Mb3wMwnMWQhDFKG5EkOfG\r\nnRs3IgiCDLMP4i4hIRsDWSWPQCC7uElI9sEEhWzMKowO4QUmGok6IHFUOqTnqz+q7jlvUR9dn11V\r\nPd1P36OPlN1z695b9/zqfNx7q5pEBFMpFvWhB/CxyxRQiUwBlcgUUIlMAZXIFFCJTAGVyBRQiUwB\r\nlYgV/+Px48f04sULBYDHfJ1vxXTdcRxcvnwZ8/PzURnFlxqrq6vNe/fuHT969Oj3Hcexx6ScFPQh\r\nFesN63fUstz+iKh7+/btr+7cufPfsDBhQSKCubm57929e/fLs2fPfsbM47YkAAARTaLbOjDyxkRb\r\nW1vdVqv1AwC/zwUEAJZl0fLycuP06dONCfE5GIEJLa6VUpiZmVGdTseOl6cBiT8GATPjYwQ0KWHm\r\nXPiVsth3dUukil5WXjukfJmI4HkeWq0W+v3+JGPINyJEhMXFRczMzIwMKCOe5+H169fodDrQWn9o\r\nHUcWEYGIoNlsjgxoaOeHDx/G3Nzch9ZzJCEi9Ho9vH//vnKbWoBCMcaAWYAyTxtH6BqjNxNQO/GM\r\nBIhFsC0EwqFSCgRC1ZAl0X+ADL6MDc4h6gLw8q8duN5YAAkEfVFQQXOlCLZWsC0FrQhEPhQCAKKM\r\nEUjmDwnmF+nv/nmBQMQvYxH/YP8zaiNJwBlAJBAkx0JEkUURUS6kkQDFxbEUPpl10LBUJrtJbMTR\r\nZSVZ4lehWJtU/Xg/EkuxATgWQAJYhgWGGYZDoGEvlOup0bWGpPu8iWJlJyUCZpsWHEuBg1ucdJNI\r\nu4zVhC4UH5skvkROlrIMidpERQQoEEgDWmlIAMszcSvLwokfRaAOZEEqcB/PcMJa4kolLSd7vlDp\r\n1ICTICVRMQlSAPhubmnAY/gJJbA9GQJn7IAAwIhAWBDXMDHgmHaJ2JICk4QmORZXUD/ovwgsQfwk\r\nkdK9invlAiKiynlDIDBGIMzJuBJXIp2VYppJvDRtQSI5oGM9SUZnDNM1FuUKraZKkK67JwPDDCEa\r\nZJE4qIzigqzb5ddPws2/PZkSSaIgijxucEMEue4VZrG0HMjFRADDAkbaxMPhJHWJAAQDT1p+kcJF\r\nksxLRMidb/mQIgcduPsBg3RlKzIsmZZS0IWkfCZZI6td5QlmzExCa8gqLP5MOgdOnTRfC44AAMcs\r\nJWESoytc+foBjPj8Kw+OSGBhSJ6bfBYTZGfK3+BOSN62S641BDdOKOtOdYP0t1bSigJIBN5Ewqjo\r\nXh8ZoNAasvOp1PQxVn9gvQSKYh8R+e0jK/HXYkVwJpbFRo8pYSxgGLgw4sGICyN9uNyFiy5YXHjo\r\nQeD56tOgpQBQsGBRAxYa0ORAwYGGDU0ObGqAMNjUo1iaj8tElxoMD8z9YLmh/CMRIGXwTxgMA096\r\n6HMHrnTgSRceujDoQ+CBlPF3BRwLjrZhaQuaNJSyoEhDk4IKDhaGEQ4eLOzDyC5c46JrDMA2iBtQ\r\n0oSDOdg0C002dLj9npPBagEiIqmy59zFFvakD2FAmABoaFjBCtvAwIOAQRAwuTDSg5APwdIaltKY\r\n0TYc3YCi2Uh5RSqx9o4vao0wTLiWFkBBQSl/06WhHd8ihcHsW2PX+x92PAZ7Nmxu4hPns8HsfMQ0\r\nXzHFC6BcgPZ96xADFoGXmgFRuGiEgkMaRDYUDR6ksDC6Xq+62UrWTcrKSQuE9rHdewdX5mBB51pN\r\nEayR50Fdt4s2t+s94ajSMxXXTa/io/Iwa4WxLTUTFQgUK/+sFFtP1RhUDZDXxba7XbAVNT4phFKx\r\nPFS6qZo+EGSB1M5iVR6osTAMm4nCGTaWvPLsPtHgb6ZB7DroUqOW24z7IWLa5POXDgXrrRzLiSwj\r\nte0yahaT2FFRI/+io4Iqg1A2Q64CNr0XNWwtNrYgnYEU7l8gCJaUriK58SoPQrgALQJWFFgLAUoy\r\ngBdZzUS2XCOdGRATXJSCO0gYCi1vgEXWUddqcpVOueAoTzVGY0QEUb6FsOEIVLQVoZCAVZT4iqwm\r\nrkQRvFJLDEOBUCb+TGwtllYO2n8RSYyAXQYb9heRFNu3CUGF+zPhvJHy+xx2d6vGqcR5HHCpcRCJ\r\n7ppFIE0QI741MQbpNbRzCqAaJCwrcsXwCLMPJTNROEsvciEWTj0ckCj9FAHKSzTjCdLIukMIClbK\r\nPVI7F/FZr8B/hOQ/RgrqpC2M4s1T7gaBox00dAMsHB1GDGyygy0RgVKDhXVo2VprdLvdTrvdbhcC\r\nkvTTvxpSlOYTd5iQjCmEZGaTAIggsj7uc8Ido/YkGWgCwfLCMr5Y/gIsjL7pw2UXrnEBAT5Vn0KM\r\n4MiRI5ifn4fjONHN3NzcfLe9vf3LkydP/rUQUPYe1becEFZuwER5EI5Aah+IIgX2/HgWjS6MYUFM\r\nCz8ZjP3ePuYb83C0kx1rcO/D9y+ZGZ7nYW1t7V9Pnz798crKyp+WlpYSr39kJop1HxymlQ6VLVoT\r\nFZanAmkUqmzf/Nkw2PUzZFQ3bkHBsdvdxb67D1vbmTHF4YgIdnZ2zJMnT/786tWrn968efMfS0tL\r\nGR1HikGKFD53PseCXsgHV2f9NGRuk1su8ONUOp6RD3bGmcm8fhEG4jicra2t9v3793974cKFn1+7\r\ndu19UYioncU8z0O308WczGEOyVfxcpUr2KvJ1M2rV7TPo4rB2rBhiZUoExEYYyJIGxsbL1ut1t1L\r\nly798eLFix2lil/2rWVBRIR2u41+v5+rZK6rlUzl04qUAk+Vp7/Pzs7i+PHjUVncanq9Hj969Ojv\r\nb9++/eHq6urfFhYWSr1l6MsL8SBqWRaOHTsG13Vzlar6OYk28e+O48C27chqwjfIWq1Wb21t7Q/t\r\ndvtnt27d+s/CQn54KAWUghVdWGuNMIgVbVmWKTBK2zpwAERznBCOiODly5dvHzx48KsrV678+vz5\r\n8zuVyFQBVHdwk1B4VGsLU/j6+vpX/X7/J1evXv3LuXPn8t/gHBXQqAOehMWUAUnPvXZ3d92HDx8+\r\nFJEfrays/LPZbNZlUwwoHofCCxd9FrRPnKvTtkiG9RFfNliWhTdv3uysr6//xnGcL69fv741KpwM\r\noDNnzvCzZ886m5ub/5+dnW2GvxcbttodthquE3yLvlfd2AoA0d7e3tbGxsYvbty48btTp07VeKZU\r\ncGPSF3v+/Pmh3d3dM47jRHP1une7joy77729vXeLi4v/PnHixFh+y0WTVP67INNfPZfIFFCJTAGV\r\nyBRQiUwBlcgUUIlMAZXIFFCJTAGVyNfaqtTnDTi6DQAAACJ6VFh0U29mdHdhcmUAAHjaKy8v18vM\r\nyy5OTixI1csvSgcANtgGWBBTylwAAAAASUVORK5CYII=";
							}
						}
					}
					else if (viewContentNode != null)
					{
						// For a node with Id Name, this selects Arguments/Value[@key='Name'] in
						// the original document; when there is no match, the node keeps its
						// converted value.
						var resultNode = xmlDocument.XPathSelectElement("./CustomContentSection/Arguments/Value[@key='" + viewContentNode.Id + "']");

						if (resultNode != null) viewContentNode.SetValue(resultNode.Value);

					}

					// In both modes, blank text becomes a single space, so no TextNode leaves with
					// empty or whitespace-only text.
					if (viewContentNode is TextNode)
					{
						var textNode = (TextNode)viewContentNode;
						if (string.IsNullOrWhiteSpace(textNode.Text))
						{
							textNode.Text = " ";
						}
					}
					// Appended after the transformed nodes, in source element order.
					input.DataNodes.Add(viewContentNode);
				}
			}
			return input;
		}
	}
}
