/*
 * Numbers the two pipeline versions explicitly; V1 is zero, so it is the enum's default value.
 */
namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public enum PipelineVersion
    {
        V1 = 0,
        V2 = 1
    }
}
