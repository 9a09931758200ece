/*
 * Plain data classes with no behaviour of their own. An Olp root holds four lists: transformation
 * states, a tree of mesh groups, joints, and states. OlpGroup nests through Children, so the mesh
 * tree can be any depth. OlpMotion and OlpTransformationGroup point at a group only by a GroupName
 * string. Every list property starts as an empty list, so a fresh object can be enumerated at
 * once; it is null only if a caller assigns null.
 */
using System;
using System.Collections.Generic;
using THREE;

namespace Jalvatia.Animation.User
{
    public class Olp
    {
        public List<OlpTransformationState> Transformations { get; set; } = new List<OlpTransformationState>();
        public List<OlpGroup> MeshTree { get; set; } = new List<OlpGroup>();
        public List<OlpJoint> Joints { get; set; } = new List<OlpJoint>();
        public List<OlpState> States { get; set; } = new List<OlpState>();
    }

    public class OlpGroup
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public List<string> Meshes { get; set; } = new List<string>();

        public List<OlpGroup> Children { get; set; } = new List<OlpGroup>();
    }

    public class OlpJoint
    {
        public string JointName { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
    }

    public class OlpState
    {
        public string Name { get; set; }
        public bool Part { get; set; }
        public List<OlpMotion> Motions { get; set; } = new List<OlpMotion>();
    }

    public class OlpMotion
    {
        public string GroupName { get; set; }
        public string JointType { get; set; }
        public float StartTime { get; set; }
        public float EndTime { get; set; }
        public float Value { get; set; }
        public bool Direction { get; set; } 
    }

    public class OlpTransformationState
    {
        public string Name { get; set; }
        public List<OlpTransformationGroup> Groups { get; set; } = new List<OlpTransformationGroup>();
    }

    public class OlpTransformationGroup
    {
        public string GroupName { get; set; }
        /// <summary>
        /// Starts as a 4x4 array of zeros, not an identity matrix; a caller can replace it with an
        /// array of any size.
        /// </summary>
        public float[,] Matrix { get; set; }  = new float[4,4];
    }
}
