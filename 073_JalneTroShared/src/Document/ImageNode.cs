/*
 * Represents an image field as Base64 text. The XML constructor and the ImageBase64 setter
 * normalize incoming text, and the Image property converts to and from a System.Drawing image
 * through XmlHelper. ToString writes an Image element with attributes from
 * GetAttributesForDeserialization and the Base64 as its text. Blank input is replaced by the
 * EmptyImageBase64 constant, so once ImageBase64 has been assigned it is never null or empty.
 * CreateNew keeps the current picture only in design mode.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [XmlInclude(typeof(Image))]
    public class ImageNode : CustomDataNode
    {
        public const string ElementName = "Image";

        /// <summary>
        /// Base64 image stored in place of blank input and used by CreateNew outside design mode.
        /// </summary>
        public const string EmptyImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=";

        public const string DesignImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAAEgAAABICAYAAABV7bNHAAAABmJLR0QA/wD/AP+gvaeTAAAACXBI\r\nWXMAAABIAAAASABGyWs+AAAJl0lEQVR42u2bTYgU2xXH/+fequqe8c2Mb3wMwnMWQhDFKG5EkOfG\r\nnRs3IgiCDLMP4i4hIRsDWSWPQCC7uElI9sEEhWzMKowO4QUmGok6IHFUOqTnqz+q7jlvUR9dn11V\r\nPd1P36OPlN1z695b9/zqfNx7q5pEBFMpFvWhB/CxyxRQiUwBlcgUUIlMAZXIFFCJTAGVyBRQiUwB\r\nlYgV/+Px48f04sULBYDHfJ1vxXTdcRxcvnwZ8/PzURnFlxqrq6vNe/fuHT969Oj3Hcexx6ScFPQh\r\nFesN63fUstz+iKh7+/btr+7cufPfsDBhQSKCubm57929e/fLs2fPfsbM47YkAAARTaLbOjDyxkRb\r\nW1vdVqv1AwC/zwUEAJZl0fLycuP06dONCfE5GIEJLa6VUpiZmVGdTseOl6cBiT8GATPjYwQ0KWHm\r\nXPiVsth3dUukil5WXjukfJmI4HkeWq0W+v3+JGPINyJEhMXFRczMzIwMKCOe5+H169fodDrQWn9o\r\nHUcWEYGIoNlsjgxoaOeHDx/G3Nzch9ZzJCEi9Ho9vH//vnKbWoBCMcaAWYAyTxtH6BqjNxNQO/GM\r\nBIhFsC0EwqFSCgRC1ZAl0X+ADL6MDc4h6gLw8q8duN5YAAkEfVFQQXOlCLZWsC0FrQhEPhQCAKKM\r\nEUjmDwnmF+nv/nmBQMQvYxH/YP8zaiNJwBlAJBAkx0JEkUURUS6kkQDFxbEUPpl10LBUJrtJbMTR\r\nZSVZ4lehWJtU/Xg/EkuxATgWQAJYhgWGGYZDoGEvlOup0bWGpPu8iWJlJyUCZpsWHEuBg1ucdJNI\r\nu4zVhC4UH5skvkROlrIMidpERQQoEEgDWmlIAMszcSvLwokfRaAOZEEqcB/PcMJa4kolLSd7vlDp\r\n1ICTICVRMQlSAPhubmnAY/gJJbA9GQJn7IAAwIhAWBDXMDHgmHaJ2JICk4QmORZXUD/ovwgsQfwk\r\nkdK9invlAiKiynlDIDBGIMzJuBJXIp2VYppJvDRtQSI5oGM9SUZnDNM1FuUKraZKkK67JwPDDCEa\r\nZJE4qIzigqzb5ddPws2/PZkSSaIgijxucEMEue4VZrG0HMjFRADDAkbaxMPhJHWJAAQDT1p+kcJF\r\nksxLRMidb/mQIgcduPsBg3RlKzIsmZZS0IWkfCZZI6td5QlmzExCa8gqLP5MOgdOnTRfC44AAMcs\r\nJWESoytc+foBjPj8Kw+OSGBhSJ6bfBYTZGfK3+BOSN62S641BDdOKOtOdYP0t1bSigJIBN5Ewqjo\r\nXh8ZoNAasvOp1PQxVn9gvQSKYh8R+e0jK/HXYkVwJpbFRo8pYSxgGLgw4sGICyN9uNyFiy5YXHjo\r\nQeD56tOgpQBQsGBRAxYa0ORAwYGGDU0ObGqAMNjUo1iaj8tElxoMD8z9YLmh/CMRIGXwTxgMA096\r\n6HMHrnTgSRceujDoQ+CBlPF3BRwLjrZhaQuaNJSyoEhDk4IKDhaGEQ4eLOzDyC5c46JrDMA2iBtQ\r\n0oSDOdg0C002dLj9npPBagEiIqmy59zFFvakD2FAmABoaFjBCtvAwIOAQRAwuTDSg5APwdIaltKY\r\n0TYc3YCi2Uh5RSqx9o4vao0wTLiWFkBBQSl/06WhHd8ihcHsW2PX+x92PAZ7Nmxu4hPns8HsfMQ0\r\nXzHFC6BcgPZ96xADFoGXmgFRuGiEgkMaRDYUDR6ksDC6Xq+62UrWTcrKSQuE9rHdewdX5mBB51pN\r\nEayR50Fdt4s2t+s94ajSMxXXTa/io/Iwa4WxLTUTFQgUK/+sFFtP1RhUDZDXxba7XbAVNT4phFKx\r\nPFS6qZo+EGSB1M5iVR6osTAMm4nCGTaWvPLsPtHgb6ZB7DroUqOW24z7IWLa5POXDgXrrRzLiSwj\r\nte0yahaT2FFRI/+io4Iqg1A2Q64CNr0XNWwtNrYgnYEU7l8gCJaUriK58SoPQrgALQJWFFgLAUoy\r\ngBdZzUS2XCOdGRATXJSCO0gYCi1vgEXWUddqcpVOueAoTzVGY0QEUb6FsOEIVLQVoZCAVZT4iqwm\r\nrkQRvFJLDEOBUCb+TGwtllYO2n8RSYyAXQYb9heRFNu3CUGF+zPhvJHy+xx2d6vGqcR5HHCpcRCJ\r\n7ppFIE0QI741MQbpNbRzCqAaJCwrcsXwCLMPJTNROEsvciEWTj0ckCj9FAHKSzTjCdLIukMIClbK\r\nPVI7F/FZr8B/hOQ/RgrqpC2M4s1T7gaBox00dAMsHB1GDGyygy0RgVKDhXVo2VprdLvdTrvdbhcC\r\nkvTTvxpSlOYTd5iQjCmEZGaTAIggsj7uc8Ido/YkGWgCwfLCMr5Y/gIsjL7pw2UXrnEBAT5Vn0KM\r\n4MiRI5ifn4fjONHN3NzcfLe9vf3LkydP/rUQUPYe1becEFZuwER5EI5Aah+IIgX2/HgWjS6MYUFM\r\nCz8ZjP3ePuYb83C0kx1rcO/D9y+ZGZ7nYW1t7V9Pnz798crKyp+WlpYSr39kJop1HxymlQ6VLVoT\r\nFZanAmkUqmzf/Nkw2PUzZFQ3bkHBsdvdxb67D1vbmTHF4YgIdnZ2zJMnT/786tWrn968efMfS0tL\r\nGR1HikGKFD53PseCXsgHV2f9NGRuk1su8ONUOp6RD3bGmcm8fhEG4jicra2t9v3793974cKFn1+7\r\ndu19UYioncU8z0O308WczGEOyVfxcpUr2KvJ1M2rV7TPo4rB2rBhiZUoExEYYyJIGxsbL1ut1t1L\r\nly798eLFix2lil/2rWVBRIR2u41+v5+rZK6rlUzl04qUAk+Vp7/Pzs7i+PHjUVncanq9Hj969Ojv\r\nb9++/eHq6urfFhYWSr1l6MsL8SBqWRaOHTsG13Vzlar6OYk28e+O48C27chqwjfIWq1Wb21t7Q/t\r\ndvtnt27d+s/CQn54KAWUghVdWGuNMIgVbVmWKTBK2zpwAERznBCOiODly5dvHzx48KsrV678+vz5\r\n8zuVyFQBVHdwk1B4VGsLU/j6+vpX/X7/J1evXv3LuXPn8t/gHBXQqAOehMWUAUnPvXZ3d92HDx8+\r\nFJEfrays/LPZbNZlUwwoHofCCxd9FrRPnKvTtkiG9RFfNliWhTdv3uysr6//xnGcL69fv741KpwM\r\noDNnzvCzZ886m5ub/5+dnW2GvxcbttodthquE3yLvlfd2AoA0d7e3tbGxsYvbty48btTp07VeKZU\r\ncGPSF3v+/Pmh3d3dM47jRHP1une7joy77729vXeLi4v/PnHixFh+y0WTVP67INNfPZfIFFCJTAGV\r\nyBRQiUwBlcgUUIlMAZXIFFCJTAGVyNfaqtTnDTi6DQAAACJ6VFh0U29mdHdhcmUAAHjaKy8v18vM\r\nyy5OTixI1csvSgcANtgGWBBTylwAAAAASUVORK5CYII=";

        /// <summary>
        /// Backing field for ImageBase64; it is null only on a node made by the parameterless
        /// constructor before any assignment.
        /// </summary>
        private string _imageBase64;

        public ImageNode()
        {
        }

        public ImageNode(XElement element)
            : base(element)
        {
            // Routed through the ImageBase64 setter, so element text is validated and reformatted
            // on load.
            ImageBase64 = element.Value;
        }

        [XmlIgnore]
        public Image Image
        {
            // Each read calls XmlHelper.Base64ToImage on the current text; nothing is cached here.
            get => Helper.XmlHelper.Base64ToImage(ImageBase64);
            // The helper's Base64 result goes through the ImageBase64 setter, so the same
            // line-break normalization applies.
            set => ImageBase64 = Helper.XmlHelper.ImageToBase64(value, Image.RawFormat);
        }

        [DataMember]
        [XmlText]
        public string ImageBase64 
        {
            get => _imageBase64;
            set
            {
                // Decoding and re-encoding rejects text that is not valid Base64 with a
                // FormatException. Valid text is rewrapped at 76 characters per line, so the same
                // image bytes always give the same stored text, whatever line breaks the input
                // had.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Add linebreak to convert string to multiline string value
                    // See also https://stackoverflow.com/questions/23053439/how-to-set-line-separator-as-environment-newline-in-c-sharp/23053642#23053642
                    _imageBase64 = System.Convert.ToBase64String(System.Convert.FromBase64String(value),
                        System.Base64FormattingOptions.InsertLineBreaks);
                }
                else
                {
                    // Null, empty or whitespace input stores the EmptyImageBase64 constant instead
                    // of clearing the image.
                    _imageBase64 = EmptyImageBase64;
                }
            }
        }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // No tracked attribute is written for images, unlike text and date nodes.
            return new[]
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                new AttributeToDeserialize("row", Row),
                new AttributeToDeserialize("column", Column),
                new AttributeToDeserialize("columnspan", ColumnSpan),
                new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                new AttributeToDeserialize("locked", Locked),
                new AttributeToDeserialize("readonly", ReadOnly),
                new AttributeToDeserialize("visible", Visible),
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip))
            };
        }

        public override string ToString()
        {
            // Only reachable before ImageBase64 is first set, since the setter never stores an
            // empty value; the empty string then stands for no element at all.
            if (string.IsNullOrEmpty(ImageBase64))
            {
                return string.Empty;
            }

            var result = CreateAttributesDeserializedString();
            return $"<Image{result}>{ImageBase64}</Image>";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // Design mode keeps the current image; otherwise the copy starts with the
            // EmptyImageBase64 constant. Besides the image, only Id and Label are copied.
            return new ImageNode
            {
                Id = this.Id,
                Label = this.Label,
                ImageBase64 = isDesignMode ? ImageBase64 : EmptyImageBase64
            };
        }
    }
}
