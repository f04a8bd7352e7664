/*
 * Provides extension methods that append children to a Template or DocumentFunction and return the
 * same instance, so a template tree can be built in one chained expression.
 */
namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    /// <summary>
    /// Convenience fluent extension to simplify the creation of template tree.
    /// </summary>
    public static class FluentExtensions
    {
        public static Template WithDocumentFunctions(this Template template, System.Collections.Generic.IEnumerable<DocumentFunction> dfs)
        { 
            // AddRange appends after any children given to the constructor, and the type check in
            // Template's constructor does not run for children added this way.
            template.Children.AddRange(dfs); 
            return template; 
        }

        public static Template WithDocumentFunctions(this Template template, params DocumentFunction[] dfs) 
        { 
            template.Children.AddRange(dfs); 
            return template; 
        }

        public static DocumentFunction WithConfigurations(this DocumentFunction df, System.Collections.Generic.IEnumerable<Configuration> configurations)
        { 
            df.Children.AddRange(configurations); 
            return df;
        }
        public static DocumentFunction WithConfigurations(this DocumentFunction df, params Configuration[] configurations)
        { 
            df.Children.AddRange(configurations); 
            return df;
        }

        public static Template WithMergedTemplates(this Template template, params Template[] templates) 
        {
            // Merged templates sit as plain Template children, while WithSubTemplates adds
            // SubTemplate wrappers that carry order and condition.
            template.Children.AddRange(templates); 
            return template;
        }

        public static Template WithSubTemplates(this Template template, params SubTemplate[] templates)
        {
            template.Children.AddRange(templates);
            return template;
        }
    }
}
