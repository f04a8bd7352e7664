/*
 * Bundles several migration steps that share one source and target version and runs them in order
 * under that single version pair; the constructor rejects any step with other versions by throwing
 * NotSupportedException.
 */
using JalneTro.Shared.Document;
using System;
using System.Linq;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public class CompoundMigrationStep : MigrationStep
	{
		MigrationStep[] steps;

		public CompoundMigrationStep(Version from, Version to, params MigrationStep[] steps) : base(from, to)
		{
			this.steps = steps;

			if (!steps.All(s => s.SourceVersion == from && s.TargetVersion == to))
			{
				throw new NotSupportedException();
			}
		}

		public override void Transform(DataContainer container, object doc)
		{
			foreach (var step in steps)
			{
				step.Transform(container, doc);
			}
		}

		internal void Add(MigrationStep step)
		{
			Array.Resize(ref steps, steps.Length + 1);
			steps[steps.Length - 1] = step;
		}
	}
}
