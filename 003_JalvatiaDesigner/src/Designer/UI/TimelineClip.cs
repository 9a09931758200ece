/*
 * Plain data holders: TimelineClip places one state on the timeline in frames, plus the pixel
 * rectangle the panels derive from those frames and the header's zoom. FrameMoveData gathers one
 * joint group's accumulated offset and rotation for a frame, with the translation and rotation
 * split out of its transform matrix.
 */
using System;
using System.Drawing;
using System.Numerics;

namespace Jalvatia.Designer.UI
{
    public class TimelineClip
    {
        public int FrameStart { get; set; }
        public int FrameLength { get; set; }
        /// <summary>
        /// Y and Height are set on drop and drag; X and Width are rewritten from FrameStart and
        /// FrameLength on every paint.
        /// </summary>
        public Rectangle Bounds { get; set; }
        public string Label { get; set; }

        public bool HasStarted { get; set; } = false;
        public bool HasPart { get; set; } = false;
    }

    public class FrameMoveData
    {
        public uint ParentID { get; set; }
        public string GroupName { get; set; }
        public Vector3 Position { get; set; }
        public bool Rotate { get; set; }

        public string Type { get; set; }
        public Vector3 MatrixPos { get; set; }
        public Quaternion MatrixRot { get; set; }
        public Quaternion Quaternion { get; set; }
        public bool Part { get; set; }
    }
}
