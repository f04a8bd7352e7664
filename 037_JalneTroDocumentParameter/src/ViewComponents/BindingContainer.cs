/*
 * Caches the evaluation of one binding string for the view items that depend on it, and reports
 * whether re-evaluation against the current field values changed the result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BindingContainer
    {
        private BindingEvaluator _bindingEvaluator;

        public List<WpfViewItem> DependingItems { get; }

        private string Binding { get; }

        public IEnumerable<Binding> EvalResult { get; private set; }

        public BindingContainer(string binding, BindingEvaluator bindingEvaluator)
        {
            this.Binding = binding;
            this._bindingEvaluator = bindingEvaluator;
            // Items that depend on this binding. While the list is empty, evaluation is skipped.
            DependingItems = new List<WpfViewItem>();
        }

        public bool SetNewEvalResult(IDictionary<string, BagItem> viewbag, CultureInfo culture = null)
        {
            if (this.DependingItems.Any())
            {
                var result = this._bindingEvaluator.Eval(this.Binding, viewbag, culture);
                // Compares with the previous result using Binding.Equals element by element. It
                // returns true only on the first evaluation or on a change.
                if (this.EvalResult == null || !this.EvalResult.SequenceEqual(result))
                {
                    // Sorting on a bool puts false first, so Value bindings are applied after all
                    // other properties, which are then ordered by enum value.
                    this.EvalResult = result.OrderBy(e => e.BindingProperty == JalneTro.DocumentParameter.ViewComponents.Binding.KnownBindingProperty.Value).ThenBy(e => e.BindingProperty);
                    return true;
                }
            }
            return false;
        }
    }
}
