/*
 * Lays out dropped animation states as clips on 28-pixel tracks, plays them back on a timer, and
 * turns the current frame into per-joint-group motion for the model designer. Each clip is tied to
 * its OlpStates entry in timeLineObj only by the label "ParentName_Name", which the drop handler
 * keeps unique. The timer moves currentFrame forward by frameStep, wraps at MaxFrame and calls
 * OnTimerTick. OnTimerTick looks each active clip's state up in _model.OlpList, interpolates every
 * motion over its frame window, and calls the designer's OlpObjectMove when any group got data.
 * Header must be assigned before painting or mouse use, since zoom, scroll, padding and the
 * playhead are read from it.
 */
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;

namespace Jalvatia.Designer.UI
{
    public class TimelinePanel : Panel
    {
        public TimelineHeaderPanel Header { get; set; }
        public int MaxFrame { get; set; } = 50;
        /// <summary>
        /// Clip pixel bounds are derived from frames; FrameStart, FrameLength and the track Y are
        /// the stored placement.
        /// </summary>
        public List<TimelineClip> clips = new List<TimelineClip>();
        /// <summary>
        /// Parallel to clips: the state behind each clip, found again by comparing ParentName + "_"
        /// + Name with the clip's Label.
        /// </summary>
        List<OlpSettingForm.OlpStates> timeLineObj = new List<OlpSettingForm.OlpStates>();
        List<Jalvatia.Animation.User.OlpState> timeLineState = new List<Jalvatia.Animation.User.OlpState>();
        private float currentFrame = 0;
        private Stopwatch stopwatch = new Stopwatch();
        private System.Windows.Forms.Timer timer;
        private int trackHeight = 28;
        private TimelineClip selectedClip = null;
        private Point dragOffset;
        public List<OlpSettingForm.OlpObject> olps = new List<OlpSettingForm.OlpObject>();

        private Dictionary<(uint ParentID, string GroupName), Vector3> groupMoveHistory
        = new Dictionary<(uint ParentID, string GroupName), Vector3>();


        public ModelDesigner _model;
        private float lastFrameTime = 0;

        /// <summary>
        /// Frames added per timer tick; at the nominal 16 ms interval, 0.1 gives about 6 frames per
        /// second.
        /// </summary>
        public float frameStep = 0.1f;
        public OlpSettingForm parentForm;
        private float prevFrame = -1f;
        public TimelinePanel(int frame, float frameStep)
        {


            this.MaxFrame = frame;
            this.frameStep = frameStep;
            this.DoubleBuffered = true;
            this.AllowDrop = true;
            BackColor = Color.FromArgb(38, 38, 38);
            this.DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(typeof(OlpSettingForm.OlpStates)))
                    e.Effect = DragDropEffects.Copy;
            };

            this.DragDrop += (s, e) =>
            {
                if (e.Data.GetDataPresent(typeof(OlpSettingForm.OlpStates)))
                {
                    var olpState = e.Data.GetData(typeof(OlpSettingForm.OlpStates)) as OlpSettingForm.OlpStates;
                    // A state already on the timeline is refused, which keeps labels unique for
                    // the label-based lookups elsewhere.
                    var clip = clips.Find(x => x.Label == olpState.ParentName + "_" + olpState.Name);
                    if (clip != null) return;
                    if (olpState != null)
                    {
                        var clientPoint = this.PointToClient(new Point(e.X, e.Y));
                        AddClipAtPosition(olpState, clientPoint);
                    }
                }
            };
            this.MouseDown += (s, e) =>
            {
                // Hit-tests clips in list order, so with overlapping bounds the earliest added
                // clip wins.
                foreach (var clip in clips)
                {
                    if (clip.Bounds.Contains(e.Location))
                    {
                        if (e.Button == MouseButtons.Right)
                        {
                            // Returning right after Remove matters: continuing the foreach over a
                            // modified list would throw.
                            clips.Remove(clip);
                            timeLineObj.RemoveAll(b => b.ParentName + "_" + b.Name == clip.Label);

                            this.Invalidate();

                            return;
                        }

                        else if (e.Button == MouseButtons.Left)
                        {
                            selectedClip = clip;
                            // Offset of the cursor inside the clip, kept so dragging moves the
                            // clip's left edge and not its corner to the mouse.
                            dragOffset = new Point(e.X - clip.Bounds.X, e.Y - clip.Bounds.Y);
                            break;
                        }
                    }
                }
                // A left press on empty space pans: the start point and the header's scroll are
                // saved so MouseMove can offset from them.
                if (selectedClip == null && e.Button == MouseButtons.Left)
                {
                    

                    isPanning = true;
                    panStart = e.Location;
                    scrollStartX = Header.ScrollX; // 현재 스크롤 위치 저장
                    Cursor = Cursors.Hand; // 손 모양 커서로 표시
                   
                }

            };

