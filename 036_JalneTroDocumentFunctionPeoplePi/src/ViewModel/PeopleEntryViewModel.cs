using System.Collections.Generic;
using System.Linq;

namespace JalneTro.DocumentFunction.PeoplePicker.ViewModel
{
	public class PeopleEntryViewModel
	{
		/// <summary>
		///     Die geladenen Attribute der Person, in der Reihenfolge von PropertiesToLoad
		/// </summary>
		public List<KeyValuePair<string, string>> Properties { get; } = new List<KeyValuePair<string, string>>();

		/// <summary>
		///     Wert des ersten geladenen Attributs; danach wird die Liste sortiert
		/// </summary>
		public string PrimaryPropertyValue => Properties.Select(x => x.Value).FirstOrDefault();
	}
}
