/*
 * Represents an IROCV block in a layout model. It loads its instances from the "IROCV" XML table,
 * moves them along with their links, copies them with their settings, and checks that the
 * conveyors around it reach a dispenser upstream and a magazine downstream. Processing time is
 * stored multiplied by SettingList.Instance.TimeMatching. LoadXml goes through the public
 * property, so the value is scaled, while Copy transfers the raw field unchanged. A zero
 * BufferConvID is filled in during integrity checking from a linked conveyor station.
 */
using Logger;
using Jalvatia.Animation;
using Jalvatia.Model.Base;
using THREE;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Database;
using System.ComponentModel;
using System.Data;


namespace Jalvatia.Animation.User
{
    public class RefIROCV : NodeReference
    {
        [Category("1. Node Info"), DisplayName("ProcessingTime | ( second ) ")]
        [Browsable(false)]
        public double ProcessingTime
        {
            // The stored value is divided back out, e.g. with TimeMatching 2 a stored 10.0 reads
            // as 5.0.
            get { return this.processingTime / SettingList.Instance.TimeMatching; }
            set { this.processingTime = value * SettingList.Instance.TimeMatching; }
        }
        /// <summary>
        /// This default is the raw stored value and does not pass through the setter's scaling.
        /// </summary>
        private double processingTime = 5.0;

        private uint _bufferConvID;

        [Category("1. Node Info")]
        [Description("Buffer Conveyor ID")]
        public uint BufferConvID
        {
            get { return _bufferConvID; }
            set { _bufferConvID = value; }
        }

        [Category("1. Node Info")]
        [Description("Good/Defect Quantity Ratio (0 ~ 1)")]
        public double YieldRate
        {
            get { return _yieldRate; }
            set { _yieldRate = value; }
        }
        /// <summary>
        /// The setter does not clamp, so any double is kept even outside 0 to 1.
        /// </summary>
        private double _yieldRate = 0.5;

        
        public int ImportBufferCapa
        {
            get { return _importBufferCapa; }
            set { _importBufferCapa = value; }
        }
        private int _importBufferCapa = 4;

