/*
 * Sets the colours for AGV rail drawing and supplies rail-specific node types to the generic
 * line-drawing steps of Lines. Each "ByClass" override passes fresh RefAgvRailPoint,
 * RefAgvRailLine or RefAgvRailLines objects, or a new AgvRailLines tool, to the matching base
 * method. The type checks tell rail points and rail lines apart from other nodes.
 */
using Jalvatia.Animation.User;
using System.Collections.Generic;
using THREE;
using static Jalvatia.Designer.ModelDesigner;
using static Jalvatia.Designer.ShapeManager;

namespace Jalvatia.Designer
{
    /// <summary>
    /// AGV Rail Line Generator Tool
    /// </summary>
    public class AgvRailLines : Lines
    {
        #region Constructors
        /// <summary>
        /// Both constructors set the same three colours. This one converts them through SM; the
        /// editor-only one uses the statically imported ConvertHexToColor.
        /// </summary>
        public AgvRailLines(ModelDesigner editor, ShapeManager shapeManager) : base(editor, shapeManager)
        {
            LineColor = SM.ConvertHexToColor("0xE5D85C");
            PointColor = SM.ConvertHexToColor("0xff0000");
            TwoConColor = SM.ConvertHexToColor("0x7B1FA2");
        }

        public AgvRailLines(ModelDesigner editor) : base(editor)
        {
            LineColor = ConvertHexToColor("0xE5D85C");
            PointColor = ConvertHexToColor("0xff0000");
            TwoConColor = ConvertHexToColor("0x7B1FA2");
        }
        #endregion

        #region Features
        protected override void ProcessGenGroupByClass()
        {
            ProcessGenGroup(new RefAgvRailLines(), new RefAgvRailPoint());
        }

        /// <summary>
        /// Creates a rail point for the end and a rail line record for the segment.
        /// </summary>
        protected override RefLine GenPointLineByClass(Object3D objExtStartPt, Object3D objEndPt, Object3D objLine)
        {
            return GenPointLine(objExtStartPt, objEndPt, objLine, new RefAgvRailPoint(), new RefAgvRailLine());
        }

        protected override void ProcessCompleteDrawingByClass()
        {
            ProcessCompleteDrawing(GenLine(new RefAgvRailLine(), LineMesh));
        }

        /// <summary>
        /// Only RefAgvRailPoint nodes count as points for this tool.
        /// </summary>
        protected override bool checkPointType(Jalvatia.Animation.NodeReference refNode)
        {
            if (refNode is RefAgvRailPoint) return true;
            return false;
        }

        protected override bool checkLineType(Jalvatia.Animation.NodeReference refNode)
        {
            if (refNode is RefAgvRailLine) return true;
            return false;
        }

        /// <summary>
        /// Each follow-on segment gets its own AgvRailLines tool.
        /// </summary>
        protected override Lines GenShapeByClass(Object3D objNextPt, uint startPtID, uint endPtID, uint lineID)
        {
            return GenShape(new AgvRailLines(_editor, SM), objNextPt, startPtID, endPtID, lineID);
        }

        protected override void ProcessSplitToParentByClass(ShapeManager shapeManager)
        {
            ProcessSplitToParent(new RefAgvRailLine(), new RefAgvRailPoint(), new AgvRailLines(_editor), shapeManager);
        }

        /// <summary>
        /// Before the first click, only a new point is supplied. Afterwards, a start point whose
        /// SimID is already a known node is reused, so only a line and end point are created;
        /// otherwise a new start point is supplied as well.
        /// </summary>
        protected override void ProcessSplitToOtherByClass(ShapeManager shapeManager)
        {
            if (FirstClick)
            {
                ProcessSplitToOther(new RefAgvRailPoint(),null,null,null, shapeManager);
                return;
            }

            if (_editor.NodeReferenceByID.ContainsKey(StartPointMesh.SimID))
            {
                ProcessSplitToOther(null, new RefAgvRailLine(), new RefAgvRailPoint(), new AgvRailLines(_editor), shapeManager);
            }
            else
            {
                ProcessSplitToOther(new RefAgvRailPoint(), new RefAgvRailLine(), new RefAgvRailPoint(), new AgvRailLines(_editor), shapeManager);
            }
        }
        #endregion

        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }
}
