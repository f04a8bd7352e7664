/*
 * A TransformationMessage whose type is always Warning. The constructors differ only in whether a
 * message text and a line number are set.
 */
namespace JalneTro.DocumentEngine.Pipeline.Transformation
{
    public class TransformationWarning : TransformationMessage
    {
        public TransformationWarning()
            : base(MessageType.Warning)
        {
        }

        public TransformationWarning(string Message)
            : base(MessageType.Warning, Message)
        {
        }

        public TransformationWarning(string Message, int line)
            : base(MessageType.Warning, Message, line)
        {
        }
    }
}
