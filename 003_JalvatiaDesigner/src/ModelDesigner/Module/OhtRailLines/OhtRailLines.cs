/*
 * Specializes the generic line drawing for OHT rail lines. It sets rail colors and hands the OHT
 * rail reference types to the base class's grouping, splitting, line generation and completion
 * steps. KeyDown adds a curve mode on top of the base key handling: Space toggles a temporary arc
 * preview made of six segments through seven points, and Ctrl mirrors the arc to the other side.
 * The preview meshes are appended to TempMeshs after LineMesh, which is how they are found and
 * removed when curve mode is switched off.
 */
using CSScripting;
using Newtonsoft.Json;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using THREE;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalvatia.Designer;

public class OhtRailLines : Lines
{
    /// <summary>
    /// Both constructors set the same three colors. This one converts them through the given
    /// ShapeManager; the other uses the base class's own ConvertHexToColor.
    /// </summary>
    public OhtRailLines(ModelDesigner editor, ShapeManager shapeManager) : base(editor, shapeManager)
    {
        LineColor = this.SM.ConvertHexToColor("0x00BFFF");        //Cyan
        TwoConColor = this.SM.ConvertHexToColor("0x7B1FA2");      //purple
        PointColor = this.SM.ConvertHexToColor("0xff0000");      //red
    }
    public OhtRailLines(ModelDesigner editor) : base(editor)
    {
        LineColor = ConvertHexToColor("0x00BFFF");
        TwoConColor = ConvertHexToColor("0x7B1FA2");
        PointColor = ConvertHexToColor("0xff0000");     //red
    }

    /// <summary>
    /// The base handler runs first. A non-empty result means it has handled the key, and that
    /// result is returned unchanged.
    /// </summary>
    public override string KeyDown(ModelDesigner editor, PreviewKeyDownEventArgs eventArgs, ShapeManager shapeManager)
    {
        string res = base.KeyDown(editor, eventArgs, shapeManager);
        if (StringExtensions.IsEmpty(res) == false) return res;

        if (eventArgs.KeyCode == Keys.Space)
        {
            // Curve mode can only be toggled after the first click, once a start point exists.
            if (FirstClick == false)
            {
                DrawCurve = !DrawCurve;

                if (DrawCurve)
                {
                    // With curve mode on, six segment meshes are created and shown, and seven
                    // point meshes connect them: segment i runs from point i to point i + 1.
                    LstCurveLineMesh.Clear();
                    for (int i = 0; i < 6; ++i)
                    {
                        THREE.Mesh m = GetLineUnit(LineColor);
                        LstCurveLineMesh.Add(m);
                        editor.DESIGNER._scene.Add(m);

                        this.TempMeshs.Add(m);
                    }

                    LstCurvePointMesh.Clear();
                    for (int i = 0; i < 7; ++i)
                    {
                        THREE.Mesh m = GetPointUnit(SM.ConvertHexToColor("0xfff000"));
                        m.Scale = new THREE.Vector3(1, 1, 1);
                        LstCurvePointMesh.Add(m);

                        // Only points 1 to 5 are shown and tracked in TempMeshs. Points 0 and 6
                        // stay out of the scene and only supply positions for the two end
                        // segments.
                        if (i > 0 && i <6)
                        {
                            this.TempMeshs.Add(m);
                            editor.DESIGNER._scene.Add(m);
                        }
                    }

                    // UpdateArcPoints must run before the segments are drawn, because
                    // DrawTempLines reads the point positions.
                    this.UpdateArcPoints();

                    for (int i = 0; i < LstCurveLineMesh.Count; ++i)
                    {
                        DrawTempLines(editor, LstCurveLineMesh[i], LstCurvePointMesh[i].Position, LstCurvePointMesh[i + 1].Position, false);
                    }
                }
                else
                {
                    // With curve mode off, meshes are removed from the end of TempMeshs back to
                    // LineMesh, which stays. If LineMesh is not in the list, every temp mesh is
                    // removed.
                    for (int i = this.TempMeshs.Count - 1; i >= 0; --i)
                    {
                        if (TempMeshs[i] == this.LineMesh)
                        {
                            break;
                        }
                        editor.DESIGNER._scene.Remove(this.TempMeshs[i]);
                        this.TempMeshs.RemoveAt(i);
                    }

                }
            }

        }
        else if (eventArgs.KeyCode == Keys.ControlKey)
        {
            if (DrawCurve == true)
            {
                // Ctrl flips the arc direction, recomputes the seven points and redraws all six
                // segments; outside curve mode it does nothing.
                this.IsRightCurve = !this.IsRightCurve;

                this.UpdateArcPoints();

                for (int i = 0; i < LstCurveLineMesh.Count; ++i)
                {
                    DrawTempLines(editor, LstCurveLineMesh[i], LstCurvePointMesh[i].Position, LstCurvePointMesh[i + 1].Position, false);
                }
            }
        }

        // An empty result means the key was either handled here or ignored.
        return string.Empty;
    }

