/*
 * Defines an inserter node with a unit-scaled size and a recipe that maps each key to a string and
 * an int, loaded from the "Inserter" table of XmlDB. The recipe is held in two forms: the
 * dictionary behind InserterRecipe, and a flat string that SerializeRecipe rebuilds on every
 * assignment. LoadXml turns the stored string back into a dictionary through DeserializeRecipe.
 * Copy clones the size and the recipe before the base copy runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using THREE;
using DevExpress.XtraTreeList.Nodes;
using Console = System.Console;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Printing;

namespace Jalvatia.Animation.User
{
    public class RefInserter : NodeReference
    {

        /// <summary>
        /// Stored multiplied by SettingList.Instance.UnitMaching and divided on read; with a factor
        /// of 2, setting 1500 stores 3000.
        /// </summary>
        [Category("0. Obj Info"), DisplayName("1.Scale | ( millimeter )"), Description("Size"), UnitVariable(true)]
        public double Size
        {
            get
            {
                return _size / SettingList.Instance.UnitMaching;
            }
            set
            {
                _size = (value * SettingList.Instance.UnitMaching);
            }
        }

        public Dictionary<string,(string, int)> InserterRecipe
        {
            get { return _inserterRecipe; }
            // Only assignment re-serializes. Editing entries of the returned dictionary leaves the
            // string as it was until the next assignment.
            set
            {
                _inserterRecipe = value;
                SerializeRecipe();
            }
        }

        private Dictionary<string,(string, int)> _inserterRecipe = new Dictionary<string, (string, int)>();
        private string _inserterRecipeString = string.Empty;

        private double _size;

        public RefInserter() : base()
        {
            ParentID = -1;
        }
        public RefInserter(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Writes key:string,int for each entry and joins the entries with '|', so {A:(B,3),
        /// C:(D,4)} gives "A:B,3|C:D,4"; a null dictionary gives an empty string.
        /// </summary>
        private void SerializeRecipe()
        {
            if (_inserterRecipe == null)
            {
                _inserterRecipeString = string.Empty;
                return;
            }

            _inserterRecipeString = string.Join("|",
                _inserterRecipe.Select(kv =>
                    $"{kv.Key}:{kv.Value.Item1},{kv.Value.Item2}"
                )
            );
        }

        /// <summary>
        /// Splits on '|', then ':', then ','. Entries lacking ':' or ',' are skipped, a count that
        /// does not parse becomes 0, and a repeated key keeps its first value, so
        /// "A:B,3|C:D,x|A:E,1" gives {A:(B,3), C:(D,0)}.
        /// </summary>
        private static Dictionary<string,(string, int)> DeserializeRecipe(string data)
        {
            var dict = new Dictionary<string,(string, int)>();
            if (string.IsNullOrEmpty(data)) 
                return dict;

            var entries = data.Split('|');
            foreach (var entry in entries)
            {
                var parts = entry.Split(':');
                if (parts.Length < 2) 
                    continue;

                string key = parts[0];
                var sub = parts[1].Split(',');
                if (sub.Length < 2) 
                    continue;

                string val1 = sub[0];
                int.TryParse(sub[1], out int val2);

                dict.TryAdd(key, (val1, val2));
            }
            return dict;
        }
        /// <summary>
        /// Each row's _id is offset by IndexFactor, with defaults of size 1500, layer 1 and the
        /// origin. A row that throws, including one whose ID is already in NodeReferenceByID, is
        /// written to the console and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var dtTraffic = XmlDB.Instance.GetDataTablebyNodeName("Inserter");
            foreach (DataRow rowData in dtTraffic.Rows)
            {
                try
                {
                    var readString = TryGetString(rowData, "_name", string.Empty);
                    var readID = TryGetUInt(rowData, "_id", 0) + IndexFactor;
                    var loaduint = TryGetUInt(rowData, "Node_Layer", 1);
                    var refInserter = new RefInserter(readID, readString);
                    refInserter.Size = TryGetDouble(rowData, "_size", 1500);
                    refInserter.Node_Layer = loaduint;
                    refInserter.Position = TryGetPosition(rowData, "Position", "0,0,0");
                    string serializedData = TryGetString(rowData, "_inserterRecipeString", string.Empty);
                    refInserter.InserterRecipe = DeserializeRecipe(serializedData);
                    NodeReferenceByID.Add(refInserter.ID, refInserter);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefInserter();
            }
            RefInserter refInserter = obj as RefInserter;
            refInserter.Size = Size;
            // A new dictionary, so the copy and the original do not share entries; the setter also
            // rebuilds the copy's string.
            refInserter.InserterRecipe = new Dictionary<string, (string, int)>(_inserterRecipe);
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refInserter);
            return refInserter;
        }
    }
}
