/*
 * Moves a set of nodes with one shared vector and can move them back. Execute passes the vector to
 * NodeReference.Move for each node and keeps each node's old position and the vector in
 * positionDatas. It then reports positions and return data to DESIGNER. Undo calls Move again with
 * the negated vector, but only for IDs recorded in positionDatas.
 */
using THREE;

namespace Jalvatia.Designer.DataClass.Command
{
	public class SetPositionsCommand : Command
	{
		/// <summary>
		/// Per ID, the position before Execute and the vector that was passed to Move.
		/// </summary>
		private Dictionary<uint, (Vector3, Vector3)> positionDatas;

		private List<uint> ids;

		private Vector3 positionData;

		private ModelDesigner model;

		public SetPositionsCommand(List<uint> simIds, Vector3 positionData, ModelDesigner model)
		{
			this.positionData = positionData;
			this.model = model;
			ids = simIds;
			positionDatas = new Dictionary<uint, (Vector3, Vector3)>();
		}

		public override void Execute()
		{
			try
			{
				Dictionary<uint, Vector3> simIDPositions = new Dictionary<uint, Vector3>();
				Dictionary<uint, List<(string, object)>> returnDatas = new Dictionary<uint, List<(string, object)>>();
				foreach (uint id in ids)
				{
					Animation.NodeReference node = model.NodeReferenceByID[id];
					Vector3 currentPosition = node.Position.Clone();
					Vector3 newPosition = positionData;
					// Move fills simIDPositions and returnDatas itself, and its result decides the
					// branch below.
					bool resetPosition = node.Move(model.NodeReferenceByID, newPosition, simIDPositions, returnDatas);
					positionDatas[id] = (currentPosition, newPosition);
					// When Move returns true, the name label follows the node at its position
					// divided by 100. Otherwise the old position is written for the ID, replacing
					// any entry Move added.
					if (resetPosition)
					{
						if (model.DESIGNER.DicNameLabel.ContainsKey(id))
						{
							model.DESIGNER.DicNameLabel[id] = (node.Name, node.Position.Clone() / 100f);
						}
					}
					else if (simIDPositions.ContainsKey(id))
					{
						simIDPositions[id] = currentPosition;
					}
					else
					{
						simIDPositions.Add(id, currentPosition);
					}
				}
				// Each report is sent only when something was collected.
				if (simIDPositions.Count > 0)
				{
					model.DESIGNER.SetPositionReturn(simIDPositions);
				}
				if (returnDatas.Count > 0)
				{
					model.DESIGNER.SendReturnData(returnDatas);
				}
				model.DESIGNER.selectionHelper.GenSelLineBySelBox();
				model.RefrashDataInsertedTreeView();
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
				Dictionary<uint, Vector3> simIDPositions = new Dictionary<uint, Vector3>();
				Dictionary<uint, List<(string, object)>> returnDatas = new Dictionary<uint, List<(string, object)>>();
				foreach (uint id in this.ids)
				{
					if (!positionDatas.ContainsKey(id))
					{
						continue;
					}
					(Vector3, Vector3) data = positionDatas[id];
					Animation.NodeReference node = model.NodeReferenceByID[id];
					node.Position.Clone();
					// The vector from Execute with every component negated, e.g. (10, 0, -5)
					// becomes (-10, 0, 5).
					Vector3 newPosition = InvertXY(data.Item2);
					// The node's current position is recorded and its label moved only when Move
					// returns true.
					if (node.Move(model.NodeReferenceByID, newPosition, simIDPositions, returnDatas))
					{
						if (simIDPositions.ContainsKey(id))
						{
							simIDPositions[id] = node.Position;
						}
						else
						{
							simIDPositions.Add(id, node.Position);
						}
						if (model.DESIGNER.DicNameLabel.ContainsKey(id))
						{
							model.DESIGNER.DicNameLabel[id] = (node.Name, node.Position.Clone() / 100f);
						}
					}
				}
				if (simIDPositions.Count > 0)
				{
					// UpdatePositionReturn also receives the IDs that Move put into returnDatas.
					model.DESIGNER.UpdatePositionReturn(simIDPositions, returnDatas.Keys);
				}
				if (returnDatas.Count > 0)
				{
					model.DESIGNER.SendReturnData(returnDatas);
				}
				model.DESIGNER.selectionHelper.GenSelLineBySelBox();
				model.RefrashDataInsertedTreeView();
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}

		public Vector3 InvertXY(Vector3 pos)
		{
			// All three components are negated, Z included.
			return new Vector3(-pos.X, -pos.Y, -pos.Z);
		}
	}
}
