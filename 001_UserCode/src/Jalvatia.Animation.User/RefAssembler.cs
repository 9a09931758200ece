/*
 * Represents an assembler node with a size and a recipe that maps each key to a list of strings.
 * The recipe is also kept as a flat string "key:a,b|key2:c", rebuilt whenever AssemblyRecipe is
 * set. LoadXml reads that string from "Assembler" rows and parses it back into the dictionary.
 * Size is stored scaled by SettingList.Instance.UnitMaching and read back unscaled.
 */
using THREE;
using Logger;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Linq;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

namespace Jalvatia.Animation.User
{
    public class RefAssembler : NodeReference
    {
        #region Fields
        private double _size;
        private Dictionary<string, List<string>> _assemblyRecipe;
        private string _assemblyRecipeString;
        #endregion Fields

        #region Properties

        [Category("0. Obj Info"), DisplayName("1.Scale | ( millimeter )"), Description("Size"), UnitVariable(true)]
        public double Size
        {
            // Stored value is the given value times UnitMaching, for example setting 1500 with
            // UnitMaching 2 stores 3000 and still reads back 1500.
            get { return _size / SettingList.Instance.UnitMaching; }
            set
            {
                _size = value * SettingList.Instance.UnitMaching;
            }
        }

        /// <summary>
        /// Not stored directly; _assemblyRecipeString carries the data, and the setter refreshes
        /// it.
        /// </summary>
        [StorableAttrubute(false)]
        public Dictionary<string, List<string>> AssemblyRecipe
        {
            get { return _assemblyRecipe; }
            set
            {
                _assemblyRecipe = value;
                SerializeRecipe();
            }
        }

        #endregion Properties

        #region Methods
        public RefAssembler()
        {
            ParentID = -1;
            AssemblyRecipe = [];
        }

        public RefAssembler(uint id, string name)
            : base(id, name)
        {
            ParentID = -1;
            AssemblyRecipe = [];
        }

        /// <summary>
        /// For example {"A":["x","y"],"B":["z"]} becomes "A:x,y|B:z"; separators inside keys or
        /// values are not escaped, so such text does not round-trip.
        /// </summary>
        private void SerializeRecipe()
        {
            _assemblyRecipeString = string.Join("|", _assemblyRecipe
                .Select(kv => kv.Key + ":" + string.Join(",", kv.Value)));
        }

        /// <summary>
        /// Empty input gives an empty dictionary, and entries without ':' are dropped. Text after a
        /// second ':' is ignored, a duplicate key keeps its first value, and "A:" yields a list
        /// holding one empty string.
        /// </summary>
        private static Dictionary<string, List<string>> DeserializeRecipe(string data)
        {
            var recipe = new Dictionary<string, List<string>>();

            if (string.IsNullOrEmpty(data))
                return recipe;

            foreach (var kv in data.Split('|'))
            {
                var parts = kv.Split(':');
                if (parts.Length >= 2)
                {
                    var key = parts[0];
                    var value = parts[1].Split(',').ToList();
                    recipe.TryAdd(key, value);
                }
            }
            return recipe;
        }


        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var oRows = XmlDB.Instance.GetDataTablebyNodeName("Assembler").Rows.OfType<DataRow>();
            foreach (DataRow row in oRows)
            {
                try
                {
                    string _name = TryGetString(row, "_name");
                    // Offsets the ID by IndexFactor as for other loaded nodes.
                    uint _id = TryGetUInt(row, "_id") + IndexFactor;

                    uint layer = TryGetUInt(row, "Node_Layer", 1);

                    // The default 1500 passes through the Size setter and is scaled by
                    // UnitMaching.
                    RefAssembler assembler = new RefAssembler(_id, _name)
                    {
                        Size = TryGetDouble(row, "_size", 1500),
                        Node_Layer = layer,
                        Position = TryGetPosition(row, "Position")
                    };

                    // The column name comes from nameof, so it is "_assemblyRecipeString".
                    string _recipeString = TryGetString(row, nameof(assembler._assemblyRecipeString));

                    // Assigns the field directly, bypassing the setter, so the string form keeps
                    // the empty value set by the constructor until AssemblyRecipe is set again.
                    assembler._assemblyRecipe = DeserializeRecipe(_recipeString);

                    // A duplicate ID throws here, and the catch reports it and skips the row.
                    NodeReferenceByID.Add(assembler.ID, assembler);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefAssembler();

            var newObj = obj as RefAssembler;
            newObj.Size = Size;
            // Copies each list so later edits to the copy's recipe do not reach the original, and
            // the setter rebuilds the copy's string form.
            newObj.AssemblyRecipe = _assemblyRecipe.ToDictionary(kv => kv.Key, kv => new List<string>(kv.Value));

            // Copies the base state into newObj after the assembler's own fields are set.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newObj);
            return newObj;
        }
        #endregion Methods
    }
}
