/*
 * Defines an assembly equipment node that carries its input and output part lists as text, an
 * assembly name, and a width, height and depth. Sizes are entered in millimetres and stored scaled
 * by SettingList.Instance.UnitMaching. LoadXml creates one node per row of the "AssyEQP" table,
 * shifts each ID by IndexFactor and registers the node by ID. Copy moves these fields onto a
 * target node before the base copy runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Database;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Derives directly from NodeReference, so LoadXml sets the ID, name, layer, position and color
    /// itself.
    /// </summary>
    public class RefAssyEQP : NodeReference
    {
        private string _lstInputPartText = string.Empty;
        private string _lstOutputPartText = string.Empty;
        private string _assemblyName = string.Empty;

        #region [Browsable FALSE]
        /// <summary>
        /// The part lists are hidden from the property grid and kept as single strings, which Copy
        /// passes over unchanged.
        /// </summary>
        [Browsable(false)]
        public string LstInputPartText
        {
            get => _lstInputPartText;
            set => _lstInputPartText = value;
        }

        [Browsable(false)]
        public string LstOutputPartText
        {
            get => _lstOutputPartText;
            set => _lstOutputPartText = value;
        }

        [Browsable(false)]
        public string AssemblyName
        {
            get => _assemblyName;
            set => _assemblyName = value;
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Stores the entered millimetres multiplied by UnitMaching, and the getter divides them
        /// back. With UnitMaching 0.001, an entered 500 is kept as 0.5 and read back as 500.
        /// </summary>
        private double _width;

        [Category("0. Obj Info")]
        [DisplayName("9.Width | ( millimeter )")]
        [Description("Width")]
        [UnitVariable(true)]
        public double Width
        {
            get => _width / SettingList.Instance.UnitMaching;
            set => _width = value * SettingList.Instance.UnitMaching;
        }

        private double _height;

        [Category("0. Obj Info")]
        [DisplayName("8.Height | ( millimeter )")]
        [Description("Height")]
        [UnitVariable(true)]
        public double Height
        {
            get => _height / SettingList.Instance.UnitMaching;
            set => _height = value * SettingList.Instance.UnitMaching;
        }

        private double _depth;

        [Category("0. Obj Info")]
        [DisplayName("7.Depth | ( millimeter )")]
        [Description("Height from floor")]
        [UnitVariable(true)]
        public double Depth
        {
            get => _depth / SettingList.Instance.UnitMaching;
            set => _depth = value * SettingList.Instance.UnitMaching;
        }
        #endregion
        /// <summary>
        /// Both constructors reset the part-list text and set ParentID to -1, meaning no parent.
        /// </summary>
        public RefAssyEQP()
        {
            _lstInputPartText = string.Empty;
            _lstOutputPartText = string.Empty;
            base.ParentID = -1;
        }

        public RefAssyEQP(string blockName) : base(blockName)
        {
            _lstInputPartText = string.Empty;
            _lstOutputPartText = string.Empty;
            base.ParentID = -1;
        }

        /// <summary>
        /// Returns an empty list when the table is missing. Each row becomes one node.
        /// </summary>
        public static List<NodeReference> LoadXml(
            uint IndexFactor,
            Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            List<NodeReference> list = new List<NodeReference>();
            DataTable dataTableByNodeName = XmlDB.Instance.GetDataTablebyNodeName("AssyEQP");
            if (dataTableByNodeName is null) return list;

            foreach (DataRow row in dataTableByNodeName.Rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    // IndexFactor is added to every ID, so with IndexFactor 1000 a row with _id 5
                    // becomes node 1005.
                    var id = TryGetUInt(row, "_id", 0U) + IndexFactor;
                    var Node_Layer = TryGetUInt(row, "Node_Layer", 1U);
                    RefAssyEQP refAssyEqp = new RefAssyEQP(name);

                    refAssyEqp.SetName(name);
                    refAssyEqp.SetID(id);
                    refAssyEqp.AssemblyName = TryGetString(row, "_assemblyName", string.Empty);
                    refAssyEqp.LstInputPartText = TryGetString(row, "_lstInputPartText", string.Empty);
                    refAssyEqp.LstOutputPartText = TryGetString(row, "_lstOutputPartText", string.Empty);
                    refAssyEqp.Node_Layer = Node_Layer;

                    // Sizes are read in millimetres and go through the setters, so they are scaled
                    // on load. A missing column gives 0.
                    refAssyEqp.Width = TryGetDouble(row, "_width", 0.0);
                    refAssyEqp.Depth = TryGetDouble(row, "_depth", 0.0);
                    refAssyEqp.Height = TryGetDouble(row, "_height", 0.0);

                    refAssyEqp.Position = TryGetPosition(row, "Position", "0,0,0");
                    refAssyEqp.ObjectColor = TryGetColor(row);

                    // A duplicate ID makes Add throw. The catch then skips the row, so the node is
                    // kept out of the returned list as well.
                    NodeReferenceByID.Add(refAssyEqp.ID, refAssyEqp);
                    list.Add(refAssyEqp);
                }
                catch(Exception)
                {
                    continue;
                }
            }

            return list;
        }

        /// <summary>
        /// Creates a new RefAssyEQP when obj is null. The hard cast throws if the obj passed in is
        /// of another type.
        /// </summary>
        public override ObjectReference Copy(
            ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID,
            THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefAssyEQP();
            RefAssyEQP originalProcessOpNode = (RefAssyEQP)obj;

            // Sizes pass through the getters and setters, so the scaled internal values carry over
            // when UnitMaching is the same on both sides.
            originalProcessOpNode.Width = Width;
            originalProcessOpNode.Height = Height;
            originalProcessOpNode.Depth = Depth;
            originalProcessOpNode.LstInputPartText = LstInputPartText;
            originalProcessOpNode.LstOutputPartText = LstOutputPartText;
            originalProcessOpNode.AssemblyName = AssemblyName;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, originalProcessOpNode);
            return originalProcessOpNode;
        }
    }
}