    protected override void ProcessGenGroupByClass()
    {
        this.ProcessGenGroup(new RefOhtRailLines(), new RefOhtRailPoint());
    }

    protected override Jalvatia.Animation.User.RefLine GenPointLineByClass(Object3D objExtStartPt, Object3D objEndPt, Object3D objLine)
    {
        return GenPointLine(objExtStartPt, objEndPt, objLine, new RefOhtRailPoint(), new RefOhtRailLine());
    }

    /// <summary>
    /// The point and line checks are plain type tests, so only RefOhtRailPoint and RefOhtRailLine
    /// nodes, or their subclasses, count as part of this shape.
    /// </summary>
    protected override bool checkPointType(NodeReference refNode)
    {
        if (refNode is RefOhtRailPoint)
            return true;
        return false;
    }

    protected override bool checkLineType(NodeReference refNode)
    {
        if (refNode is RefOhtRailLine)
            return true;
        return false;
    }

    protected override Jalvatia.Designer.Lines GenShapeByClass(Object3D objNextPt, uint startPtID, uint endPtID, uint lineID)
    {
        return GenShape(new OhtRailLines(_editor,SM), objNextPt, startPtID, endPtID, lineID);
    }
    
    protected override void ProcessSplitToParentByClass(ShapeManager shapeManager)
    {
        this.ProcessSplitToParent(new RefOhtRailLine(), new RefOhtRailPoint(), new OhtRailLines(_editor), shapeManager);
    }

    protected override void ProcessSplitToOtherByClass(ShapeManager shapeManager)
    {
        // Before the first click, only a new start-point reference is supplied. After it, the
        // start-point reference is null when StartPointMesh.SimID already names a known node, so
        // that node is reused. Otherwise a new start point is supplied together with the line, the
        // end point and the follow-on shape.
        if (FirstClick)
        {
            this.ProcessSplitToOther(new RefOhtRailPoint(), null, null, null, shapeManager);
        }
        else
        {
            if (_editor.NodeReferenceByID.ContainsKey(StartPointMesh.SimID))
            {
                this.ProcessSplitToOther(null, new RefOhtRailLine(), new RefOhtRailPoint(), new OhtRailLines(_editor), shapeManager);
            }
            else
            {
                this.ProcessSplitToOther(new RefOhtRailPoint(), new RefOhtRailLine(), new RefOhtRailPoint(), new OhtRailLines(_editor), shapeManager);
            }
        }
    }

    protected override void ProcessCompleteDrawingByClass()
    {
        this.ProcessCompleteDrawing(this.GenLine(new RefOhtRailLine(), LineMesh));
    }

    /// <summary>
    /// Rail lines are copied through CopyEqp, the same path the equipment shapes use.
    /// </summary>
    public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
    {
        return SM.CopyEqp(editor, mesh, pos);  // EQPMesh로 복사
    }
}
