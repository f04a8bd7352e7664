/*
 * Describes one printer and scores how well it can serve a print definition. IsAbleToPrint calls
 * SelectTray twice per section, once for the body paper and once for the first-page paper. It
 * records each score and chosen tray id in the Latest lists and returns the sum of the scores.
 * SelectTray builds XPath queries against an XML configuration from the printer Name and returns 0
 * for an exact paper tray, 1 or 99 for a fallback tray, and 999 when it finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.Core.Print
{
    public class PrinterDevice
    {
        /// <summary>
        /// The display names and every configuration query are derived from this value.
        /// </summary>
        public string Name { get; set; }

        public string ShortDisplayName
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }

                // Local printers, and names without a backslash, return Name unchanged. For a
                // network name such as \\srv\laser, the part after the last backslash (laser) and
                // the part before it with all backslashes removed (srv) fill the format resource.
                int lastIndex = Name.LastIndexOf("\\", StringComparison.Ordinal);

                if (!IsNetwork || lastIndex < 0)
                {
                    return Name;
                }   

                return string.Format(Resources.PrinterShortDisplayNameFormat, 
                    Name.Substring(lastIndex + 1), 
                    Name.Substring(0, lastIndex).Replace("\\", ""));
            }
        }

        public string DisplayName
        {
            get
            {
                if (Name == null)
                {
                    return null;
                }

                int lastIndex = Name.LastIndexOf("\\", StringComparison.Ordinal);

                if (!IsNetwork || lastIndex < 0)
                {
                    return Name;
                }

                // This uses the same split as ShortDisplayName and adds the translated status as a
                // third argument.
                return string.Format(Resources.PrinterDisplayNameFormat, 
                    Name.Substring(lastIndex + 1), 
                    Name.Substring(0, lastIndex).Replace("\\", ""),
                    GetTranslationFor(Status));
            }
        }

        /// <summary>
        /// A status outside the listed cases yields null, which string.Format renders as empty
        /// text.
        /// </summary>
        private string GetTranslationFor(PrinterStatus priterStatus) 
        {
            switch (priterStatus) {
                case PrinterStatus.Other:
                    return Resources.PrinterStatusOther;
                case PrinterStatus.Unknown:
                    return Resources.PrinterStatusUnknown;
                case PrinterStatus.Idle:
                    return Resources.PrinterStatusIdle;
                case PrinterStatus.Printing:
                    return Resources.PrinterStatusPrinting;
                case PrinterStatus.WarmingUp:
                    return Resources.PrinterStatusWarmingUp;
                case PrinterStatus.StoppedPrinting:
                    return Resources.PrinterStatusStoppedPrinting;
                case PrinterStatus.Offline:
                    return Resources.PrinterStatusOffline;
                case PrinterStatus.Paused:
                    return Resources.PrinterStatusPaused;
                case PrinterStatus.Error:
                    return Resources.PrinterStatusError;
                case PrinterStatus.Busy:
                    return Resources.PrinterStatusBusy;
                case PrinterStatus.NotAvailable:
                    return Resources.PrinterStatusNotAvailable;
                case PrinterStatus.Waiting:
                    return Resources.PrinterStatusWaiting;
                case PrinterStatus.Processing:
                    return Resources.PrinterStatusProcessing;
                case PrinterStatus.Initialization:
                    return Resources.PrinterStatusInitialization;
                case PrinterStatus.PowerSave:
                    return Resources.PrinterStatusPowerSave;
                case PrinterStatus.PendingDeletion:
                    return Resources.PrinterStatusPendingDeletion;
                case PrinterStatus.IOActive:
                    return Resources.PrinterStatusIOActive;
                case PrinterStatus.ManualFeed:
                    return Resources.PrinterStatusManualFeed;
                default:
                    return null;
            }
        }

        public string PortName { get; set; }

        public bool IsDefault { get; set; }

        public bool IsNetwork { get; set; }

        public PrinterStatus Status { get; set; }

        public bool IsDuplex { get; set; }

        public bool IsColor { get; set; }

        public bool IsStaple { get; set; }

        public bool IsCollate { get; set; }

        public int PrintRatePerMinute { get; set; }

        public int Priority { get; set; }

        public List<Tray> Trays { get; set; }

        public List<PaperFormat> PaperFormats { get; set; }

        /// <summary>
        /// IsAbleToPrint fills these: two scores per section (body, then first page) in
        /// LatestAbility, and one tray id per section in each tray list.
        /// </summary>
        public List<int> LatestAbility { get; set; }

        public List<int> LatestTrays { get; set; }

        public List<int> LatestFirstTrays { get; set; }


        public PrinterDevice()
        {
            LatestAbility = new List<int>();
            LatestTrays = new List<int>();
            LatestFirstTrays = new List<int>();

            Trays = new List<Tray>();
            PaperFormats = new List<PaperFormat>();
        }

        /// <summary>
        /// The Latest lists are cleared first, so they hold only this call's results. Example: a
        /// section whose body paper has its own tray (0), and whose first-page paper is unset while
        /// an unbound tray exists (99), contributes 99.
        /// </summary>
        public int IsAbleToPrint(PrintDefinition definition, XDocument configuration)
        {
            LatestAbility.Clear();
            LatestTrays.Clear();
            LatestFirstTrays.Clear();

            foreach (var section in definition.Sections)
            {
                int sectionTray;
                var ability = SelectTray(configuration, section.SelectedPaper, section.PaperFormat, out sectionTray);
                LatestAbility.Add(ability);
                LatestTrays.Add(sectionTray);

                int sectionFirstTray;
                var firstAbility = SelectTray(configuration, section.SelectedPaperFirstPage, section.PaperFormat, out sectionFirstTray);
                LatestAbility.Add(firstAbility);
                LatestFirstTrays.Add(sectionFirstTray);
            }

            // With no sections the sum is 0.
            return LatestAbility.Sum();
        }

        public override string ToString()
        {
            return string.Format(@"Printer Info: Name={0}, DisplayName={1}, IsCollate={2}, IsColor={3}, IsDefault={4}, IsDuplex={5}, IsNetwork={6}, IsStaple={7},
                        PortName={8}, PrintRatePerMinute={9}, Priority={10}, ShortDisplayName={11}, Status={12}", 
                Name, DisplayName, IsCollate, IsColor, IsDefault, IsDuplex, IsNetwork, IsStaple, PortName,
                PrintRatePerMinute, Priority, ShortDisplayName, Status);
        }

        public bool IsEqual(string deviceName)
        {
            // Compares the trimmed names by upper-casing both with the invariant culture; if
            // either side is null the result is false.
            return deviceName != null && Name != null && deviceName.Trim().ToUpperInvariant().Equals(Name.Trim().ToUpperInvariant());
        }

        /// <summary>
        /// Returns the score and sets sectionTray to the chosen tray id, leaving it at 0 when no
        /// tray fits.
        /// </summary>
        private int SelectTray(XDocument configuration, XElement selectedPaper, string format, out int sectionTray)
        {
            sectionTray = 0;

            if (selectedPaper != null)
            {
                var paperFormat = selectedPaper.Attribute("Format");
                // The exact path needs the paper's Format attribute to equal the section format
                // and to match the enum name of a paper id that this printer reports.
                if (paperFormat != null && PaperFormats.Any(t => paperFormat.Value == format && GetPaperNameByPaperId(t.Id) == paperFormat.Value))
                {
                    // DeviceId is matched against Name ignoring case (see DeviceIdIsName). Trays
                    // marked Invalid="true" are skipped.
                    var tray = configuration.XPathSelectElement("/Configuration/Printer[" + DeviceIdIsName() + "]/Tray[(not(@Invalid) or @Invalid = 'false') and @Paper = " + ToXPathLiteral(selectedPaper.Attribute("Id").Value) + "]");
                    if (tray != null)
                    {
                        // A valid tray bound to this exact paper wins at once with score 0;
                        // Convert.ToInt32 throws if its Id is not numeric.
                        sectionTray = Convert.ToInt32(tray.Attribute("Id").Value);
                        return 0;
                    }
                }
            }
            
            // This flag comes only from the selected paper; a missing paper or missing attribute
            // counts as false. It lowers every fallback score from 99 to 1.
            var isDefaultPaper = selectedPaper != null && selectedPaper.Attribute("Default") != null && Convert.ToBoolean(selectedPaper.Attribute("Default").Value);

            // Keeps default papers whose Format is absent or equal to the section format, or all
            // of them when format is null; a paper without Id yields a null entry.
            var defaultPaperIds = configuration.XPathSelectElements("/Configuration/Papers/Paper[@Default='true']")
                      .Where(x => x.Attribute("Format") == null || format == null || x.Attribute("Format").Value == format)
                      .Select(x => (string) x.Attribute("Id")).ToList();
            
            // A valid tray with no Paper attribute, or an empty one, counts as free for any paper.
            var tray2 = configuration.XPathSelectElement("/Configuration/Printer[" + DeviceIdIsName() + "]/Tray[(not(@Invalid) or @Invalid = 'false') and (not(@Paper) or @Paper = '')]");

            // Builds "@Paper = 'a' or @Paper = 'b'" from the default paper ids, skipping empty
            // ids. It is only queried when at least one default paper with a non-empty id exists.
            var tray3 = !defaultPaperIds.Any(id => !string.IsNullOrEmpty(id)) ? null : configuration.XPathSelectElement("/Configuration/Printer[" + DeviceIdIsName() + "]/Tray[(not(@Invalid) or @Invalid = 'false') and (" + defaultPaperIds.Aggregate("", (s, attribute) =>
            {
                // Empty ids add nothing, not even a separator. Example: ids 'A', '' and 'B' give
                // @Paper = 'A' or @Paper = 'B'.
                if (string.IsNullOrEmpty(attribute))
                {
                    return s ?? "";
                }

                return string.IsNullOrEmpty(s) ? s + @"@Paper = " + ToXPathLiteral(attribute) : s + @" or @Paper = " + ToXPathLiteral(attribute);
            }) + ")]");

            // Finds the first driver-reported tray that has no Tray element under this printer. It
            // runs one query per tray even when an earlier fallback already matched.
            var tray4 = Trays.FirstOrDefault(x => configuration.XPathSelectElement("/Configuration/Printer[" + DeviceIdIsName() + "]/Tray[@Id = " + x.Id + "]") == null);

            // The fallback order is default-paper tray, then unbound tray, then unconfigured
            // driver tray, and all three score alike.
            if (tray3 != null)
            {
                sectionTray = Convert.ToInt32(tray3.Attribute("Id").Value);
                return isDefaultPaper ? 1 : 99;
            }

            if (tray2 != null)
            {
                sectionTray = Convert.ToInt32(tray2.Attribute("Id").Value);
                return isDefaultPaper ? 1 : 99;
            }

            if (tray4 != null)
            {
                sectionTray = tray4.Id;
                return isDefaultPaper ? 1 : 99;
            }

            // No usable tray was found, and sectionTray stays at 0.
            return 999;
        }

        /// <summary>
        /// XPath 1.0 has no case-insensitive compare: translate() upper-cases the letters of Name
        /// in DeviceId, ASCII or not, which is then compared with the upper-cased Name.
        /// </summary>
        private string DeviceIdIsName()
        {
            // Keeps each distinct character of the lower-cased Name that changes when upper-cased.
            // Example: Name "Hp-1" gives translate(@DeviceId,'hp','HP') = 'HP-1'. Name must be
            // non-null here.
            var lower = Name.ToLowerInvariant().Where(c => char.ToUpperInvariant(c) != c).Distinct().ToArray();
            return "translate(@DeviceId," + ToXPathLiteral(new string(lower)) + "," + ToXPathLiteral(new string(lower.Select(char.ToUpperInvariant).ToArray())) + ") = " + ToXPathLiteral(Name.ToUpperInvariant());
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the value is wrapped in single
        /// quotes, otherwise double quotes, otherwise a concat of pieces. Example: it's "ok"
        /// becomes concat('it',"'",'s "ok"'). A null value throws.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private string GetPaperNameByPaperId(int paperId)
        {
            // Enum.Parse accepts any numeric string, so an id with no named member comes back as
            // its digits.
            return Convert.ToString((PageFormats)Enum.Parse(typeof(PageFormats), Convert.ToString(paperId)));
        }
    }
}
