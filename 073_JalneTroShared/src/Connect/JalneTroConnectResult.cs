/*
 * Serializable outcome of a connect run, made of a result code, the input file, log messages and
 * an optional entry index. Message is computed from the messages, and the two ShouldSerialize
 * methods let XmlSerializer drop Message on success and EntryIndex when it has no value.
 */
extern alias sharednetstandard;
using System;
using System.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;
using sharednetstandard::JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.Connect
{
    [Serializable]
    public class JalneTroConnectResult
    {
        public enum ResultType
        {
            Success = 0,
            Cancel = 1,
            Error = 2,
            Unknown = 3
        }

        public string InputFile { get; set; }

        public ResultType Result { get; set; }

        public string Message
        {
            get
            {
                var message = Messages.Where(m => m.Type == LogMessageType.Error).SingleOrDefault(true, null)?.Message;
                // When no error message is found and the run did not succeed, the enum name, such
                // as "Cancel", is used as the message.
                if ((message is null) && (Result != ResultType.Success))
                    return Result.ToString();
                return message;
            }
            set => throw new NotSupportedException("This property should never be set. Setter is only here to support serialization.");
        }
        public bool ShouldSerializeMessage() => Result != ResultType.Success;

        public LogMessage[] Messages { get; set; }
        
        public int? EntryIndex { get; set; }

        public bool ShouldSerializeEntryIndex() => EntryIndex.HasValue;
    }
}
