using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JalneTro.Controls
{
    /// <summary>
    /// A button that opens its context menu below itself when clicked; without a context menu it
    /// clicks like a plain button.
    /// </summary>
    public class SplitButton : Button
    {
        /// <summary>
        /// Raised just before the menu opens.
        /// </summary>
        public event EventHandler SplitMenuOpen;

        protected override void OnClick()
        {
            if (this.ContextMenu == null)
            {
                base.OnClick();
                return;
            }

            this.SplitMenuOpen?.Invoke(this, EventArgs.Empty);
            this.ContextMenu.PlacementTarget = this;
            this.ContextMenu.Placement = PlacementMode.Bottom;
            this.ContextMenu.IsOpen = true;
        }
    }
}
