/*
 * A TransformationMessage whose type is always Error. The constructors differ only in whether a
 * message text and a line number are set.
 */
namespace JalneTro.DocumentEngine.Pipeline.Transformation
{
    public class TransformationError : TransformationMessage
    {
        public TransformationError()
            : base(MessageType.Error)
        {
        }

        public TransformationError(string Message)
            : base(MessageType.Error, Message)
        {
        }

        public TransformationError(string Message, int line)
            : base(MessageType.Error, Message, line)
        {
        }
    }
}
