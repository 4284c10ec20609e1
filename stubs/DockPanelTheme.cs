// Stands in for a DockPanelSuite theme package (ThemeVS2005 and the like), which DockPanelSuite 3.1.1
// needs before any content can be shown and which is not to be had here. It keeps the skin the program
// builds (DockPanelSkin), paints pane captions, pane tabs and auto-hide tabs with its colours and font,
// and answers their clicks (a tab activates its content; the caption's pin button docks or auto-hides
// the pane). End-user drag docking is left plain: the program turns it off.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelStandIn
{
    public class StandInTheme : ThemeBase
    {
        public StandInTheme() : this(null)
        {
        }

        public StandInTheme(DockPanelSkin skin)
        {
            Skin = skin ?? new DockPanelSkin();
            Extender.AutoHideStripFactory = new Factory();
            Extender.AutoHideWindowFactory = new Factory();
            Extender.WindowSplitterControlFactory = new Factory();
            Extender.DockWindowFactory = new Factory();
            Extender.DockPaneSplitterControlFactory = new Factory();
            Extender.DockPaneCaptionFactory = new Factory();
            Extender.DockPaneStripFactory = new Factory();
            Extender.PaneIndicatorFactory = new Factory();
            Extender.PanelIndicatorFactory = new Factory();
            Extender.DockOutlineFactory = new Factory();
            Extender.DockIndicatorFactory = new Factory();
        }

        internal static void Fill(Graphics g, Rectangle r, DockPanelGradient gr)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            LinearGradientMode mode = gr is TabGradient ? ((TabGradient)gr).LinearGradientMode : LinearGradientMode.Horizontal;
            using (LinearGradientBrush b = new LinearGradientBrush(r, gr.StartColor, gr.EndColor, mode))
                g.FillRectangle(b, r);
        }

        internal static void Text(Graphics g, string s, Font f, Rectangle r, Color c)
        {
            TextRenderer.DrawText(g, s, f, r, c, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }

        private class Factory : DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
            DockPanelExtender.IWindowSplitterControlFactory, DockPanelExtender.IDockWindowFactory,
            DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IDockPaneCaptionFactory,
            DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory, DockPanelExtender.IDockOutlineFactory,
            DockPanelExtender.IDockIndicatorFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new AutoHideWindow(panel); }
            public SplitterBase CreateSplitterControl(ISplitterHost host) { return new SplitterBase(); }
            public DockWindow CreateDockWindow(DockPanel panel, DockState state) { return new PlainDockWindow(panel, state); }
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new Caption(pane); }
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new PaneStrip(pane); }
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new Indicator(); }
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new Indicator(); }
            public DockOutlineBase CreateDockOutline() { return new Outline(); }
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
        }

        private class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel panel, DockState state) : base(panel, state) { }
        }

        /// <summary>The window an auto-hidden pane opens in: the active pane fills it beside the splitter.</summary>
        private class AutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public AutoHideWindow(DockPanel panel) : base(panel) { }

            protected override void OnLayout(LayoutEventArgs e)
            {
                switch (DockState)
                {
                    case DockState.DockBottomAutoHide: m_splitter.Dock = DockStyle.Top; break;
                    case DockState.DockTopAutoHide: m_splitter.Dock = DockStyle.Bottom; break;
                    case DockState.DockLeftAutoHide: m_splitter.Dock = DockStyle.Right; break;
                    case DockState.DockRightAutoHide: m_splitter.Dock = DockStyle.Left; break;
                }
                Rectangle shown = DisplayingRectangle;
                foreach (Control c in Controls)
                {
                    DockPane pane = c as DockPane;
                    if (pane != null)
                        pane.Bounds = pane == ActivePane ? shown : new Rectangle(-shown.Width, shown.Y, shown.Width, shown.Height);
                }
                base.OnLayout(e);
            }
        }

        private class Indicator : Control, DockPanel.IPaneIndicator, DockPanel.IPanelIndicator
        {
            public GraphicsPath DisplayingGraphicsPath { get { return new GraphicsPath(); } }
            public DockStyle Status { get; set; }
            /// <summary>
            /// Always answers None, so dragging a pane over a dock indicator offers no target. The
            /// packaged themes return the side under the pointer.
            /// </summary>
            public DockStyle HitTest(Point pt) { return DockStyle.None; }
        }

        private class Outline : DockOutlineBase
        {
            /// <summary>
            /// Nothing is shown while a pane is dragged. The packaged themes draw an outline of
            /// where it would dock.
            /// </summary>
            protected override void OnShow() { }
            protected override void OnClose() { }
        }

        /// <summary>Caption of a tool window pane: its title and a pin button.</summary>
        private class Caption : DockPaneCaptionBase
        {
            public Caption(DockPane pane) : base(pane) { }

            private DockPaneStripSkin Skin { get { return DockPane.DockPanel.Theme.Skin.DockPaneStripSkin; } }

            protected override int MeasureHeight()
            {
                return Skin.TextFont.Height + 8;
            }

            private Rectangle PinBounds
            {
                get { return new Rectangle(Width - Height, 2, Height - 4, Height - 4); }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                TabGradient gr = DockPane.IsActivated ? Skin.ToolWindowGradient.ActiveCaptionGradient : Skin.ToolWindowGradient.InactiveCaptionGradient;
                Fill(e.Graphics, ClientRectangle, gr);
                Text(e.Graphics, DockPane.CaptionText, Skin.TextFont, new Rectangle(4, 0, Width - Height - 4, Height), gr.TextColor);
                Rectangle pin = PinBounds;
                using (Pen p = new Pen(gr.TextColor))
                {
                    if (DockPane.IsAutoHide)
                        e.Graphics.DrawRectangle(p, pin.X + 2, pin.Y + pin.Height / 2 - 3, pin.Width - 6, 6);
                    else
                        e.Graphics.DrawRectangle(p, pin.X + pin.Width / 2 - 3, pin.Y + 2, 6, pin.Height - 6);
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button == MouseButtons.Left && PinBounds.Contains(e.Location))
                {
                    switch (DockPane.DockState)
                    {
                        case DockState.DockBottomAutoHide: DockPane.DockState = DockState.DockBottom; break;
                        case DockState.DockBottom: DockPane.DockState = DockState.DockBottomAutoHide; break;
                        case DockState.DockTopAutoHide: DockPane.DockState = DockState.DockTop; break;
                        case DockState.DockTop: DockPane.DockState = DockState.DockTopAutoHide; break;
                        case DockState.DockLeftAutoHide: DockPane.DockState = DockState.DockLeft; break;
                        case DockState.DockLeft: DockPane.DockState = DockState.DockLeftAutoHide; break;
                        case DockState.DockRightAutoHide: DockPane.DockState = DockState.DockRight; break;
                        case DockState.DockRight: DockPane.DockState = DockState.DockRightAutoHide; break;
                    }
                }
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        /// <summary>Tabs of a pane: always for documents, for tool windows only when there are two or more.</summary>
        private class PaneStrip : DockPaneStripBase
        {
            public PaneStrip(DockPane pane) : base(pane) { }

            private DockPaneStripSkin Skin { get { return DockPane.DockPanel.Theme.Skin.DockPaneStripSkin; } }

            private bool IsDocument { get { return Appearance == DockPane.AppearanceStyle.Document; } }

            protected override int MeasureHeight()
            {
                if (!IsDocument && Tabs.Count <= 1) return 0;
                return Skin.TextFont.Height + 8;
            }

            private void LayoutTabs(Graphics g)
            {
                int x = 2;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    int w = TextRenderer.MeasureText(g, Tabs[i].Content.DockHandler.TabText, Skin.TextFont).Width + 16;
                    Tabs[i].Rectangle = new Rectangle(x, IsDocument ? 2 : 0, w, Height - 2);
                    x += w;
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                DockPaneStripGradient grs = IsDocument ? Skin.DocumentGradient : (DockPaneStripGradient)Skin.ToolWindowGradient;
                Fill(e.Graphics, ClientRectangle, grs.DockStripGradient);
                LayoutTabs(e.Graphics);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    bool active = Tabs[i].Content == DockPane.ActiveContent;
                    TabGradient gr = active ? grs.ActiveTabGradient : grs.InactiveTabGradient;
                    Rectangle r = GetTabBounds(Tabs[i]);
                    Fill(e.Graphics, r, gr);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    Text(e.Graphics, Tabs[i].Content.DockHandler.TabText, Skin.TextFont, new Rectangle(r.X + 8, r.Y, r.Width - 8, r.Height), gr.TextColor);
                }
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return tab.Rectangle ?? Rectangle.Empty;
            }

            protected override int HitTest(Point point)
            {
                using (Graphics g = CreateGraphics()) LayoutTabs(g);
                for (int i = 0; i < Tabs.Count; i++)
                    if (GetTabBounds(Tabs[i]).Contains(point)) return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
                return path;
            }

            /// <summary>
            /// Does nothing, so a tab beyond the strip's width stays clipped. The packaged themes
            /// scroll the strip to bring it into view.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content) { }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        /// <summary>The strips of tabs of auto-hidden panes at the panel's edges; a tab shows its pane.</summary>
        private class AutoHideStrip : AutoHideStripBase
        {
            private static readonly DockState[] States = { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

            public AutoHideStrip(DockPanel panel) : base(panel) { }

            // The strip spans the whole panel and relies on its Region to let the dock windows show through;
            // Mono does not clip child windows to a Region, so the strip goes behind them (they never cover its edges).
            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1) SendToBack();
            }

            private AutoHideStripSkin Skin { get { return DockPanel.Theme.Skin.AutoHideStripSkin; } }

            protected override int MeasureHeight()
            {
                return Skin.TextFont.Height + 8;
            }

            // Lays out every tab of one edge, left to right (top to bottom on the side edges), calling back with each.
            private void EachTab(Graphics g, DockState state, System.Action<IDockContent, Rectangle> action)
            {
                Rectangle strip = GetTabStripRectangle(state);
                bool across = state == DockState.DockTopAutoHide || state == DockState.DockBottomAutoHide;
                int pos = across ? strip.X + 4 : strip.Y + 4;
                foreach (Pane pane in GetPanes(state))
                {
                    foreach (Tab tab in pane.AutoHideTabs)
                    {
                        int len = TextRenderer.MeasureText(g, tab.Content.DockHandler.TabText, Skin.TextFont).Width + 16;
                        action(tab.Content, across ? new Rectangle(pos, strip.Y, len, strip.Height) : new Rectangle(strip.X, pos, strip.Width, len));
                        pos += len + 2;
                    }
                    pos += 8;
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Fill(e.Graphics, ClientRectangle, Skin.DockStripGradient);
                foreach (DockState state in States)
                {
                    bool across = state == DockState.DockTopAutoHide || state == DockState.DockBottomAutoHide;
                    EachTab(e.Graphics, state, (content, r) =>
                    {
                        Fill(e.Graphics, r, Skin.TabGradient);
                        e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                        string text = content.DockHandler.TabText;
                        if (across)
                            Text(e.Graphics, text, Skin.TextFont, new Rectangle(r.X + 8, r.Y, r.Width - 8, r.Height), Skin.TabGradient.TextColor);
                        else
                            using (StringFormat f = new StringFormat(StringFormatFlags.DirectionVertical))
                            using (Brush b = new SolidBrush(Skin.TabGradient.TextColor))
                                e.Graphics.DrawString(text, Skin.TextFont, b, new RectangleF(r.X + 2, r.Y + 8, r.Width - 2, r.Height - 8), f);
                    });
                }
            }

            protected override IDockContent HitTest(Point point)
            {
                IDockContent hit = null;
                using (Graphics g = CreateGraphics())
                    foreach (DockState state in States)
                        EachTab(g, state, (content, r) => { if (r.Contains(point)) hit = content; });
                return hit;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                Rectangle found = Rectangle.Empty;
                using (Graphics g = CreateGraphics())
                    foreach (DockState state in States)
                        EachTab(g, state, (content, r) => { if (content == tab.Content) found = r; });
                return found;
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }
    }
}