            this.MouseMove += (s, e) =>
            {
                if (selectedClip != null && e.Button == MouseButtons.Left)
                {
                    int padding = 20;
                    // Frame under the clip's left edge, with half a tick added before Math.Round.
                    float frameF = (e.X + Header.ScrollX - padding - dragOffset.X + GetTickSpacing() / 2f) / GetTickSpacing(); // 반올림 효과

                    int frameRounded = (int)Math.Round(frameF);

                    int frame;
                    // A clip that fits is kept inside 0..MaxFrame-FrameLength; a longer one is
                    // only kept from going below frame 0.
                    if (selectedClip.FrameLength <= MaxFrame)
                        frame = (int)Math.Clamp(Math.Round(frameF), 0, MaxFrame - selectedClip.FrameLength);
                    else
                        frame = Math.Max(0, frameRounded);
                    int snappedX = padding - Header.ScrollX + (int)(frame * GetTickSpacing());

                    // Tracks start at y = 5 and are trackHeight apart. Integer division truncates
                    // toward zero, so up to 27 px above the first track still gives index 0.
                    int mouseTrackIndex = (e.Y - dragOffset.Y - 5) / trackHeight;

                    int maxTracks = (Height - 5 - 0) / trackHeight;
                    // A track index below 0 or past the panel height rejects this move, leaving
                    // the clip where it was.
                    if (mouseTrackIndex < 0 || mouseTrackIndex >= maxTracks)
                        return;

                    int snappedY = 5 + mouseTrackIndex * trackHeight;

                    // Overlap is checked only against clips on the same track row; if the target
                    // spot is taken, the clip stays at its last free position.
                    bool overlaps = clips.Any(c =>
                        c != selectedClip &&
                        c.Bounds.Y == snappedY &&
                      snappedX + selectedClip.Bounds.Width > c.Bounds.X &&
                               snappedX < c.Bounds.Right);
                    if (!overlaps)
                    {
                        var fixedBounds = selectedClip.Bounds;
                        fixedBounds.X = snappedX;
                        fixedBounds.Y = snappedY;
                        selectedClip.Bounds = fixedBounds;

                        selectedClip.FrameStart = frame;
                        Invalidate();
                        return;
                    }
                }
                else if (isPanning)
                {
                    int deltaX = e.X - panStart.X;
                    // Dragging right lowers ScrollX and shows earlier frames; the scroll can't go
                    // below 0.
                    Header.ScrollX = Math.Max(0, scrollStartX - deltaX);

                    this.Invalidate(); // 타임라인 클립 다시 그리기
                    Header.Invalidate(); // 헤더(눈금자)도 다시 그리기
                }
            };

            this.MouseUp += (s, e) =>
            {
                if (selectedClip != null)
                {
                    int padding = 20;
                    float tickSpacing = GetTickSpacing();
                    // Re-reads the frame from the final bounds. If a clip is longer than MaxFrame,
                    // the upper bound goes negative and the Max clamp leaves it at frame 0.
                    int frame = (int)Math.Round((selectedClip.Bounds.X + Header.ScrollX - padding) / tickSpacing);
                    frame = Math.Max(0, Math.Min(MaxFrame - selectedClip.FrameLength, frame));
                    selectedClip.FrameStart = frame;

                    selectedClip = null;


                    // Evaluates motions at the current frame so a moved clip's effect shows right
                    // away.
                    OnTimerTick(true);
                }
                else if (isPanning)
                {
                    isPanning = false;
                    Cursor = Cursors.Default;
                }
            };
            this.MouseWheel += (s, e) =>
            {
                TimelinePanel_MouseWheel(s, e);
                Invalidate();
            };
            timer = new System.Windows.Forms.Timer();

