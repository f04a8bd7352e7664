/*
 * Gives scripts access to the container's value bag and bound WPF controls. Keys are lower-cased,
 * so script keys match in any case.
 */
using JalneTro.Shared.Scripting.V1;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class JavascriptV1Api : IJavascriptApi
    {
        private readonly ViewContainer viewContainer;

        public JavascriptV1Api(ViewContainer viewContainer)
        {
            this.viewContainer = viewContainer;
        }

        /// <summary>
        /// Returns an empty string both for a missing key and for a stored null value.
        /// </summary>
        public string getValue(string key)
        {
            if (viewContainer.Bag.TryGetValue(key.ToLowerInvariant(), out var bagItem))
            {
                return bagItem.Value ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Updates the bag first, then pushes the value into every WPF control registered under the
        /// lower-cased key, using InjectValueInto.
        /// </summary>
        public void setValue(string key, string value)
        {
            viewContainer.AddOrUpdateBag(key, value);

            if (viewContainer.WpfElements.TryGet(key.ToLowerInvariant(), out var wpfViewItems))
            {
                foreach (WpfViewItem item in wpfViewItems)
                {
                    item.UiControl.InjectValueInto(value, item.BaseControl);
                }
            }

        }

        /// <summary>
        /// The item is marked invalid only if the key exists in the bag. The summary message is
        /// added in every case, including for unknown keys.
        /// </summary>
        public void addValidationMessage(string key, string message)
        {
            if(viewContainer.Bag.TryGetValue(key.ToLowerInvariant(), out var bagItem))
            {
                bagItem.IsValid = false;
                bagItem.ValidationMessage = message;
            }

            viewContainer.ValidationSummaryMessages.Add(new System.Collections.Generic.KeyValuePair<string, string>(key.ToLowerInvariant(), message));
        }
    }
}
