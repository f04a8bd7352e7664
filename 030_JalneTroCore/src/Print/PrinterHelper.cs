/*
 * Enumerates installed printers with a WMI Win32_Printer query and fills each PrinterDevice with
 * capabilities, trays and paper sizes read through DeviceCapabilities calls. Driver data is cached
 * per printer name for four hours, and within that window only IsDefault and Status are refreshed
 * from the query. Each printer loads inside its own try block, so a failing driver drops only that
 * printer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Print
{
    public static class PrinterHelper
    { 
        /// <summary>
        /// Maps a printer name to its device and expiry time. Cached devices are returned again and
        /// updated in place on later calls, so successive result lists share the same instances.
        /// </summary>
        private static readonly Dictionary<string, Tuple<PrinterDevice, DateTime>> PrinterCache = new Dictionary<string, Tuple<PrinterDevice, DateTime>>();

        public static List<PrinterDevice> GetPrinters()
        {
            List<PrinterDevice> printers = new List<PrinterDevice>();

            // Impersonating the zero token reverts the thread to the process identity for the WMI
            // and driver calls, and Undo in finally restores the caller's identity.
            WindowsImpersonationContext context = WindowsIdentity.Impersonate(new IntPtr(0));
            try
            {
                // Only these five columns are fetched, and each maps to one PrinterDevice property
                // below.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("SELECT DeviceID, PortName, Default, Network, PrinterStatus FROM Win32_Printer")))
                {
                    using (ManagementObjectCollection printerCollection = searcher.Get())
                    {
                        printerCollection
                            .OfType<ManagementObject>()
                            .ToList()
                            .ForEach(
                                managementObject =>
                                {
                                    try
                                    {
                                        PrinterDevice printer = new PrinterDevice();

                                        printer.Name = Convert.ToString(managementObject["DeviceID"]);
                                        printer.PortName = Convert.ToString(managementObject["PortName"]);
                                        printer.IsDefault = Convert.ToBoolean(managementObject["Default"]);
                                        printer.IsNetwork = Convert.ToBoolean(managementObject["Network"]);
                                        // The raw WMI number is cast without checking, so a value
                                        // outside the enum gets null text from the status
                                        // translation.
                                        printer.Status = (PrinterStatus)Convert.ToInt32(managementObject["PrinterStatus"]);

                                        var loadDriverInfo = true;

                                        if (PrinterCache.ContainsKey(printer.Name))
                                        {
                                            var cachedInfo = PrinterCache[printer.Name];
                                            // A cached entry is reused until its expiry: only
                                            // IsDefault and Status come from this query, while
                                            // capabilities, trays and papers keep their cached
                                            // values. An entry stored at time T reloads on the
                                            // first call after T plus four hours, and cached
                                            // printers are not traced again.
                                            if (cachedInfo.Item2 >= DateTime.Now)
                                            {
                                                cachedInfo.Item1.IsDefault = printer.IsDefault;
                                                cachedInfo.Item1.Status = printer.Status;
                                                lock (printers)
                                                {
                                                    printers.Add(cachedInfo.Item1);
                                                }

                                                loadDriverInfo = false;
                                            }
                                        }

                                        if (loadDriverInfo)
                                        {
                                            GetProperties(printer);
                                            GetTrays(printer);
                                            GetPapers(printer);

                                            lock (PrinterCache)
                                            {
                                                // Removing first lets an expired entry be replaced,
                                                // because Add throws on an existing key.
                                                PrinterCache.Remove(printer.Name);
                                                PrinterCache.Add(printer.Name, new Tuple<PrinterDevice, DateTime>(printer, DateTime.Now.AddHours(4)));
                                            }


                                            lock (printers)
                                            {
                                                printers.Add(printer);
                                            }

                                            Trace.WriteLine(printer.ToString());
                                        }
                                    }
                                    // ReSharper disable once CatchAllClause
                                    catch (Exception exc)
                                    {
                                        // The failing printer is traced and left out, and the
                                        // remaining printers still load.
                                        Trace.TraceError("Printer information could not be read. Exception: " + exc.ToMessageStack());
                                    }
                                });
                    }
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
                // A failure of the query itself returns an empty list, even if some printers were
                // already added.
                printers.Clear();
            }
            finally
            {
                context.Undo();
            }

            return printers;
        }

        /// <summary>
        /// Each capability stays false or 0 unless its driver query returns true. Duplex, color and
        /// collate need a result of exactly 1, while staple accepts any positive value.
        /// </summary>
        private static void GetProperties(PrinterDevice printer)
        {
            printer.IsDuplex = false;
            printer.IsColor = false;
            printer.IsStaple = false;
            printer.IsCollate = false;
            printer.PrintRatePerMinute = 0;

            int devCaps;
            if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_DUPLEX, new IntPtr(0), new IntPtr(0), out devCaps))
            {
                printer.IsDuplex = devCaps == 1;
            }

            if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_COLORDEVICE, new IntPtr(0), new IntPtr(0), out devCaps))
            {
                printer.IsColor = devCaps == 1;
            }

            if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_STAPLE, new IntPtr(0), new IntPtr(0), out devCaps))
            {
                printer.IsStaple = devCaps > 0;
            }

            if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_COLLATE, new IntPtr(0), new IntPtr(0), out devCaps))
            {
                printer.IsCollate = devCaps == 1;
            }

            if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_PRINTRATEPPM, new IntPtr(0), new IntPtr(0), out devCaps))
            {
                printer.PrintRatePerMinute = devCaps;
            }
        }

        /// <summary>
        /// This is a two-pass read: the first call, with a zero pointer, yields numberOfBins, and
        /// the second fills a buffer of that many 16-bit bin ids. Names follow in 24-byte ANSI
        /// slots, matched to trays by index. Example: 3 bins need 6 bytes for ids and 72 for names.
        /// </summary>
        private static void GetTrays(PrinterDevice printer)
        {
            printer.Trays = new List<Tray>();

            var structureSize = sizeof(Int16);
            int numberOfBins;
            if (!NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_BINS, new IntPtr(0),
                new IntPtr(0), out numberOfBins))
            {
                return;
            }

            using (var binsPtrs = NativeMethods.AllocateCoTaskMemory(numberOfBins * structureSize))
            {
                if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_BINS, binsPtrs.IntPtr,
                    new IntPtr(0), out numberOfBins))
                {
                    for (int i = 0; i < numberOfBins; i++)
                    {
                        printer.Trays.Add(new Tray { Id = Marshal.ReadInt16(binsPtrs.IntPtr, i * structureSize) });
                    }
                }
            }

            // If names cannot be read, the trays found above remain with a null Name.
            structureSize = 24;
            if (!NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_BINNAMES, new IntPtr(0),
                new IntPtr(0), out numberOfBins))
            {
                return;
            }

            using (var binNamesPtrs = NativeMethods.AllocateCoTaskMemory(numberOfBins * structureSize))
            {
                if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_BINNAMES, binNamesPtrs.IntPtr,
                    new IntPtr(0), out numberOfBins))
                {
                    for (int i = 0; i < numberOfBins; i++)
                    {
                        var indexPointer = new IntPtr(binNamesPtrs.IntPtr.ToInt64() + i * structureSize);
                        // Names are assigned by position into Trays, so the name count must not
                        // exceed the bin count read above.
                        printer.Trays[i].Name = NativeMethods.SafePtrToStringAnsi(indexPointer, structureSize);
                    }
                }
            }
        }

        /// <summary>
        /// Paper sizes are read in the same two passes: 16-bit paper ids, then 64-byte ANSI names
        /// matched to PaperFormats by index.
        /// </summary>
        private static void GetPapers(PrinterDevice printer)
        {
            printer.PaperFormats = new List<PaperFormat>();

            int structureSize = sizeof(Int16);
            int numberOfPapers;

            // An access violation from the counting call is traced with its stack and leaves the
            // printer with no paper formats.
            try
            {
                if (!NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_PAPERS, new IntPtr(0),
                    new IntPtr(0), out numberOfPapers))
                {
                    return;
                }
            }
            // ReSharper disable once RedundantCatchClause
            catch (AccessViolationException exc)
            {
                Trace.TraceWarning("PrinterHelper:AccessViolationException in {0} at \n{1}\n{2}", printer.Name, exc.ToMessageStack(), exc.ToFullStackTrace());

                return;
            }

            using (var paperPtrs = NativeMethods.AllocateCoTaskMemory(numberOfPapers * structureSize))
            {
                if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_PAPERS, paperPtrs.IntPtr,
                    new IntPtr(0), out numberOfPapers))
                {
                    for (int i = 0; i < numberOfPapers; i++)
                    {
                        printer.PaperFormats.Add(new PaperFormat { Id = Marshal.ReadInt16(paperPtrs.IntPtr, i * structureSize) });
                    }
                }
                else
                {
                    // If the ids cannot be read, names are never queried and PaperFormats stays
                    // empty.
                    return;
                }
            }

            structureSize = 64;
            if (!NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_PAPERNAMES, new IntPtr(0),
                new IntPtr(0), out numberOfPapers))
            {
                return;
            }

            using (var paperNamesPtrs = NativeMethods.AllocateCoTaskMemory(numberOfPapers * structureSize))
            {
                if (NativeMethods.DeviceCapabilities(printer.Name, printer.PortName, DeviceCapabilitiesFlags.DC_PAPERNAMES, paperNamesPtrs.IntPtr,
                    new IntPtr(0), out numberOfPapers))
                {
                    for (int i = 0; i < numberOfPapers; i++)
                    {
                        var indexPointer = new IntPtr(paperNamesPtrs.IntPtr.ToInt64() + i * structureSize);
                        // As with trays, this needs no more names than paper ids.
                        printer.PaperFormats[i].Name = NativeMethods.SafePtrToStringAnsi(indexPointer, structureSize);
                    }
                }
            }
        }

       
    }
}
