// Stand-in for NetOffice OfficeApi.dll: custom task panes. The collection makes a pane per Add, creating the
// host control of the given type; a pane keeps its title, window, dock position, size and visibility and
// raises VisibleChanged / DockPositionChanged when they are set to another value.
using System;
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public interface ICustomTaskPane
    {
        string Title { get; }

        object Window { get; }

        object Control { get; }

        bool Visible { get; set; }

        MsoCTPDockPosition DockPosition { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        event EventHandler VisibleChanged;

        event EventHandler DockPositionChanged;

        void Delete();
    }

    public class CustomTaskPaneCollection : List<ICustomTaskPane>
    {
        public CustomTaskPaneCollection(COMObject application, object ctpFactoryInst)
        {
            Application = application;
            Factory = ctpFactoryInst;
        }

        public COMObject Application { get; }

        public object Factory { get; }

        /// <summary>Creates a pane hosting a new instance of <paramref name="hostType"/> in the given window.</summary>
        public ICustomTaskPane Add(Type hostType, string title, object window = null)
        {
            var pane = new CustomTaskPane(this, Activator.CreateInstance(hostType), title, window);
            Add(pane);
            return pane;
        }

        private class CustomTaskPane : ICustomTaskPane
        {
            private readonly CustomTaskPaneCollection owner;
            private bool visible;
            private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

            public CustomTaskPane(CustomTaskPaneCollection owner, object control, string title, object window)
            {
                this.owner = owner;
                Control = control;
                Title = title;
                Window = window;
            }

            public string Title { get; }

            public object Window { get; }

            public object Control { get; }

            public int Width { get; set; }

            public int Height { get; set; }

            public bool Visible
            {
                get { return visible; }
                set
                {
                    if (visible == value) return;
                    visible = value;
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public MsoCTPDockPosition DockPosition
            {
                get { return dockPosition; }
                set
                {
                    if (dockPosition == value) return;
                    dockPosition = value;
                    DockPositionChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public event EventHandler VisibleChanged;

            public event EventHandler DockPositionChanged;

            public void Delete()
            {
                owner.Remove(this);
            }
        }
    }
}
