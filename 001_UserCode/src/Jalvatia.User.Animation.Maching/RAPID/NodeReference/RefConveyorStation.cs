/*
 * Attaches a station node to one conveyor through ConveyorID, with a RefConveyorLines group
 * usually as its parent. The station does not move itself: Move only reports its current position,
 * and RefConveyorPoint.Move places it at its conveyor's midpoint. LoadXml, Delete and
 * DeleteUndo_Connect keep two back-references in step, the conveyor's StationList and the parent's
 * CoupledModels. Copy only adds the new station to the copied conveyor's StationList. LoadXml
 * links a station only to a parent and conveyor that are already in the dictionary.
 */
namespace Jalvatia.Animation.User
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using Jalvatia.Animation;
    using Jalvatia.Database;
    using THREE;

    public class RefConveyorStation : NodeReference
    {
        #region Fields(1)

        /// <summary>
        /// memory load level
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 5;
        private uint _lineID = 0;

        #endregion Fields

        #region Constructors(2)

        public RefConveyorStation()
        {
            ;
        }

        public RefConveyorStation(string blockName)
            : base(blockName)
        {

        }

        #endregion Constructors

        #region Properties(1)

        /// <summary>
        /// Connected ConveyorID
        /// </summary>
        [ReadOnly(true)]
        public uint ConveyorID
        {
            get
            {
                return this._lineID;
            }

            set
            {
                this._lineID = value;
            }
        }

        #endregion Properties

        #region StaticMethods(1)

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // This loop has no try/catch, unlike the group and point loaders, so a row that
            // throws, such as on a duplicate ID in Add, ends the whole load.
            foreach (DataRow item in XmlDB.Instance.GetDataTablebyNodeName("ConveyorStation").Rows)
            {
                string Name = RefConveyorLines.TryGetString(item, "_name", string.Empty);
                uint ParentID = RefConveyorLines.TryGetUInt(item, "_id", 0);
                int pId = (int)RefConveyorLines.TryGetInt(item, "_parentID", -1);
                uint lineID = RefConveyorLines.TryGetUInt(item, "_lineID", 0);
                var pos = TryGetPosition(item, "Position", "0,0,0");

                // The offset applies to the station's ID, its conveyor ID and, unless it is -1,
                // its parent ID; with 1000, _lineID 12 becomes 1012.
                if (IndexFactor != 0)
                {
                    ParentID += IndexFactor;
                    lineID += IndexFactor;
                    if (pId != -1)
                        pId += (int)IndexFactor;
                }

                Vector3 iniPos = new Vector3(0, 0, 100);
                RefConveyorStation refStation = new RefConveyorStation(Name);
                // The station joins its parent's CoupledModels only if the parent is already
                // loaded; otherwise only ParentID is set.
                if (pId != -1)
                {
                    refStation.ParentID = pId;
                    if (NodeReferenceByID.ContainsKey((uint)pId))
                    {
                        var parent = NodeReferenceByID[(uint)pId];
                        if (!(parent.CoupledModels.Contains(refStation)))
                        {
                            parent.CoupledModels.Add(refStation);
                        }
                    }
                }
                refStation.SetID(ParentID);
                refStation.SetName(Name);
                refStation.Node_Layer = TryGetUInt(item, "Node_Layer", 1);
                refStation._lineID = lineID;
                // iniPos has zero X and Y, so equalpos keeps the station's own X and Y, which are
                // all the searches below compare.
                var equalpos = pos - iniPos;
                if (NodeReferenceByID.ContainsKey(lineID))
                {
                    var conveyor = NodeReferenceByID[lineID] as RefConveyor;
                    // Relinking is tried only when the stored conveyor differs from the station on
                    // both X and Y. An exact X/Y match is preferred, then any conveyor within 20
                    // on each axis. If neither is found, the original conveyor is kept.
                    if (conveyor.Position.X != pos.X && conveyor.Position.Y != pos.Y)
                    {
                        // 정방향 역방향이 변경됐다면 위치로 Station의 연결을 유추후 재연결
                        System.Collections.Generic.List<NodeReference> currentList = NodeReferenceByID.Values.ToList();
                        var line = currentList.Find(x => x is RefConveyor && x.Position.X == equalpos.X && x.Position.Y == equalpos.Y);
                        if (line == null)
                            line = currentList.Find(x => x is RefConveyor && System.Math.Abs(x.Position.X - equalpos.X) < 20 && System.Math.Abs(x.Position.Y - equalpos.Y) < 20);
                        if (line != null)
                        {
                            refStation._lineID = line.ID;
                            conveyor = line as RefConveyor;
                        }
                    }
                    // A station whose conveyor is not loaded yet keeps _lineID but is not added to
                    // any StationList.
                    conveyor.StationList.Add(refStation);
                }
                refStation.Position = pos;
                refStation.ObjectColor = TryGetColor(item);
                // A station with no parent in the file inherits the ParentID of the node stored
                // under the file's lineID, even if relinking chose another conveyor.
                if (refStation.ParentID == -1 && NodeReferenceByID.ContainsKey(lineID))
                {
                    refStation.ParentID = NodeReferenceByID[lineID].ParentID;
                }
                NodeReferenceByID.Add(refStation.ID, refStation);
            }
        }

        #endregion StaticMethods

        #region Methods(5)

        // Public Methods (3) 

        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            try
            {
                // Add throws if the ID is already present. The catch logs it and skips the
                // relinking, but the ID is still returned.
                nodeReferenceByID.Add(this.ID, this);
                if (nodeReferenceByID.ContainsKey(this._lineID))
                {
                    var line = nodeReferenceByID[this._lineID] as RefConveyor;
                    if (line != null)
                    {
                        // The Contains checks keep a repeated undo from adding the station twice
                        // to StationList or CoupledModels.
                        if (!line.StationList.Contains(this))
                        {
                            line.StationList.Add(this);
                        }
                    }
                }
                if (nodeReferenceByID.ContainsKey((uint)this.ParentID))
                {
                    // The station is put back into CoupledModels only when the parent is a
                    // RefConveyorLines.
                    var parent = nodeReferenceByID[(uint)ParentID] as RefConveyorLines;
                    if (parent != null)
                    {
                        if (!parent.CoupledModels.Contains(this))
                        {
                            parent.CoupledModels.Add(this);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return new List<uint> { this.ID };
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            // More than one incoming or more than one outgoing link is logged as an error, with
            // the position recorded in ErrorPos; zero or one of each passes.
            if (this.FromLinked.Count > 1 || this.ToLinked.Count > 1)
            {
                ErrorList.Add(new LogData()
                {
                    ErrorType = ERRORTYPE._191SEMICOLON,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = "링크 개수가 허용 기준을 초과했습니다.",
                    ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
                ErrorPos[this.ID] = ("Warning Link Over", this.Position);
            }

        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            // A ParentID of -1 casts to uint 4294967295. Unless that key exists, parentNode stays
            // null and the removal from CoupledModels is skipped.
            nodeReferenceByID.TryGetValue((uint)this.ParentID, out var parentNode);
            if (parentNode != null)
            {
                // The child is removed by ID, not by reference. If no child matches, Find returns
                // null and Remove does nothing.
                parentNode.CoupledModels.Remove(parentNode.CoupledModels.Find(x => x.ID == this.ID));
            }
            nodeReferenceByID.TryGetValue(this._lineID, out var lineNode);
            var conveyor = lineNode as RefConveyor;
            if (conveyor != null && conveyor.StationList.Contains(this))
            {
                conveyor.StationList.Remove(this);
            }
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefConveyorStation();
            RefConveyorStation step = (RefConveyorStation)obj;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, step);
            // The copy joins a conveyor only if that conveyor was copied in the same operation,
            // and it takes that copied conveyor's new ID.
            if (CopiedNodeByOriID.ContainsKey(this.ConveyorID))
            {
                var line = (RefConveyor)CopiedNodeByOriID[ConveyorID];
                step.ConveyorID = line.ID;
                line.StationList.Add(step);
            }
            return step;
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // The current position is reported only when not already present, and false is
            // returned; repositioning happens in RefConveyorPoint.Move.
            if (!returnValues.ContainsKey(this.ID)) returnValues.Add(this.ID, this.Position);
            return false;
        }

        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> ids = new List<uint>();
            if (selectIDs.Count == 1)  // 1 개일 경우에만 점 선택 가능
            {
                ids.Add(this.ID);
                // Unlike the point version, the third value is always false, whatever isMove is
                // passed.
                return (this, ids, false);
            }
            else return (null, ids, false);


        }

        #endregion Methods
    }
}
