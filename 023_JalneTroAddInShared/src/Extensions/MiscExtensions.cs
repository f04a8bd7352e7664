/*
 * Converts theme colour identifiers between the shared Office enumeration and Word's own, and maps
 * each Office theme colour to a string from the Resource class. Each method is a plain switch with
 * no shared state. Every value a switch doesn't list ends in a NotSupportedException, so callers
 * must pass only values named in the cases.
 */
using System;

namespace JalneTro.AddIn.Shared.Extensions
{
    using NetOffice.OfficeApi.Enums;
    using NetOffice.WordApi.Enums;

    public static class MiscExtensions
    {
	    /// <summary>
	    /// Maps each of the twelve Office theme colours one-to-one to its Word counterpart, with
	    /// Dark1 and Light1 becoming Word's MainDark1 and MainLight1. Passing the result back
	    /// through ToMsoThemeColorSchemeIndex returns the original value.
	    /// </summary>
	    public static WdThemeColorIndex ToWdThemeColorIndex(this MsoThemeColorSchemeIndex colorSchemeIndex)
	    {
		    switch (colorSchemeIndex)
		    {
			    case MsoThemeColorSchemeIndex.msoThemeAccent1:
				    return WdThemeColorIndex.wdThemeColorAccent1;
			    case MsoThemeColorSchemeIndex.msoThemeAccent2:
				    return WdThemeColorIndex.wdThemeColorAccent2;
			    case MsoThemeColorSchemeIndex.msoThemeAccent3:
				    return WdThemeColorIndex.wdThemeColorAccent3;
			    case MsoThemeColorSchemeIndex.msoThemeAccent4:
				    return WdThemeColorIndex.wdThemeColorAccent4;
			    case MsoThemeColorSchemeIndex.msoThemeAccent5:
				    return WdThemeColorIndex.wdThemeColorAccent5;
			    case MsoThemeColorSchemeIndex.msoThemeAccent6:
				    return WdThemeColorIndex.wdThemeColorAccent6;
			    case MsoThemeColorSchemeIndex.msoThemeDark1:
				    return WdThemeColorIndex.wdThemeColorMainDark1;
			    case MsoThemeColorSchemeIndex.msoThemeDark2:
				    return WdThemeColorIndex.wdThemeColorMainDark2;
			    case MsoThemeColorSchemeIndex.msoThemeFollowedHyperlink:
				    return WdThemeColorIndex.wdThemeColorHyperlinkFollowed;
			    case MsoThemeColorSchemeIndex.msoThemeHyperlink:
				    return WdThemeColorIndex.wdThemeColorHyperlink;
			    case MsoThemeColorSchemeIndex.msoThemeLight1:
				    return WdThemeColorIndex.wdThemeColorMainLight1;
			    case MsoThemeColorSchemeIndex.msoThemeLight2:
				    return WdThemeColorIndex.wdThemeColorMainLight2;
			    // Any other value, including an integer cast to the enum, throws rather than
			    // guessing a colour.
			    default:
				    throw new NotSupportedException($"Unknown value {colorSchemeIndex} for {nameof(MsoThemeColorSchemeIndex)}");
		    }
	    }

