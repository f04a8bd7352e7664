using JalneTro.Core.Helper;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.Core.WaitDialog;
using JalneTro.Shared.Document;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
	public static class MigrationManager
	{
		#region fields

		private static Dictionary<Version, MigrationStep> migrationsSteps = new Dictionary<Version, MigrationStep>()
		{
			//Version 1.0.0.0 < V1.0.0.5 : Added evidencenumber settings
			{new Version(1,0,0,0), new XsltMigrationStep("Version1_0_0_0To1_0_0_5.xslt",true,new Version(1,0,0,0), new Version(1,0,0,5))},
			//Version 1.0.0.5 < V1.0.0.6 : Added settings for inserting Refences
			{new Version(1,0,0,5), new XsltMigrationStep("Version1_0_0_5To1_0_0_6.xslt",true,new Version(1,0,0,5), new Version(1,0,0,6))},

			//Version 1.0.0.6 < V1.0.0.7 : Added inner droplist settings for cross references
			{new Version(1,0,0,6), new XsltMigrationStep("Version1_0_0_6To1_0_0_7.xslt",true,new Version(1,0,0,6), new Version(1,0,0,7))},

			//Version 1.0.0.7 < V1.1.0.0 : Migration from package to container
			{new Version(1,0,0,7), new Migration.MigrationsSteps.Version1_0_0_7To1_1_0_0()},			

			//Version 1.1.0.0 < V1.1.0.1 : Added visibility settings for menu items in ribbon
			{new Version(1,1,0,0), new DummyStep(new Version(1,1,0,0), new Version(1,1,0,1))},

			//Version 1.1.0.1 < V1.1.0.4 : Additional ribbon visibility switches
			{new Version(1,1,0,1), new XsltMigrationStep("Version1_1_0_1To1_1_0_2.xslt",false,new Version(1,1,0,1), new Version(1,1,0,2))},
			{new Version(1,1,0,2), new XsltMigrationStep("Version1_1_0_2To1_1_0_3.xslt",false,new Version(1,1,0,2), new Version(1,1,0,3))},
			{new Version(1,1,0,3), new XsltMigrationStep("Version1_1_0_3To1_1_0_4.xslt",false,new Version(1,1,0,3), new Version(1,1,0,4))},
			
			//Version 1.1.0.4 < V1.1.1.0: Cross Reference insert as hyperlink setting
			{new Version(1,1,0,4), new DummyStep(new Version(1,1,0,4), new Version(1,1,1,0))},
			{new Version(1,1,1,0), new XsltMigrationStep("Version1_1_1_0To1_1_2_0.xslt",false,new Version(1,1,1,0), new Version(1,1,2,0))},

			//Version 1.1.2.0 < V1.1.3.0: Moving paragraph numbering data to global data, (paragraph number links are to remain)
			{new Version(1,1,2,0), new Migration.MigrationsSteps.ParagraphNumberingRepositioning_V1_1_2_0ToV_1_1_3_0()},

			//Version 1.1.3.0 < V1.1.4.0: Change for bug fix: new xml element "EvidenceNumbersHaveBeenOverwritten"
			{new Version(1,1,3,0), new DummyStep(new Version(1,1,3,0), new Version(1,1,4,0))},

			//Version 1.1.4.0 < V1.1.5.0: Adding new Data setting: IsPreviewEnabled
			{new Version(1,1,4,0), new XsltMigrationStep("Version1_1_4_0To1_1_5_0.xslt",false,new Version(1,1,4,0), new Version(1,1,5,0))},
			//Version 1.1.5.0 < V1.1.6.0: Adding new Data setting: LastUsedExternalFileSource
			{new Version(1,1,5,0), new XsltMigrationStep("Version1_1_5_0To1_1_6_0.xslt",false,new Version(1,1,5,0), new Version(1,1,6,0))},
			//Version 1.1.6.0 < V1.1.6.1: Adding new Data setting: LastUsedObjectExternalFileSource
			{new Version(1,1,6,0), new XsltMigrationStep("Version1_1_6_0To1_1_6_1.xslt",false,new Version(1,1,6,0), new Version(1,1,6,1))},
			//Version 1.1.6.1 < V1.1.7.0: Adding new Data setting: ShowHugeDocWarnings
			{new Version(1,1,6,1), new XsltMigrationStep("Version1_1_6_1To1_1_7_0.xslt",false,new Version(1,1,6,1), new Version(1,1,7,0))},

			//Version 1.1.7.0 < V1.1.7.1: Change for bug fix: [LibreOffice] Reference to table of figures of objects remains an inexisting link
			{new Version(1,1,7,0), new DummyStep(new Version(1,1,7,0), new Version(1,1,7,1))},
			
			//Version 1.1.7.1 < V1.1.8.0 : Adding new Data setting: EnableParagraphNumberingHotkeys
			{new Version(1,1,7,1), new XsltMigrationStep("Version1_1_7_1To1_1_8_0.xslt",false,new Version(1,1,7,1), new Version(1,1,8,0))},

			//Version 1.1.8.0 < V1.2: Bugfix for Weird Paragraph numbers
			{new Version(1,1,8,0),  new DummyStep(new Version(1,1,8,0), new Version(1,2,0,0)) },

			//Version 1.2.0.0 < V1.2.0.1 : Adding new Data setting: PublishOutputFormat
			{new Version(1,2,0,0), new XsltMigrationStep("Version1_2_0_0To1_2_0_1.xslt",false,new Version(1,2,0,0), new Version(1,2,0,1))}
		};

		private static List<OutOfOrderMigrationStep> outOfOrderMigrationSteps = new List<OutOfOrderMigrationStep>();

		#endregion fields

		#region public static methors

		/// <summary>
		/// Add a custom migration step to the migration process.
		/// As the action-delegate itself cannot be enumerated, you must call it with a lambda expressionlike that:
		/// <example>
		/// customMigrationSteps.Invoke((MigrationStep stepToAdd) =>
		/// {
		///		JalneTro.Modules.Word.Basic.Migration.MigrationManager.AddMigrationSteps(new XsltMigrationStep("SomeDummyMigration.xslt",false, new Version("2.0.0.0"), new Version("10.0.0.0"));
		///		JalneTro.Modules.Word.Basic.Migration.MigrationManager.AddMigrationSteps(new XsltMigrationStep("SomeOtherMigration.xslt",false, new Version("11.0.0.0"), DataContainer.CurrentDataVersion);
		/// });
		///	</example>
		/// <remarks>
		/// Note, that this might break up the migration chain, resulting in a <see cref="System.NotSupportedException"/>.
		/// </remarks>
		/// </summary>
		public static void AddMigrationSteps(Action<Action<MigrationStep>> customMigrationSteps)
		{
			// The lock covers registration and the chain check, so concurrent callers cannot see a
			// half-merged chain.
			lock (migrationsSteps)
			{
				customMigrationSteps.Invoke((step) =>
				{
					if (migrationsSteps.ContainsKey(step.SourceVersion))
					{
						var oldStep = migrationsSteps[step.SourceVersion];
						// A second step from the same source must end on the same target,
						// otherwise two branches would leave one version.
						if (oldStep.TargetVersion != step.TargetVersion)
						{
							throw new NotSupportedException($"Adding the custom migrations step would break the  migration chain: Existing step is from {step.SourceVersion} to {oldStep.TargetVersion}. Hence, the new has to end also on {oldStep.TargetVersion} (and not on {step.TargetVersion}) as it also starts with {step.SourceVersion}.");
						}

						var oldCompound = oldStep as CompoundMigrationStep;

						//oldStep is a dummy: simply replace
						if (oldStep is DummyStep)
						{
							migrationsSteps[step.SourceVersion] = step;
						}
						else if (oldCompound == null)
						{
							// The custom step runs before the existing one inside the new
							// compound.
							oldCompound = new CompoundMigrationStep(step.SourceVersion, step.TargetVersion, step, oldStep);
							migrationsSteps[step.SourceVersion] = oldCompound;
						}
						else
						{
							// Later additions to an existing compound run after all earlier parts.
							oldCompound.Add(step);
						}
					}
					else
					{
						migrationsSteps.Add(step.SourceVersion, step);
					}

					// Checked after every single added step, so a lambda that adds steps out of
					// order fails on the first one that leaves a gap.
					if (!CheckMigrationChain())
					{
						throw new NotSupportedException("Adding the custom migrations step has broken the migration chain. Correct Migration cannot be guaranteed any more.");
					}
				});
			}
		}

		/// <summary>
		/// Adds the out of order migration step which is run on <see cref="PerformOutOfOrderMigrations(DataContainer, object, IntPtr)"/>.
		/// </summary>
		/// <param name="step">The step.</param>
		public static void AddOutOfOrderMigrationStep(OutOfOrderMigrationStep step)
		{
			outOfOrderMigrationSteps.Add(step);
		}

		#endregion

		#region private static methods

		/// <summary>
		/// True only if walking from the smallest key reaches every step. For example, keys 1.0,
		/// 1.1 and 3.0 with 1.0-&gt;1.1-&gt;2.0 give 2 steps in the chain against 3 keys, so the
		/// check fails.
		/// </summary>
		private static bool CheckMigrationChain()
		{
			if (migrationsSteps.Count == 0)
			{
				return true;
			}

			var dicEnumerator = migrationsSteps.Keys.GetEnumerator();
			Version current = null;
			while (dicEnumerator.MoveNext())
			{
				// Finds the lowest source version as the chain's start.
				if (current == null || dicEnumerator.Current < current)
				{
					current = dicEnumerator.Current;
				}
			}

			int stepsInChain = 0;
			while (migrationsSteps.ContainsKey(current))
			{
				current = migrationsSteps[current].TargetVersion;
				stepsInChain++;
			}
			return (stepsInChain == migrationsSteps.Count);
		}

		public static void PerformOutOfOrderMigrations(DataContainer data, object document, IntPtr windowHandle)
		{
			// IntPtr.Zero means no wait dialog is shown, and it is not stopped in finally either.
			if (windowHandle != IntPtr.Zero)
			{
				WaitDialogController.Start(Resources.DocMigrationMessageStart, windowHandle, false);
			}

			try
			{
				// These run on every call in registration order, whatever the data version is.
				foreach (var step in outOfOrderMigrationSteps)
				{
					step.Transform(data, document);
				}
			}
			catch (Exception e)
			{
				if (e is MigrationException) throw e;
				// Any other exception is wrapped, so callers only need to catch
				// MigrationException.
				throw new MigrationException(MigrationExcetptionDetail.UnexpectedError, null, null, DataContainer.CurrentDataVersion, e);
			}
			finally
			{
				if (windowHandle != IntPtr.Zero)
				{
					WaitDialogController.Stop(true, true);
				}
			}
		}

		public static void TransformToCurrentVersion(DataContainer container, object doc, IntPtr windowHandle)
		{
			// Data without a version is treated as the oldest format. The clone keeps the
			// container's own version object from changing while `from` advances.
			var from = container.DataVersion == null ? new Version(1, 0, 0, 0) : (Version) container.DataVersion.Clone();
			// Only used in the error when a failure happens before the first step sets it.
			Version to = Version.Parse("1.0.0.0");

			// The handle is looked up from the document only when none was given. If none is
			// found, the dialog is skipped.
			if (windowHandle == IntPtr.Zero && doc != null)
			{
				windowHandle = WindowHandleHelper.GetWindowHandle((NetOffice.COMObject)doc);
			}

			if (windowHandle != IntPtr.Zero)
			{
				WaitDialogController.Start(Resources.DocMigrationMessageStart, windowHandle, true);
			}

			try
			{
				while (from < DataContainer.CurrentDataVersion)
				{
					if (migrationsSteps.ContainsKey(from))
					{
						var step = migrationsSteps[from];
						to = step.TargetVersion;

						WaitDialogController.SetMessage(string.Format(Resources.DocMigrationMessageProgress, from, to), true);

						step.Transform(container, doc);
						from = to;
					}
					else
					{
						throw new MigrationException(MigrationExcetptionDetail.NoStepAvailable, from, null, DataContainer.CurrentDataVersion, null);
					}
				}
				// Data written by a newer format is rejected rather than being downgraded.
				if (from > DataContainer.CurrentDataVersion)
				{
					throw new MigrationException(MigrationExcetptionDetail.VersionToNew, from, null, DataContainer.CurrentDataVersion, null);
				}
			}
			catch (Exception e)
			{
				if (e is MigrationException) throw e;
				// `to` is the target of the step that was running when the failure happened.
				throw new MigrationException(MigrationExcetptionDetail.UnexpectedError, from, to, DataContainer.CurrentDataVersion, e);
			}
			finally
			{
				if (windowHandle != IntPtr.Zero)
				{
					WaitDialogController.Stop(true, true);
				}
			}
		}

		#endregion
	}
}
