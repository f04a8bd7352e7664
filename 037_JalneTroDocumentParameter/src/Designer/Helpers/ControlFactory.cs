using System;
using System.Reflection;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Models;
using JalneTro.DocumentParameter.ViewComponents.Controls;

namespace JalneTro.DocumentParameter.Designer.Helpers
{
    /// <summary>
    /// Creates the custom data node a control stores its value in.
    /// </summary>
    public static class ControlFactory
    {
        /// <summary>
        /// The node is of the designer type named after the control's node type ("TextNode" gives
        /// <see cref="DesignerTextNode"/>), has the control's id and takes the values of the control's
        /// properties that name an opposite property. Linked, the two follow each other's changes.
        /// </summary>
        public static DesignerCustomDataNode Create(BaseControl control, bool link)
        {
            var type = typeof(DesignerCustomDataNode).Assembly.GetType(typeof(DesignerCustomDataNode).Namespace + ".Designer" + control.CustomDataNodeType, true);
            var node = (DesignerCustomDataNode)Activator.CreateInstance(type);
            node.Id = control.Id;

            foreach (var property in control.GetType().GetProperties())
            {
                var opposite = property.GetCustomAttribute<DesignerElementAttribute>(true)?.OppositeProperty;
                var nodeProperty = opposite == null ? null : type.GetProperty(opposite);
                if (nodeProperty != null && nodeProperty.PropertyType == property.PropertyType)
                {
                    nodeProperty.SetValue(node, property.GetValue(control));
                }
            }

            if (link)
            {
                node.RegisterOppositeElements(control);
                control.RegisterOppositeElements(node);
            }

            return node;
        }
    }
}
