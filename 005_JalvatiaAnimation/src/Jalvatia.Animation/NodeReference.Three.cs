/*
 * Gives each node reference an ID, an optional parent, coupled child models, a color and model and
 * animation file paths. It also defines the editor operations copy, move, delete, undo-delete,
 * select and integrity check as virtual methods for subclasses to override. These operations share
 * one ID-keyed dictionary and report their results through collections the caller passes in.
 * Static readers pull typed values out of a DataRow and fall back to a default when a column is
 * missing, DBNull or unparsable. RefLink.LoadXml uses them when it reads link rows.
 */
namespace Jalvatia.Animation
{
    using Jalvatia.Database;
    using Simulation.Engine;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using Vector3 = THREE.Vector3;

    /// <summary>
    /// NodeReference: THREE 세대 (디자이너, 사용자 노드 Ref*)
    /// 위치는 THREE.Vector3, 부모는 ParentID, 모델 파일(XmlDB)에서 LoadXml 로 읽는다.
    /// </summary>
    public partial class NodeReference
    {
        /// <summary>
        /// -1 means no parent. Copy and DeleteUndo_Connect cast it to uint before their lookups, so
        /// there -1 is looked up as 4294967295.
        /// </summary>
        [Storable(true)]
        protected int _parentID = -1;

        /// <summary>
        /// This list is not stored. Copy and DeleteUndo_Connect fill it when they attach a child to
        /// this parent.
        /// </summary>
        [Storable(false)]
        private List<NodeReference> _coupledModels = new List<NodeReference>();

        [Storable(true)]
        protected string modelFilePath = string.Empty;

        [Storable(true)]
        protected string AniFilePath = string.Empty;

        public NodeReference()
            : base(string.Empty)
        {
            // NewID returns one more than the highest ID set or issued so far, so this constructor
            // does not repeat an ID this process has already seen.
            SetID(NewID());
        }

        public NodeReference(uint id)
            : base(string.Empty)
        {
            // SetID raises the shared counter when id is higher, so IDs read from a file are not
            // handed out again by NewID.
            SetID(id);
        }

        public NodeReference(uint id, string name)
            : base(string.Empty)
        {
            SetID(id);
            SetName(name);
        }

        [Browsable(false)]
        public int ParentID
        {
            get { return _parentID; }
            set { _parentID = value; }
        }

        [Browsable(false)]
        public THREE.Euler Rotation { get; set; } = new THREE.Euler();

        [Browsable(false)]
        public List<Vector3> UpPoints { get; set; } = new List<Vector3>();

        [Browsable(false)]
        public GroupIdx EQP_TYPE { get; set; }

        [Browsable(false)]
        public List<NodeReference> CoupledModels
        {
            get { return _coupledModels; }
            set { _coupledModels = value; }
        }

        [Browsable(false)]
        [Storable(true)]
        public Color ObjectColor { get; set; } = Color.FromArgb(0xffffff);

        /// <summary>
        /// Only a leading "Ref" is stripped, ignoring case; for example, RefLink gives "Link".
        /// </summary>
        [Browsable(false)]
        public string RefNodeType => RefTypeDefine.GetObjName(GetType());

        public string ModelFilePath
        {
            get { return modelFilePath; }
            set { modelFilePath = value; }
        }

        public string AnimationFilePath
        {
            get { return AniFilePath; }
            set { AniFilePath = value; }
        }

        public string GetParentNodeName(Dictionary<uint, NodeReference> nodeReferenceByID)
        {
            // With no parent, or with a parent ID that is absent from the dictionary, the result
            // is an empty string.
            if (_parentID != -1 && nodeReferenceByID.TryGetValue((uint)_parentID, out NodeReference parent))
                return parent.Name;

            return string.Empty;
        }

        /// <summary>
        /// 같은 타입 노드 이름 (타입명 + 번호) 중 다음 번호
        /// </summary>
        public uint NodeGetOwnID(Dictionary<uint, NodeReference> nodeReferenceByID)
        {
            // Unlike GetObjName, Replace removes every "Ref" in the type name, not only a leading
            // one.
            string typeName = GetType().Name.Replace("Ref", "");
            uint ownID = 0;

            foreach (NodeReference node in nodeReferenceByID.Values)
            {
                // Only nodes of exactly the same runtime type whose name is the type name plus a
                // number count. For example, if RefLink nodes are named Link3, Link7 and Linkx,
                // Linkx fails to parse and the result is 8. An empty dictionary gives 1.
                if (node.GetType() == GetType() && node.Name.StartsWith(typeName) &&
                    uint.TryParse(node.Name.Substring(typeName.Length), out uint number) && number > ownID)
                    ownID = number;
            }

            return ownID + 1;
        }

        #region Editor (THREE)

        /// <summary>
        /// 복사: obj(새 객체)에 위치 + pos, 층, 색을 넣고 복사된 부모 아래에 둔다.
        /// </summary>
        public virtual ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // When obj is null, a new instance of the same runtime type is built through its
            // parameterless constructor, which must exist. The NodeReference constructors shown
            // all assign an ID.
            NodeReference copy = (obj ?? (ObjectReference)Activator.CreateInstance(GetType())) as NodeReference;

            copy.Position = Position + pos;
            copy.Node_Layer = layerName;
            copy.ObjectColor = ObjectColor;
            copy.ModelFilePath = ModelFilePath;
            copy.AnimationFilePath = AnimationFilePath;
            // The number is computed before the copy is added to the dictionary below, so
            // successive copies in one batch get increasing numbers.
            copy.SetName(GetType().Name.Replace("Ref", "") + copy.NodeGetOwnID(nodeReferenceByID));

