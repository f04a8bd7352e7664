/*
 * Listens for text typed into an XmlEditor and asks a bindable handler for completion suggestions
 * for the current line. The completion window opens only when the handler returns at least one
 * item. The event subscription lasts from attach to detach.
 */
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using JalneTro.Controls.XmlEditor;

namespace JalneTro.UI.Components.Infrastructure
{
	public class AutoCompletionBehaviour : Behavior<XmlEditor>
	{
		/// <summary>
		/// No default value is registered, so Handler starts as null.
		/// </summary>
		public static readonly DependencyProperty HandlerProperty = DependencyProperty.Register(
			"Handler",
			typeof(IAutoCompletionHandler),
			typeof(AutoCompletionBehaviour));

		protected override void OnAttached()
		{
			this.AssociatedObject.TextEntered += this.AssociatedObject_TextEntered;
			base.OnAttached();
		}

		protected override void OnDetaching()
		{
			this.AssociatedObject.TextEntered -= this.AssociatedObject_TextEntered;
			base.OnDetaching();
		}

		private void AssociatedObject_TextEntered(object sender, string currentLine)
		{
			// ToList evaluates the handler's sequence once, so the emptiness check and the window
			// see the same items.
			var completionData = this.Handler?.GetCompletionDataFor(currentLine)?.ToList();
			if (completionData != null && completionData.Any())
			{
				this.AssociatedObject.OpenAutoCompletionWindow(completionData);
			}
		}

		public IAutoCompletionHandler Handler
		{
			get => (IAutoCompletionHandler)this.GetValue(HandlerProperty);
			set
			{
				base.SetValue(HandlerProperty, value);
			}
		}
	}
}
