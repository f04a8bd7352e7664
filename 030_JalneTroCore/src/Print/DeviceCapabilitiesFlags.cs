using System;

namespace JalneTro.Core.Print
{
    /// <summary>
    ///  The DeviceCapabilities function retrieves the capabilities of a printer device.
    /// <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/dd183552" /> 
    /// </summary>
    [Flags]
    public enum DeviceCapabilitiesFlags : short
    {
        /// <summary>
        /// Each value is one selector passed as the WORD fwCapability argument of
        /// DeviceCapabilities, which is why the type is short. The values are consecutive rather
        /// than bits, so OR-ing two gives another selector: DC_PAPERS | DC_PAPERSIZE = 2 | 3 = 3.
        /// Pass one value per call. A result of -1 means the call failed. DC_FIELDS returns the
        /// dmFields mask of the driver's DEVMODE.
        /// </summary>
        DC_FIELDS = 1,

        /// <summary>
        /// Array of WORDs. The function returns the number of paper sizes that the device supports
        /// </summary>
        DC_PAPERS = 2,

        /// <summary>
        /// Retrieves an array of POINT structures that specify the width and length of each paper size
        /// </summary>
        DC_PAPERSIZE = 3,

        /// <summary>
        /// Returns a DWORD that contains the x- and y-dimensions, in tenths of a millimeter, of the smallest paper size that the device supports. The high-order word contains the x dimension; the low-order word contains the y dimension. The function returns a value of -1.0 if the device does not support specifying an arbitrary paper size with the dmPaperLength and dmPaperWidth members of the DEVMODE structure.
        /// </summary>
        DC_MINEXTENT = 4,

        /// <summary>
        /// Returns a DWORD that contains the x- and y-dimensions, in tenths of a millimeter, of the largest paper size that the device supports. The high-order word contains the x dimension; the low-order word contains the y dimension. The function returns a value of -1.0 if the device does not support specifying an arbitrary paper size with the dmPaperLength and dmPaperWidth members of the DEVMODE structure.
        /// </summary>
        DC_MAXEXTENT = 5,

        /// <summary>
        /// Retrieves an array of word values that indicate the input bins that are supported by the device. If this value is supported, it is used with the DC_BINNAMES and DC_BINADJUST values. The function returns the number of input bins that are supported by the device.
        /// </summary>
        DC_BINS = 6,

        /// <summary>
        /// Boolean value. The function returns TRUE if the device supports 2-sided printing; otherwise, it returns FALSE.
        /// </summary>
        DC_DUPLEX = 7,

        /// <summary>
        /// Returns the dmSize value of the driver's DEVMODE. DC_EXTRA gives the driver-private
        /// bytes that follow it, so a full DEVMODE buffer needs the sum of both.
        /// </summary>
        DC_SIZE = 8,

        /// <summary>
        /// Returns the number of bytes required to store an (extended) DEVMODE structure for the device driver
        /// </summary>
        DC_EXTRA = 9,

        /// <summary>
        /// Returns the Windows version number for the printer driver
        /// </summary>
        DC_VERSION = 10,

        /// <summary>
        /// Returns the version number of the printer driver
        /// </summary>
        DC_DRIVER = 11,

        /// <summary>
        /// Retrieves an array of character strings that identify the input bins that the printer supports. The function returns the number of input bins whose names are recognized by the device.
        /// </summary>
        DC_BINNAMES = 12,

        /// <summary>
        /// Retrieves pairs of LONGs, x resolution then y resolution, and returns the number of
        /// pairs. Size the buffer at 8 bytes per pair.
        /// </summary>
        DC_ENUMRESOLUTIONS = 13,

        /// <summary>
        /// Retrieves an array of 64-character ASCII strings that indicates the names of all supported printer driver-dependent files, including those in the lpDriverFile parameter. The function returns the number of files.
        /// </summary>
        DC_FILEDEPENDENCIES = 14,

        /// <summary>
        /// Returns TRUE if the device supports TrueType fonts.
        /// </summary>
        DC_TRUETYPE = 15,

        /// <summary>
        /// Retrieves an array of 64-character strings that identify the paper sizes that the device supports. The function returns the number of paper sizes that the device supports. 
        /// </summary>
        DC_PAPERNAMES = 16,

        /// <summary>
        /// Returns the orientation of the paper
        /// </summary>
        DC_ORIENTATION = 17,

        /// <summary>
        /// Returns the number of copies that the device can print.
        /// </summary>
        DC_COPIES = 18,

        DC_BINADJUST = 19,

        DC_EMF_COMPLIANT = 20,

        DC_DATATYPE_PRODUCED = 21,

        /// <summary>
        /// Boolean value that returns TRUE if the device supports collation; otherwise, it returns FALSE. When returning a TRUE value, the collation feature is limited to being turned on and off if it is supported.
        /// </summary>
        DC_COLLATE = 22,

        /// <summary>
        /// Retrieves the manufacturer ID.
        /// </summary>
        DC_MANUFACTURER = 23,

        /// <summary>
        /// Retrieves the product model ID.
        /// </summary>
        DC_MODEL = 24,

        /// <summary>
        /// Retrieves an array of 32-character strings naming the supported printer description
        /// languages and returns how many there are.
        /// </summary>
        DC_PERSONALITY = 25,

        /// <summary>
        /// Returns the print rate
        /// </summary>
        DC_PRINTRATE = 26,

        /// <summary>
        /// Returns the resolution value for the print rate
        /// </summary>
        DC_PRINTRATEUNIT = 27,

        /// <summary>
        /// Returns the amount of physical memory available to the driver and printer
        /// </summary>
        DC_PRINTERMEM = 28,

        /// <summary>
        /// Retrieves an array of 64-character strings naming the paper forms currently available
        /// and returns how many there are. Allocate count times 64 characters.
        /// </summary>
        DC_MEDIAREADY = 29,

        /// <summary>
        /// Returns a USHORT value that represents the printer's stapling support. The latest PostScript printer description (PPD) specification provides a PPD extension that specifies a printer's finishing options (see the Adobe Technical Note #5003.PPD_Extensions.pdf at the official Adobe Web site)
        /// </summary>
        DC_STAPLE = 30,

        /// <summary>
        /// Retrieves a DWORD value that represents the printer's print rate in pages per minute
        /// </summary>
        DC_PRINTRATEPPM = 31,

        /// <summary>
        /// Retrieves a value that identifies whether the device is a color or monochrome device, or whether the device dynamically switches between color and monochrome
        /// </summary>
        DC_COLORDEVICE = 32,

        /// <summary>
        /// This flag is not implemented. For n-up printing, applications can support more than the basic 2-page per sheet layout offered by the driver. No driver will be able to provide a list of all possible n-up layouts so <b>DC_NUP</b> will not be implemented. Applications may choose to offer their own set of layouts to the user or let the driver show all of its layouts.
        /// </summary>
        DC_NUP = 33,
    }
}