            // The parent is looked up among nodes already copied in this batch, so a child is
            // re-parented only if its parent was copied before it. The parent != copy test stops a
            // copy from becoming its own child.
            if (CopiedNodeByOriID.TryGetValue((uint)ParentID, out NodeReference parent) && parent != copy)
            {
                copy.ParentID = (int)parent.ID;

                if (!parent.CoupledModels.Contains(copy))
                    parent.CoupledModels.Add(copy);
            }

            // Maps the original ID to its copy so that children copied later in the same batch can
            // find their new parent.
            CopiedNodeByOriID[ID] = copy;
            nodeReferenceByID[copy.ID] = copy;

            return copy;
        }

        /// <summary>
        /// 이동: 위치 + changePos, 연결된 링크는 다시 그린다 ("MoveLink")
        /// </summary>
        public virtual bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            Position += changePos;
            // returnValues gives the caller the new position of each moved node, keyed by node ID.
            returnValues[ID] = Position;

            // Every link touching this node, incoming or outgoing, gets a "MoveLink" entry holding
            // its end node IDs, so the caller can redraw it.
            foreach (RefLink link in FromLinked.Concat(ToLinked))
            {
                if (!returnData.ContainsKey(link.ID))
                    returnData[link.ID] = new List<(string, object)>();

                returnData[link.ID].Add(("MoveLink", (link.FromNode.ID, link.ToNode.ID)));
            }

            return true;
        }

        /// <summary>
        /// 삭제: 모델에서 빼고 지울 목록에 넣는다.
        /// </summary>
        public virtual void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            // The base version only removes the node from the dictionary. It leaves links and the
            // parent's CoupledModels as they are.
            nodeReferenceByID.Remove(ID);

            // The Contains check keeps a node that is reached twice in one delete from being
            // listed twice.
            if (!returnValues.Contains(this))
                returnValues.Add(this);
        }

        /// <summary>
        /// 삭제 취소: 모델과 부모에 다시 넣는다.
        /// </summary>
        public virtual List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // The node rejoins its parent only if the parent is already back in the dictionary, so
            // undo must restore parents before their children.
            if (nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parent) && !parent.CoupledModels.Contains(this))
                parent.CoupledModels.Add(this);

            nodeReferenceByID[ID] = this;

            // Returns the IDs that were restored; the base node restores only itself.
            return new List<uint>() { ID };
        }

        /// <summary>
        /// 선택: 선택될 노드, 같이 선택할 ID, 이동 가능 여부
        /// </summary>
        public virtual (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            // A base node selects only itself, adds no other IDs and passes isMove through
            // unchanged.
            return (this, new List<uint>(), isMove);
        }

        /// <summary>
        /// 무결성 검사: 노드마다 재정의
        /// </summary>
        public virtual void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        #endregion

        #region Model file (XmlDB) readers

        public static string TryGetString(DataRow dr, string column, string defaultValue = "")
        {
            // A missing column and a DBNull both give the default. The number readers pass null as
            // their default, so a missing value fails to parse and falls back to their own
            // default.
            if (dr.Table.Columns.Contains(column) && !(dr[column] is DBNull))
                return dr[column].ToString();

            return defaultValue;
        }

        public static uint TryGetUInt(DataRow dr, string column, uint defaultValue = 0)
        {
            // NumberStyles.Any also accepts signs, thousands separators and exponents. For
            // example, "1,024" reads as 1024, while "-1" fails for uint and gives the default.
            return uint.TryParse(TryGetString(dr, column, null), NumberStyles.Any, CultureInfo.InvariantCulture, out uint value) ? value : defaultValue;
        }

        public static int TryGetInt(DataRow dr, string column, int defaultValue = 0)
        {
            return int.TryParse(TryGetString(dr, column, null), NumberStyles.Any, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static double TryGetDouble(DataRow dr, string column, double defaultValue = 0)
        {
            return double.TryParse(TryGetString(dr, column, null), NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }

        public static bool TryGetBoolean(DataRow dr, string column, bool defaultValue = false)
        {
            // bool.TryParse accepts "true" and "false" in any case, but not "1" or "0".
            return bool.TryParse(TryGetString(dr, column, null), out bool value) ? value : defaultValue;
        }

        /// <summary>
        /// "x,y,z" 위치
        /// </summary>
        public static Vector3 TryGetPosition(DataRow dr, string column = "Position", string defaultValue = "0,0,0")
        {
            // Any part count other than three falls back to defaultValue, so "1,2" gives 0,0,0. A
            // three-part value containing a non-number throws FormatException, which
            // RefLink.LoadXml catches for each row.
            string[] values = TryGetString(dr, column, defaultValue).Split(',');

            if (values.Length != 3)
                values = defaultValue.Split(',');

            return new Vector3(
                float.Parse(values[0], CultureInfo.InvariantCulture),
                float.Parse(values[1], CultureInfo.InvariantCulture),
                float.Parse(values[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// ObjectColor (Color.Name: 이름 또는 16진 ARGB)
        /// </summary>
        public static Color TryGetColor(DataRow dr)
        {
            // An ObjectColor column takes priority over Color. When neither is present, the value
            // is "ffffff".
            string name = TryGetString(dr, "ObjectColor", TryGetString(dr, "Color", "ffffff"));

            // Hex text is read as ARGB, so "ffffff" has alpha 0 and "ffff0000" is opaque red.
            // Anything that does not parse as hex is treated as a color name.
            if (int.TryParse(name, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int argb))
                return Color.FromArgb(argb);

            return Color.FromName(name);
        }

        #endregion
    }
}
