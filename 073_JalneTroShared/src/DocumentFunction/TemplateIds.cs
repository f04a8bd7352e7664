/*
 * An immutable-by-convention pair of optional template ids. Each factory sets one or both ids and
 * leaves the rest null.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
	public struct TemplateIds
	{
		public Guid? TemplateId { get; set; }
		public Guid? InternalTemplateId { get; set; }

		public static TemplateIds Published(Guid id)
		{
			return new TemplateIds
			{
				TemplateId = id
			};
		}

		public static TemplateIds Create(Guid templateId, Guid internalTemplateId)
		{
			return new TemplateIds
			{
				TemplateId = templateId,
				InternalTemplateId = internalTemplateId
			};
		}

		public static TemplateIds Internal(Guid internalTemplateId)
		{
			return new TemplateIds
			{
				InternalTemplateId = internalTemplateId,
			};
		}

		public override string ToString()
		{
			// A null id prints as an empty value, so Internal(x) gives "TemplateId: '' |
			// InternalTemplateId: 'x'".
			return $"TemplateId: '{TemplateId}' | InternalTemplateId: '{InternalTemplateId}'";
		}
	}
}
