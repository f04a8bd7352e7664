using System;
using System.Collections.Generic;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    [Serializable]
    public abstract class BaseElementOrGroup
    {
        /// <summary>
        /// If this element is a <see cref="BaseElement"/>, it returns the element. If it is a
        /// <see cref="Group"/>, it returns <see cref="Group.Children"/>.
        /// </summary>
        /// <returns>this or its children</returns>
        public IEnumerable<BaseElement> GetThisOrChildren()
        {
            // Groups contain only BaseElement children, so this flattens at most one level.
            switch (this)
            {
                case BaseElement e:
                    return new[] {e};

                case Group g:
                    return g.Children;

                default:
                    // Thrown for any new subclass that is neither BaseElement nor Group; such a
                    // subclass must be added to this switch.
                    throw new InvalidOperationException(
                        $"Error in method {nameof(GetThisOrChildren)}: Unknown type '{GetType().FullName}' is based on {nameof(BaseElementOrGroup)}."
                    );
            }
        }

        public abstract void Validate(ExecutionResult executionResult);
    }
}