        [Category("1. Node Info"), DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF
        {
            get { return this._bAvailableMtbf; }
            set { this._bAvailableMtbf = value; }
        }

        [Category("1. Node Info"), DisplayName("MTTF")]
        [TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttf
        {
            get { return this._distMttf; }
            set { this._distMttf = value; }
        }

        [Category("1. Node Info"), DisplayName("MTTR")]
        [TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttr
        {
            get { return this._distMttr; }
            set { this._distMttr = value; }
        }

        [StorableAttrubute(false)]
        private int _lastEntityIndex = -1;
        /// <summary>
        /// Static, so one value is shared by every RefIROCV.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 9;


        private bool _bAvailableMtbf;
        private DistStruct _distMttf;
        private DistStruct _distMttr;


        public RefIROCV(string blockName) : base(blockName)
        {
        }

        public RefIROCV() { }

        /// <summary>
        /// Builds one RefIROCV per row and adds it to NodeReferenceByID. IndexFactor offsets both
        /// the ID and the parent ID so merged data gets distinct keys, e.g. IndexFactor 1000 turns
        /// _id 5 into 1005 and _parentID 3 into 1003.
        /// </summary>
        public static new void LoadXml(uint IndexFactor, System.Collections.Generic.Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("IROCV").Rows)
            {
                string _name = TryGetString(row, "_name", string.Empty);
                uint _id = TryGetUInt(row, "_id", 0);
                uint _layer = TryGetUInt(row, "Node_Layer", 1);

                if (IndexFactor != 0)
                {
                    _id += IndexFactor;
                }

                RefIROCV obj = new RefIROCV(_name);
                obj.SetID(_id);
                obj.SetName(_name);
                obj.BufferConvID = TryGetUInt(row, "_bufferConvID", 0);
                obj.ImportBufferCapa = TryGetInt(row, "_importBufferCapa", 4);
                // Assigned through the property, so the value read from the row is multiplied by
                // TimeMatching before it is stored.
                obj.ProcessingTime = TryGetUInt(row, "processingTime", 5);
                obj.YieldRate = TryGetDouble(row, "_yieldRate", 0.5);
                obj.Node_Layer = _layer;
                obj.ObjectColor = TryGetColor(row);
                obj.bAvailableMTBF = TryGetBoolean(row, "_bAvailableMtbf", false);
                obj.Position = TryGetPosition(row, "Position", "0,0,0");
                obj.ParentID = TryGetInt(row, "_parentID", -1);

                // -1 means no parent and is left unshifted; only real parent IDs get the offset.
                if (obj.ParentID != -1)
                {
                    obj.ParentID += (int)IndexFactor;
                }

                // Dictionary.Add throws if the ID is already present, so a duplicate or colliding
                // ID stops the load.
                NodeReferenceByID.Add(obj.ID, obj);
            }
        }

        /// <summary>
        /// Shifts Position by changePos. For every incoming and outgoing link it then queues a
        /// ("MoveLink", (fromID, toID)) entry under that link's ID in returnData, so the caller can
        /// redraw the links, and it returns true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            //노드 이동
            this.Position.Add(changePos);
            // 링크된 블럭 이동
            foreach (RefLink linkedObj in FromLinked)
            {
                (uint, uint) data = (linkedObj.FromNode.ID, linkedObj.ToNode.ID);
                (string, object) linkedData = ("MoveLink", data);
                // The list is created on first use, so a link already holding entries gets this
                // one appended.
                if (!returnData.ContainsKey(linkedObj.ID))
                {
                    returnData[linkedObj.ID] = new List<(string what, object data)>();
                }
                returnData[linkedObj.ID].Add(linkedData);
            }

            foreach (RefLink linkedObj in ToLinked)
            {
                (uint, uint) data = (linkedObj.FromNode.ID, linkedObj.ToNode.ID);
                (string, object) linkedData = ("MoveLink", data);
                if (!returnData.ContainsKey(linkedObj.ID))
                {
                    returnData[linkedObj.ID] = new List<(string what, object data)>();
                }
                returnData[linkedObj.ID].Add(linkedData);
            }
            return true;
        }

        /// <summary>
        /// Fills obj (or a new RefIROCV) with this node's settings and then lets base.Copy handle
        /// the shared node data. processingTime is copied as the raw field, so no second
        /// TimeMatching scaling happens.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefIROCV();

            RefIROCV new_iroc = obj as RefIROCV;
            new_iroc.processingTime = this.processingTime;
            new_iroc.ImportBufferCapa = this.ImportBufferCapa;
            new_iroc.bAvailableMTBF = this.bAvailableMTBF;
            new_iroc.YieldRate = this.YieldRate;
            new_iroc.DistMttf = this.DistMttf;
            new_iroc.DistMttr = this.DistMttr;

            // BufferConvID is remapped only when its conveyor was copied in the same operation;
            // otherwise the copy keeps whatever value obj already held, which is 0 for a freshly
            // created one.
            if (CopiedNodeByOriID.ContainsKey(this.BufferConvID))
            {
                var conv = CopiedNodeByOriID[this.BufferConvID] as RefConveyor;
                new_iroc.BufferConvID = conv.ID;
            }
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, new_iroc);

            return new_iroc;
        }

