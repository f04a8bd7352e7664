using System;
using System.Xml.Linq;

namespace JalneTro.Shared.DocumentFunction
{
	/// <summary>
	/// Represents the configuration of a single document function. Each function can reads its parameters from the configuration.
	/// </summary>
	public class Configuration
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public XDocument Xml { get; set; }

		/// <summary>
		/// Empty means no XML at all or exactly an empty xml root, compared case-insensitively
		/// after trimming.
		/// </summary>
		public bool IsEmpty => string.IsNullOrEmpty(ToString()) || ToString().Trim().Equals("<xml></xml>", StringComparison.OrdinalIgnoreCase);

		public override bool Equals(object obj)
		{
			if (obj != null)
			{
				if (obj is Configuration c)
				{
					// Equality compares serialized XML ignoring case, while GetHashCode is
					// case-sensitive, so equal configurations can hash differently.
					return c.ToString().Equals(ToString(), StringComparison.OrdinalIgnoreCase);
				}
			}
			return false;
		}

		public override int GetHashCode() => this.ToString().GetHashCode();

		public override string ToString()
		{
			if (Xml == null)
			{
				return string.Empty;
			}
			return Xml.ToString();
		}
	}
}
