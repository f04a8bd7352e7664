using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;

namespace JalneTro.Backstage.ViewModels
{
    /// <summary>
    /// The timing statistics of the process, one line per category and name, refreshed every second
    /// between Start and Stop.
    /// </summary>
    public class PerformanceStatisticsViewModel : NotificationObject
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public PerformanceStatisticsViewModel()
        {
            _timer.Tick += (sender, e) => Refresh();
        }

        public IList<string> Statistics { get; private set; }

        public void Start()
        {
            Refresh();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        private void Refresh()
        {
            Statistics = PerformanceStatistics.GetStatistics()
                .OrderBy(s => s.Category).ThenBy(s => s.Name)
                .Select(s => s.Category + ": " + s.Global.Print(DateTime.UtcNow, s.Name, "ms"))
                .ToList();
            RaisePropertyChanged(() => Statistics);
        }
    }
}
