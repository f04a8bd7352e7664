/*
 * Adds to the base control a starting value, read from the "Value" XML attribute and exposed as
 * InitialContent, together with a validity flag.
 */
using DocParam = JalneTro.DocumentParameter.Designer.Elements;
using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    public abstract class BaseValueControl : BaseControl
    {
        public BaseValueControl()
        {
            // A control starts out valid, and IsValid is never serialized.
            IsValid = true;
        }

        [XmlAttribute(AttributeName = "Value")]
        [DocParam.DesignerElement(OppositeProperty = "Value")]
        public virtual string InitialValue { get; set; }

        /// <summary>
        /// Reports the initial value by default; subclasses can override this.
        /// </summary>
        public virtual bool ShouldReportInitialValue()
        {
            return true;
        }

        [XmlIgnore]
        public bool IsValid { get; set; }

        public override string InitialContent => this.InitialValue;
    }
}
