using System;
using System.Linq;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.Shared.NetStandard.Infrastructure.Progress
{
    /// <summary>
    /// A <see cref="IProgressContainer"/> which derives it's <see cref="IProgressContainer.NormalizedValue"/>
    /// on all passed <see cref="IProgressContainer"/> and with an optional weight in mind.
    /// </summary>
    public class CombinedProgress : IProgressContainer
    {
        #region Private Fields

        private readonly IProgressContainer[] _progresses;
        private readonly double[] _actualWeights;
        private readonly double[] _originalweights;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinedProgress"/> class where every
        /// subprogress has has the same weight.
        /// </summary>
        /// <param name="equalProcesses">The equal processes.</param>
        public CombinedProgress(params IProgressContainer[] equalProcesses) : this(equalProcesses.Select(s => (1d, s)).ToArray())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinedProgress"/> class.
        /// </summary>
        /// <param name="progressWithWeight">The tuple of weight and progress. <c>weight</c> is a
        /// non-normalized double indicating how much a given sub- progress should weight.
        /// </param>
        public CombinedProgress(params (double weight, IProgressContainer progress)[] progressWithWeight)
        {
            // Three parallel arrays share one index per sub-progress.
            _originalweights = new double[progressWithWeight.Length];
            _actualWeights = new double[progressWithWeight.Length];
            _progresses = new IProgressContainer[progressWithWeight.Length];

            for (int i = 0; i < progressWithWeight.Length; i++)
            {
                var (weight, progress) = progressWithWeight[i];
                _progresses[i] = progress;
                _originalweights[i] = weight;

                // Subscriptions are never removed, so sub-progresses keep this instance reachable.
                progress.ProgressChanged += SubProgress_ProgressChanged;
            }
            OnWeightsUpdated();
        }

        #endregion

        #region Private Methods

        private void OnWeightsUpdated()
        {
            // Weights are normalised to sum to 1, e.g. 1, 3 gives 0.25, 0.75. If all are zero the
            // division yields NaN.
            var sumOfWeights = _originalweights.Sum();

            for (int i = 0; i < _originalweights.Length; i++)
            {
                _actualWeights[i] = _originalweights[i] / sumOfWeights;
            }
        }

        public void UpdateWeight(IProgressContainer progress, double newWeight)
        {
            // An unknown progress gives index -1 and the write throws IndexOutOfRangeException.
            var index = Array.IndexOf(_progresses, progress);
            _originalweights[index] = newWeight;
            OnWeightsUpdated();
            // Raised directly, not throttled, so a weight change always reaches listeners.
            ProgressChanged?.Invoke();
        }

        #endregion

        #region Properties

        public event Action ProgressChanged;

        public double NormalizedValue
        {
            get
            {
                // Non-positive weights are skipped, so zero-weight tasks add nothing and NaN
                // weights compare false and are dropped.
                return _progresses.TupleZip(_actualWeights, true).Where(a => a.Item2 > 0).Sum(a => a.Item1.NormalizedValue * a.Item2);
            }
        }

        DateTime _lastReportedTime = DateTime.MinValue;
        void SubProgress_ProgressChanged()
        {
            //Wenn Threads zu schnell sind, geht die GUI-Update-Queu über 
            if ((DateTime.UtcNow - _lastReportedTime).TotalMilliseconds > 200)
            {
                _lastReportedTime = DateTime.UtcNow;
                ProgressChanged?.Invoke();
            }
        }

        public void ForceProgressChanged()
        {
            ProgressChanged?.Invoke();
        }

        #endregion
    }
}
