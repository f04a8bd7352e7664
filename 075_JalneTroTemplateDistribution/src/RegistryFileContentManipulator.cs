/*
 * Rewrites registry-file text by taking the first bracketed key name found and replacing every
 * occurrence of it with the new key.
 */
namespace JalneTro.TemplateDistribution
{
	using System.Text.RegularExpressions;

	public static class RegistryFileContentManipulator
	{
		public static string ChangeRegistryKeyTo(string newKey, string fileContent)
		{
			var exp = new Regex(@"(?<=\[).+?(?=\])");
			var match = exp.Match(fileContent);
			if (match.Success)
			{
				var oldKey = match.Value;
				fileContent = fileContent.Replace(oldKey, newKey);
			}

			return fileContent;
		}
	}
}
