/*
 * Holds the display and result state of one health-check test case, and each property raises a
 * change notification when set. TestManagerViewModel fills it from stored test cases and sets the
 * flags around a run: IsRunning while the run executes, then IsOK and HasError, with HasResult
 * last. A case with a result that is neither OK nor an error counts as a difference.
 */
using JalneTro.UI.Components.Infrastructure;
using System;

namespace JalneTro.UI.Components.HealthCheck
{
    public class TestCaseViewModel : BaseViewModel
    {
        public string Name
        {
            get => _name;
            set => RaisePropertyChanged(ref _name, value);
        }

        public Guid TemplateId
        {
            get => _templateId;
            set => RaisePropertyChanged(ref _templateId, value);
        }

        public string Template
        {
            get => _template;
            set => RaisePropertyChanged(ref _template, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => RaisePropertyChanged(ref _isRunning, value);
        }

        public bool HasResult
        {
            get => _hasResult;
            set => RaisePropertyChanged(ref _hasResult, value);
        }

        public bool IsOK
        {
            get => _isOK;
            set => RaisePropertyChanged(ref _isOK, value);
        }

        /// <summary>
        /// True when the run threw an exception, and IsOK is then false.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set => RaisePropertyChanged(ref _hasError, value);
        }

        private string _name;
        private Guid _templateId;
        private string _template;
        private bool _isRunning;
        private bool _hasResult;
        private bool _isOK;
        private bool _hasError;
    }
}
