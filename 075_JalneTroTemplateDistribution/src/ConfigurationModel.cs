/*
 * A settings object for template distribution. It holds paths, a lock file, an update mode, and
 * lists of registry operations, file entries and cleanup actions. Every collection starts empty,
 * so callers can add entries without a null check.
 */
namespace JalneTro.TemplateDistribution
{
	using System.Collections.Generic;
	using Microsoft.Win32;
	using JalneTro.TemplateDistribution.Cleanup;

	public class ConfigurationModel
	{
		public string Path { get; set; }

		public string Shortcut { get; set; }

		public string LockFile { get; set; }

		public UpdateMode UpdateMode { get; set; }

		public Dictionary<(RegistryHive Hive, RegistryView View, RegistryAction Action, string ValueName), List<(string Path, RegistryValueKind ValueKind, string Content, bool IsArchitectureDependent)>> RegistryOps { get; set; } = new Dictionary<(RegistryHive, RegistryView, RegistryAction, string), List<(string Path, RegistryValueKind ValueKind, string Content, bool IsArchitectureDependent)>>();

		/// <summary>
		/// These entries have the same element shape as the list that FileDeployer.Deploy takes.
		/// </summary>
		public List<(string Content, string Target, string RegistrySource)> Files { get; set; } = new List<(string Content, string Target, string RegistrySource)>();

		public List<(string Source, string Target)> RegistryFiles { get; set; } = new List<(string Source, string Target)>();

		public List<CleanupAction> Cleanup { get; set; } = new List<CleanupAction>();
	}
}
