/*
 * Helpers for CreationMode: one collapses the six modes it lists into Draft or Published, and the
 * others parse a mode name from text.
 */
using System;

namespace JalneTro.Shared.Document.Pipeline
{
    public static class CreationModeEx
    {
        /// <summary>
        /// PublishedDraft yields Draft and SpecificPublished yields Published. Any other value,
        /// such as a number cast to the enum, throws ArgumentException.
        /// </summary>
        public static CreationMode GetModeForDependencies(this CreationMode mode)
        {
            switch (mode)
            {
                case CreationMode.Draft:
                case CreationMode.SpecificDraft:
                case CreationMode.PublishedDraft:
                    return CreationMode.Draft;

                case CreationMode.Specific:
                case CreationMode.Published:
                case CreationMode.SpecificPublished:
                    return CreationMode.Published;
                default:
                    throw new ArgumentException("Invalid creation mode");
            }
        }

        /// <summary>
        /// Parses the creation mode provided in string.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="mode">The mode parsed (valid).</param>
        /// <param name="allowInvalid">Allows specify invalid values.</param>
        /// <returns>True if parsing mode was successful, false if not.</returns>
        public static bool ParseCreationMode(string input, out CreationMode mode, bool allowInvalid = false)
        {
            // Enum.TryParse accepts enum names and numeric strings, and it fails on null or
            // unknown names.
            var success = System.Enum.TryParse(input, out mode);

            // Unless allowInvalid is set, SpecificDraft and SpecificPublished count as failures,
            // but mode still holds the parsed value.
            if (success && allowInvalid == false)
            {
                switch (mode)
                {
                    case CreationMode.SpecificDraft:
                    case CreationMode.SpecificPublished:
                        return false;
                }
            }

            return success;
        }

        /// <summary>
        /// Falls back to defaultMode on any failure, including the two rejected modes. For example,
        /// "SpecificDraft" with allowInvalid false gives Published.
        /// </summary>
        public static CreationMode ParseCreationMode(string input, CreationMode defaultMode = CreationMode.Published, bool allowInvalid = false)
        {
            return ParseCreationMode(input, out var mode, allowInvalid) ? mode : defaultMode;
        }
    }
}
