using System;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// Shows messages to the user. Warning answers Yes with true, No with false and Cancel with null.
    /// </summary>
    public interface IMessageService
    {
        bool Question(String caption, String text);

        void Error(String caption, String text);

        void Information(String caption, String text);

        bool? Warning(String caption, String text);
    }
}
