/*
 * Models a point on a shuttle rail as a RefPoint that can be marked as a shuttle start port and
 * given a shuttle type picked from a drop-down list. LoadXml rebuilds these points from the
 * ShuttleRailPoint table. It offsets IDs by IndexFactor and attaches each point to a parent that
 * is already registered. Select hands a selection up to the parent rail lines or reel splitter
 * once every child of that parent is selected. Move shifts the point, passes each attached line to
 * MoveProcess and queues a MoveLink command for each link. Integrity checks and deletion do
 * nothing for this type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.Design;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using static Jalvatia.Model.Base.GlobalVariables;

// ReSharper disable once CheckNamespace
namespace Jalvatia.Animation.User
{
    public class RefShuttleRailPoint : RefPoint
    {
        [StorableAttrubute(false)] public static int LoadLevel = 2;
        #region Property

        private bool _isStartPort;

        /// <summary>
        /// Loaded from the _isStartPort column. The description marks whether a shuttle is
        /// generated at this point.
        /// </summary>
        [Category("1. Node Info")]
        [Description("Shuttle 생성여부")]
        public bool StartPort { get => _isStartPort; set => _isStartPort = value; }                
        
        
        #region FormatString

        /// <summary>
        /// Reports standard values as supported and exclusive. The property grid therefore shows a
        /// closed drop-down, and only entries from the returned list can be chosen.
        /// </summary>
        private class FormatStringConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }


            /// <summary>
            /// Returns the StringList of the ListProviderTypeDescriptionProvider behind the
            /// instance's type description provider. It returns an empty collection when there is
            /// no instance or no such provider is found.
            /// </summary>
            public override StandardValuesCollection
                GetStandardValues(ITypeDescriptorContext context)
            {
                if (context.Instance != null)
                {
                    var provider = TypeDescriptor.GetProvider(context.Instance);// 현재 Instance의 Provider
                    // When several objects are selected in the grid, Instance is an object array,
                    // and the provider of the first element is used for the whole selection.
                    var instance = context.Instance as object[];
                    if (instance != null)
                    {
                        provider = TypeDescriptor.GetProvider(instance[0]); // 현재 Instance의 Provider
                    }
                    // The wrapped provider sits in a non-public instance field named Provider, so
                    // it is read by reflection. If the field is absent, field is null and the
                    // null-conditional falls through to the empty list.
                    var field = provider.GetType().GetField("Provider", BindingFlags.NonPublic | BindingFlags.Instance);

                    if (field?.GetValue(provider) is ListProviderTypeDescriptionProvider explorer)
                    {
                        return new StandardValuesCollection(explorer.StringList);
                    }
                }

                return new StandardValuesCollection(new List<string>());
            }

         

        }
        #endregion

        #region FormatStringProperty

        /// <summary>
        /// Shuttle type text, limited to the list supplied by FormatStringConverter. It starts as
        /// an empty string and is loaded from the _genShuttleType column.
        /// </summary>
        [Category("1. Node Info"), TypeConverter(typeof(FormatStringConverter))]
        public string GenShuttleType
        {
            get => _genShuttleType;
            set => _genShuttleType = value;
        }

        private string _genShuttleType = string.Empty;

        #endregion

        #endregion

        #region Constructor

        public RefShuttleRailPoint()
        {
        }

        public RefShuttleRailPoint(uint id) : base(id)
        {
            SetID(id);
        }

        #endregion

        #region LoadXml/Save

        /// <summary>
        /// Turns every row of the ShuttleRailPoint table into a new point and registers it in
        /// NodeReferenceByID. IndexFactor shifts both the ID and a real parent ID so imported nodes
        /// get distinct keys. Example: with IndexFactor 1000, a row with _id 5 and _parentID 3
        /// becomes node 1005 with parent 1003.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow itemRow in XmlDB.Instance.GetDataTablebyNodeName("ShuttleRailPoint").Rows)
            {
                try
                {
                    var name = TryGetString(itemRow, "_name", string.Empty);
                    var id = TryGetUInt(itemRow, "_id", 0);

                    // -1 means no parent. The offset is skipped in that case, so the value stays
                    // -1.
                    var parentId = TryGetInt(itemRow, "_parentID", -1);
                    uint node_layer = TryGetUInt(itemRow, "Node_Layer", 1);
                    if (IndexFactor != 0)
                        id += IndexFactor;

                    //id는 Import하면서 기존의 ID를 LoadXml로 설정
                    var nodeReference = new RefShuttleRailPoint(id);
                    nodeReference.Node_Layer = node_layer;

                    if (parentId != -1)
                        nodeReference.ParentID = parentId + (int)IndexFactor;

                    // The point joins its parent's CoupledModels only if the parent is already in
                    // NodeReferenceByID when this row is read.
                    if (NodeReferenceByID.ContainsKey((uint)nodeReference.ParentID))
                    {
                        NodeReferenceByID[(uint)nodeReference.ParentID].CoupledModels.Add(nodeReference);
                    }

                    nodeReference.ObjectColor = NodeReference.TryGetColor(itemRow);
                    nodeReference.StartPort = NodeReference.TryGetBoolean(itemRow, "_isStartPort", false);
                    nodeReference.GenShuttleType = TryGetString(itemRow, "_genShuttleType", string.Empty);
                    nodeReference.Position = TryGetPosition(itemRow);

                    // Dictionary.Add throws on a duplicate ID. The catch below writes the
                    // exception to the console, and the loop continues with the next row.
                    NodeReferenceByID.Add(nodeReference.ID, nodeReference);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        #endregion

        #region Integrity

        /// <summary>
        /// Empty override: adds nothing to ErrorList or ErrorPos and does not call the base check.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList,
            ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
        }

        #endregion

        #region Delete

        /// <summary>
        /// Empty override: removes nothing, adds nothing to returnValues and does not call base
        /// Delete.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues,
            List<uint> deleteNodeIDs)
        {
        
        }

        #endregion

        #region Select

        /// <summary>
        /// Decides which object a selection acts on and returns (object, extra IDs selected with
        /// it, isMove). A null object means the parent is already in the selection and handles this
        /// point.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID,
            List<uint> selectIDs, bool isMove = true)
        {
            var returnIDs = new List<uint>();

            // A selection of one ID is a direct pick of this point, whatever its parent.
            if (selectIDs.Count == 1)
            {
                returnIDs.Add(ID);

                return (this, returnIDs, isMove);
            }

            if (selectIDs.Contains((uint)ParentID))
            {
                return (null, returnIDs, isMove);
            }

            // With no registered parent there is nothing to hand the selection up to, so the point
            // acts alone with no extra IDs.
            if (!nodeReferenceByID.TryGetValue((uint)ParentID, out var parentObject))
                return (this, returnIDs, isMove);

            switch (parentObject)
            {
                // Quick pre-check: a selection with fewer IDs than the parent has children cannot
                // cover all of them.
                case RefShuttleRailLines refShuttleRailLines when refShuttleRailLines.CoupledModels.Count <=
                                                                  selectIDs.Count:
                {
                    // Only RefShuttleRailPoint children are counted, so other coupled models do
                    // not block handing the selection to the parent.
                    var childList = refShuttleRailLines.CoupledModels
                        .Where(model => model is RefShuttleRailPoint).Select(model => model.ID).ToList();

                    // Hands the selection to the parent only when every child point is selected.
                    // Example: children 11, 12 and 13 with selection [11, 12, 13] return (lines,
                    // [11, 12, 13], true) and add the parent ID to selectIDs. With selection [11,
                    // 12], the point acts alone.
                    if (!selectIDs.Contains(parentObject.ID) && childList.Any() &&
                        childList.All(id => selectIDs.Contains(id)))
                    {
                        returnIDs.AddRange(childList);

                        // Changes the caller's list. Later Select calls for sibling points then
                        // find the parent ID there and return null.
                        selectIDs.Add(parentObject.ID);

                        isMove = true;

                        return (parentObject, returnIDs, isMove);
                    }

                    break;
                }
                // Same logic for a reel splitter parent, except that every non-null coupled model
                // counts as a child, not only rail points.
                case RefReelSplitter refReelSplitter when refReelSplitter.CoupledModels.Count <= selectIDs.Count:
                {
                    var childList = refReelSplitter.CoupledModels
                        .Where(model => model != null).Select(model => model.ID).ToList();

                    if (!selectIDs.Contains(parentObject.ID) && childList.Any() &&
                        childList.All(id => selectIDs.Contains(id)))
                    {
                        returnIDs.AddRange(childList);

                        selectIDs.Add(parentObject.ID);

                        isMove = true;

                        return (parentObject, returnIDs, isMove);
                    }

                    break;
                }
            }

            // Fallback when the parent is of another type or not all of its children are selected.
            return (this, returnIDs, isMove);
        }

        #endregion

        #region Move

        /// <summary>
        /// Shifts the point by changePos. It reports the new position in returnValues and follow-up
        /// commands in returnData.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, THREE.Vector3 changePos,
            Dictionary<uint, THREE.Vector3> returnValues, Dictionary<uint, List<(string, dynamic)>> returnData,
            bool isUpdate = false)
        {
            // A change purely along Z is rejected with false and moves nothing. Example: (0, 0, 5)
            // is rejected, while (0, 0, 0) and (1, 0, 5) go ahead.
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }
            
            Position += changePos;

            // Uses Dictionary.Add, so this point's ID must not already be in returnValues.
            returnValues.Add(ID, Position);

            // Lines whose endpoints do not resolve to RefPoint instances are skipped. The rest go
            // to MoveProcess together with both endpoints.
            foreach (var line in FromLine)
            {
                if (!nodeReferenceByID.ContainsKey(line.FromPointID)) continue;

                if (nodeReferenceByID[line.FromPointID] is not RefPoint fromPoint) continue;

                if (nodeReferenceByID[line.ToPointID] is not RefPoint toPoint) continue;

                MoveProcess(line, fromPoint, toPoint, returnValues, returnData);
            }

            foreach (var line in ToLine)
            {
                if (!nodeReferenceByID.ContainsKey(line.FromPointID)) continue;

                if (nodeReferenceByID[line.FromPointID] is not RefPoint fromPoint) continue;

                if (nodeReferenceByID[line.ToPointID] is not RefPoint toPoint) continue;

                MoveProcess(line, fromPoint, toPoint, returnValues, returnData);
            }

            // Each link gets a MoveLink command holding its (from, to) node IDs, added under the
            // link's ID. The list is created on first use, so several commands for one link build
            // up.
            foreach (var link in FromLinked)
            {
                (uint from, uint to) tuple = (link.FromNode.ID, link.ToNode.ID);
                (string Command, dynamic Data) valueTuple = ("MoveLink", tuple);

                if (returnData.ContainsKey(link.ID) == false)
                {
                    returnData[link.ID] = new List<(string Command, dynamic Data)>();
                }

                returnData[link.ID].Add(valueTuple);
            }

            foreach (var link in ToLinked)
            {
                (uint from, uint to) tuple = (link.FromNode.ID, link.ToNode.ID);
                (string Command, dynamic Data) valueTuple = ("MoveLink", tuple);

                if (returnData.ContainsKey(link.ID) == false)
                {
                    returnData[link.ID] = new List<(string Command, dynamic Data)>();
                }

                returnData[link.ID].Add(valueTuple);
            }

            return true;
        }

        #endregion

        #region Copy

        /// <summary>
        /// A point with ParentID -1 returns a fresh RefShuttleRailPoint, or the given obj, without
        /// running base.Copy. Otherwise base.Copy fills obj.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefShuttleRailPoint();

            if (ParentID == -1)
                return obj;

            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, obj);
        }

        #endregion

    }
}
