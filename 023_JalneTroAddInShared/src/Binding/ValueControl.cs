/*
 * Abstract base for control kinds that pass title and description to ControlType, with each
 * subclass naming its Word content control type.
 */
using NetOffice.WordApi.Enums;
using NLog;
using JalneTro.Core.Extensions;
using System.Windows.Data;


namespace JalneTro.AddIn.Shared.Binding
{
    public abstract class ValueControl : ControlType
    {
        public abstract WdContentControlType WordType { get; }

        protected ValueControl(string title, string description) : base(title, description)
        {
        }
    }
}
