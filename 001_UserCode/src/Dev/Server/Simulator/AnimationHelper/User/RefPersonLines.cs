/*
 * Creates the group nodes of the person network from the "PersonLines" XML table, offsets their ID
 * and parent by IndexFactor, and registers them in the shared dictionary. Person lines, points and
 * stations loaded afterward add themselves to a group's CoupledModels when their ParentID names
 * it.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Collections.Generic;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefPersonLines : NodeReference
    {
        /// <summary>
        /// Level 0 is lower than that of the lines, points and stations, which look up their parent
        /// group in the dictionary.
        /// </summary>
        public static new int LoadLevel = 0;
        
        [StorableAttrubute(false)]
        public static int AGV_Size = 1600;
        public List<RefAgvRailLine> _newSplitLines = new List<RefAgvRailLine>();
        #region Constructor
        public RefPersonLines(string blockName) : base(blockName)
        {
        }
        #endregion


        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // The bare catch drops a failing row silently, without the console output the other
            // person loaders print.
            foreach (DataRow Item in XmlDB.Instance.GetDataTablebyNodeName("PersonLines").Rows)
            {
                try
                {
                    var name = TryGetString(Item, "_name", string.Empty);
                    var id = TryGetUInt(Item, "_id", 0);
                    var parentID = TryGetInt(Item, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        id = id + IndexFactor;
                    }
                    RefPersonLines Lines = new RefPersonLines(name);
                    Lines.SetID(id);
                    Lines.SetName(name);
                    Lines.Node_Layer = TryGetUInt(Item, "Node_Layer", 1);
                    Lines.ObjectColor = TryGetColor(Item);
                    Lines.Position = TryGetPosition(Item, "Position", "0,0,0");
                    if (parentID != -1)
                        Lines.ParentID = (parentID + (int)IndexFactor);
                    NodeReferenceByID.Add(Lines.ID, Lines);
                }
                catch
                {
                    continue;
                }
            }
        }
        /// <summary>
        /// Only reports itself in returnValues; it does not call the base deletion or touch its
        /// coupled members.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            returnValues.Add(this);
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

    }
}
