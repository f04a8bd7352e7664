using System;
using System.ComponentModel.Composition;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// Unknown Application
    /// </summary>
    [Export(typeof(IApplication))]
    public class UnknownApplication : OfficeApplication
    {
        /// <summary>
        /// Example Template property
        /// </summary>
        public static readonly IApplication Application = new UnknownApplication();

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownApplication"/> class.
        /// </summary>
        public UnknownApplication()
            : base(new Guid("12247930-8286-4A09-866B-D62D0E0A511F"), string.Empty)
        {
        }
    }

    /// <summary>Microsoft Outlook Application
    /// This should be added to <see cref="JalneTro.DocumentEngine.Documents.MetaTemplateDirectory"/>, when a meta-template uses this application.</summary>
    [Export(typeof(IApplication))]
    public class MicrosoftOutlook : OfficeApplication
    {
        /// <summary>
        /// Example Template property
        /// </summary>
        public static IApplication Application = new MicrosoftOutlook();

        /// <summary>
        /// Initializes a new MicrosoftOutlook</summary>
        public MicrosoftOutlook()
            : base(new Guid("7904AC70-B830-4A99-8CFE-76D32D73FEA2"), "Microsoft Outlook")
        {
        }

        /// <summary>Returns the Sender Type of this Appliaction</summary>
        public override SenderType SenderType => SenderType.Outlook;
    }

    /// <summary>Microsoft Word Application
    /// This should be added to <see cref="JalneTro.DocumentEngine.Documents.MetaTemplateDirectory"/>, when a meta-template uses this application.</summary>
    [Export(typeof(IApplication))]
    public class MicrosoftWord : OfficeApplication
    {
        /// <summary>
        /// Example Template property
        /// </summary>
        public static IApplication Application = new MicrosoftWord();

        /// <summary>
        /// Initializes a new MicrosoftWord</summary>
        public MicrosoftWord()
            : base(new Guid("C6AB7ECC-AC55-4E96-8FC3-2CA0BF5E6CEE"), "Microsoft Word")
        {
        }

        /// <summary>Returns the Sender Type of this Appliaction</summary>
        public override SenderType SenderType => SenderType.Word;
    }

    /// <summary>Microsoft Office PowerPoint Application
    /// This should be added to <see cref="JalneTro.DocumentEngine.Documents.MetaTemplateDirectory"/>, when a meta-template uses this application.</summary>
    [Export(typeof(IApplication))]
    public class MicrosoftPowerPoint : OfficeApplication
    {
        /// <summary>
        /// Example Template property
        /// </summary>
        public static IApplication Application = new MicrosoftPowerPoint();

        /// <summary>
        /// Initializes a new MicrosoftPowerPoint</summary>
        public MicrosoftPowerPoint()
            : base(new Guid("142A2ACA-0128-4912-B0C7-D409B545647E"), "Microsoft PowerPoint")
        {
        }

        /// <summary>Returns the Sender Type of this Appliaction</summary>
        public override SenderType SenderType => SenderType.PowerPoint;
    }

    /// <summary>Microsoft Excel Application
    /// This should be added to <see cref="JalneTro.DocumentEngine.Documents.MetaTemplateDirectory"/>, when a meta-template uses this application.</summary>
    [Export(typeof(IApplication))]
    public class MicrosoftExcel : OfficeApplication
    {
        /// <summary>
        /// Example Template property
        /// </summary>
        public static IApplication Application = new MicrosoftExcel();

        /// <summary>
        /// Initializes a new MicrosoftExcel</summary>
        public MicrosoftExcel()
            : base(new Guid("D2798DFD-0E36-4B7D-B798-05F7DBFA6F01"), "Microsoft Excel")
        {
        }

        /// <summary>Returns the Sender Type of this Appliaction</summary>
        public override SenderType SenderType => SenderType.Excel;
    }
}
