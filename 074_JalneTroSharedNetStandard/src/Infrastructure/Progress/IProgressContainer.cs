using System;

namespace JalneTro.Shared.NetStandard.Infrastructure.Progress
{
    /// <summary>
    ///     Defines a class that exposes progress information.
    /// </summary>
    public interface IProgressContainer
    {
        /// <summary>
        ///     Occurs when <see cref="NormalizedValue"/> has changed.
        /// </summary>
        event Action ProgressChanged;

        /// <summary>
        ///     Gets the progress.
        /// </summary>
        double NormalizedValue { get; }
    }
}
