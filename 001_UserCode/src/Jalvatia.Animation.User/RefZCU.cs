/*
 * Represents a ZCU node that groups rail points and line stations (POList) and holds a capacity
 * plus stop and reset ID lists. LoadXml builds nodes from ZCU rows and parses the comma text of
 * the stop and reset IDs. StopListSet and ResetListSet keep each list and its text in step.
 * CheckInteGrity checks that every line entering the group has a stop and every line leaving it
 * has a reset. It marks the average PO position when a check fails and removes the node from the
 * dictionary when none of its POs remain there.
 */
using DevExpress.XtraGrid.Columns;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefZCU : NodeReference
    {
        /// <summary>
        /// Members of the group, filled only through AddPOList; LoadXml does not read them.
        /// </summary>
        private List<NodeReference> _poList = new List<NodeReference>();
        /// <summary>
        /// Never 0, because the Capa setter turns 0 into 1.
        /// </summary>
        private uint _capa = 1;
        private List<uint> _stopListIDs = new List<uint>();
        private List<uint> _resetListIDs = new List<uint>();

        [StorableAttrubute(false), Category("1. Node Info"), Description("POList")]
        public List<NodeReference> POList { get => _poList; }

        public List<uint> StopListIDs { get => _stopListIDs; }
        public List<uint> ResetListIDs { get => _resetListIDs; }

        [Category("1. Node Info"), Description("Capa")]
        public uint Capa { get => _capa; set { if (value == 0) { _capa = 1; return; } _capa = value; } }

        [Category("1. Node Info"), DisplayName("Stop/Reset Setting"), ReadOnly(true)]
        public string StopResetSetting { get; set; }

        /// <summary>
        /// Comma-text forms of the ID lists; LoadXml reads them and the Set methods rewrite them.
        /// </summary>
        string _stopIDs = string.Empty;
        string _resetIDs = string.Empty;

        /// <summary>
        /// Hides the base LoadLevel with this type's own value of 1.
        /// </summary>
        public static new int LoadLevel = 1;

        public static int NodeDistance = 2000;

        public static List<NodeReference> Nodes = new List<NodeReference>();

        public RefZCU(string blockName) : base(blockName)
        {
            ParentID = -1;
        }


        /// <summary>
        /// Each row has its own try, so a failing row is printed and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            foreach (System.Data.DataRow data in XmlDB.Instance.GetDataTablebyNodeName("ZCU").Rows)
            {
                try
                {
                    var _name = TryGetString(data, "_name", string.Empty);
                    var _id = TryGetUInt(data, "_id", 0);

                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    // The node is built with block name "ZCU" and then given the row's _name.
                    var node = new RefZCU("ZCU");
                    node.SetID(_id);
                    node.SetName(_name);
                    node.Node_Layer = TryGetUInt(data, "Node_Layer", 1);
                    node.Capa = TryGetUInt(data, "_capa", 1);

                    node._stopIDs = TryGetString(data, "_stopIDs", string.Empty);
                    node._resetIDs = TryGetString(data, "_resetIDs", string.Empty);

                    if (node._stopIDs != string.Empty)
                    {
                        // Each piece goes through uint.TryParse, so a piece that is not a number
                        // becomes 0 instead of failing; e.g. "10,x,12" gives [10, 0, 12].
                        node._stopListIDs = node._stopIDs.Split(',').Select(s => { uint.TryParse(s, out uint d); return d; }).ToList();
                    }

                    if (node._resetIDs != string.Empty)
                    {
                        node._resetListIDs = node._resetIDs.Split(',').Select(s => { uint.TryParse(s, out uint d); return d; }).ToList();
                    }

                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public void AddPOList(NodeReference node)
        {
            _poList.Add(node);
        }

        /// <summary>
        /// Runs two passes. The first checks the user's stop/reset settings against the lines
        /// touching POList. The second counts the POs still in the dictionary and drops this node
        /// when there are none. Otherwise, if any check failed, it stores the averaged PO position
        /// in ErrorPos.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {

            bool error = false;
            #region 유저 지정 로직 체크
            //포인트는 Stop or Reset 설정정보가 둘 다 필요하다.

            if (StopListIDs.Count + ResetListIDs.Count < 2)
            {
                // Fewer than two stop and reset IDs in total fails at once and skips the per-line
                // checks.
                ErrorList.Add(new LogData()
                {
                    ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
                error = true;
            }
            else
            {
                // Holds each line touched by the group once. A station contributes the line found
                // by its LineID, and a point contributes all of its FromLine and ToLine entries.
                var lines = new HashSet<RefLine>();

                //유저가 설정한 그룹에 속하지 않은 라인 구간의 Stop 설정을 검색
                var pos = new HashSet<uint>(POList.OfType<NodeReference>()
                    .Select(node => node.ID));

                foreach (var node in POList)
                {
                    if (node is RefOhtRailLineStation rs)
                    {
                        var line = nodeReferenceByID[rs.LineID] as RefLine;
                        lines.Add(line);
                    }
                    else if (node is RefOhtRailPoint rp)
                    {
                        rp.FromLine.ForEach((i) => lines.Add(i));
                        rp.ToLine.ForEach((i) => lines.Add(i));
                    }
                }

                // Lines with both ends in the group are not checked. A line entering from an
                // outside point needs a stop: at its end point if it has no stations, otherwise at
                // the end point or one of its stations. Example: a stationless line from outside
                // point 10 to group point 20 needs 20 in StopListIDs. Leaving lines are checked
                // the same way against ResetListIDs and their start point.
                foreach (var line in lines)
                {
                    //라인 시작지점이 외부인 경우
                    if (!pos.Contains(line.FromPointID))
                    {
                        if (line.StationList.Count == 0 && !StopListIDs.Contains(line.ToPointID))
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                        else if (StopListIDs.Count != StopListIDs.Distinct().Count())
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                        else if (line.StationList.Count > 0 && !StopListIDs.Contains(line.ToPointID) && !line.StationList.Any(i => StopListIDs.Contains(i.ID)))
                        {
                            //ray 검사의 경우 라인에 out이 설정되어 있어도 정상적이다.
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                    }
                    else if (!pos.Contains(line.ToPointID))
                    {
                        if (line.StationList.Count == 0 && !ResetListIDs.Contains(line.FromPointID))
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                        else if (ResetListIDs.Count != ResetListIDs.Distinct().Count())
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                        else if (line.StationList.Count > 0 && !ResetListIDs.Contains(line.FromPointID) && !line.StationList.Any(i => ResetListIDs.Contains(i.ID)))
                        {
                            //ray 검사의 경우 라인에 out이 설정되어 있어도 정상적이다.
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ZCU_SETTING,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = $"Stop/Reset의 설정이 유효하지 않습니다.",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                            error = true;
                        }
                    }
                }

            }
            #endregion

            #region 유저 지정 로직 체크 End
            // When any check failed, every PO position is summed for averaging; count tallies the
            // POs still in the dictionary.
            uint count = 0;
            var pos2 = new Vector3();
            int errorValue = 0;
            foreach (var node in POList)
            {
                if (error)
                {
                    errorValue++;
                    pos2.Add(node.Position);
                }

                if (nodeReferenceByID.ContainsKey(node.ID))
                {
                    count++;
                }
            }


            // With no surviving PO, this node is removed and the method returns before ErrorPos is
            // written; entries already added to ErrorList stay. An empty POList always takes this
            // path, so the division below never divides by zero.
            if (count == 0)
            {
                nodeReferenceByID.Remove(this.ID);
                return;
            }

            if (error)
            {
                // Averages the summed positions; e.g. POs at x 0 and 2000 put the marker at x
                // 1000.
                pos2.DivideScalar(errorValue);
                ErrorPos[this.ID] = ("Error ZCU Setting", pos2);
            }
            #endregion
        }

        /// <summary>
        /// Takes the passed list as the new stop list and rewrites _stopIDs as its comma join, e.g.
        /// [3, 7] becomes "3,7".
        /// </summary>
        public void StopListSet(List<uint> ids)
        {
            _stopListIDs = ids;
            _stopIDs = string.Join(",", ids);
        }

        /// <summary>
        /// Works like StopListSet, for reset IDs and _resetIDs.
        /// </summary>
        public void ResetListSet(List<uint> ids)
        {
            _resetListIDs = ids;
            _resetIDs = string.Join(",", ids);
        }
    }
}