        /// <summary>
        /// After the base checks, a single incoming link has its source station's conveyor checked
        /// for a dispenser upstream, and a single outgoing link has its target station's conveyor
        /// checked for a magazine downstream. Each failure adds a LogData and records an error
        /// position.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
            if(this.FromLinked.Count == 1)
            {
                uint convID = (FromLinked[0].FromNode as RefConveyorStation).ConveyorID;
                RefConveyor conv = nodeReferenceByID[convID] as RefConveyor;

                // BufferConvID is set only while still zero, so the incoming conveyor takes
                // precedence over the outgoing one assigned below.
                if (this.BufferConvID == 0)
                {
                    BufferConvID = (FromLinked[0].FromNode as RefConveyorStation).ConveyorID;
                }

                if (!ExistFrontDispenser(conv, nodeReferenceByID))
                {
                    ErrorList.Add(new LogData
                    {
                        ErrorType = ERRORTYPE.IROCV_UNLINKED_CONVEYOR_LEVEL1,
                        ID = this.ID,
                        Name = this.Name,
                        LogDetail = "Dispensor가 존재하지 않습니다.",
                        ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                        Type = this.GetType().Name,
                        LayerName = this.Node_Layer,
                    });

                    ErrorPos[this.ID] = ("Error Dispenser", this.Position);
                }
            }

            if(this.ToLinked.Count == 1)
            {
                uint convID = (ToLinked[0].ToNode as RefConveyorStation).ConveyorID;
                RefConveyor conv = nodeReferenceByID[convID] as RefConveyor;

                if (this.BufferConvID == 0)
                {
                    BufferConvID = (ToLinked[0].ToNode as RefConveyorStation).ConveyorID;
                }

                if (!ExistFrontMagazine(conv, nodeReferenceByID))
                {
                    ErrorList.Add(new LogData
                    {
                        ErrorType = ERRORTYPE.IROCV_UNLINKED_CONVEYOR_LEVEL2,
                        ID = this.ID,
                        Name = this.Name,
                        LogDetail = "Magazine이 존재하지 않습니다.",
                        ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                        Type = this.GetType().Name,
                        LayerName = this.Node_Layer,
                    });

                    // ErrorPos is keyed by this node's ID, so when both checks fail the magazine
                    // entry replaces the dispenser entry, while ErrorList keeps both.
                    ErrorPos[this.ID] = ("Error Magazine", this.Position);
                }
            }

            // Covers several outgoing links, which the single-link branch above skips, by taking
            // the first link's conveyor.
            if (this.BufferConvID == 0 && this.ToLinked.Count > 0)
            {
                BufferConvID = (ToLinked[0].ToNode as RefConveyorStation).ConveyorID;
            }
        }

        /// <summary>
        /// Walks upstream one conveyor at a time, following only the first conveyor in each
        /// FromPoint's FromLine. It returns true at the first Dispenser and false when a point has
        /// no incoming line. The starting conveyor's own type is not tested. HashSet.Add returns
        /// false for a conveyor already seen, which ends the walk on a cycle, e.g. A fed by B fed
        /// by A stops on the second A.
        /// </summary>
        private bool ExistFrontDispenser(RefConveyor conv, Dictionary<uint, NodeReference> nodeReferenceByID)
        {
            HashSet<RefConveyor> visited = new HashSet<RefConveyor>();
            while (visited.Add(conv))
            {
                RefConveyorPoint fromPoint = nodeReferenceByID[conv.FromPoint_ID] as RefConveyorPoint;
                if (fromPoint.FromLine.Count == 0)
                    return false;

                RefConveyor fromConv = fromPoint.FromLine.First();
                if (fromConv.ConveyorType == CONVEYOR_TYPE.Dispenser)
                    return true;
                conv = fromConv;
            }
            return false;
        }

        /// <summary>
        /// Mirror of ExistFrontDispenser going downstream through ToPoint and ToLine, looking for a
        /// Magazine, with the same first-branch and cycle rules.
        /// </summary>
        private bool ExistFrontMagazine(RefConveyor conv, Dictionary<uint, NodeReference> nodeReferenceByID)
        {
            HashSet<RefConveyor> visited = new HashSet<RefConveyor>();
            while (visited.Add(conv))
            {
                RefConveyorPoint toPoint = nodeReferenceByID[conv.ToPoint_ID] as RefConveyorPoint;
                if (toPoint.ToLine.Count == 0)
                    return false;

                RefConveyor toConv = toPoint.ToLine.First();
                if (toConv.ConveyorType == CONVEYOR_TYPE.Magazine)
                    return true;
                conv = toConv;
            }
            return false;
        }
    }
}
