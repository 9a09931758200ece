/*
 * Holds one diverter node: its type, enter, leave and angle speeds, a wait flag, comma-separated
 * lists of good and error node IDs, and link names paired with matching names. LoadXml builds one
 * node from each row under the XML "Diverter" node and adds it to the caller's ID map. The list
 * getters and setters convert between the ID strings and ID lists. RemoveMatchName drops link
 * pairs by matching name, and Copy puts the editable settings onto another diverter.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// RefDiverter: 분기기. 나가는 링크를 Good / Error 노드로 나눈다.
    /// </summary>
    public class RefDiverter : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 5;

        protected double _enterVelocityMM_Sec = 200;
        protected double _leaveVelocityMM_Sec = 200;
        protected double _anglerVelocity_Sec = 90;
        protected bool _isWait = true;
        protected int _diverterType;
        /// <summary>
        /// These hold node IDs as comma-separated text, e.g. "3,7", read and written through the
        /// List Get/Set methods and LoadXml.
        /// </summary>
        protected string _goodNodeIDs = string.Empty;
        protected string _errorNodeIDs = string.Empty;
        /// <summary>
        /// _linkName and _MachingName are parallel lists: entry i of one pairs with entry i of the
        /// other, which RemoveMatchName relies on.
        /// </summary>
        protected string _linkName = string.Empty;
        protected string _MachingName = string.Empty;

        [Category("1. Node Info"), DisplayName("1.DiverterType")]
        public DIVERTER_TYPE DiverterType { get => (DIVERTER_TYPE)_diverterType; set => _diverterType = (int)value; }

        [Category("1. Node Info"), DisplayName("2.EnterSpeed | mm/s")]
        public double EnterSpeed_sec { get => _enterVelocityMM_Sec; set => _enterVelocityMM_Sec = value; }

        [Category("1. Node Info"), DisplayName("3.LeaveSpeed | mm/s")]
        public double LeaveSpeed_sec { get => _leaveVelocityMM_Sec; set => _leaveVelocityMM_Sec = value; }

        [Category("1. Node Info"), DisplayName("4.AngleSpeed | degree/s")]
        public double AnglerSpeed_sec { get => _anglerVelocity_Sec; set => _anglerVelocity_Sec = value; }

        [Category("1. Node Info"), DisplayName("5.IsWait")]
        public bool IsWait { get => _isWait; set => _isWait = value; }

        public RefDiverter()
        {
            // -1 means no parent; LoadXml replaces it only when a row has a _parentID other than
            // -1.
            ParentID = -1;
        }

        public RefDiverter(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public List<uint> GoodListGet()
        {
            return ToIDs(_goodNodeIDs);
        }

        public void GoodListSet(List<uint> ids)
        {
            // An empty list joins to an empty string, which ToIDs turns back into an empty list,
            // so Set then Get round-trips.
            _goodNodeIDs = string.Join(",", ids);
        }

        public List<uint> ErrorListGet()
        {
            return ToIDs(_errorNodeIDs);
        }

        public void ErrorListSet(List<uint> ids)
        {
            _errorNodeIDs = string.Join(",", ids);
        }

        private static List<uint> ToIDs(string ids)
        {
            // Splits on commas and drops empty pieces: "" gives an empty list and "3,,7" gives 3
            // and 7. A piece that is not a uint makes uint.Parse throw.
            return ids.Split(',').Where(id => id != string.Empty).Select(uint.Parse).ToList();
        }

        /// <summary>
        /// partName 과 맞춘 링크 이름을 지운다.
        /// </summary>
        public void RemoveMatchName(string partName)
        {
            List<string> linkNames = _linkName.Split(',').ToList();
            List<string> machNames = _MachingName.Split(',').ToList();

            // Nothing changes when there are no links or when the two lists differ in length,
            // since the indexes would not pair up.
            if (_linkName == string.Empty || linkNames.Count != machNames.Count)
                return;

            // Walks backwards so RemoveAt does not shift entries not yet visited. Example: links
            // "L1,L2,L3" with matching names "A,B,A" and partName "A" leave "L2" and "B".
            for (int i = machNames.Count - 1; i >= 0; i--)
            {
                if (machNames[i] == partName)
                {
                    linkNames.RemoveAt(i);
                    machNames.RemoveAt(i);
                }
            }

            _linkName = string.Join(",", linkNames);
            _MachingName = string.Join(",", machNames);
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // When the model has no Diverter node the table is empty and nothing is added.
            foreach (DataRow data in XmlDB.Instance.GetDataTablebyNodeName("Diverter").Rows)
            {
                // Each row is loaded on its own. Any exception, such as a duplicate ID in
                // NodeReferenceByID.Add, is written to the console and only that row is skipped.
                try
                {
                    var node = new RefDiverter(TryGetString(data, "_name", string.Empty));
                    // IndexFactor offsets every loaded ID: _id 4 with IndexFactor 1000 becomes
                    // 1004, and a _parentID of 2 becomes 1002 below, so parent links point into
                    // the same offset range.
                    node.SetID(TryGetUInt(data, "_id", 0) + IndexFactor);
                    node.SetName(TryGetString(data, "_name", string.Empty));
                    node.Node_Layer = TryGetUInt(data, "Node_Layer", 1);
                    node.Position = TryGetPosition(data, "Position", "0,0,0");
                    node.ObjectColor = TryGetColor(data);
                    node.EnterSpeed_sec = TryGetDouble(data, "_enterVelocityMM_Sec", 200);
                    node.LeaveSpeed_sec = TryGetDouble(data, "_leaveVelocityMM_Sec", 200);
                    node.AnglerSpeed_sec = TryGetDouble(data, "_anglerVelocity_Sec", 90);
                    node.IsWait = TryGetBoolean(data, "_isWait", true);
                    node.DiverterType = (DIVERTER_TYPE)TryGetInt(data, "_diverterType", 0);
                    node._goodNodeIDs = TryGetString(data, "_goodNodeIDs", string.Empty);
                    node._errorNodeIDs = TryGetString(data, "_errorNodeIDs", string.Empty);
                    node._linkName = TryGetString(data, "_linkName", string.Empty);
                    node._MachingName = TryGetString(data, "_MachingName", string.Empty);

                    int parentID = TryGetInt(data, "_parentID", -1);
                    if (parentID != -1)
                        node.ParentID = parentID + (int)IndexFactor;

                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Creates a RefDiverter when obj is null, then copies the type, the three speeds and
        /// IsWait onto it. It then passes that node to base.Copy and returns its result.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefDiverter();

            RefDiverter node = obj as RefDiverter;
            node.DiverterType = DiverterType;
            node.EnterSpeed_sec = EnterSpeed_sec;
            node.LeaveSpeed_sec = LeaveSpeed_sec;
            node.AnglerSpeed_sec = AnglerSpeed_sec;
            node.IsWait = IsWait;

            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, node);
        }
    }
}
