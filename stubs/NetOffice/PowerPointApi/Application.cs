// Stand-in for NetOffice PowerPointApi.dll: PowerPoint's Application, presentations, their windows and the shapes of
// a slide. The application holds the presentations opened through it and keeps what is set; no PowerPoint runs,
// saving does no conversion.
using System.IO;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

namespace NetOffice.PowerPointApi
{
    public delegate void EApplication_NewPresentationEventHandler(Presentation Pres);

    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);

    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);

    public delegate void EApplication_PresentationCloseFinalEventHandler(Presentation Pres);

    public delegate void EApplication_PresentationBeforeCloseEventHandler(Presentation Pres, ref bool Cancel);

    public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);

    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);

    public class _Application : COMObject
    {
        public _Application()
        {
            UnderlyingComponentName = "Microsoft PowerPoint";
            Presentations = new Presentations(this);
        }

        public _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            UnderlyingComponentName = "Microsoft PowerPoint";
            Presentations = new Presentations(this);
        }

        public string Version { get; set; } = "16.0";

        public Presentations Presentations { get; }

        public Presentation ActivePresentation { get; set; }

        public DocumentWindow ActiveWindow => ActivePresentation?.Windows[1];

        public FileDialog FileDialog(MsoFileDialogType Type)
        {
            return new FileDialog();
        }

        /// <summary>The windows of the presentations it holds.</summary>
        public DocumentWindows Windows
        {
            get
            {
                var windows = new DocumentWindows();
                foreach (var presentation in Presentations)
                {
                    windows.InnerList.AddRange(presentation.Windows);
                }

                return windows;
            }
        }
    }

    public class Application : _Application
    {
        public Application()
        {
        }

        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public event EApplication_NewPresentationEventHandler NewPresentationEvent;

        public event EApplication_PresentationOpenEventHandler PresentationOpenEvent;

        public event EApplication_PresentationCloseEventHandler PresentationCloseEvent;

        public event EApplication_PresentationCloseFinalEventHandler PresentationCloseFinalEvent;

        public event EApplication_PresentationBeforeCloseEventHandler PresentationBeforeCloseEvent;

        public event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSaveEvent;

        public event EApplication_WindowActivateEventHandler WindowActivateEvent;
    }

    public class Presentations : StandInCollection<Presentation>
    {
        private readonly _Application application;

        public Presentations(_Application application)
        {
            this.application = application;
        }

        /// <summary>Makes it the active presentation and raises PresentationOpen, as PowerPoint does.</summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var path = Path.GetFullPath(FileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("PowerPoint cannot find the file.", path);
            }

            var presentation = new Presentation(application) { FullName = path };
            InnerList.Add(presentation);
            application.ActivePresentation = presentation;
            application.RaiseEvent("PresentationOpenEvent", presentation);
            return presentation;
        }
    }

    public class _Presentation : COMObject
    {
        public _Presentation(_Application application)
        {
            Application = (Application)application;
            Windows.InnerList.Add(new DocumentWindow((Presentation)this));
        }

        public Application Application { get; }

        public string FullName { get; set; }

        public string Name => Path.GetFileName(FullName);

        public MsoLanguageID DefaultLanguageID { get; set; }

        public MsoTriState Saved { get; set; }

        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        public DocumentWindows Windows { get; } = new DocumentWindows();

        /// <summary>Takes the new name; the file it was opened from is copied there (no conversion).</summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = default, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoFalse)
        {
            var target = Path.GetFullPath(FileName);
            if (File.Exists(FullName) && target != FullName)
            {
                File.Copy(FullName, target, true);
            }

            FullName = target;
        }

        /// <summary>Leaves the application.</summary>
        public void Close()
        {
            Application.Presentations.InnerList.Remove((Presentation)this);
            if (Application.ActivePresentation == this)
            {
                Application.ActivePresentation = null;
            }
        }
    }

    public class Presentation : _Presentation
    {
        public Presentation(_Application application) : base(application)
        {
        }
    }

    public class DocumentWindows : StandInCollection<DocumentWindow>
    {
    }

    public class DocumentWindow : COMObject
    {
        public DocumentWindow(Presentation presentation)
        {
            Presentation = presentation;
        }

        public Presentation Presentation { get; }

        public PpViewType ViewType { get; set; } = PpViewType.ppViewSlide;

        public Pane ActivePane { get; } = new Pane();

        public View View { get; } = new View();
    }

    /// <summary>The view of a window; its slide is the one shapes are added to.</summary>
    public class View : COMObject
    {
        /// <summary>The <see cref="PowerPointApi.Slide"/> shown, typed object as in PowerPoint.</summary>
        public object Slide { get; set; } = new Slide();
    }

    public class Slide : COMObject
    {
        public Shapes Shapes { get; } = new Shapes();
    }

    /// <summary>Holds the shapes added; pictures are not read.</summary>
    public class Shapes : StandInCollection<Shape>
    {
        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
        {
            var shape = new Shape();
            InnerList.Add(shape);
            return shape;
        }

        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            var shape = new Shape();
            InnerList.Add(shape);
            return shape;
        }
    }

    public class Shape : COMObject
    {
        public string Name { get; set; }

        public TextFrame TextFrame { get; } = new TextFrame();
    }

    public class TextFrame : COMObject
    {
        public TextRange TextRange { get; } = new TextRange();
    }

    public class TextRange : COMObject
    {
        public string Text { get; set; }
    }

    public class Pane : COMObject
    {
        public PpViewType ViewType { get; set; } = PpViewType.ppViewSlide;
    }
}
