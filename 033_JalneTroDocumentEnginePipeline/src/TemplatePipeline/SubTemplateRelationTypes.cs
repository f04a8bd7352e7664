namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    /// <summary>
    /// Relation names stored as plain strings, so these values have to stay unchanged.
    /// </summary>
    public static class SubTemplateRelationTypes
    {
        public const string Composition = "Composition"; //Child has to exist at least once, is inserted at the indicated position
        public const string AdditionalContent = "AdditionalContent"; //Child does not need to exist, is podwncopied at the indicated position
    }
}
