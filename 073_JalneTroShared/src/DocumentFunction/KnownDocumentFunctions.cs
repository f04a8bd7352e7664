/*
 * Fixed ids of built-in modules, exposed as get-only static properties that are set once when the
 * type initializes.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
	public class KnownDocumentFunctions
	{
		public static Guid GlobalConfigurationProviderModuleId { get; } = Guid.Parse("1E8ABDEF-18D3-4AE0-94E8-19A9B742A00A");

		public static Guid GlobalTranslationProviderModuleId { get; } = Guid.Parse("3F2E0079-ABCF-4D0B-A7DC-8B87B7E0D6DE");

		public static Guid TemplateDistributionModuleId { get; } = Guid.Parse("B72972AE-BF0B-4252-8026-54333D4AE4A7");

        public static Guid ThemesModuleId { get; } = Guid.Parse("38F5F0CE-AB39-49A2-9789-208796928FD7");
        
        /// <summary>
        /// Guid.Parse ignores letter case, so the lowercase form of this literal makes no
        /// difference.
        /// </summary>
        public static Guid ExtendedBindingModuleId { get; } = Guid.Parse("7e98c4cf-2d9e-42c6-a0f3-d2f1b05f5057");
    }
}