            timer.Interval = 16;
            timer.Tick += (s, e) =>
            {
                // Wraps to frame 0 at MaxFrame and clears HasStarted, so playback loops from the
                // start.
                if (currentFrame >= MaxFrame)
                {
                    currentFrame = 0;
                    foreach (var clip in clips)
                    {
                        clip.HasStarted = false;
                    }
                }

                Invalidate();
                Header?.SetCurrentFrame(currentFrame);
                OnTimerTick();
                // The frame advances after evaluation, so each tick shows the frame it began with.
                currentFrame += frameStep;
            };



        }




        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {

                UpdateSizeToFitParent();

                // Removing before adding keeps a single Resize handler when the same parent is set
                // again.
                Parent.Resize -= Parent_Resize;
                Parent.Resize += Parent_Resize;
            }
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            UpdateSizeToFitParent();
        }
        private void UpdateSizeToFitParent()
        {
            var parentSize = Parent.ClientSize;

            int newWidth = parentSize.Width;
            int newHeight = parentSize.Height;

            // 부모 크기가 음수이면 0으로 보정
            if (newWidth < 0) newWidth = 0;
            if (newHeight < 0) newHeight = 0;

            this.Size = new Size(newWidth, newHeight);
        }

        private void TimelinePanel_MouseWheel(object sender, MouseEventArgs e)
        {
            // 헤더의 줌 기능과 연동
            if (Header != null)
            {
                // Calls the header's protected OnMouseWheel through reflection, which raises its
                // MouseWheel event and so runs the header's zoom handler. If the method isn't
                // found, the null-conditional call does nothing.
                Header.GetType().GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                      ?.Invoke(Header, new object[] { e });
            }
        }

        public void RefreshFrameOnly()
        {
            OnTimerTick(true);
            Invalidate();
        }
        public void OnTimerTick( bool isPreview = false)
        {
          var result = new Dictionary<(uint ParentID, string GroupName), FrameMoveData>();
            
              
                
                foreach (var clip in clips)
                {
                    // The clip covers FrameStart up to but not including FrameStart + FrameLength.
                    bool shouldBeActive = currentFrame >= clip.FrameStart && currentFrame < (clip.FrameStart + clip.FrameLength);

                    var olpStates = timeLineObj.FirstOrDefault(s => (s.ParentName + "_" + s.Name) == clip.Label);
                    // Clips with no matching state, or whose parent is no longer in the model's
                    // OlpList, are skipped without removal.
                    if (olpStates == null || !_model.OlpList.ContainsKey(olpStates.ParentID)) continue;

                    Animation.User.Olp olp = _model.OlpList[olpStates.ParentID];
                    var fullState = olp.States.FirstOrDefault(s => s.Name == olpStates.Name);

                    if (fullState == null) continue;


                    // ✅ 실행 중인 Clip 처리
                    if (shouldBeActive)
                    {
                        foreach (var motion in fullState.Motions)
                        {
                            // Motion times are relative to the clip. Example: FrameStart 10,
                            // StartTime 2, EndTime 6, currentFrame 14 gives start 12, end 16, dur
                            // 4, t = 0.5.
                            float start = clip.FrameStart + motion.StartTime;
                            float end = clip.FrameStart + motion.EndTime;
                            var joint = olp.Joints.FirstOrDefault(j => j.JointName == motion.GroupName);
                            if (joint == null) continue;
                            float t;
                            float dur = motion.EndTime - motion.StartTime;
                            // t is 0 before the window and 1 after it, so a finished motion holds
                            // its full amount until the clip ends.
                            if (currentFrame < start)
                            {
                                t = 0f;
                            }
                            else if (currentFrame >= end)
                            {
                                t = 1f;
                            }
                            else
                            {
                                t = (float)Math.Clamp((currentFrame - start) / dur, 0, 1);
                            }


                            // Direction false flips the joint axis, reversing the motion.
                            float dir = motion.Direction ? 1.0f : -1.0f;
                            bool rotate = motion.JointType == "Rotation";






                            // Needs a transform entry named after the state and holding this
                            // group; without one the motion adds nothing.
                            var transform = olp.Transformations?.FirstOrDefault(t => t.Name == fullState.Name)?.Groups?.FirstOrDefault(g => g.GroupName == motion.GroupName);
                            if (transform != null)
                            {
                                var decomposed = transform.Matrix.DecomposeMatrix();

                                var key = (olpStates.ParentID, motion.GroupName);

                                Vector3 targetAccPos = default;
                                Quaternion targetAccQuat = default;

                                if (rotate)
                                {
                                    var dir2 = Vector3.Normalize(new Vector3((float)joint.Direction.X * dir, (float)joint.Direction.Y * dir, (float)joint.Direction.Z * dir));
                                    // Value acts as degrees per frame: Value 15, dur 4, t 0.5
                                    // gives 30 degrees about the joint axis.
                                    float angleDeg = motion.Value * dur * t;
                                    float angleRad = angleDeg * (float)Math.PI / 180f;
                                    targetAccQuat = Quaternion.CreateFromAxisAngle(dir2, angleRad);
                                }
                                else
                                {
                                    // The same scaling along the joint direction gives the
                                    // travelled distance, e.g. Value 2, dur 4, t 0.5 moves 4
                                    // units.
                                    float speed = motion.Value * dur * t;
                                    targetAccPos = new Vector3(joint.Direction.X * speed * dir, joint.Direction.Y * speed * dir, joint.Direction.Z * speed * dir);
                                }



                                // Several motions on the same group combine: rotations multiply
                                // with the newest on the left, and offsets add.
                                if (result.ContainsKey(key))
                                {
                                    if (rotate)
                                    {
                                        result[key].Quaternion = targetAccQuat * result[key].Quaternion;
                                    }
                                    else
                                    {
                                        result[key].Position += targetAccPos;
                                    }
                                }
                                else
                                {



                                    result[key] = new FrameMoveData
                                    {
                                        ParentID = olpStates.ParentID,
                                        GroupName = motion.GroupName,
                                        Position = targetAccPos,
                                        Quaternion = targetAccQuat,

                                        Rotate = rotate,
                                        Type = "Preview",
                                         MatrixPos = decomposed.Position,
                                         MatrixRot = decomposed.Quaternion,
                                           Part = fullState.Part


                                    };
                                }
                            }


                        }
                    }

                    // ✅ 빠져나온 Clip 처리 (HasStarted 초기화)
                    else
                    {

                        // Clips outside their window get HasStarted cleared.
                        if (!shouldBeActive)
                        {
                            clip.HasStarted = false;
                        }
                    }
                }

            // The designer is asked to move objects only when at least one group got motion data
            // this frame.
            if (result.Count > 0)
            {
                _model.DESIGNER.OlpObjectMove();
            }
            prevFrame = currentFrame;
        }
        public void Play()
        {
            timer.Start();
        }

        public void Stop()
        {
            // Stopping clears every clip's started flag and lets the owning form react;
            // currentFrame is kept, so Play resumes from it.
            foreach (var clip in clips)
            {
                clip.HasStarted = false;
            }
            timer.Stop();
            parentForm.StopTimeLine();
        }

        public void SetCurrentFrame(float frame)
        {
            currentFrame = frame;
            // Sets the header's frame directly without invalidating it; the header's own
            // UpdateFrameFromMouseX repaints it when scrubbing.
            Header.CurrentFrame = frame;
            Invalidate();
        }

        public void SetMaxFrame(int frame)
        {
            // Clip bounds and header zoom aren't recalculated here.
            MaxFrame = frame;
            Header.MaxFrame = frame;
        }

        private void AddClipAtPosition(OlpSettingForm.OlpStates state, Point dropPoint)
        {
            int padding = Header.Padding;
            float tickSpacing = 10f * Header.Zoom;
            int scrollX = Header.ScrollX;


            // Half a tick is added before truncation, so drops round to the nearest frame.
            // Example: Padding 20, ScrollX 0, Zoom 1, drop at x 136: (136 - 20 + 5) / 10 = 12.1,
            // giving 12.
            int frameStart = (int)((dropPoint.X + scrollX - padding + tickSpacing / 2f) / tickSpacing);
            // Keeps the clip inside the range; a state longer than MaxFrame starts at 0.
            frameStart = Math.Max(0, Math.Min(MaxFrame - state.FrameLength, frameStart));
            int x = padding - scrollX + (int)(frameStart * tickSpacing);
            int width = (int)(state.FrameLength * tickSpacing);

            int trackTop = 5; // ✅ 트랙 시작 Y좌표
            // Clips are 24 px high in 28 px tracks, leaving a 4 px gap between rows.
            int clipHeight = 16 + 8; // ✅ 텍스트와 버튼 포함된 클립 실제 높이 (24)

            int trackIndex = (dropPoint.Y - trackTop) / trackHeight;
            // 트랙 겹침 방지용 반복 (최대 100트랙까지)
            for (; trackIndex <= 100; trackIndex++)
            {
                int y = trackTop + trackIndex * trackHeight;
                var bounds = new Rectangle(x, y, width, clipHeight);

                var overlap = clips.Any(c =>
                    c.Bounds.Y == y &&
                    bounds.Right > c.Bounds.X &&
                    bounds.X < c.Bounds.Right);

                if (!overlap)
                {
                    TimelineClip clip = new TimelineClip
                    {
                        FrameStart = frameStart,
                        FrameLength = state.FrameLength,
                        Bounds = bounds,
                        Label = state.ParentName + "_" + state.Name
                    };
                    clips.Add(clip);
                    timeLineObj.Add(state);

                    

                    // Grows the panel to fit the new row plus 20 px of margin; it never shrinks.
                    int requiredHeight = y + clipHeight + 20;
                    if (Height < requiredHeight)
                    {
                        Height = requiredHeight; // ✅ 패널 자체 높이 상향
                    }

                    Invalidate();

                    break;
                }
            }
        }

        public int GetCursorX()
        {
            float tickSpacing = 10f * Header.Zoom;
            // Same frame-to-pixel mapping as the header, so both playhead lines line up.
            return Header.Padding - Header.ScrollX + (int)(Header.CurrentFrame * tickSpacing);
        }
        public int PositionReset()
        {
            groupMoveHistory = new Dictionary<(uint ParentID, string GroupName), Vector3>();
            return 1;
        }
        protected override void OnPaint(PaintEventArgs e)
        {

            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);


            int padding = Header.Padding;      // 좌우 여백
            float zoom = 10f * Header.Zoom;  // 줌 적용된 tick 간 간격
            int scrollX = Header.ScrollX;       // 스크롤 위치

            int x = padding - scrollX;

            // 🔹 모든 클립 그리기
            foreach (var clip in clips)
            {
                // Bounds are rebuilt from frames on every paint, so zoom and scroll changes move
                // clips without other bookkeeping.
                int x2 = x + (int)(clip.FrameStart * zoom);
                int width = (int)(clip.FrameLength * zoom);
                clip.Bounds = new Rectangle(x2, clip.Bounds.Y, width, clip.Bounds.Height);

                g.FillRectangle(Brushes.SkyBlue, clip.Bounds);
                    g.DrawRectangle(Pens.White, clip.Bounds);
                    using (var clipFont = new Font("Arial", 8f))
                        g.DrawString(clip.Label, clipFont, Brushes.Black, clip.Bounds.X + 4, clip.Bounds.Y + 4);
              
                
            }

            int cursorX = GetCursorX();
            using (var pen = new Pen(Color.Red, 2))
            {
                g.DrawLine(pen, cursorX, 0, cursorX, this.Height);
            }
           
        }

        private float GetTickSpacing()
        {
            // Without a header the base 10 px per frame is used.
            float zoom = Header != null ? Header.Zoom : 1f;
            return 10f * zoom;  // 기본 프레임 간격 10px에 줌 적용
        }

        #region xr zoom


        /// <summary>
        /// Flattens row by row, so arr[1] = matrix[0,1]. MatrixExtensions.ToMatrixArray reads
        /// matrix[col,row] and puts arr[1] = matrix[1,0] instead.
        /// </summary>
        public float[] ToMatrixArray(float[,] matrix)
        {
            float[] arr = new float[16];
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    arr[row * 4 + col] = matrix[row, col];
                }
            }
            return arr;
        }
        #endregion




        /// <summary>
        /// Pan state shared by MouseDown, MouseMove and MouseUp: the press point and the header
        /// scroll at that moment.
        /// </summary>
        private Point panStart;
        private bool isPanning = false;
        private int scrollStartX = 0;

        public void AllInvalidate()
        {
            Invalidate();
            if (Header != null)
            {
                Header.Invalidate();
            }
        }
    }
}
