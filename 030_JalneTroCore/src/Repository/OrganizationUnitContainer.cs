using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Repository
{
	/// <summary>
	/// Combines an OrganizationUnit and the associated Fields together with its blobs.
	/// </summary>
	public class OrganizationUnitContainer
	{
		#region Constructors

		/// <summary>
		/// Creates a new OrganizationUnitContainer with the specified parameters.
		/// </summary>
		/// <param name="organizationUnit">The OrganizationUnit.</param>
		/// <param name="fieldContainers">The field containers of the organization unit.</param>
		/// <param name="availableDateVersions">All valid date versions of the organization unit.</param>
		public OrganizationUnitContainer(OrganizationUnit organizationUnit, IEnumerable<FieldContainer> fieldContainers, IEnumerable<DateTime> availableDateVersions)
		{
			OrganizationUnit = organizationUnit;
			// Copies the sequence so later changes to the caller's collection do not reach Fields.
			Fields = new List<FieldContainer>(fieldContainers);

			// All fields must share one ValidFrom. With no fields, DateVersion stays
			// default(DateTime) and the availability check below is skipped.
			var dateVersions = Fields.Select(x => x.Field.ValidFrom).Distinct().ToArray();
			if (dateVersions.Length > 1 && dateVersions.Length > 0)
			{
				throw new ArgumentException("All field containers must have the same ValidFrom date when creating an OrganizationUnitContainer");
			}
			DateVersion = dateVersions.SingleOrDefault();

			AvailableDateVersions = availableDateVersions.ToList();
			if (dateVersions.Length > 0
				&& !AvailableDateVersions.Contains(DateVersion))
			{
				throw new ArgumentException("The actual date version of the organization must be part of the availableDateVersions parameter.", "availableDateVersions");
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the organization unit.
		/// </summary>
		public OrganizationUnit OrganizationUnit { get; private set; }

		/// <summary>
		/// Gets the organization unit fields.
		/// </summary>
		public IEnumerable<FieldContainer> Fields { get; private set; }

		/// <summary>
		/// Gets the date version of the set of fields.
		/// </summary>
		public DateTime DateVersion { get; private set; }

		/// <summary>
		/// Gets whether the date version is the currently valid one.
		/// </summary>
		public bool IsCurrentDateVersion
		{
			get
			{
				// True when there are no fields, no available versions, or DateVersion is the
				// latest available date before now. If every available date lies in the future,
				// the comparison is against DateTime.MaxValue.
				return DateVersion == default(DateTime)
							 || AvailableDateVersions.Count == 0
							 || DateVersion == AvailableDateVersions
										 .Where(x => x < DateTime.Now)
										 .DefaultIfEmpty(DateTime.MaxValue)
										 .Max();
			}
		}

		/// <summary>
		/// Gets a collection with all the valid dateversions of this organization.
		/// </summary>
		public ICollection<DateTime> AvailableDateVersions { get; private set; }
		#endregion
		
		public OrganizationUnitContainer Clone()
		{
			// MemberwiseClone leaves AvailableDateVersions shared with the original. Only the unit
			// and the field containers are deep-copied.
			OrganizationUnitContainer clone = (OrganizationUnitContainer)MemberwiseClone();
			clone.OrganizationUnit = OrganizationUnit.Clone();
			clone.Fields = Fields.Select(x=>x.Clone()).ToList();
			return clone;
		}
	}
}
