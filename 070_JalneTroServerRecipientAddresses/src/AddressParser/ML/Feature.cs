/*
 * A named function that scores a token as a number. DelegateFeature wraps any lambda, so the
 * extractor can build features from closures. The name is used for lookup and when rendering a
 * tree.
 */
using System;

namespace JalneTro.Server.RecipientAddresses.AddressParser.ML
{
    public abstract class Feature
    {
        public string Name { get; }

        protected Feature(string name)
        {
            this.Name = name;
        }

        public abstract double Score(Token token);
    }

    public class DelegateFeature : Feature
    {
        private readonly Func<Token, double> _scorer;

        public DelegateFeature(Func<Token, double> scorer, string name) : base(name)
        {
            this._scorer = scorer;
        }

        public override double Score(Token token)
        {
            return _scorer(token);
        }
    }
}
