/*
 * Undoable command holding an object reference, a designer, an editor ID, a tree item and a node
 * type. Undo returns at once when no object reference is held, and it passes any exception to the
 * error logger instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using Jalvatia.Animation;
using Jalvatia.Designer.Data;

namespace Jalvatia.Designer.DataClass.Command
{
    public class AdddObjectCommand : Command
    {
        private ObjectReference? Obj;
        private ModelDesigner? Designer;
        private uint EditorID;
        private InsertTreeItem? insertTreeItem;
        private string nodeType;

        public AdddObjectCommand(string nodeType, uint simID, object jsonMessage, ModelDesigner model, uint editorId)
        {
        }
        public override void Execute()
        {
        }

        public override void Undo(List<uint> ids)
        {
            try
            {
                if (Obj == null)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
    }
}