	    /// <summary>
	    /// Reverse of ToWdThemeColorIndex, but many-to-one: Word's Text1 and MainDark1 both give
	    /// Dark1, and Text2 and MainDark2 both give Dark2. A round trip from Word therefore changes
	    /// Text1, e.g. wdThemeColorText1 → msoThemeDark1 → wdThemeColorMainDark1.
	    /// </summary>
	    public static MsoThemeColorSchemeIndex ToMsoThemeColorSchemeIndex(this WdThemeColorIndex colorSchemeIndex)
	    {
			switch (colorSchemeIndex)
		    {
			    // wdNotThemeColor names no theme colour, so there is nothing to map, and it throws
			    // just as the default case does.
			    case WdThemeColorIndex.wdNotThemeColor:
					throw new NotSupportedException($"Unknown value {colorSchemeIndex} for {nameof(MsoThemeColorSchemeIndex)}");
			    case WdThemeColorIndex.wdThemeColorMainDark1:
			    case WdThemeColorIndex.wdThemeColorText1:
				    return MsoThemeColorSchemeIndex.msoThemeDark1;
			    case WdThemeColorIndex.wdThemeColorMainLight1:
				    return MsoThemeColorSchemeIndex.msoThemeLight1;
			    case WdThemeColorIndex.wdThemeColorMainDark2:
			    case WdThemeColorIndex.wdThemeColorText2:
				    return MsoThemeColorSchemeIndex.msoThemeDark2;
			    case WdThemeColorIndex.wdThemeColorMainLight2:
				    return MsoThemeColorSchemeIndex.msoThemeLight2;
			    case WdThemeColorIndex.wdThemeColorAccent1:
				    return MsoThemeColorSchemeIndex.msoThemeAccent1;
			    case WdThemeColorIndex.wdThemeColorAccent2:
				    return MsoThemeColorSchemeIndex.msoThemeAccent2;
			    case WdThemeColorIndex.wdThemeColorAccent3:
				    return MsoThemeColorSchemeIndex.msoThemeAccent3;
			    case WdThemeColorIndex.wdThemeColorAccent4:
				    return MsoThemeColorSchemeIndex.msoThemeAccent4;
			    case WdThemeColorIndex.wdThemeColorAccent5:
				    return MsoThemeColorSchemeIndex.msoThemeAccent5;
			    case WdThemeColorIndex.wdThemeColorAccent6:
				    return MsoThemeColorSchemeIndex.msoThemeAccent6;
			    case WdThemeColorIndex.wdThemeColorHyperlink:
				    return MsoThemeColorSchemeIndex.msoThemeHyperlink;
			    case WdThemeColorIndex.wdThemeColorHyperlinkFollowed:
				    return MsoThemeColorSchemeIndex.msoThemeFollowedHyperlink;
			    // Word values without a case here also throw, so a Word colour converts only if it
			    // is one of the fourteen listed values.
			    default:
				    throw new NotSupportedException($"Unknown value {colorSchemeIndex} for {nameof(MsoThemeColorSchemeIndex)}");
		    }
	    }

	    /// <summary>
	    /// Returns the resource text for an Office theme colour. The resource keys follow Word's
	    /// naming, so msoThemeDark1 reads Resource.msoThemeMainDark1 and msoThemeFollowedHyperlink
	    /// reads Resource.msoThemeHyperlinkFollowed.
	    /// </summary>
	    public static string GetResourceString(this MsoThemeColorSchemeIndex colorSchemeIndex)
	    {
		    switch (colorSchemeIndex)
		    {
			    case MsoThemeColorSchemeIndex.msoThemeAccent1:
				    return Resource.msoThemeAccent1;
			    case MsoThemeColorSchemeIndex.msoThemeAccent2:
				    return Resource.msoThemeAccent2;
			    case MsoThemeColorSchemeIndex.msoThemeAccent3:
				    return Resource.msoThemeAccent3;
			    case MsoThemeColorSchemeIndex.msoThemeAccent4:
				    return Resource.msoThemeAccent4;
			    case MsoThemeColorSchemeIndex.msoThemeAccent5:
				    return Resource.msoThemeAccent5;
			    case MsoThemeColorSchemeIndex.msoThemeAccent6:
				    return Resource.msoThemeAccent6;
			    case MsoThemeColorSchemeIndex.msoThemeDark1:
				    return Resource.msoThemeMainDark1;
			    case MsoThemeColorSchemeIndex.msoThemeDark2:
				    return Resource.msoThemeMainDark2;
			    case MsoThemeColorSchemeIndex.msoThemeFollowedHyperlink:
				    return Resource.msoThemeHyperlinkFollowed;
			    case MsoThemeColorSchemeIndex.msoThemeHyperlink:
				    return Resource.msoThemeHyperlink;
			    case MsoThemeColorSchemeIndex.msoThemeLight1:
				    return Resource.msoThemeMainLight1;
			    case MsoThemeColorSchemeIndex.msoThemeLight2:
				    return Resource.msoThemeMainLight2;
			    // Every value ToMsoThemeColorSchemeIndex can return has a case above, so any Word
			    // colour that converts can also be labelled.
			    default:
				    throw new NotSupportedException($"Unknown value {colorSchemeIndex} for {nameof(WdThemeColorIndex)}");
		    }
	    }
    }
}
