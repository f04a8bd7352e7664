/*
 * Counts work items against a maximum, taking increments from Tick and from IProgress<int>.Report,
 * and exposes their ratio as NormalizedValue while raising ProgressChanged after each change.
 */
using System;
using System.Threading;

namespace JalneTro.Shared.NetStandard.Infrastructure.Progress
{
    /// <summary>
    /// A thread safe progress which takes IProgress{int} progresses, whilst calculating NormalizedProgress.
    /// </summary>
    public class ThreadSafeProgress : IProgressContainer, IProgress<int>
    {
        private int _maximum;
        private int _value;

        public ThreadSafeProgress(int maximum = 0)
        {
            _maximum = maximum;
        }

        public void SetMaximum(int value)
        {
            _maximum = value;

            if (_value <= _maximum)
            {
                _value = 0;
                InvokeProgressChanged();
            }

            InvokeProgressChanged();
        }

        /// <summary>
        /// A maximum of 0 gives 0 instead of dividing by zero; e.g. 3 of 12 gives 0.25.
        /// </summary>
        public virtual double NormalizedValue => _maximum != 0 ? (double)_value / _maximum : 0;

        public event Action ProgressChanged;

        public virtual void SetValue(int value)
        {
            _value = value;
            InvokeProgressChanged();
        }

        protected void InvokeProgressChanged()
        {
            ProgressChanged?.Invoke();
        }

        public void Tick()
        {
            Interlocked.Increment(ref _value);
            InvokeProgressChanged();

            if (_value > _maximum)
                throw new InvalidOperationException("Value over maximum.");
        }

        /// <summary>
        /// The amount is added atomically; the over-maximum check runs after the value is kept and
        /// listeners are told, so with the default maximum of 0 the first positive report throws.
        /// </summary>
        public void Report(int value)
        {
            Interlocked.Add(ref _value, value);
            InvokeProgressChanged();

            if (_value > _maximum)
                throw new InvalidOperationException("Value over maximum.");
        }
    }
}
