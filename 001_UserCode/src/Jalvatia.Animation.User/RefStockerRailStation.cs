/*
 * Models a station that sits on a stocker rail. Each station is listed in its RefStockerRail's
 * StationList and holds rack IDs as comma-separated text. LoadXml rebuilds stations from the
 * StockerRailStation table, shifting IDs by IndexFactor. It looks up the rail and the parent
 * already in the shared ID dictionary, so those must be loaded first. Copy reattaches a copied
 * station to the copied rail, while SetRackIDText translates the rack text through the
 * original-to-copy ID map as a separate step. Select can resolve a selection of sibling stations
 * to their parent, and Move never shifts the station itself.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using Logger;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefStockerRailStation : NodeReference
    {
        /// <summary>
        /// Read from the _bufferDepth column with TryGetInt in LoadXml and carried over by Copy; it
        /// is hidden from the property grid.
        /// </summary>
        private double _bufferDepth = 0;

        /// <summary>
        /// Owning rail, set together with Lineid in LoadXml and Copy. Copy reads Line.ID, so Line
        /// must be non-null before a copy.
        /// </summary>
        private RefStockerRail _line = null;

        // 연결된 라인 ID
        private uint _line_id = 0;

        //string으로 들고 있다가 나중에 saveload에서 객체화
        private string _rackIDText;

        [Category("1. Node Info"), Description("연결된 라인"), ReadOnly(true)]
        public RefStockerRail Line { get => _line; set => _line = value; }

        /// <summary>
        /// Mirror of Line.ID; every assignment in this class sets it right after Line.
        /// </summary>
        public uint Lineid { get => _line_id; set => _line_id = value; }

        /// <summary>
        /// Comma-separated rack IDs, e.g. "1012,1013". It is editable in the grid, and any
        /// non-empty value makes CheckInteGrity skip the base checks.
        /// </summary>
        [Category("1. Node Info"), Description("연결된 렉의 ID"), ReadOnly(false)]
        public string RackIDText { get => _rackIDText; set { _rackIDText = value; } }

        [ReadOnly(true), Browsable(false)]
        public double BufferDepth { get => _bufferDepth; set => _bufferDepth = value; }

        /// <summary>
        /// Hides the base LoadLevel with this type's own value of 3.
        /// </summary>
        [StorableAttrubute(false)]
        public static new int LoadLevel = 3;

        public RefStockerRailStation(string blockName) : base(blockName)
        {
        }

        public RefStockerRailStation() : base()
        {

        }
        /// <summary>
        /// Loads every StockerRailStation row into NodeReferenceByID. A row is skipped unless its
        /// shifted _line_id already maps to a node, which is then used as a RefStockerRail. The
        /// whole loop shares one try block, so the first failing row stops all remaining rows and
        /// the exception is only logged.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            try
            {
                foreach (System.Data.DataRow data in XmlDB.Instance.GetDataTablebyNodeName("StockerRailStation").Rows)
                {
                    var _name = TryGetString(data, "_name", string.Empty);
                    var _id = TryGetUInt(data, "_id", 0);
                    var _line_id = TryGetUInt(data, "_line_id", 0);
                    var _pid = TryGetInt(data, "_parentID", -1);
                    var _rackIDText = TryGetString(data, "_rackIDText", string.Empty);

                    // A non-zero IndexFactor shifts both the station ID and its rail ID so merged
                    // layouts keep distinct keys; e.g. factor 1000 turns _id 5 and _line_id 3 into
                    // 1005 and 1003.
                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                        _line_id += IndexFactor;
                    }

                    if (NodeReferenceByID.ContainsKey(_line_id))
                    {
                        var line = NodeReferenceByID[_line_id] as RefStockerRail;
                        var node = new RefStockerRailStation(_name);

                        node.BufferDepth = TryGetInt(data, "_bufferDepth", 0);

                        // Starts empty; only the rack-text branch below fills it, so a row without
                        // _rackIDText keeps an empty value.
                        node.RackIDText = string.Empty;

                        node.ObjectColor = TryGetColor(data);

                        line.StationList.Add(node);

                        // The shifted parent ID is used at once to register the station in the
                        // parent's CoupledModels and, below, to find the RefStocker. It is
                        // replaced by the rail's ParentID before the node is stored.
                        if (_pid != -1)
                        {
                            node.ParentID = _pid + (int)IndexFactor;
                            NodeReferenceByID[(uint)node.ParentID].CoupledModels.Add(node);
                        }

                        if (_rackIDText != string.Empty)
                        {
                            var numArray = _rackIDText.ToString().Split(',');
                            // Only the first two entries are used. Example with IndexFactor 1000
                            // and text "12,13": the parts become 1012 and 1013, giving RackIDText
                            // "1012,1013".
                            if (numArray.Length > 1)
                            {
                                node.RackIDText = (uint.Parse(numArray[0]) + IndexFactor).ToString() + "," + (uint.Parse(numArray[1]) + IndexFactor).ToString();
                                var parentnode = (RefStocker)NodeReferenceByID[(uint)node.ParentID];
                                // The first entry fills the stocker's RightRackId and the second
                                // its LeftRackId, each only while that side is still 0, so the
                                // first station loaded for a side keeps it.
                                if (parentnode.RightRackId == 0)
                                {
                                    parentnode.RightRackId = uint.Parse(numArray[0]) + IndexFactor;
                                }
                                if (parentnode.LeftRackId == 0)
                                {
                                    parentnode.LeftRackId = uint.Parse(numArray[1]) + IndexFactor;
                                }
                            }
                            else if (numArray.Length > 0)
                            {
                                if (numArray[0] == "")
                                {
                                    node.RackIDText = "";
                                }
                                else
                                {
                                    // A single ID is shifted on its own; e.g. "7" with factor 1000
                                    // becomes "1007".
                                    node.RackIDText = (int.Parse(numArray[0]) + IndexFactor).ToString();
                                }
                            }
                        }
                        node.SetID(_id);
                        node.SetName(_name);
                        node.Position = TryGetPosition(data, "Position", "0,0,0");
                        // The layer comes from the rail, not from the row.
                        node.Node_Layer = line.Node_Layer;
                        node.Line = line;
                        node.Lineid = line.ID;
                        // The final parent is the rail's parent, overriding the _parentID value
                        // used above.
                        node.ParentID = line.ParentID;
                        // Dictionary.Add throws on a duplicate ID, which ends the load of all
                        // following rows through the shared catch.
                        NodeReferenceByID.Add(node.ID, node);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// The base checks run only for stations with no rack link; a station with any RackIDText
        /// adds no integrity entries.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID,
            ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            if (String.IsNullOrEmpty(RackIDText))
            {
                base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
            }
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
        }
        /// <summary>
        /// The station does not move itself. Its current position is recorded once in returnValues,
        /// changePos is ignored, and false is returned.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(this.ID))
            {
                returnValues.Add(ID, this.Position);
            }

            return false;
        }

        /// <summary>
        /// Decides what a click on this station selects. A lone selection returns the station
        /// itself with isMove forced to false. Otherwise, if the parent is not yet selected and at
        /// least two of its coupled models are, the parent's ID is appended to the caller's
        /// selectIDs and the parent is returned. For example, two sibling stations selected
        /// together yield their parent. Any other case returns null.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> parents = new List<uint>();
            if (selectIDs.Count == 1)
            {
                parents.Add(ID);
                isMove = false;
                return (this, parents, isMove);
            }
            else if (ParentID != -1 && !selectIDs.Contains((uint)ParentID))
            {
                var parent = nodeReferenceByID[(uint)ParentID];
                var ids = parent.CoupledModels.Select(model => model.ID).ToList();
                var interIDCnt = selectIDs.Intersect(ids).Count();
                if (interIDCnt >= 2)
                {
                    selectIDs.Add(parent.ID);
                    return (parent, parents, isMove);
                }
            }
            return (null, parents, isMove);
        }

        /// <summary>
        /// Copies BufferDepth and lets the base copy the shared fields. It then rebinds the copy to
        /// the copied rail when that rail is in CopiedNodeByOriID. RackIDText is left to
        /// SetRackIDText.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefStockerRailStation();

            RefStockerRailStation node = obj as RefStockerRailStation;
            node.BufferDepth = this.BufferDepth;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, node);
            if (CopiedNodeByOriID.ContainsKey(Line.ID))
            {
                var copyLine = (RefStockerRail)CopiedNodeByOriID[Line.ID];
                node.Line = copyLine;
                node.Lineid = copyLine.ID;
                copyLine.StationList.Add(node);
            }
            return node;
        }

        /// <summary>
        /// Rewrites RackIDText by mapping each ID in the original station's text through the
        /// original-to-copy dictionary, so the copied racks must already be in that map. Example:
        /// "5,6" with 5→105 and 6→106 gives "105,106". IDs without a copy are dropped after a
        /// console message. An empty original text ends as an empty string, since joining no IDs
        /// yields "".
        /// </summary>
        public void SetRackIDText(RefStockerRailStation oriNode, Dictionary<uint, NodeReference> dicCopiedNodeByOriID)
        {
            var ids = oriNode.RackIDText.Split(',');
            var lstIDTemp = new List<string>();
            foreach (var id in ids)
            {
                if (id == "")
                {
                    this.RackIDText = "";
                }
                else
                {
                    // uint.Parse throws on a piece that is not a number; nothing here catches it.
                    var oriID = uint.Parse(id);
                    if (dicCopiedNodeByOriID.ContainsKey(oriID))
                    {
                        lstIDTemp.Add(dicCopiedNodeByOriID[oriID].ID.ToString());
                    }
                    else
                    {
                        Console.WriteLine("Error in RefStockerRailStation.cs");
                    }
                }
            }
            var copyIDText = lstIDTemp.ToArray();
            RackIDText = string.Join(",", copyIDText);

        }

    }
}
