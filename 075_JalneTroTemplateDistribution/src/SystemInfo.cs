/*
 * Detects which Office applications are installed, and their version and bitness, by reading the
 * registry through an injected helper. The constructor runs detection once each for Word, Excel,
 * PowerPoint and Outlook. The results stay read-only afterward.
 */
namespace JalneTro.TemplateDistribution
{
	using System;
	using System.IO;
	using Microsoft.Win32;
	using JalneTro.Core.Classes;

	public class SystemInfo : ISystemInfo
	{
		private readonly IRegistryHelper _registryHelper;

		public SystemInfo(IRegistryHelper registryHelper)
		{
			this._registryHelper = registryHelper;

			this.Word = this.DetectOfficeApplication("Word");
			this.Excel = this.DetectOfficeApplication("Excel");
			this.PowerPoint = this.DetectOfficeApplication("Powerpoint");
			this.Outlook = this.DetectOfficeApplication("Outlook");
		}

		public OfficeApplication Word { get; }

		public OfficeApplication Excel { get; }

		public OfficeApplication PowerPoint { get; }

		public OfficeApplication Outlook { get; }

		private OfficeApplication DetectOfficeApplication(string name)
		{
			using (var officeKey = this._registryHelper.OpenKey64BitOr32Bit(RegistryHive.ClassesRoot, name + ".Application\\CurVer", false))
			{
				// The CurVer default value is a versioned ProgID. Word.Application.16 splits into
				// three parts and yields version 16, while an unversioned ProgID fails this check.
				if (officeKey?.GetValue(null) is string progId)
				{
					var progIdParts = progId.Split('.');
					if (progIdParts.Length == 3 && int.TryParse(progIdParts[2], out var version))
					{
						var installPath = $@"SOFTWARE\Microsoft\Office\{version}.0\{name}\InstallRoot";
						// The user's InstallRoot key is tried first, then the machine's.
						var installRootKey = this._registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, installPath, false);
						try
						{
							if (installRootKey == null)
							{
								installRootKey = this._registryHelper.OpenKey64BitOr32Bit(RegistryHive.LocalMachine, installPath, false);
							}

							// A key with the Default view is rejected, and the install Path must
							// exist on disk. The key's view then gives the bitness, with
							// Registry32 meaning 32-bit.
							if (installRootKey != null && installRootKey.View != RegistryView.Default)
							{
								var path = (installRootKey.GetValue("Path") as string) ?? string.Empty;
								if (Directory.Exists(path))
								{
									return
										new OfficeApplication(
											version,
											true,
											installRootKey.View == RegistryView.Registry32);
								}
							}
						}
						finally
						{
							installRootKey?.Dispose();
						}
					}
				}
			}

			// An application that is not found yields version 0, undetected, and Is32Bit false, so
			// its Is64Bit reads true.
			return new OfficeApplication(0, false, false);
		}

		public class OfficeApplication
		{
			public OfficeApplication(int version, bool isDetected, bool is32Bit)
			{
				this.Version = version;
				this.IsDetected = isDetected;
				this.Is32Bit = is32Bit;
			}

			public int Version { get; }

			public bool IsDetected { get; }

			public bool Is32Bit { get; }

			public bool Is64Bit => !this.Is32Bit;
		}
	}
}
