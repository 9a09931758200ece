/*
 * Undoable command built from a list of node references and the designer model they belong to.
 * Execute folds a group of sibling nodes into their parent when the group covers the parent's
 * coupled models. It then records each remaining node's ID and reroutes links that leave a
 * diverter with two outgoing links. Undo goes through the recorded IDs and deletes each node still
 * in the model, along with the links and tree rows of the nodes that deletion reports. It then
 * refreshes the tree view and the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.DataClass.Enums;
using Jalvatia.Model.Base;
using Jalvatia.Model.Values;
using Jalvatia.Model_Editor.Util;

namespace Jalvatia.Designer.DataClass.Command
{
    public class AdddObjectsCommand : Command
    {
        private ModelDesigner model;
        /// <summary>
        /// Execute fills addNodeIDs and Undo reads it, so Undo removes only what an earlier Execute
        /// recorded. Execute appends without clearing, so running it twice records each ID twice.
        /// </summary>
        private List<NodeReference> addNodes = new();
        private List<uint> addNodeIDs = new();

        public AdddObjectsCommand(List<NodeReference> nodes,ModelDesigner model)
        {
            // The caller's list is kept by reference, so the removals and additions Execute makes
            // are visible to the caller.
            addNodes = nodes;
            this.model = model;
        }

        public override void Execute()
        {

            try
            {
                if (addNodes == null || addNodes.Count == 0)
                {
                    return;
                }

                // The folding below happens only when every node shares one parent ID and that ID
                // is not -1.
                var parentIdDistinct = addNodes.Select(n => n.ParentID).Distinct();

                if (!parentIdDistinct.Any(id => id == -1) && parentIdDistinct.Count() == 1)
                {
                    int parentId = parentIdDistinct.First();
                    if (model.NodeReferenceByID.TryGetValue((uint)parentId, out var parent))
                    {
                        // All on an empty sequence is true, so a parent whose CoupledModels is
                        // null or empty also qualifies. Example: nodes 3 and 4 have ParentID 7 and
                        // node 7 couples 3 and 4, which leaves addNodes as [7].
                        if ((parent.CoupledModels ?? new List<NodeReference>())
                            .All(cm => addNodes.Any(n => (long)n.ID == (long)cm.ID)))
                        {
                            addNodes.RemoveAll(n => n.ParentID == parent.ID);

                            if (!addNodes.Any(n => n.ID == parent.ID))
                            {
                                addNodes.Add(parent);
                            }
                        }
                    }
                }

                foreach (var node in addNodes)
                {
                    addNodeIDs.Add(node.ID);

                    // These are exact type checks, so subclasses of RefLink or RefDiverter do not
                    // match. Only a link leaving a diverter with exactly two outgoing links is
                    // passed to LinksRoute.
                    if (node.GetType() == typeof(RefLink))
                    {
                        var x = node as RefLink;

                        if (x.FromNode != null && x.FromNode.GetType() == typeof(RefDiverter))
                        {
                            if ((x.FromNode as RefDiverter).ToLinked.Count == 2)
                            {
                                model.LinksRoute(x, x.FromNode);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception e)
            {
                // An exception ends Execute with only the IDs recorded so far, and it is logged
                // rather than rethrown.
                Logger.ErrorLogger.SaveLog(e);
                return;
            }
        }

        public override void Undo(List<uint> ids)
        {
            try
            {
                var listSource = model.insertedNodeDataSource;

                for (var i = 0; i < addNodeIDs.Count; i++)
                {
                    var id = addNodeIDs[i];
                    // IDs no longer in the model, for example ones removed while deleting an
                    // earlier node here, are skipped.
                    if (model.NodeReferenceByID.ContainsKey(id))
                    {
                        var node = model.NodeReferenceByID[id];
                        var notifyList = new List<NodeReference>();
                        // notifyList starts empty and is passed by ref for Delete to fill. The
                        // loop below treats each entry as a node whose links and tree rows must be
                        // removed.
                        node.Delete(model.NodeReferenceByID, ref notifyList, addNodeIDs);

                        RemoveProcess(node);

                        for (var j = 0; j < notifyList.Count; j++)
                        {
                            var x = notifyList[j];
                            // For each notified node still in the map, each incoming link is
                            // dropped from its source node's ToLinked and each outgoing link from
                            // its target node's FromLinked. The link reference and its tree row
                            // are then removed.
                            if (model.NodeReferenceByID.ContainsKey(x.ID))
                            {
                                for (var k = 0; k < x.FromLinked.Count; k++)
                                {
                                    var l = x.FromLinked[k];
                                    l.FromNode.ToLinked.Remove(l);
                                    model.RemoveObjReference(l);

                                    var treeItem = model.treeSourceBysimId[l.ID];

                                    if (treeItem != null)
                                    {
                                        var parentTreeItem = model.treeSourceByTreeId[treeItem.ParentID];
                                        listSource.Remove(treeItem);
                                    }
                                }

                                for (var k = 0; k < x.ToLinked.Count; k++)
                                {
                                    var l = x.ToLinked[k];
                                    l.ToNode.FromLinked.Remove(l);
                                    model.RemoveObjReference(l);

                                    var treeItem = model.treeSourceBysimId[l.ID];

                                    if (treeItem != null)
                                    {
                                        var parentTreeItem = model.treeSourceByTreeId[treeItem.ParentID];
                                        listSource.Remove(treeItem);
                                    }
                                }

                                model.RemoveObjReference(x);
                            }

                            // The node's own tree row is removed whether or not its parent row is
                            // still indexed.
                            if (model.treeSourceBysimId.ContainsKey(x.ID))
                            {
                                var treeItem = model.treeSourceBysimId[x.ID];

                                if (treeItem != null)
                                {
                                    if (model.treeSourceByTreeId.ContainsKey(treeItem.ParentID))
                                    {
                                        var parentTreeItem = model.treeSourceByTreeId[treeItem.ParentID];
                                        listSource.Remove(treeItem);
                                    }
                                    else
                                    {
                                        listSource.Remove(treeItem);
                                    }
                                }
                            }
                        }
                    }
                }

                // The views are refreshed once, after all removals are done.
                model.RefrashDataInsertedTreeView();
                model.OCUZCUListGridUpdate();
                return;
            }
            catch (Exception e)
            {
                // A failure part way through leaves the removals made so far in place and is
                // logged, not rethrown.
                Logger.ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Removes the node's ID, as text, from the match names of every diverter whose
        /// DiverterType is (DIVERTER_TYPE)4. Other diverter types and nodes that are not diverters
        /// are left unchanged.
        /// </summary>
        private void RemoveProcess(NodeReference node)
        {
            foreach (var item in model.NodeReferenceByID)
            {
                var c = item.Value as RefDiverter;
                if (c != null)
                {
                    if (c.DiverterType == (DIVERTER_TYPE)4)
                    {
                        c.RemoveMatchName(node.ID.ToString());
                    }
                }
            }
        }
    }
}
