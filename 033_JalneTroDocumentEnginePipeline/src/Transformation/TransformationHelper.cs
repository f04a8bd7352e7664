/*
 * A class with no state and only a public parameterless constructor.
 */
namespace JalneTro.DocumentEngine.Pipeline.Transformation
{
    public class TransformationHelper
    {

        public TransformationHelper() {}
    }
}
