/*
 * Defines an extractor node with a unit-scaled size, read from the "Extractor" table of XmlDB.
 * LoadXml builds and registers the nodes, and Copy transfers the size before the base copy runs.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;
using Console = System.Console;

namespace Jalvatia.Animation.User
{
    public class RefExtractor : NodeReference
    {

        /// <summary>
        /// Stored multiplied by SettingList.Instance.UnitMaching and divided on read; with a factor
        /// of 2, the load default of 1500 is stored as 3000.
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

        private double _size;

        public RefExtractor() : base()
        {
            ParentID = -1;
        }
        public RefExtractor(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Each row's _id is offset by IndexFactor, with defaults of size 1500, layer 1 and the
        /// origin. A row that throws, such as one whose ID is already in NodeReferenceByID, is
        /// written to the console and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var dtTraffic = XmlDB.Instance.GetDataTablebyNodeName("Extractor");
            foreach (DataRow rowData in dtTraffic.Rows)
            {
                try
                {
                    var readString = TryGetString(rowData, "_name", string.Empty);
                    var readID = TryGetUInt(rowData, "_id", 0) + IndexFactor;
                    var loaduint = TryGetUInt(rowData, "Node_Layer", 1);
                    var refExtractor = new RefExtractor(readID, readString);
                    refExtractor.Size = TryGetDouble(rowData, "_size", 1500);
                    refExtractor.Node_Layer = loaduint;
                    refExtractor.Position = TryGetPosition(rowData, "Position", "0,0,0");
                    NodeReferenceByID.Add(refExtractor.ID, refExtractor);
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
        /// <summary>
        /// Fills a new or given RefExtractor and copies Size through the property, so the stored
        /// value survives as long as the factor is unchanged. It then runs the base copy on the
        /// filled object.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefExtractor();
            }
            RefExtractor refExtractor = obj as RefExtractor;
            refExtractor.Size = Size;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refExtractor);
            return refExtractor;
        }
    }
}
