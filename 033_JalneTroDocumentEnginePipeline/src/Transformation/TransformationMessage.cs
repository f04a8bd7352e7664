namespace JalneTro.DocumentEngine.Pipeline.Transformation
{
    /// <summary>
    /// Base for errors and warnings from a transformation; Line stays 0 and Message null unless a
    /// constructor sets them.
    /// </summary>
    public class TransformationMessage
    {
        /// <summary>
        /// Only two kinds exist, so any message that is not an error is treated as a warning.
        /// </summary>
        public enum MessageType { Error, Warning }

        public string Message { get; set; }
        public int Line { get; set; }
        public MessageType Type { get; set; }

        public TransformationMessage() { }

        public TransformationMessage(MessageType msgType) { this.Type = msgType; }

        public TransformationMessage(MessageType msgType, string msg)
        {
            this.Type = msgType;
            this.Message = msg;
        }

        public TransformationMessage(MessageType msgType, string msg, int line)
        {
            this.Type = msgType;
            this.Message = msg;
            this.Line = line;
        }

    }
}
