/*
 * Holds the state of one moving entity: its place in the model, the parts it carries or stacks
 * with, its type and flags, and a private log of the nodes it entered. SetCurNode moves the part
 * and keeps the node it left in PrevNode. CurTXNode changes only when the new node is a TXNode, so
 * after a move to another SimNode it still names the last TXNode. GetNextTXNode asks that node for
 * the next one.
 */
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// The entity (tray, lot, product) that moves through the model nodes.
    /// </summary>
    public class Part : SimObj
    {
        /// <summary>
        /// Each entry pairs a node ID with the simulation time the part entered it. RecordPartIn
        /// appends entries in call order and keeps duplicates, so re-entering a node adds another
        /// entry.
        /// </summary>
        private List<Tuple<uint, Time>> _lstPartIn = new List<Tuple<uint, Time>>();

        public Part(uint id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>
        /// Unlike the constructor above, this one does not set ID.
        /// </summary>
        public Part(string name)
        {
            Name = name;
        }

        /// <summary>Part of a product: its steps and its size.</summary>
        public Part(Time creationTime, List<uint> idsOfStep, uint x, uint y, uint z)
        {
            Name = "Part";
            // The step list is copied, so later changes to the caller's list do not reach the
            // part; a null list throws ArgumentNullException.
            LstStep = new List<uint>(idsOfStep);
            Size = new PVector3(x, y, z);
        }

        /// <summary>Tray or lot copied from another part of the same type.</summary>
        public Part(string name, SimNode curNode, PART_TYPE pType, int maxPartCnt, ANODE anode, string dType)
        {
            Name = name;
            // SetCurNode also fills PrevNode with the former CurNode, which is null for a new
            // part.
            SetCurNode(curNode);
            PType = pType;
            MaxPartCnt = maxPartCnt;
            isAnode = anode;
            DType = dType;
        }

        public MR MR { get; set; }
        public Command Command { get; set; }
        public PartStep PartStep { get; set; }
        public TXNode CurTXNode { get; set; }
        public SimNode CurNode { get; set; }
        public SimNode PrevNode { get; set; }
        public uint ProductID { get; set; }
        public string ProductName { get; set; }
        public List<uint> LstStep { get; set; } = new List<uint>();
        public List<Part> LstPart { get; set; } = new List<Part>();
        public List<Part> Parts { get; set; } = new List<Part>();
        public Part AbovePart { get; set; }
        public Part BelowPart { get; set; }
        public PART_TYPE PType { get; set; }
        public string DType { get; set; }
        public string LType { get; set; }
        public string Batch { get; set; } = string.Empty;
        public ANODE isAnode;
        public int MaxPartCnt { get; set; }
        public int RecipeIdx { get; set; }
        public bool IsEmpty { get; set; }
        public bool IsError { get; set; }
        public bool IsForward { get; set; } = true;
        public bool IsMovedOnce { get; set; }
        public bool IsUpdatePosComplete { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool UsingHomposition { get; set; }
        public bool BReverse { get; private set; }
        public Time WaitStartTime { get; set; }
        public Time LeaveTime { get; set; }
        public Quaternion AttatchQuaternion { get; set; }
        /// <summary>The node (tray, rack) the part belongs to.</summary>
        public uint ParentID { get; set; }
        /// <summary>Display flags the window sets: the part has its 3D instance, its colour must be redrawn.</summary>
        public bool IsInstanceMatched { get; set; }
        public bool ColorUpdate { get; set; }

        public void SetCurNode(SimNode node)
        {
            // PrevNode is taken before CurNode is overwritten, so calling twice with the same node
            // makes PrevNode equal CurNode.
            PrevNode = CurNode;
            CurNode = node;
            // A null node or a non-TX node leaves CurTXNode as it was.
            if (node is TXNode)
                CurTXNode = (TXNode)node;
        }

        /// <summary>Records the node the part entered and when.</summary>
        public void RecordPartIn(SimNode node)
        {
            _lstPartIn.Add(new Tuple<uint, Time>(node.ID, SimEngine.Instance.TimeNow));
        }

        public void AddPart(Part part)
        {
            // There is no duplicate check: the same part added twice appears twice in LstPart.
            LstPart.Add(part);
        }

        public void SetReverse(bool reverse)
        {
            BReverse = reverse;
        }

        public TXNode GetNextTXNode()
        {
            // Gives null when the part has never been on a TXNode; otherwise the answer comes from
            // that node, which may not be the current CurNode.
            return CurTXNode != null ? CurTXNode.GetNextTXNode() : null;
        }
    }
}
