/*
 * Draws the frame ruler and red playhead above the timeline, and turns clicks, drags and wheel
 * turns into scrubbing and zooming. A frame maps to pixel x = Padding - ScrollX + frame * 10 *
 * Zoom. GetCursorX, the click inverse and RescaleClips all use this mapping, and TimelinePanel
 * reads the same Zoom, ScrollX and Padding to lay out its clips. Scrubbing pauses playback through
 * the linked timeline's form, pushes the frame to that timeline and asks it for a preview update.
 * Zoom is fitted to the width once the handle exists, and its minimum is refreshed on each resize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Jalvatia.Designer.UI
{
    public class TimelineHeaderPanel : Panel
    {
        public int MaxFrame { get; set; }
        public float CurrentFrame { get; set; }
        public TimelinePanel LinkedTimeline { get; set; }

        private bool isScrubbing = false;

        public float Zoom = 1f; // 줌 배율
        public float BaseTickSpacing = 10f; // 프레임 하나당 초기 픽셀
        public float MinZoom = 1f;
        public int Padding = 20;
        public int ScrollX = 0; // 좌우 이동량

        private Point lastMousePos;
        private bool isPanning = false;
        private bool isDragging = false;

        /// <summary>
        /// Each zoom-in pushes the current frame and each zoom-out pops one, so zooming back out
        /// re-centres on the frames that were zoomed in on, most recent first.
        /// </summary>
        Stack<float> zoomAnchorStack = new Stack<float>();


        public TimelineHeaderPanel(int frame)
        {
            this.MaxFrame = frame;
            DoubleBuffered = true;
            Height = 40;
            BackColor = Color.FromArgb(38, 38, 38);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.MouseDown += (s, e) =>
            {
                isDragging = true;
                UpdateFrameFromMouseX(e.X);
            };

            this.MouseMove += (s, e) =>
            {
                if (isDragging)
                {
                    UpdateFrameFromMouseX(e.X);
                    // Each drag step re-runs the timeline's motion evaluation, so the model
                    // follows the playhead while scrubbing.
                    LinkedTimeline.OnTimerTick(true);
                }
            };

            this.MouseUp += (s, e) =>
            {
                isDragging = false;
                if(LinkedTimeline != null)
                {
                    LinkedTimeline.OnTimerTick(true);
                }
            };

            this.MouseWheel += (s, e) =>
            {
                 float oldZoom = Zoom;
    // Every notch changes zoom by a fixed 0.1 whatever the wheel delta's size, so a larger delta
    // doesn't zoom faster.
    float zoomDelta = e.Delta > 0 ? 0.1f : -0.1f;
    float newZoom = Zoom + zoomDelta;
    // Smallest zoom at which MaxFrame frames fill the width between the paddings, e.g. width 540,
    // Padding 20, MaxFrame 50: 500 / (50 * 10) = 1.0.
    float minZoom = (this.ClientSize.Width - Padding * 2) / (MaxFrame * BaseTickSpacing);
    MinZoom = minZoom;
    // The upper bound is 5; the lower bound is MinZoom, but never above 5, so a very wide panel
    // can't push the floor past the ceiling.
    newZoom = Math.Clamp(newZoom, Math.Min(MinZoom, 5f), 5f);
    // 1️⃣ 확대 시 - 현재 프레임을 앵커로 저장
    float anchorFrame;
    
    if (zoomDelta > 0)
    {
        // 확대 시도 (+)
        anchorFrame = CurrentFrame;
        zoomAnchorStack.Push(anchorFrame); // 앵커 저장

        
    }
    // 2️⃣ 축소 시 - 앵커 하나 복원
    else if (zoomDelta < 0 && zoomAnchorStack.Count > 0)
    {
        anchorFrame = zoomAnchorStack.Pop(); // 앵커 복원
    }
    else
    {
        anchorFrame = CurrentFrame;
    }

    // 3️⃣ 스크롤 보정 계산    
    float oldPixel = BaseTickSpacing * oldZoom;
    float newPixel = BaseTickSpacing * newZoom;

    // Anchor pixel offsets before and after the zoom; moving ScrollX by their difference keeps the
    // anchor frame at the same screen x. Example: anchor 20, zoom 1 to 1.1: 200 to 220, ScrollX +=
    // 20.
    int oldAnchorX = (int)(anchorFrame * oldPixel);
    int newAnchorX = (int)(anchorFrame * newPixel);

    ScrollX += (newAnchorX - oldAnchorX);

    
    // 5️⃣ 적용 및 리렌더링
    Zoom = newZoom;
    Invalidate();

    // 7️⃣ 클립 갱신
    RescaleClips();

            };
        }

     
     

        /// <summary>
        /// Sets zoom so the whole frame range fits the usable width and scrolls back to frame 0. It
        /// needs a real ClientSize, which is why it runs from OnHandleCreated and not from the
        /// constructor.
        /// </summary>
        void InitZoomToFit()
        {
            
            int usableWidth = this.ClientSize.Width - Padding * 2;
            if (MaxFrame > 0)
            {
                MinZoom = (float)usableWidth / (MaxFrame * BaseTickSpacing);
                Zoom = MinZoom;
            }
            ScrollX = 0;
            Invalidate();
        }


    /// <summary>
    /// Rebuilds each clip's X and width from its frames with the current zoom and scroll, keeping Y
    /// and height. It uses the fixed values 20 and 10, matching the default Padding and
    /// BaseTickSpacing.
    /// </summary>
    public void RescaleClips()
{
    int padding = 20;
    
    float tickSpacing = 10f * Zoom;

    if (LinkedTimeline != null)
    {
        foreach (var clip in LinkedTimeline.clips)
        {
            int newX = padding - ScrollX + (int)(clip.FrameStart * tickSpacing);
            int newWidth = (int)(clip.FrameLength * tickSpacing);
            clip.Bounds = new Rectangle(newX, clip.Bounds.Y, newWidth, clip.Bounds.Height);
        }
    }

    Invalidate();
}

       
        public void SetCurrentFrame(float frame)
        {
            CurrentFrame = frame;
            Invalidate();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            InitZoomToFit();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateMinZoom();
        }

        private void UpdateMinZoom()
        {
            int usableWidth = this.ClientSize.Width - Padding * 2;
            // With MaxFrame 0 or 1 nothing changes on resize, including ScrollX.
            if (MaxFrame > 1)
            {
                MinZoom = (float)usableWidth / (MaxFrame * BaseTickSpacing);
                // Zoom is only raised to the new minimum, never lowered, so a resize keeps a
                // user's zoom-in but resets the scroll.
                if (Zoom < MinZoom)
                {
                    Zoom = MinZoom;
                }
             
                ScrollX = 0;
                Invalidate();

                RescaleClips();
            }
        }

        public void FitTimelineToScreen()
        {
            InitZoomToFit();
            RescaleClips();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);

            float tickSpacing = 10f * Zoom;

            int startX = Padding - ScrollX;
            int frameStep = 1;

            // Label spacing widens as ticks get denser: at zoom 1 (10 px per frame) only every
            // 10th frame is labelled, and from 30 px per frame every frame is.
            if (tickSpacing < 8f)
                frameStep = 20; // 매우 좁은 경우 (최소 수준 줌)
            else if (tickSpacing < 15f)
                frameStep = 10;
            else if (tickSpacing < 30f)
                frameStep = 5;

            using (Pen pen = new Pen(Color.White, 2))
            using (Font font = new Font("Arial", 9, FontStyle.Bold))
            {
                for (int i = 0; i <= MaxFrame; i++)
                {
                    int x = startX + (int)(i * tickSpacing);
                    // Ticks more than 50 px beyond the padded edges are skipped, but every frame
                    // up to MaxFrame is still visited.
                    if (x < Padding - 50 || x > Width - Padding + 50) continue;

                    g.DrawLine(pen, x, 0, x, 10);
                    if (i % frameStep == 0)
                        g.DrawString(i.ToString(), font, Brushes.White, x - 5, 12);
                }
            }

            // ▶ 커서 그리기
            int cursorX = GetCursorX();
            int cursorHeight = this.Height;
            using (Pen cursorPen = new Pen(Color.Red, 2))
            {
                g.DrawLine(cursorPen, cursorX, 0, cursorX, cursorHeight);
                g.FillEllipse(Brushes.Red, cursorX - 3, 10, 6, 16);
            }
            
        }

        public int GetCursorX()
        {
            var tickSpacing = 10f * Zoom;
            return Padding - ScrollX + (int)(CurrentFrame * tickSpacing);
        }
        /// <summary>
        /// Inverse of GetCursorX. Example: Padding 20, ScrollX 0, Zoom 1, mouse at 137 gives (137 -
        /// 20) / 10 = 11.7, rounded to 12.
        /// </summary>
        private void UpdateFrameFromMouseX(int mouseX)
        {
            float tickSpacing = 10f * Zoom;
            float rawFrame = (mouseX + ScrollX - Padding) / tickSpacing;
            // Clamped to 0..MaxFrame-1, so the header never selects frame MaxFrame itself, though
            // the ruler draws a tick for it.
            rawFrame = Math.Clamp((float)Math.Round(rawFrame), 0f, MaxFrame - 1);
            CurrentFrame = rawFrame;
            Invalidate();

            if (LinkedTimeline != null)
            {
                // Any click on the ruler pauses playback before moving the timeline's frame, so
                // the timer can't overwrite the scrubbed position.
                LinkedTimeline.parentForm.PauseBtn_Click(null, null);

                LinkedTimeline.SetCurrentFrame(rawFrame);
            }
        }
    }
}
