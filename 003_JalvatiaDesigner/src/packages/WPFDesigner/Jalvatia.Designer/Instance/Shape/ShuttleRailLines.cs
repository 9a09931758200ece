/*
 * Shuttle-rail version of the line-drawing shape. The Lines base class runs the drawing, splitting
 * and grouping. Each ByClass override supplies the shuttle-rail point, line and group node types,
 * plus a new ShuttleRailLines for follow-on shapes. checkPointType and checkLineType let the base
 * class recognise only shuttle-rail points and lines. Both constructors set the same line, point
 * and TwoConColor colours.
 */
namespace Jalvatia.Designer
{
    using Jalvatia.Animation;
    using Jalvatia.Animation.User;
    using System.Collections.Generic;
    using THREE;

    public class ShuttleRailLines : Lines
    {
        /// <summary>
        /// Builds the colours through the shape manager; the editor-only constructor below uses the
        /// shape's own converter instead.
        /// </summary>
        public ShuttleRailLines(ModelDesigner editor, ShapeManager shapeManager) : base(editor, shapeManager)
        {
            this.LineColor = this.SM.ConvertHexToColor("0x66CDAA");
            this.PointColor = this.SM.ConvertHexToColor("0xff0000");
            this.TwoConColor = this.SM.ConvertHexToColor("0x7B1FA2");
        }
        public ShuttleRailLines(ModelDesigner editor) : base(editor)
        {
            this.LineColor = this.ConvertHexToColor("0x66CDAA");
            this.PointColor = this.ConvertHexToColor("0xff0000");
            this.TwoConColor = this.ConvertHexToColor("0x7B1FA2");
        }

        public bool StartCreate { get; set; }

        protected override void ProcessGenGroupByClass()
        {
            // The group node is a RefShuttleRailLines, with RefShuttleRailPoint for its points.
            this.ProcessGenGroup(new RefShuttleRailLines(), new RefShuttleRailPoint());
        }

        protected override RefLine GenPointLineByClass(Object3D objExtStartPt, Object3D objEndPt, Object3D objLine)
        {
            return this.GenPointLine(objExtStartPt, objEndPt, objLine, new RefShuttleRailPoint(), new RefShuttleRailLine());
        }

        protected override bool checkPointType(NodeReference refNode)
        {
            if (refNode is RefShuttleRailPoint)
            {
                return true;
            }
            return false;
        }

        protected override bool checkLineType(NodeReference refNode)
        {
            if (refNode is RefShuttleRailLine)
            {
                return true;
            }
            return false;
        }
        protected override Lines GenShapeByClass(Object3D objNextPt, uint startPtID, uint endPtID, uint lineID)
        {
            // Follow-on shapes share this shape's editor and shape manager.
            return this.GenShape(new ShuttleRailLines(this._editor, this.SM), objNextPt, startPtID, endPtID, lineID);
        }
        protected override void ProcessSplitToParentByClass(ShapeManager shapeManager)
        {
            // Split pieces get a ShuttleRailLines built from the editor alone, without this shape
            // manager.
            this.ProcessSplitToParent(new RefShuttleRailLine(), new RefShuttleRailPoint(), new ShuttleRailLines(this._editor), shapeManager);
        }
        protected override void ProcessSplitToOtherByClass(ShapeManager shapeManager)
        {
            // On the first click only a start point is supplied, with no line, end point or
            // follow-on shape.
            if (this.FirstClick == true)
            {
                this.ProcessSplitToOther(new RefShuttleRailPoint(), null, null, null, shapeManager);
            }
            else
            {
                // When the start point mesh's SimID is already a registered node, it is reused and
                // only a new line and end point are made; otherwise a new start point is made as
                // well.
                if (this._editor.NodeReferenceByID.ContainsKey(this.StartPointMesh.SimID))
                {
                    this.ProcessSplitToOther(null, new RefShuttleRailLine(), new RefShuttleRailPoint(), new ShuttleRailLines(this._editor), shapeManager);
                }
                else
                {
                    this.ProcessSplitToOther(new RefShuttleRailPoint(), new RefShuttleRailLine(), new RefShuttleRailPoint(), new ShuttleRailLines(this._editor), shapeManager);
                }
            }
        }
        protected override void ProcessCompleteDrawingByClass()
        {
            // Finishing the drawing turns the current LineMesh into a shuttle-rail line node.
            this.ProcessCompleteDrawing(this.GenLine(new RefShuttleRailLine(), this.LineMesh));
        }
        /// <summary>
        /// Copying is handed to the shape manager's equipment copy at the given position.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return this.SM.CopyEqp(editor, mesh, pos);
        }
    }
}
