/*
 * Represents a directed AGV rail segment between two rail points and keeps both ends and its
 * parent group in step with it. Lines are built either from a node dictionary in the constructor
 * or from the "AgvRailLine" XML table in LoadXml. Both paths register the line in its from-point's
 * ToLine and its to-point's FromLine, and take start, end and length from the points' positions.
 * Select decides whether picking the line should pass the selection up to its parent
 * RefAgvRailLines group. Copy duplicates the line together with its end points and stations under
 * one copied group, shared through the original-to-copy map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Jalvatia.Animation;
using Jalvatia.Database;
using Jalvatia.Model;
using Logger;
using System.Windows.Forms;
using Jalvatia.Model.Base;
using THREE;
using System.Data;
using System.Linq;
using static Jalvatia.Animation.DockWindow.RefINIT;
using Jalvatia.UI;

namespace Jalvatia.Animation.User
{
    public class RefAgvRailLine : RefLine
    {
        #region Common.3D View에서도 사용되는 NosataReference Data.

        [StorableAttrubute(false)]
        public static int LoadLevel = 4;

        [Browsable(false)]
        public List<string> BayList
        {
            get => _bay;
            set => _bay = value;
        }

        [StorableAttrubute(false)]
        List<string> _bay = new List<string>();


        [Category("1. Node Info")]
        [DisplayName("3.IsCrab")]
        [Description("Crab Setting")]
        public bool IsCrab
        {
            get => _isCrab;
            set => _isCrab = value;
        }

        bool _isCrab = new bool();


        [Category("1. Node Info")]
        [DisplayName("4.IsCurve")]
        [Description("Curve Setting")]
        public bool IsCurve
        {
            get => _isCurve;
            set => _isCurve = value;
        }

        bool _isCurve = new bool();


        [Category("1. Node Info")]
        [DisplayName("5.Attatchment Type")]
        [Description("Part Attachment, Option for Part Z-axis applied to cross-section. Rigid: Z-axis matches cross-section, Loose: Z-axis matches system")]
        public ATTACHMENT Attacment
        {
            get => (ATTACHMENT)_attachment;
            // The enum goes through its name to the int backing field. LoadXml casts the stored
            // int straight to ATTACHMENT, so an unnamed number also passes here, because
            // Enum.Parse accepts numeric strings.
            set => _attachment = (int)Enum.Parse(typeof(ATTACHMENT), value.ToString());
        }

        [Browsable(false)]
        public string BayList_ID
        {
            get => _bayList_ID;
            set => _bayList_ID = value;
        }
        /// <summary>
        /// Holds the raw comma-separated bay string as read by LoadXml; BayList holds the same
        /// names with empty entries dropped.
        /// </summary>
        string _bayList_ID = string.Empty;

        int _attachment = new int();

        #endregion

        #region Constructors

        public RefAgvRailLine()
        {

        }

        public RefAgvRailLine(string blockName) : base(blockName)
        {
        }

        /// <summary>
        /// Both IDs must be keys in nodes and refer to RefAgvRailPoint objects, otherwise the
        /// indexer or the null result of the cast throws partway through. The line is placed at its
        /// start point by Translate, and Distance is the straight length, e.g. (0,0,0) to (3,4,0)
        /// gives 5.
        /// </summary>
        public RefAgvRailLine(uint id, string name, uint toid, uint fromid, bool isTwoWay, Dictionary<uint, NodeReference> nodes) : base(id, name)
        {
            ParentID = 9;
            Node_Layer = 1;
            RefAgvRailPoint fromPoint = nodes[fromid] as RefAgvRailPoint;
            RefAgvRailPoint toPoint = nodes[toid] as RefAgvRailPoint;

            // 시작과 끝을 연결.
            (nodes[toid] as RefAgvRailPoint).FromLine.Add(this);
            (nodes[fromid] as RefAgvRailPoint).ToLine.Add(this);

            _fromPoint_ID = fromid;
            _toPoint_ID = toid;

            StartPos = fromPoint.Position;
            EndPos = toPoint.Position;

            // An id of 0 or an empty name keeps whatever the base constructor assigned.
            if (id != 0)
                SetID(id);
            if (!string.IsNullOrEmpty(name))
                SetName(name);

            Distance = StartPos.DistanceTo(EndPos);
            Translate(StartPos.X, StartPos.Y, StartPos.Z);
            IsTwoWay = isTwoWay;
        }

        #endregion

        #region Public functions

        public override RefPoint GetPoint()
        {
            return new RefAgvRailPoint();
        }

        public override RefLine GetLine()
        {
            return new RefAgvRailLine();
        }


        /// <summary>
        /// End points, and the parent group if any, must already be in NodeReferenceByID: rows with
        /// a missing end point are skipped, and the group link is only made when the parent is
        /// found. Any exception in a row is printed to the console and that row is dropped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            foreach (DataRow dr in XmlDB.Instance.GetDataTablebyNodeName("AgvRailLine").Rows)
            {

                try
                {
                    string _name = NodeReference.TryGetString(dr, "_name", string.Empty);
                    uint _fromPoint_ID = NodeReference.TryGetUInt(dr, "_fromPoint_ID", 0);
                    uint _toPoint_ID = NodeReference.TryGetUInt(dr, "_toPoint_ID", 0);
                    uint _id = NodeReference.TryGetUInt(dr, "_id", 0);
                    var _bayList_ID = NodeReference.TryGetString(dr, "_bayList_ID", string.Empty);

                    int parentID = NodeReference.TryGetInt(dr, "_parentID", -1);
                    List<string> bayList = new List<string>();

                    if (IndexFactor != 0)
                    {
                        _fromPoint_ID = _fromPoint_ID + IndexFactor;
                        _toPoint_ID = _toPoint_ID + IndexFactor;
                        _id = _id + IndexFactor;
                    }
                    if (!NodeReferenceByID.TryGetValue(_fromPoint_ID, out NodeReference fn))
                        continue;
                    if (!NodeReferenceByID.TryGetValue(_toPoint_ID, out NodeReference tn))
                        continue;

                    RefAgvRailLine l = new RefAgvRailLine(_name);
                    l._fromPoint_ID = fn.ID;
                    l._toPoint_ID = tn.ID;
                    l.PathWeight = NodeReference.TryGetUInt(dr, "_pathWeight", 0);
                    // Missing columns fall back to defaults: path weight 0, speed limit 2000,
                    // attachment 0.
                    l.SpeedLimit = NodeReference.TryGetUInt(dr, "_speedLimit", 2000);
                    l.Attacment = (ATTACHMENT)NodeReference.TryGetInt(dr, "_attachment", 0);
                    l.ObjectColor = NodeReference.TryGetColor(dr);

                    if (parentID != -1)
                        l.ParentID = parentID + (int)IndexFactor;
                    l.Node_Layer = NodeReference.TryGetUInt(dr, "Node_Layer", 1);
                    // Splitting "A,,B" yields an empty middle entry that is dropped, giving [A,
                    // B]. An empty string yields no bays.
                    foreach (string bayName in _bayList_ID.Split(','))
                    {
                        if (bayName != string.Empty)
                        {
                            bayList.Add(bayName);
                        }
                    }
                    (fn as RefAgvRailPoint).ToLine.Add(l);
                    (tn as RefAgvRailPoint).FromLine.Add(l);
                    l.SetName(_name);
                    l.SetID(_id);
                    l.StartPos = fn.Position;
                    l.EndPos = tn.Position;
                    // Unlike the constructor, which places the line at its start, loading places
                    // it at the midpoint, e.g. ends (0,0,0) and (10,0,0) give (5,0,0) and Distance
                    // 10.
                    l.Position = (fn.Position + tn.Position) / 2;
                    l.IsTwoWay = NodeReference.TryGetBoolean(dr, "_isTwoWay", false);
                    l.Distance = fn.Position.DistanceTo(tn.Position);
                    l.BayList_ID = _bayList_ID;
                    l.BayList.AddRange(bayList);
                    l.Disable = NodeReference.TryGetBoolean(dr, "_disable", false);
                    l.IsCurve = NodeReference.TryGetBoolean(dr, "_isCurve", false);
                    l.IsCrab = NodeReference.TryGetBoolean(dr, "_isCrab", false);


                    //SaveData 에만 있는 값을 할당한다.
                    if (NodeReferenceByID.ContainsKey((uint)l.ParentID) && NodeReferenceByID[(uint)l.ParentID] is RefAgvRailLines)
                    {
                        (NodeReferenceByID[(uint)l.ParentID] as RefAgvRailLines).CoupledModels.Add(l);
                    }
                    


                    // Registration comes last. A duplicate ID makes Add throw after the line is
                    // already attached to its points and group, and the catch only prints the
                    // exception.
                    NodeReferenceByID.Add(l.ID, l);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {

        }

        /// <summary>
        /// The incoming isMove is ignored. A single-item selection returns the line itself, with
        /// its own ID in the returned list. If the parent group is already selected, null is
        /// returned. Otherwise, once every RefAgvRailPoint in the parent group is selected, the
        /// group's ID is appended to the caller's selectIDs and the group is returned with isMove
        /// true.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> removeFlag = new List<uint>();
            isMove = false;

            if (selectIDs.Count == 1)
            {
                removeFlag.Add(ID);
                return (this, removeFlag, isMove);
            }

            if (selectIDs.Contains((uint)this.ParentID))
            {
                return (null, removeFlag, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)this.ParentID, out NodeReference parentLinesNode);
            if (parentLinesNode is RefAgvRailLines parentLines)
            {
                var pointIDs = parentLines.CoupledModels
                    .Where(model => model is RefAgvRailPoint)
                    .Select(model => model.ID)
                    .ToList();

                // hasPoints is needed because All is true on an empty list; with it, a group
                // without points is never returned in place of the line.
                bool hasPoints = pointIDs.Any();
                bool allPointsSelected = pointIDs.All(id => selectIDs.Contains(id));

                if (!selectIDs.Contains(parentLinesNode.ID) && hasPoints && allPointsSelected)
                {
                    selectIDs.Add(parentLinesNode.ID);
                    isMove = true;
                    return (parentLinesNode, removeFlag, isMove);
                }
            }
            return (this, removeFlag, isMove);
        }

        /// <summary>
        /// The copied parent group is resolved before the base copy, so the result already carries
        /// the new ParentID. Each station and both end points are then copied and moved under that
        /// group. Because the group is looked up through CopiedNodeByOriID, lines from the same
        /// original group copied in one operation share one new group.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefAgvRailLine();
            }
            RefAgvRailLine result = obj as RefAgvRailLine;
            result.IsCrab = IsCrab;
            result.Attacment = Attacment;
            result.IsCurve = IsCurve;

            //상위 노드 위치 복제 및 할당
            RefAgvRailLines copiedParent = CreateOrGetParent(nodeReferenceByID, CopiedNodeByOriID);
            result.ParentID = (int)copiedParent.ID;


            RefAgvRailLine copiedNode = base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, result) as RefAgvRailLine;

            // Each station ID must be a key in nodeReferenceByID, because CopyPointOrStation reads
            // it with the indexer.
            foreach (RefStation station in StationList)
            {
                CopyPointOrStation(station.ID, nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copiedParent);
            }
            CopyPointOrStation(FromPointID, nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copiedParent);
            CopyPointOrStation(ToPointID, nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copiedParent);
            

            return copiedNode;
        }

        #endregion

        #region Support

        /// <summary>
        /// Returns the group already copied under the original ParentID if there is one. Otherwise
        /// it creates a new group, records it under that key and adds it to nodeReferenceByID. With
        /// ParentID -1 the lookup is skipped, so every such line gets a fresh group, stored under
        /// key (uint)-1 = 4294967295 and replacing the previous entry.
        /// </summary>
        RefAgvRailLines CreateOrGetParent(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> copiedNodeByOriID)
        {
            if (this.ParentID != -1 && copiedNodeByOriID.TryGetValue((uint)this.ParentID, out NodeReference oldParentNode))
            {
                // The as cast yields null if the mapped node is not a group, and the caller then
                // dereferences that null.
                return oldParentNode as RefAgvRailLines;
            }

            RefAgvRailLines oldAgvLinesNode = new RefAgvRailLines();
            copiedNodeByOriID[(uint)this.ParentID] = oldAgvLinesNode;
            nodeReferenceByID.TryAdd(oldAgvLinesNode.ID, oldAgvLinesNode);

            return oldAgvLinesNode;
        }

        /// <summary>
        /// Copies one node without a template object and sets the copy's ParentID to the copied
        /// group. originalId must be in nodeReferenceByID or the indexer throws, and the copy is
        /// not returned.
        /// </summary>
        void CopyPointOrStation(uint originalId, Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> copiedNodeByOriID, Vector3 deltaPos, uint layerName, RefAgvRailLines copiedParent)
        {
            NodeReference copyNode = nodeReferenceByID[originalId];
            NodeReference copiedNode = copyNode.Copy(ref nodeReferenceByID, copiedNodeByOriID, deltaPos, layerName) as NodeReference;
            copiedNode.ParentID = (int)copiedParent.ID;
        }
        #endregion
    }
}
