// Stand-in for NetOffice OutlookApi.dll: the Outlook enums the tree uses (values as in Outlook's type library).
namespace NetOffice.OutlookApi.Enums
{
    public enum OlItemType { olMailItem = 0, olContactItem = 2, olDistributionListItem = 7 }

    public enum OlDefaultFolders { olFolderContacts = 10, olFolderDrafts = 16, olPublicFoldersAllPublicFolders = 18 }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeDistributionListAddressEntry = 1,
        olExchangeAgentAddressEntry = 3
    }

    public enum OlAttachmentType { olByValue = 1 }

    public enum OlBodyFormat { olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    public enum OlInspectorClose { olDiscard = 1 }

    public enum OlMailRecipientType { olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlUserPropertyType { olText = 1 }

    /// <summary>Used as a type only (form region interfaces).</summary>
    public enum OlFormRegionMode { olFormRegionRead = 0 }

    /// <summary>Used as a type only (form region interfaces).</summary>
    public enum OlFormRegionSize { olFormRegionTypeSeparate = 0 }

    /// <summary>Used as a type only (form region interfaces).</summary>
    public enum OlFormRegionIcon { olFormRegionIconDefault = 1 }
}
