/*
 * Removes a set of nodes and their links from the designer while keeping enough to restore them.
 * Execute deletes each selected node through NodeReference.Delete and hides every deleted node and
 * link instead of destroying it. It stores them in objs, their IDs in objIDs and their removed
 * tree items in insertTreeItems1. Undo reconnects the stored nodes, shows them again, and re-adds
 * and reparents the tree items, while RemoveCommand removes the instances of everything in objs.
 * Undo and RemoveCommand therefore need Execute to have filled these fields first.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using THREE;

namespace Jalvatia.Designer.DataClass.Command
{
	public class RemoveObjectCommand : Command
	{
		private ModelDesigner Designer;

		private List<uint> SimIDs;

		/// <summary>
		/// Every deleted node and link by ID, including the nodes Delete puts in deleteNodes; Undo
		/// and RemoveCommand both read it.
		/// </summary>
		private Dictionary<uint, NodeReference> objs = new Dictionary<uint, NodeReference>();

		/// <summary>
		/// The selected node IDs and the link IDs, in deletion order. Undo walks this list, not
		/// objs, so other stored nodes come back only through DeleteUndo_Connect, which receives
		/// all of objs.
		/// </summary>
		private List<uint> objIDs = new List<uint>();

		/// <summary>
		/// Tree items taken out of the data source, plus any parent item whose tree ID vanished
		/// once its child was removed; Undo re-adds them in this order.
		/// </summary>
		private List<InsertTreeItem> insertTreeItems1 = new List<InsertTreeItem>();

		public RemoveObjectCommand(List<uint> simIds, ModelDesigner model)
		{
			Designer = model;
			SimIDs = simIds;
		}

		public override void Execute()
		{
			try
			{
				System.Collections.ObjectModel.ObservableCollection<InsertTreeItem> insertedNodeDataSource = Designer.insertedNodeDataSource;
				// The full selection is handed to every Delete call as a separate list, so SimIDs
				// itself is never passed to Delete.
				List<uint> dontDeleteIDs = new List<uint>(SimIDs);
				for (int i = 0; i < SimIDs.Count; i++)
				{
					uint id = SimIDs[i];
					// IDs not in NodeReferenceByID are skipped.
					if (Designer.NodeReferenceByID.ContainsKey(id))
					{
						NodeReference node = Designer.NodeReferenceByID[id];
						List<NodeReference> deleteNodes = new List<NodeReference>();
						node.Delete(Designer.NodeReferenceByID, ref deleteNodes, dontDeleteIDs);
						RemoveProcess(node);
						objIDs.Add(node.ID);
						for (int deleteNodeLoop = 0; deleteNodeLoop < deleteNodes.Count; deleteNodeLoop++)
						{
							NodeReference deleteNode = deleteNodes[deleteNodeLoop];
							objs[deleteNode.ID] = deleteNode;
							// Hidden rather than destroyed, so Undo can show it again with
							// TempVisibleID and visible: true.
							Designer.DESIGNER.TempVisibleID(deleteNode.ID, visible: false);
							for (int loop = 0; loop < deleteNode.FromLinked.Count; loop++)
							{
								RefLink refLink = deleteNode.FromLinked[loop];
								// The link is detached from the node at its other end, stored for
								// undo and hidden before its reference and tree item are dropped.
								refLink.FromNode.ToLinked.Remove(refLink);
								Designer.DESIGNER.TempVisibleID(refLink.ID, visible: false);
								objs[refLink.ID] = refLink;
								objIDs.Add(refLink.ID);
								Designer.RemoveObjReference(refLink);
								InsertTreeItem item = Designer.treeSourceBysimId[refLink.ID];
								if (item != null)
								{
									// The parent is read before the child is removed because its
									// tree ID may be gone from treeSourceByTreeId afterwards.
									InsertTreeItem parentItem = Designer.treeSourceByTreeId[item.ParentID];
									Designer.insertedNodeDataSource.Remove(item);
									insertTreeItems1.Add(item);
									// If removing the child left the parent's tree ID absent, the
									// parent item fetched above is kept as well so Undo can
									// restore it.
									if (!Designer.treeSourceByTreeId.ContainsKey(item.ParentID))
									{
										insertTreeItems1.Add(parentItem);
									}
								}
							}
							for (int loop3 = 0; loop3 < deleteNode.ToLinked.Count; loop3++)
							{
								RefLink refLink = deleteNode.ToLinked[loop3];
								refLink.ToNode.FromLinked.Remove(refLink);
								Designer.DESIGNER.TempVisibleID(refLink.ID, visible: false);
								objs[refLink.ID] = refLink;
								objIDs.Add(refLink.ID);
								Designer.RemoveObjReference(refLink);
								InsertTreeItem item = Designer.treeSourceBysimId[refLink.ID];
								if (item != null)
								{
									InsertTreeItem parentItem = Designer.treeSourceByTreeId[item.ParentID];
									Designer.insertedNodeDataSource.Remove(item);
									insertTreeItems1.Add(item);
									if (!Designer.treeSourceByTreeId.ContainsKey(item.ParentID))
									{
										insertTreeItems1.Add(parentItem);
									}
								}
							}
							Designer.RemoveObjReference(deleteNode);
							InsertTreeItem objItem = Designer.treeSourceBysimId[deleteNode.ID];
							if (objItem != null)
							{
								if (Designer.treeSourceByTreeId.ContainsKey(objItem.ParentID))
								{
									InsertTreeItem parentItem = Designer.treeSourceByTreeId[objItem.ParentID];
									Designer.insertedNodeDataSource.Remove(objItem);
									insertTreeItems1.Add(objItem);
									if (!Designer.treeSourceByTreeId.ContainsKey(objItem.ParentID))
									{
										insertTreeItems1.Add(parentItem);
									}
								}
								else
								{
									Designer.insertedNodeDataSource.Remove(objItem);
									insertTreeItems1.Add(objItem);
								}
							}
						}
					}
				}
				// Diverter cleanup gets every selected node and link ID at once, after all
				// deletions have run.
				Designer.DiverterRemoveProcess(objIDs);
				Designer.RefrashDataInsertedTreeView();
				Designer.OCUZCUListGridUpdate();
				Designer.DESIGNER.selectionHelper.ClearSelection();
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}

		public override void Undo(List<uint> ids)
		{
			try
			{
				// An empty objs means Execute removed nothing or never ran.
				if (objs.Count == 0)
				{
					return;
				}
				bool stationPose = false;
				for (int i = 0; i < objIDs.Count; i++)
				{
					// IDs already back in NodeReferenceByID, or never stored in objs, are skipped.
					if (Designer.NodeReferenceByID.ContainsKey(objIDs[i]) || !objs.ContainsKey(objIDs[i]))
					{
						continue;
					}
					NodeReference node = objs[objIDs[i]];
					// DeleteUndo_Connect gets the whole objs map and returns the IDs to make
					// visible again.
					List<uint> deleteNodeIDs = node.DeleteUndo_Connect(Designer.NodeReferenceByID, objs);
					for (int loop = 0; loop < deleteNodeIDs.Count; loop++)
					{
						Designer.DESIGNER.TempVisibleID(deleteNodeIDs[loop], visible: true);
					}
					// While stationPose is still false, a rail-lines node sets it and skips the
					// label step; once the flag is set, later rail-lines nodes fall through to
					// that step.
					if (!stationPose && ((node is RefAgvRailLines) || node is RefOhtRailLines || node is RefShuttleRailLines))
					{
						stationPose = true;
						continue;
					}
					// Top-level nodes other than links that have no label get one at the node
					// position divided by 100, e.g. (500, 200, 0) gives (5, 2, 0).
					if (node.ParentID == -1 && !Designer.DESIGNER.DicNameLabel.ContainsKey(node.ID) && !(node is RefLink))
					{
						Designer.DESIGNER.DicNameLabel[node.ID] = (node.Name, node.Position.Clone() / 100f);
					}
					else if (!stationPose && (node is RefPoint || node is RefStation))
					{
						stationPose = true;
					}
				}
				// All items are added before any SetParentID call, so every restored item is
				// already in the data source when parents are set.
				for (int j = 0; j < insertTreeItems1.Count; j++)
				{
					Designer.insertedNodeDataSource.Add(insertTreeItems1[j]);
				}
				for (int i2 = 0; i2 < insertTreeItems1.Count; i2++)
				{
					// Category items are registered again by name in their parent's
					// classCategories when the parent's tree ID is known.
					if (insertTreeItems1[i2].IsCate && Designer.treeSourceByTreeId.ContainsKey(insertTreeItems1[i2].ParentID))
					{
						Designer.treeSourceByTreeId[insertTreeItems1[i2].ParentID].classCategories.Add(insertTreeItems1[i2].Name, insertTreeItems1[i2]);
					}
					insertTreeItems1[i2].SetParentID(insertTreeItems1[i2].ParentID, Designer);
				}
				Designer.RefrashDataInsertedTreeView();
				Designer.InitializeListBox();
				// Bay labels are rebuilt once if any rail-lines, point or station node came back.
				if (stationPose)
				{
					Designer.DESIGNER.BayLabelSetting();
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}

		private InsertTreeItem AddTreeList(NodeReference node)
		{
			string ncate = node.GetType().Name.Replace("Ref", "");
			InsertTreeItem item = new InsertTreeItem(node.Name, Designer.SelectFloorID, ncate, Designer.dicFloorTreeItem[Designer.SelectFloorID].FloorHeight, 1, node.ID, Designer);
			Designer.insertedNodeDataSource.Add(item);
			return item;
		}

		public override void RemoveCommand()
		{
			try
			{
				// Every object in objs, hidden but kept by Execute, has its instance removed by
				// parent ID and ID.
				foreach (KeyValuePair<uint, NodeReference> obj2 in objs)
				{
					Designer.DESIGNER.RemoveInstance(obj2.Value.ParentID, obj2.Key);
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}
	}
}
