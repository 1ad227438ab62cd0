/*
 * A vertical strip control that draws three horizontal cursors, labelled T, 1 and 2, over a
 * position range, shades the area outside a view window, and lets the user drag the movable
 * cursors with the mouse. Positions map linearly to Y pixels through PosToY and YToPos.
 * DrawToBuffer paints into an off-screen BufferedGraphics and OnPaint only copies it, so every
 * state change calls DrawToBuffer and then Refresh. Mouse moves arriving within 10 ms of the last
 * processed one are saved and replayed by a timer, and mouse up or leave flushes them.
 * PosChangedEvent is raised without a null check, so it needs a subscriber before any position
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

/// <summary>
/// cursorInx is 0–2 for a cursor, or -1 when a double-click landed away from every cursor; pos is
/// in cursor position units, not pixels.
/// </summary>
public delegate void PosChangedEventHandler(
   int cursorInx,
   int pos,
   bool viaDoubleClick
);

namespace CustomControls
{
    class CursorPanel : System.Windows.Forms.Panel
    {
        // Mouse movement throttle time
        public const int MOVE_THROTTLE_TIME = 10; // 10 ms

        public event PosChangedEventHandler PosChangedEvent;

        // Processing delay support
        private DateTime m_lastProcessTime = DateTime.Now;
        /// <summary>
        /// Fires once after the throttle interval to replay the saved move; ProcessTimerTick stops
        /// it again.
        /// </summary>
        private Timer m_processTimer = new Timer();
        /// <summary>
        /// Latest deferred mouse move; null means nothing is pending.
        /// </summary>
        private System.Windows.Forms.MouseEventArgs m_saveMouseEventArgs;

        private bool m_dpi96;
        /// <summary>
        /// Index of the cursor being dragged, or -1 when none is.
        /// </summary>
        private int m_cursorInx;
        /// <summary>
        /// The per-cursor arrays are indexed 0 (trigger, T), 1 and 2.
        /// </summary>
        private Color[] m_cursorColor = new Color[3];
        private bool[] m_cursorEn = new bool[3];
        private bool[] m_cursorCanMove = new bool[3];
        private int[] m_cursorPos = new int[3];
        private string[] m_cursorLabel = new string[3];

        /// <summary>
        /// View window in the same units as cursor positions; the part between these is drawn white
        /// and the rest shaded.
        /// </summary>
        private int m_viewMinPos = 1;
        private int m_viewMaxPos = 100;
        /// <summary>
        /// Position range that maps onto the pixel span MinY..MaxY.
        /// </summary>
        private int m_cursorMinPos = 1;
        private int m_cursorMaxPos = 100;
        /// <summary>
        /// Reference Y for drag deltas, updated as the drag is applied.
        /// </summary>
        private int m_mouseY;
        /// <summary>
        /// Each cursor box is a third of the inner width and sits in its own column.
        /// </summary>
        private int m_cursorWidth;
        private int m_cursorHeight;

        /// <summary>
        /// Y is the top edge of each box; its line is drawn at Y + m_cursorHeight / 2.
        /// </summary>
        private Rectangle[] m_cursorRects = new Rectangle[3];
        ToolTip m_trackTip = new ToolTip();

        BufferedGraphicsContext context;
        BufferedGraphics grafx;

        /// <summary>
        /// Optional formatter for tooltip text; without it the raw position is shown.
        /// </summary>
        Util.CallbackORetS CursorPositionToTipText;

        /// <summary>
        /// Flags are spread evenly over the panel height, one row per element.
        /// </summary>
        private bool[] m_flagBars;

        #region public methods

        /// <summary>
        /// Order matters: handlers are wired, Init(true) sets defaults, and the buffer is allocated
        /// before DrawToBuffer, which draws into grafx.
        /// </summary>
        public CursorPanel()
        {
            InitializeComponent();
            Init(true);

            // create the grafx
            context = System.Drawing.BufferedGraphicsManager.Current;
            // The buffer limit is one pixel larger than the control in each direction.
            context.MaximumBuffer = new Size(Width + 1, Height + 1);
            grafx = context.Allocate(CreateGraphics(), new Rectangle(0, 0, Width, Height));

            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            DrawToBuffer();
            Refresh();
        }

        public void SetCursorPositionToTipTextCallback(Util.CallbackORetS callback)
        {
            CursorPositionToTipText = callback;
        }

        public void SetDPI96(bool dpi96)
        {
            m_dpi96 = dpi96;
        }

        void Init(bool firstTime)
        {
            // For example, a width of 32 gives boxes 10 wide at X = 1, 11 and 21.
            m_cursorWidth = (Width - 2)/3;
            m_cursorHeight = 10;

            for (int i = 0; i < 3; i++)
            {
                m_cursorRects[i].X = 1 + i * m_cursorWidth;
                m_cursorRects[i].Width = m_cursorWidth;
                m_cursorRects[i].Height = m_cursorHeight;
            }

            // Resize calls Init(false), so positions, colours and the timer handler are set once
            // and the Tick handler is not attached twice.
            if (firstTime)
            {
                m_cursorInx = -1;
                for (int i = 0; i < 3; i++)
                {
                    m_cursorEn[i] = true;
                    m_cursorPos[i] = 1;
                    m_cursorRects[i].Y = 1;
                }
                m_cursorColor[0] = Clr.GridTriggerBgClr;
                m_cursorColor[1] = Clr.GridCursor1BgClr;
                m_cursorColor[2] = Clr.GridCursor2BgClr;
                m_cursorLabel[0] = "T";
                m_cursorLabel[1] = "1";
                m_cursorLabel[2] = "2";
                // The trigger cursor cannot be picked up by dragging, but SetCursorPos and
                // double-click still act on it.
                m_cursorCanMove[0] = false;
                m_cursorCanMove[1] = true;
                m_cursorCanMove[2] = true;

                BackColor = Color.White;

                m_processTimer.Tick += new EventHandler(ProcessTimerTick);
                m_processTimer.Interval = MOVE_THROTTLE_TIME;
            }
        }

        void InitializeComponent()
        {
            SuspendLayout();

            this.MouseLeave += new EventHandler(CursorPanel_MouseLeave);
            this.MouseMove += new MouseEventHandler(CursorPanel_MouseMove);
            this.MouseDoubleClick += new MouseEventHandler(CursorPanel_MouseDoubleClick);
            this.MouseDown += new MouseEventHandler(CursorPanel_MouseDown);
            this.Resize += new EventHandler(CursorPanel_Resize);
            this.MouseUp += new MouseEventHandler(CursorPanel_MouseUp);

            ResumeLayout(false);
        }

        /// <summary>
        /// The usable pixel span is 1..Height-1, inside the one-pixel border.
        /// </summary>
        private int MaxY()
        {
            return (Height - 1);
        }
        private int MinY()
        {
            return (1);
        }

        /// <summary>
        /// Linear map with truncation. Example: range 1..101 and Height 102 give span 100, so pos
        /// 51 gives ratio 0.5, 50 pixels and Y 51. Equal min and max give MinY.
        /// </summary>
        private int PosToY(int pos)
        {
            decimal ratio = 0.0M;
            if (m_cursorMaxPos != m_cursorMinPos)
                ratio = (decimal)(pos - m_cursorMinPos) / (decimal)(m_cursorMaxPos - m_cursorMinPos);
            return (MinY() + (int)(ratio * (decimal)(MaxY() - MinY())));
        }

        /// <summary>
        /// Inverse of PosToY, also truncating: with the same numbers, Y 51 gives ratio 0.5 and pos
        /// 1 + 50 = 51.
        /// </summary>
        private int YToPos(int Y)
        {
            decimal ratio = 0.0M;
            if (MaxY() != MinY())
                ratio = (decimal)(Y - MinY()) / (decimal)(MaxY() - MinY());
            return (m_cursorMinPos + (int)(ratio * (decimal)(m_cursorMaxPos - m_cursorMinPos)));
        }

        #region get/set functions

        /// <summary>
        /// Redraws at once so the shaded band follows the new view.
        /// </summary>
        public void SetViewPos(int minpos, int maxpos)
        {
            m_viewMinPos = minpos;
            m_viewMaxPos = maxpos;
            DrawToBuffer();
            Refresh();
        }

        public int GetViewMinPos()
        {
            return (m_viewMinPos);
        }

        public int GetViewMaxPos()
        {
            return (m_viewMaxPos);
        }

        /// <summary>
        /// Does not move or redraw the cursors; call UpdateCursors afterwards to place the boxes
        /// for the new range.
        /// </summary>
        public void SetCursorMinPos(int minpos)
        {
            m_cursorMinPos = minpos;
        }

        public int GetCursorMinPos()
        {
            return (m_cursorMinPos);
        }

        public void SetCursorMaxPos(int maxpos)
        {
            m_cursorMaxPos = maxpos;
        }

        public int GetCursorMaxPos()
        {
            return (m_cursorMaxPos);
        }

        /// <summary>
        /// Clamps pos to the cursor range, stores it, repositions all boxes, redraws and raises the
        /// event. Example: with range 1..100, pos 120 is stored and reported as 100. Indexes of 3
        /// or more are ignored.
        /// </summary>
        public void SetCursorPos(int cursorInx, int pos)
        {
            if (cursorInx < 3)
            {
                if (pos < m_cursorMinPos)
                    pos = m_cursorMinPos;
                else if (pos > m_cursorMaxPos)
                    pos = m_cursorMaxPos;
                m_cursorPos[cursorInx] = pos;
                UpdateCursors();
                PosChangedEvent(cursorInx, pos, false);
            }
        }

        /// <summary>
        /// Same as above, but the caller sets the double-click flag; the double-click handler
        /// passes true.
        /// </summary>
        public void SetCursorPos(int cursorInx, int pos, bool viaDoubleClick)
        {
            if (cursorInx < 3)
            {
                if (pos < m_cursorMinPos)
                    pos = m_cursorMinPos;
                else if (pos > m_cursorMaxPos)
                    pos = m_cursorMaxPos;
                m_cursorPos[cursorInx] = pos;
                UpdateCursors();
                PosChangedEvent(cursorInx, pos, viaDoubleClick);
            }
        }

        /// <summary>
        /// Returns 0 for indexes of 3 or more.
        /// </summary>
        public int GetCursorPos(int cursorInx)
        {
            if (cursorInx < 3)
                return(m_cursorPos[cursorInx]);
            return(0);
        }

        /// <summary>
        /// Redraws even when the index is ignored.
        /// </summary>
        public void SetCursorEn(int cursorInx, bool enable)
        {
            if (cursorInx < 3)
                m_cursorEn[cursorInx] = enable;
            DrawToBuffer();
            Refresh();
        }

        public bool GetCursorEn(int cursorInx)
        {
            if (cursorInx < 3)
                return (m_cursorEn[cursorInx]);
            return (false);
        }

        #endregion

        /// <summary>
        /// Rebuilds each box's Y from its stored position. This is needed after range or size
        /// changes, because dragging writes box Y directly.
        /// </summary>
        public void UpdateCursors()
        {
            // convert positions to y's
            for (int i = 0; i < 3; i++)
                m_cursorRects[i].Y = (int)PosToY(m_cursorPos[i]);
            DrawToBuffer();
            Refresh();
        }

        /// <summary>
        /// Keeps the caller's array, not a copy; with update false it appears at the next
        /// DrawToBuffer.
        /// </summary>
        public void SetFlagBars(bool[] flagBars, bool update)
        {
            m_flagBars = flagBars;
            if (update)
            {
                DrawToBuffer();
                Refresh();
            }
        }

        // draw cursorPanel
        public void DrawToBuffer()
        {
            // Paint order is background, view band, flag rows, view edges, border, column
            // separators, cursor lines and then boxes, so later items cover earlier ones.
            int font_adjust = 0, i;
            SolidBrush brush;
            Pen apen;
            Rectangle r = this.Bounds;
            Graphics g = grafx.Graphics;

            brush = new SolidBrush(Color.White);
            g.FillRectangle(brush, 0, 0, r.Width - 1, r.Height - 1);

            brush = new SolidBrush(Clr.CursorPanelBgClr);
            int viewMinPos = PosToY(m_viewMinPos);
            int viewMaxPos = PosToY(m_viewMaxPos);
            // Keeps the view band at least one cursor tall, clipped to the panel. Example: view Ys
            // 40 and 45 with height 10 become 40..50.
            if (viewMaxPos - viewMinPos < m_cursorHeight)
            {
                viewMaxPos = viewMinPos + m_cursorHeight;
                if (viewMaxPos > r.Height)
                    viewMaxPos = r.Height;
            }
            // Shades above and below the view, then repaints the band itself white.
            g.FillRectangle(brush, 0, 0, r.Width - 1, viewMinPos);
            g.FillRectangle(brush, 0, viewMaxPos, r.Width - 1, r.Height - 1);
            brush = new SolidBrush(Color.White);
            g.FillRectangle(brush, 0, viewMinPos, r.Width - 1, (viewMaxPos - viewMinPos));

            if (m_flagBars != null)
            {
                apen = new Pen(Color.FromArgb(210, 160, 140));
                for (i = 0; i < m_flagBars.Length; i++)
                {
                    if (m_flagBars[i])
                    {
                        // Row i is drawn at Height*i/Length rounded. Example: Height 200 with 8
                        // flags puts i=3 at 75.
                        int pos_inx = (int)(.5 + (double)(r.Height * i) / (double)(m_flagBars.Length));
                        g.DrawLine(apen, 0, pos_inx, r.Width, pos_inx);
                    }
                }
            }

            apen = new Pen(Color.FromArgb(100, 100, 100));
            g.DrawLine(apen, 0, viewMinPos, r.Width, viewMinPos);
            g.DrawLine(apen, 0, viewMaxPos, r.Width, viewMaxPos);

            apen = new Pen(Color.Black);
            g.DrawRectangle(apen, 0, 0, r.Width - 1, r.Height - 1);

            apen = new Pen(Clr.CursorPanelFgClr);
            // Separators between the three cursor columns.
            g.DrawLine(apen, m_cursorWidth, 1, m_cursorWidth, r.Height - 2);
            g.DrawLine(apen, 2 * m_cursorWidth, 1, 2 * m_cursorWidth, r.Height - 2);

            // Lines are drawn in the order 0, 2, 1, so cursor 1's line lands on top where lines
            // overlap; every line spans the full width.
            for (i = 0; i < 3; i++)
            {
                int j = 0;
                if (i == 0) j = 0;
                if (i == 1) j = 2;
                if (i == 2) j = 1;

                if (m_cursorEn[j])
                    apen = new Pen(m_cursorColor[j]);
                else
                    apen = new Pen(Color.LightGray);
                apen.Width = 2.0F;
                g.DrawLine(apen, 1, m_cursorRects[j].Y + m_cursorHeight / 2, Width - 1, m_cursorRects[j].Y + m_cursorHeight / 2);
            }

            // Boxes are drawn after all lines so no line crosses a box; disabled cursors are light
            // gray.
            for (i = 0; i < 3; i++)
            {
                if (m_cursorEn[i])
                    brush = new SolidBrush(m_cursorColor[i]);
                else
                    brush = new SolidBrush(Color.LightGray);
                g.FillRectangle(brush, m_cursorRects[i]);
                Font font = new Font("Arial", 9.0f, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
                brush = new SolidBrush(Color.White);
                // Moves the label down one pixel when the dpi96 flag is set.
                font_adjust = m_dpi96 ? 1 : 0;
                g.DrawString(m_cursorLabel[i], font, brush, m_cursorRects[i].X + 1, m_cursorRects[i].Y + font_adjust);
            }
        }

        // handle mouse down
        public void CursorPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Picks an enabled, movable cursor under the mouse; the loop does not break, so with
            // overlapping boxes the highest index wins.
            int i;
            m_cursorInx = -1;
            for (i = 0; i < 3; i++)
            {
                if (m_cursorRects[i].Contains(e.X, e.Y) && m_cursorEn[i] && m_cursorCanMove[i])
                {
                    m_cursorInx = i;
                }
            }
            m_mouseY = e.Y;
            UpdateTipText();
        }

        // handle mouse up
        public void CursorPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Applies any pending throttled move while m_cursorInx is still set, so the drag ends
            // at the last mouse position.
            ProcessTimerTick(null, null);
            UpdateTipText();
            m_cursorInx = -1;
        }

        // handle mouse Leave
        public void CursorPanel_MouseLeave(object sender, EventArgs e)
        {
            // Same flush as mouse up, before the drag is cancelled.
            ProcessTimerTick(null, null);
            m_cursorInx = -1;
            UpdateTipText();
        }

        // handle mouse move
        public void CursorPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Inside the throttle window the event is saved and handled later by the timer; only
            // the latest saved move survives.
            if (JustProcessed())
            {
                ScheduleProcess(e);
                return;
            }

            // move cursor
            if (m_cursorInx != -1)
            {
                // With Ctrl held, the cursor steps by one unit per move of more than 10 pixels.
                // Example: reference 100 and a move to 111 give +1 and reference 111; smaller
                // moves leave the reference unchanged.
                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (e.Y > (m_mouseY + 10))
                    {
                        SetCursorPos(m_cursorInx, GetCursorPos(m_cursorInx) + 1);
                        m_mouseY = e.Y;
                    }
                    else if (e.Y < (m_mouseY - 10))
                    {
                        SetCursorPos(m_cursorInx, GetCursorPos(m_cursorInx) - 1);
                        m_mouseY = e.Y;
                    }
                }
                else
                {
                    // A free drag offsets the box by the mouse delta, clips its top to MinY..MaxY
                    // and converts it to a position. The event fires only when that position
                    // changes, and the box is not snapped to it.
                    m_cursorRects[m_cursorInx].Offset(0, e.Y - m_mouseY);
                    m_cursorRects[m_cursorInx].Y = (int)Util.ClipVal<int>(MinY(), MaxY(), m_cursorRects[m_cursorInx].Y);
                    m_mouseY = e.Y;

                    int pos = YToPos(m_cursorRects[m_cursorInx].Y);
                    if (pos != m_cursorPos[m_cursorInx])
                    {
                        m_cursorPos[m_cursorInx] = pos;
                        PosChangedEvent(m_cursorInx, m_cursorPos[m_cursorInx], false);
                    }
                }
            }
            UpdateTipText();
            DrawToBuffer();
            Refresh();
            // Stamps the time and clears any pending move so the timer does not replay one already
            // covered.
            m_lastProcessTime = DateTime.Now;
            m_saveMouseEventArgs = null;
        }

        // handle panel resize
        void CursorPanel_Resize(object sender, EventArgs e)
        {
            // Skips zero-size layouts, such as a minimized form.
            if (Height == 0 || Width == 0)
                return;

            // Recomputes box widths and columns without resetting state.
            Init(false);

            context.MaximumBuffer = new Size(Width + 1, Height + 1);
            if (grafx != null)
            {
                // The old buffer is disposed before a new one is allocated at the new size.
                grafx.Dispose();
                grafx = null;
            }
            grafx = context.Allocate(CreateGraphics(), new Rectangle(0, 0, Width, Height));            
            // Repositions the cursors for the new height and redraws.
            UpdateCursors();
        }

        // handle double click
        private void CursorPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A hit on an enabled cursor, including T, re-sets its current position so the event
            // fires with viaDoubleClick true; otherwise -1 and the clicked position are reported.
            for (int i = 0; i < 3; i++)
                if (e.X >= m_cursorRects[i].Left && e.X < m_cursorRects[i].Right &&
                    e.Y >= m_cursorRects[i].Top && e.Y < m_cursorRects[i].Bottom && m_cursorEn[i])
                {
                    SetCursorPos(i, m_cursorPos[i], true);
                    return;
                }

            // double-clicked in a spot without a cursor
            PosChangedEvent(-1, YToPos(e.Y), true);
        }

        #region helper methods

        /// <summary>
        /// Shows the dragged cursor's position, or else that of the first enabled cursor under the
        /// mouse, 20 pixels above the box's right edge; with neither it hides the tip.
        /// </summary>
        public void UpdateTipText()
        {
            int i;
            int cursorInx = m_cursorInx;

            // handle tooltip
            if (cursorInx == -1)
            {
                // MousePosition is in screen coordinates, so it is converted before hit-testing
                // the boxes.
                Point mousePoint = PointToClient(MousePosition);
                for (i = 0; i < 3; i++)
                    if (m_cursorRects[i].Contains(mousePoint.X, mousePoint.Y) && m_cursorEn[i])
                    {
                        cursorInx = i;
                        break;
                    }
            }
            if (cursorInx == -1)
            {
                m_trackTip.Hide(this);
                return;
            }

            string s;
            if (CursorPositionToTipText != null)
                s = CursorPositionToTipText(m_cursorPos[cursorInx]);
            else
                s = String.Format("{0}", m_cursorPos[cursorInx]);
            m_trackTip.Show(s, this, m_cursorRects[cursorInx].Right, m_cursorRects[cursorInx].Top - 20);
        }

        // Processing delay support
        private void ProcessTimerTick(Object o, EventArgs e)
        {
            // Stops the timer so it fires once; the replay goes through MouseMove, which restamps
            // the process time.
            m_processTimer.Stop();
            if (m_saveMouseEventArgs != null)
            {
                CursorPanel_MouseMove(null, m_saveMouseEventArgs);
                m_saveMouseEventArgs = null;
            }
        }
        private bool JustProcessed()
        {
            // True while less than 10 ms have passed since the last processed move.
            return ((DateTime.Now - m_lastProcessTime).TotalMilliseconds < MOVE_THROTTLE_TIME);
        }
        private void ScheduleProcess(MouseEventArgs e)
        {
            m_saveMouseEventArgs = e;
            // Restarting the timer means the replay happens 10 ms after the latest deferred move.
            m_processTimer.Stop();
            m_processTimer.Start();
        }
        #endregion

        #endregion

        #region overridden methods

        /// <summary>
        /// Painting only copies the prepared buffer; all drawing happens in DrawToBuffer.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            grafx.Render(e.Graphics);
        }

        /// <summary>
        /// The buffer covers the whole client area, so erasing the background first is not needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // do nothing
        }

        #endregion
    }
}
