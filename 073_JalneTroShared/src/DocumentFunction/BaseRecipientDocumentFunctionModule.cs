using System.Linq;
using System.Xml.Linq;

namespace JalneTro.Shared.DocumentFunction
{
	/// <summary>
	/// Base class for all document functions that produce document recipient information
	/// </summary>
	public abstract class BaseRecipientDocumentFunctionModule : BaseDocumentFunctionModule
	{
		/// <summary>
		/// Reads all salutations from the configuration
		/// </summary>
		/// <param name="configuration">The configuration from which to read the salutations</param>
		/// <returns>The salutation configuration XML</returns>
		protected static XElement GetSalutationsConfiguration(Configuration configuration)
		{
			// Each getter returns the first matching array under the first matching section, or
			// null if either is missing or configuration is null.
			var salutationSettings = configuration?.Xml.Descendants("SalutationConfiguration").FirstOrDefault();
			return salutationSettings?.Descendants("ArrayOfSalutation").FirstOrDefault();
		}

		/// <summary>
		/// Reads all letter salutations from the configuration
		/// </summary>
		/// <param name="configuration">The configuration from which to read the letter salutations</param>
		/// <returns>The letter salutation configuration XML</returns>
		protected static XElement GetLetterSalutationsConfiguration(Configuration configuration)
		{
			var salutationSettings = configuration?.Xml.Descendants("LetterSalutationConfiguration").FirstOrDefault();
			return salutationSettings?.Descendants("ArrayOfSalutation").FirstOrDefault();
		}

		/// <summary>
		/// Reads all greeting formulas from the configuration
		/// </summary>
		/// <param name="configuration">The configuration from which to read the greeting formulas</param>
		/// <returns>The greeting formula configuration XML</returns>
		protected static XElement GetGreetingFormulasConfiguration(Configuration configuration)
		{
			var salutationSettings = configuration?.Xml.Descendants("GreetingFormulaConfiguration").FirstOrDefault();
			return salutationSettings?.Descendants("ArrayOfGreetingFormula").FirstOrDefault();
		}

		/// <summary>
		/// Reads all shipping methods from the configuration
		/// </summary>
		/// <param name="configuration">The configuration from which to read the shipping methods</param>
		/// <returns>The shipping method configuration XML</returns>
		protected static XElement GetShippingMethodsConfiguration(Configuration configuration)
		{
			// Shipping methods follow the same first-match, null-when-missing rule as the
			// salutation getters.
			var shippingMethodSettings = configuration?.Xml.Descendants("ShippingMethodConfiguration").FirstOrDefault();
			return shippingMethodSettings?.Descendants("ArrayOfShippingMethod").FirstOrDefault();
		}
	}
}
