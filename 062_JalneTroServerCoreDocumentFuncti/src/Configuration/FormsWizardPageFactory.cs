/*
 * Builds a wizard page by running a new FormsValidationGenerator over the configuration and
 * storing its JavaScript output together with that same configuration instance.
 */
using JalneTro.Server.CoreDocumentFunctions.Forms.Validation;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    public class FormsWizardPageFactory
    {
        public static FormsWizardPage FromConfig(FormsConfiguration configuration)
        {
            var generator = new FormsValidationGenerator();
            var js = generator.Generate(configuration);
            return new FormsWizardPage
            {
                Configuration = configuration,
                RuntimeJS = js
            };
        }
    }
}
