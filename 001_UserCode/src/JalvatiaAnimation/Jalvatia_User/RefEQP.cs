/*
 * Loads process-equipment nodes from XML tables, holds their geometry, capacities and flow
 * settings, and copies or moves them. RefEQP.LoadXml walks a fixed list of table names, falling
 * back to older table names when a table has no rows, then reads the generic "EQP" table. Every
 * row goes through LoadEqpXml, which fills a new node in place. Move shifts the node and queues a
 * "MoveLink" entry for each attached link, and Copy copies this class's fields before calling the
 * base Copy. RefEqp2DMaking reads its own table with direct conversions and takes width and height
 * from a rectangle.
 */
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using THREE;
using Jalvatia.Animation.LogicModel;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public class RefEQP : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 9;

        /// <summary>
        /// Stored multiplied by SettingList.Instance.TimeMatching; ProcessingTime divides on read.
        /// </summary>
        double processingTime = 5;
        uint _importCapa = 4;
        uint _exportCapa = 4;
        uint _processingCapa = 20;
        bool _bAvailableMtbf = false;
        DistStruct _distMttf;
        DistStruct _distMttr;

        /// <summary>
        /// Stored in internal units; Width, Height and Depth scale by UnitMaching on every get and
        /// set.
        /// </summary>
        double _width, _height, _depth;

        public RefEQP(string blockName) : base(blockName)
        {
            ParentID = -1;
        }
        public RefEQP(uint id) : base(id) { }
        public RefEQP() : base() { }
        public RefEQP(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }
        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate X"), Description("Rotation value of Obj.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateX { get { return Rotation.X; } set { Rotation.X = value; } }

        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate Y"), Description("Rotation value of Obj.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateY { get { return Rotation.Y; } set { Rotation.Y = value; } }

        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate Z"), Description("Rotation value of Obj.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateZ { get { return Rotation.Z; } set { Rotation.Z = value; } }

        [Category("0. Obj Info")]
        [DisplayName("9.Width | ( millimeter )")]
        [Description("Width")]
        [UnitVariable(true)]
        public double Width { get { return _width / SettingList.Instance.UnitMaching; } set { _width = value * SettingList.Instance.UnitMaching; } }

        [Category("0. Obj Info")]
        [DisplayName("8.Height | ( millimeter )")]
        [Description("Height")]
        [UnitVariable(true)]
        public double Height { get { return _height / SettingList.Instance.UnitMaching; } set { _height = value * SettingList.Instance.UnitMaching; } }

        [Category("0. Obj Info")]
        [DisplayName("7.Depth | ( millimeter )")]
        [Description("Height from floor")]
        [UnitVariable(true)]
        public double Depth { get { return _depth / SettingList.Instance.UnitMaching; } set { _depth = value * SettingList.Instance.UnitMaching; } }

        bool _exportPartIsEmpty = false;
        [Category("1. Node Info"), Description("Return empty part when exporting"), Browsable(true)]
        public bool ExportPartIsEmpty { get { return _exportPartIsEmpty; } set { _exportPartIsEmpty = value; } }
        /// <summary>
        /// Hidden from the property grid by Browsable(false), but still loaded from XML and copied.
        /// </summary>
        [Category("1. Node Info"), Description("ImportCapa"), Browsable(false)]
        public uint ImportCapa
        {
            get { return _importCapa; }
            set { _importCapa = value; }
        }
        [Category("1. Node Info"), Description("ExportCapa")]
        public uint ExportCapa
        {
            get { return _exportCapa; }
            set { _exportCapa = value; }
        }
        [Category("1. Node Info"), Description("Processing Capa")]
        public uint ProcessingCapa
        {
            get { return _processingCapa; }
            set { _processingCapa = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("ProcessingTime | ( second ) "), Browsable(false)]
        public double ProcessingTime { get { return processingTime / SettingList.Instance.TimeMatching; } set { processingTime = value * SettingList.Instance.TimeMatching; } }

        [Category("1. Node Info")]
        [DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF
        {
            get
            {
                return _bAvailableMtbf;
            }
            set
            {
                _bAvailableMtbf = value;
            }
        }


        /// <summary>
        /// Shown read-only in the property grid and expanded as a nested object; LoadEqpXml does
        /// not set it, so it is only filled through the setter or by Copy.
        /// </summary>
        [Category("1. Node Info")]
        [DisplayName("MTTF"), TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttf
        {
            get
            {
                return _distMttf;
            }
            set
            {
                _distMttf = value;
            }
        }

        [Category("1. Node Info")]
        [DisplayName("MTTR"), TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttr
        {
            get
            {
                return _distMttr;
            }
            set
            {
                _distMttr = value;
            }
        }
        uint _inViaConvID;
        [Category("1. Node Info")]
        [DisplayName("InVia Conv. ID"), Description("Conveyor ID for part import")]
        public uint InViaConvID { get { return _inViaConvID; } set { _inViaConvID = value; } }
        uint _outViaConvID;
        [Category("1. Node Info"), Description("Conveyor ID for part export")]
        [DisplayName("OutVia Conv. ID"), Browsable(true)]
        public uint OutViaConvID { get { return _outViaConvID; } set { _outViaConvID = value; } }


        bool _ispush;
        [Category("1. Node Info"), Browsable(true)]
        [DisplayName("IsPush")]
        public bool IsPush { get { return _ispush; } set { _ispush = value; } }

        bool _isDeleteOnComplete;
        [Category("1. Node Info"), Description("Delete part on import")]
        [DisplayName("IsDeleteOnComplete")]
        public bool IsDeleteOnComplete { get { return _isDeleteOnComplete; } set { _isDeleteOnComplete = value; } }

        /// <summary>
        /// Kept as the enum name string; the getter parses it with Enum.Parse on every read.
        /// </summary>
        string _checkPartQuantity = PartQuantityOptions.Empty.ToString();
        [Category("1. Node Info")]
        [Description("CheckPartQuantity")]
        public PartQuantityOptions CheckPartQuantity { get { return (PartQuantityOptions)Enum.Parse(typeof(PartQuantityOptions), _checkPartQuantity); } set { _checkPartQuantity = value.ToString(); } }

        /// <summary>
        /// Reads every equipment table into RefEQP nodes, registers each in NodeReferenceByID and
        /// also returns them in a list.
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            List<NodeReference> returnData = new List<NodeReference>();

            List<string> dataList = new List<string>();

            // Tables are read in this order, then the generic "EQP" table last.
            dataList.Add("DryEQP");//Dry
            dataList.Add("PackagingEQP");//Packaging
            dataList.Add("WashingEQP");//Washing
            dataList.Add("TapingEQP");//Tapping
            dataList.Add("CapaCityEQP");//CapaCity
            dataList.Add("NotchingEQP");//Notching

            foreach (string eqpType in dataList)
            {
                DataTable dt = XmlDB.Instance.GetDataTablebyNodeName(eqpType);
                // When a table has no rows, an older name is tried: "TapingEQP" becomes "Tapping",
                // and the others drop "EQP", so "DryEQP" becomes "Dry" and "CapaCityEQP" becomes
                // "CapaCity".
                if (dt.Rows.Count == 0) // For old version TapingEQP => Tapping
                {
                    if (eqpType == "TapingEQP")
                    {
                        dt = XmlDB.Instance.GetDataTablebyNodeName("Tapping");
                    }
                    else
                    {
                        dt = XmlDB.Instance.GetDataTablebyNodeName(eqpType.Replace("EQP", ""));
                    }
                }
                // Skips a type that has no rows under either name.
                if (dt.Rows.Count == 0)
                    continue;

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string name = TryGetString(dr, "_name", string.Empty);
                        uint qID = TryGetUInt(dr, "_id", 0); // 파일에서 읽는 ID
                        // The name is passed as the block name here; SetName below sets it again
                        // after loading.
                        RefEQP refE = new RefEQP(name);
                        // LoadEqpXml fills and returns the same instance, including the offset ID
                        // used as the map key.
                        refE = LoadEqpXml(IndexFactor, refE, qID, dr, dt);
                        refE.SetName(name);
                        // A duplicate ID makes Add throw; the catch logs it and the node is left
                        // out of both the map and the returned list.
                        NodeReferenceByID.Add(refE.ID, refE);
                        returnData.Add(refE);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorLogger.SaveLog(ex);
                    }
                }
            }



            // The generic "EQP" table is read after the typed tables and is the only one checked
            // for null.
            DataTable dtEQPs = XmlDB.Instance.GetDataTablebyNodeName("EQP");
            if (dtEQPs == null) return returnData;

            foreach (DataRow rEntity in dtEQPs.Rows)
            {
                try
                {
                    string name = TryGetString(rEntity, "_name", string.Empty);
                    uint qID = TryGetUInt(rEntity, "_id", 0);

                    RefEQP refEQP = new RefEQP(name);
                    refEQP = LoadEqpXml(IndexFactor, refEQP, qID, rEntity, dtEQPs);
                    refEQP.SetName(name);
                    NodeReferenceByID.Add(refEQP.ID, refEQP);
                    returnData.Add(refEQP);


                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }
            return returnData;
        }
        /// <summary>
        /// Shifts this node by changePos and tells each attached link to follow; returnValues is
        /// left untouched and the result is always true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            Position.Add(changePos);

            // Each link gets a ("MoveLink", (fromID, toID)) entry under its own ID; the list for
            // that ID is created on first use.
            foreach (RefLink linked in FromLinked)
            {
                object val = (linked.FromNode.ID, linked.ToNode.ID);
                (string, object) returnString = ("MoveLink", val);

                if (!returnData.ContainsKey(linked.ID))
                    returnData[linked.ID] = new List<(string, object)>();

                returnData[linked.ID].Add(returnString);
            }

            // A link found in both FromLinked and ToLinked gets two entries.
            foreach (RefLink linked in ToLinked)
            {
                object val = (linked.FromNode.ID, linked.ToNode.ID);
                (string, object) returnString = ("MoveLink", val);

                if (!returnData.ContainsKey(linked.ID))
                    returnData[linked.ID] = new List<(string, object)>();

                returnData[linked.ID].Add(returnString);
            }


            return true;
        }

        /// <summary>
        /// Fills eqpSample from one row and returns it; missing columns fall back to the defaults
        /// passed to each TryGet call.
        /// </summary>
        public static RefEQP LoadEqpXml(uint IndexFactor, RefEQP eqpSample, uint ID, DataRow reader, DataTable dt)
        {
            try
            {
                uint Node_Layer = TryGetUInt(reader, "Node_Layer", 1);
                string _checkPartQuantity = TryGetString(reader, "_checkPartQuantity", PartQuantityOptions.Empty.ToString());
                // The file ID is shifted by IndexFactor; SetID applies it further down.
                if (IndexFactor != 0)
                {
                    ID = ID + IndexFactor;
                }
                Vector3 p1 = TryGetPosition(reader, "_p1", "0,0,0");
                Vector3 p2 = TryGetPosition(reader, "_p2", "0,0,0");
                UtillFunction.CreateRectangle(p1, p2);


                // The 10000 defaults are in display units and go through the scaling setters.
                eqpSample.Width = TryGetDouble(reader, "_width", 10000);
                eqpSample.Height = TryGetDouble(reader, "_height", 10000);
                eqpSample.Depth = TryGetDouble(reader, "_depth", 10000);
                // Read as an integer number of seconds, default 1, then scaled by the
                // ProcessingTime setter.
                eqpSample.ProcessingTime = TryGetInt(reader, "processingTime", 1);
                eqpSample.Position = TryGetPosition(reader, "Position", "0,0,0");

                
                eqpSample.IsDeleteOnComplete = TryGetBoolean(reader, "_isDeleteOnComplete", false);

                eqpSample.Node_Layer = Node_Layer;
                // The processing capacity default here is 4, not the field's initial 20.
                eqpSample.ProcessingCapa = TryGetUInt(reader, "_processingCapa", 4);
                eqpSample.ImportCapa = TryGetUInt(reader, "_importCapa", 4);
                eqpSample.ExportCapa = TryGetUInt(reader, "_exportCapa", 4);

                eqpSample.bAvailableMTBF = TryGetBoolean(reader, "_bAvailableMtbf", false);
                // Enum.Parse throws when the stored text is not a PartQuantityOptions name; the
                // rethrow below passes that to the caller, which logs it and skips the row.
                eqpSample.CheckPartQuantity = (PartQuantityOptions)Enum.Parse(typeof(PartQuantityOptions), _checkPartQuantity);
                eqpSample.CurrentRotateX = (float)TryGetDouble(reader, "CurrentRotateX", 0);
                eqpSample.CurrentRotateY = (float)TryGetDouble(reader, "CurrentRotateY", 0);
                eqpSample.CurrentRotateZ = (float)TryGetDouble(reader, "CurrentRotateZ", 0);
                eqpSample.ObjectColor = TryGetColor(reader);
                eqpSample.ModelFilePath = TryGetString(reader, "modelFilePath", "");
                // Sets the offset ID computed above; callers use refE.ID as the map key after
                // this.
                eqpSample.SetID(ID);
                eqpSample.InViaConvID = TryGetUInt(reader, "_inViaConvID", 0);
                eqpSample.OutViaConvID = TryGetUInt(reader, "_outViaConvID", 0);
                eqpSample.IsPush = TryGetBoolean(reader, "_ispush", false);

                // PackagingEQP 제외 FALSE
                eqpSample.ExportPartIsEmpty = dt.TableName == "PackagingEQP" ? TryGetBoolean(reader, "_exportPartIsEmpty", true) : TryGetBoolean(reader, "_exportPartIsEmpty", false);

                return eqpSample;
            }
            catch (Exception)
            {
                // throw; rethrows the same exception with its stack trace, so error handling stays
                // with the caller.
                throw;
            }
        }

        /// <summary>
        /// Creates a RefEQP when obj is null, copies this class's fields onto it, then lets the
        /// base Copy handle the shared node state using pos and layerName.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefEQP();
            }
            RefEQP clone = obj as RefEQP;
            // Scaled values go through getter then setter, so the stored internal value is
            // reproduced exactly.
            clone.ProcessingTime = this.ProcessingTime;
            clone.ImportCapa = this.ImportCapa;
            clone.ExportCapa = this.ExportCapa;
            clone.ProcessingCapa = this.ProcessingCapa;
            clone.bAvailableMTBF = this.bAvailableMTBF;
            clone.DistMttf = this.DistMttf;
            clone.DistMttr = this.DistMttr;
            // The enum round-trips through its string form, so the clone stores the same name.
            clone.CheckPartQuantity = this.CheckPartQuantity;
            clone.Width = this.Width;
            clone.Height = this.Height;
            clone.Depth = this.Depth;
            clone.ExportPartIsEmpty = this.ExportPartIsEmpty;
            clone.IsPush = this.IsPush;
            clone.IsDeleteOnComplete = this.IsDeleteOnComplete;
            clone.InViaConvID = this.InViaConvID;
            clone.OutViaConvID = this.OutViaConvID;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, clone);
            return clone;
        }
    }


    /// <summary>
    /// Equipment node for the "Eqp2DMaking" table, tagged with GroupIdx.Eqp2DMaking; Width and
    /// Height are plain ints with no unit scaling.
    /// </summary>
    public class RefEqp2DMaking : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 9;

        double processingTime = 5;
        uint _importCapa = 4;
        uint _exportCapa = 4;
        uint _processingCapa = 20;
        bool _bAvailableMtbf = false;
        DistStruct _distMttf;
        DistStruct _distMttr;
        [StorableAttrubute(false)]
        Vector3 p1;
        /// <summary>
        /// Whole-number sizes taken from the rectangle built in LoadXml; shown read-only in the
        /// property grid.
        /// </summary>
        int _width;
        int _height;

        [ReadOnly(true)]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }
        [ReadOnly(true)]
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public RefEqp2DMaking() : base()
        {
            ParentID = -1;
            // Both constructors set the group tag, so clones made through Copy carry it too.
            EQP_TYPE = GroupIdx.Eqp2DMaking;
        }
        public RefEqp2DMaking(uint id, string name) : base(id, name)
        {
            ParentID = -1;
            EQP_TYPE = GroupIdx.Eqp2DMaking;
        }
        [Category("1. Node Info"), Description("ImportCapa")]
        public uint ImportCapa
        {
            get { return _importCapa; }
            set { _importCapa = value; }
        }
        [Category("1. Node Info"), Description("ExportCapa")]
        public uint ExportCapa
        {
            get { return _exportCapa; }
            set { _exportCapa = value; }
        }
        [Category("1. Node Info"), Description("프로세싱 Capa")]
        public uint ProcessingCapa
        {
            get { return _processingCapa; }
            set { _processingCapa = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("ProcessingTime | ( second ) ")]
        public double ProcessingTime { get { return processingTime / SettingList.Instance.TimeMatching; } set { processingTime = value * SettingList.Instance.TimeMatching; } }

        [Category("1. Node Info")]
        [DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF
        {
            get
            {
                return _bAvailableMtbf;
            }
            set
            {
                _bAvailableMtbf = value;
            }
        }


        [Category("1. Node Info")]
        [DisplayName("MTTF"), TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttf
        {
            get
            {
                return _distMttf;
            }
            set
            {
                _distMttf = value;
            }
        }

        [Category("1. Node Info")]
        [DisplayName("MTTR"), TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttr
        {
            get
            {
                return _distMttr;
            }
            set
            {
                _distMttr = value;
            }
        }

        /// <summary>
        /// Reads each "Eqp2DMaking" row with direct Convert calls, so a missing or malformed value
        /// throws; the empty catch then skips the row and records nothing.
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            List<NodeReference> returnData = new List<NodeReference>();
            DataTable dtEQPs = XmlDB.Instance.GetDataTablebyNodeName("Eqp2DMaking");
            if (dtEQPs == null) return returnData;

            foreach (DataRow rEntity in dtEQPs.Rows)
            {
                try
                {
                    string name = rEntity["_name"].ToString();
                    uint qID = Convert.ToUInt32(rEntity["_id"]);
                    // The processingTime column is read as an int and later passed through the
                    // scaling ProcessingTime setter.
                    int processingID = Convert.ToInt32(rEntity["processingTime"]);
                    uint Node_Layer = TryGetUInt(rEntity, "Node_Layer", 1);
                    // Position must be "x,y,z" with integer parts; only X and Y are used, as Z
                    // comes from the layer below.
                    string[] xyz = Convert.ToString(rEntity["Position"]).Split(',');
                    int X = Convert.ToInt32(xyz[0]);
                    int Y = Convert.ToInt32(xyz[1]);
                    int Z = Convert.ToInt32(xyz[2]);
                    uint ICAPA = Convert.ToUInt32(rEntity["_importCapa"]);
                    uint ECAPA = Convert.ToUInt32(rEntity["_exportCapa"]);
                    uint PCAPA = Convert.ToUInt32(rEntity["_processingCapa"]);

                    if (IndexFactor != 0)
                    {
                        qID = qID + IndexFactor;
                    }

                    Rectangle rect;
                    RefEqp2DMaking refEqp;

                    // When the row has a _p1 column, the size comes from the rectangle built from
                    // _p1 and _p2, which must both be integer "x,y,z" strings.
                    if (rEntity.Table.Columns.Contains("_p1"))
                    {
                        string[] p1 = rEntity["_p1"].ToString().Split(',');
                        int p1x = Convert.ToInt32(p1[0]), p1y = Convert.ToInt32(p1[1]), p1z = Convert.ToInt32(p1[2]);

                        string[] p2 = rEntity["_p2"].ToString().Split(',');
                        int p2x = Convert.ToInt32(p2[0]), p2y = Convert.ToInt32(p2[1]), p2z = Convert.ToInt32(p2[2]);



                        rect = UtillFunction.CreateRectangle(new Vector3(p1x, p1y, p1z), new Vector3(p2x, p2y, p2z));


                    }
                    else
                    {
                        int width = Convert.ToInt32(rEntity["_width"]), height = Convert.ToInt32(rEntity["_height"]);

                        // Without _p1, a rectangle at the origin carries the _width and _height
                        // columns, so a row with _width 300 and _height 200 gets Width 300 and
                        // Height 200.
                        rect = new Rectangle(0, 0, width, height);
                    }

                    refEqp = new RefEqp2DMaking(qID,name);
                    // Set only when the column exists; Convert.ToBoolean accepts "True" or "False"
                    // in any case and throws on other text.
                    if(rEntity.Table.Columns.Contains("_bAvailableMtbf"))
                        refEqp.bAvailableMTBF = Convert.ToBoolean(rEntity["_bAvailableMtbf"].ToString());

                    refEqp.Width = rect.Width;
                    refEqp.Height = rect.Height;

                    refEqp.ProcessingTime = processingID;
                    // Layer sets the height: layer 1 gives Z 0 and layer 3 gives Z 20000.
                    refEqp.Translate(X, Y, (Node_Layer - 1) * 10000);
                    refEqp.Node_Layer = Node_Layer;
                    refEqp.ProcessingCapa = PCAPA;
                    refEqp.ImportCapa = ICAPA;
                    refEqp.ExportCapa = ECAPA;
                    NodeReferenceByID.Add(refEqp.ID, refEqp);
                    returnData.Add(refEqp);

                }
                catch (Exception)
                {

                }
            }
            return returnData;
        }
        /// <summary>
        /// Creates a RefEqp2DMaking when obj is null, copies the fields declared in this class,
        /// then calls the base Copy.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
             Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefEqp2DMaking();
            }
            RefEqp2DMaking clone = obj as RefEqp2DMaking;
            clone.ProcessingTime = this.ProcessingTime;
            clone.ImportCapa = this.ImportCapa;
            clone.ExportCapa = this.ExportCapa;
            clone.ProcessingCapa = this.ProcessingCapa;
            clone.bAvailableMTBF = this.bAvailableMTBF;
            clone.DistMttf = this.DistMttf;
            clone.DistMttr = this.DistMttr;
            clone.p1 = this.p1;
            clone.Width = this.Width;
            clone.Height = this.Height;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, clone);
            return clone;
        }


    }
}
