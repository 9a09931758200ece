/*
 * Pastes copies of the selected nodes, shifted by an offset, and can take the paste back. The
 * constructor resolves the IDs to NodeReference objects once. Execute copies them through
 * NodeReference.Copy into a fresh map and records the new IDs in copyNodes. It then registers each
 * copy under its parent, adds tree items, reparents coupled models in the tree and hands the
 * copies to the mesh layer. Undo works only from copyNodes, so it has nothing to remove until
 * Execute has filled it.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.DataClass;
using THREE;

namespace Jalvatia.Designer.DataClass.Command
{
	public class PasteObjectCommand : Command
	{
		private ModelDesigner Designer;

		private List<NodeReference> lstSelNode = new List<NodeReference>();

		private Vector3 deltaVec = Vector3.Zero();

		/// <summary>
		/// IDs of the pasted copies; Undo deletes exactly these and passes the same list to every
		/// Delete call.
		/// </summary>
		private List<uint> copyNodes = new List<uint>();

		public PasteObjectCommand(List<uint> lstID, Vector3 diffPos, ModelDesigner model)
		{
			Designer = model;
			// Copied into a new vector so the command keeps its own offset rather than the
			// caller's instance.
			deltaVec = new Vector3(diffPos.X, diffPos.Y, diffPos.Z);
			for (int i = 0; i < lstID.Count; i++)
			{
				// IDs not in NodeReferenceByID are skipped without error, so lstSelNode can be
				// shorter than lstID.
				if (model.NodeReferenceByID.ContainsKey(lstID[i]))
				{
					lstSelNode.Add(model.NodeReferenceByID[lstID[i]]);
				}
			}
		}

		public override void Execute()
		{
			try
			{
				// With nothing resolved at construction there is nothing to paste; copyNodes stays
				// empty and Undo does nothing.
				if (lstSelNode.Count == 0)
				{
					return;
				}
				Dictionary<uint, NodeReference> CopyDic = new Dictionary<uint, NodeReference>();
				// Copies go onto the currently selected floor, whose number is passed to Copy.
				int floorNumber = Designer.dicFloorTreeItem[Designer.SelectFloorID].FloorNum;
				Dictionary<uint, NodeReference> NodeReferenceByID = Designer.NodeReferenceByID;
				List<int> nodeIDs3 = lstSelNode.Select((NodeReference i) => i.ParentID).Distinct().ToList();
				for (int loop3 = 0; loop3 < lstSelNode.Count; loop3++)
				{
					// Copy gets the offset scaled by 100, the unit of node positions, which labels
					// divide by 100; e.g. diffPos (1.5, 0, 2) becomes (150, 0, 200). Every copy
					// ends up in CopyDic keyed by ID.
					lstSelNode[loop3].Copy(ref NodeReferenceByID, CopyDic, deltaVec * 100f, (uint)floorNumber);
				}
				List<NodeReference> conNodes = CopyDic.Values.ToList();
				for (int i = 0; i < conNodes.Count; i++)
				{
					NodeReference node = conNodes[i];
					copyNodes.Add(node.ID);
					// Copies with a parent are added under that parent in _GroupByChildID, which
					// creates the child list the first time the parent appears.
					if (node.ParentID != -1)
					{
						if (!Designer.DESIGNER._GroupByChildID.ContainsKey((uint)node.ParentID))
						{
							Designer.DESIGNER._GroupByChildID.Add((uint)node.ParentID, new List<uint>());
						}
						Designer.DESIGNER._GroupByChildID[(uint)node.ParentID].Add(node.ID);
					}
				}
				// Tree items for all copies are added before the pass below looks up coupled
				// models in treeSourceBysimId.
				for (int loop2 = 0; loop2 < conNodes.Count; loop2++)
				{
					AddTreeList(conNodes[loop2]);
				}
				for (int loop = 0; loop < conNodes.Count; loop++)
				{
					for (int i3 = 0; i3 < conNodes[loop].CoupledModels.Count; i3++)
					{
						NodeReference node3 = conNodes[loop].CoupledModels[i3];
						// A coupled model's tree item is moved under its parent's tree item when
						// the parent has one; a coupled model with no parent only writes a console
						// message.
						if (node3.ParentID != -1)
						{
							if (Designer.treeSourceBysimId.ContainsKey((uint)node3.ParentID))
							{
								int parentTreeID = Designer.treeSourceBysimId[(uint)node3.ParentID].ID;
								Designer.treeSourceBysimId[node3.ID].SetParentID(parentTreeID, Designer);
							}
						}
						else
						{
							Console.WriteLine("Error in PastObjectCommand.cs");
						}
					}
				}
				Designer.RefrashDataInsertedTreeView();
				// The mesh layer receives the unscaled offset, unlike Copy above.
				Designer.DESIGNER.sm.PasteMesh(Designer, CopyDic, deltaVec);
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}

		private void AddTreeList(NodeReference node)
		{
			// The category is the type name with every "Ref" removed, e.g. RefStation gives
			// "Station".
			string ncate = node.GetType().Name.Replace("Ref", "");
			InsertTreeItem item = new InsertTreeItem(node.Name, Designer.SelectFloorID, ncate, Designer.dicFloorTreeItem[Designer.SelectFloorID].FloorHeight, 1, node.ID, Designer);
			Designer.insertedNodeDataSource.Add(item);
		}

		public override void Undo(List<uint> ids)
		{
			try
			{
				System.Collections.ObjectModel.ObservableCollection<InsertTreeItem> insertedNodeDataSource = Designer.insertedNodeDataSource;
				for (int i = 0; i < copyNodes.Count; i++)
				{
					uint copyNodeId = copyNodes[i];
					// Copies that are already absent from NodeReferenceByID are skipped.
					if (!Designer.NodeReferenceByID.ContainsKey(copyNodeId))
					{
						continue;
					}
					NodeReference node = Designer.NodeReferenceByID[copyNodeId];
					List<NodeReference> deleteNodes = new List<NodeReference>();
					// Delete fills deleteNodes with the nodes to drop. Each one's links are then
					// detached from the node at their other end, and only after that do the links
					// and the node lose their references and tree items.
					node.Delete(Designer.NodeReferenceByID, ref deleteNodes, copyNodes);
					RemoveProcess(node);
					for (int deleteNodeLoop = 0; deleteNodeLoop < deleteNodes.Count; deleteNodeLoop++)
					{
						NodeReference deleteNode = deleteNodes[deleteNodeLoop];
						for (int loop = 0; loop < deleteNode.FromLinked.Count; loop++)
						{
							RefLink refLink = deleteNode.FromLinked[loop];
							refLink.FromNode.ToLinked.Remove(refLink);
							Designer.RemoveObjReference(refLink);
							InsertTreeItem item = Designer.treeSourceBysimId[refLink.ID];
							if (item != null)
							{
								_ = Designer.treeSourceByTreeId[item.ParentID];
								insertedNodeDataSource.Remove(item);
							}
						}
						for (int loop2 = 0; loop2 < deleteNode.ToLinked.Count; loop2++)
						{
							RefLink refLink = deleteNode.ToLinked[loop2];
							refLink.ToNode.FromLinked.Remove(refLink);
							Designer.RemoveObjReference(refLink);
							InsertTreeItem item = Designer.treeSourceBysimId[refLink.ID];
							if (item != null)
							{
								_ = Designer.treeSourceByTreeId[item.ParentID];
								insertedNodeDataSource.Remove(item);
							}
						}
						Designer.RemoveObjReference(deleteNode);
						InsertTreeItem objItem = Designer.treeSourceBysimId[deleteNode.ID];
						if (objItem != null)
						{
							if (Designer.treeSourceByTreeId.ContainsKey(objItem.ParentID))
							{
								_ = Designer.treeSourceByTreeId[objItem.ParentID];
								insertedNodeDataSource.Remove(objItem);
							}
							else
							{
								insertedNodeDataSource.Remove(objItem);
							}
						}
					}
				}
				// The tree view and list grid are refreshed once, after all copies are gone.
				Designer.RefrashDataInsertedTreeView();
				Designer.OCUZCUListGridUpdate();
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}
	}
}
