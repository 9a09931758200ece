/*
 * Calls SetReverse on the line, conveyor-line and lifter nodes among a list of IDs. Execute and
 * Undo both call SetReverseCommand, so undoing runs the same reversal again.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;

namespace Jalvatia.Designer.DataClass.Command
{
	public class ReverseObjectCommand : Command
	{
		private ModelDesigner Designer;

		private List<uint> EditorIDs;

		public ReverseObjectCommand(List<uint> editorIds, ModelDesigner model)
		{
			EditorIDs = editorIds;
			Designer = model;
		}

		public override void Execute()
		{
			try
			{
				SetReverseCommand();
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
				SetReverseCommand();
			}
			catch (Exception ex)
			{
				Logger.ErrorLogger.SaveLog(ex);
			}
		}

		private void SetReverseCommand()
		{
			// Return data from all nodes is collected in one map and sent once, and only if it is
			// not empty.
			Dictionary<uint, List<(string, object)>> returnDatas = new Dictionary<uint, List<(string, object)>>();
			for (int i = 0; i < EditorIDs.Count; i++)
			{
				// Missing IDs and null entries are skipped.
				if (!Designer.NodeReferenceByID.ContainsKey(EditorIDs[i]))
				{
					continue;
				}
				NodeReference nRef = Designer.NodeReferenceByID[EditorIDs[i]];
				if (nRef == null)
				{
					continue;
				}
				// Types are tried in the order RefLine, RefConveyorLines, RefLifter. The first
				// match handles the node, and nodes of any other type are left unchanged.
				RefLine model = nRef as RefLine;
				if (model != null)
				{
					model.SetReverse(Designer.NodeReferenceByID, returnDatas);
					continue;
				}
				RefConveyorLines model2 = nRef as RefConveyorLines;
				if (model2 != null)
				{
					model2.SetReverse(Designer.NodeReferenceByID, returnDatas);
					continue;
				}
				RefLifter model3 = nRef as RefLifter;
				if (model3 != null)
				{
					model3.SetReverse(Designer.NodeReferenceByID, returnDatas);
				}
			}
			if (returnDatas.Count > 0)
			{
				Designer.DESIGNER.SendReturnData(returnDatas);
			}
			// The selection effect is regenerated even when nothing was reversed.
			Designer.DESIGNER.selectionHelper.GenSelectEffect();
		}
	}
}
