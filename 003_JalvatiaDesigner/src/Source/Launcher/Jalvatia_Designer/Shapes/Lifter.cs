/*
 * Creates and edits lifters in the 3D designer. A lifter is a group node that holds a start point,
 * an end point, an elevator box, and a translucent shaft box between the points. A right-click
 * creates a lifter at the preview position with a fixed height, and with a taller one when a floor
 * above the selected floor exists. Load rebuilds the meshes from saved lifters and their coupled
 * sub-nodes. ChangeParameter moves the endpoints and rescales the shaft when the height or floors
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using THREE;

namespace Jalvatia.Designer
{
    public class Lifter : Shape
    {
        /// <summary>
        /// StartPoint and EndPoint are in scene units, not the ×100 units of stored node positions.
        /// </summary>
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public Color Color { get; set; }
        public Lifter(ShapeManager shapeManager) : base(shapeManager)
        {
            StartPoint = new Vector3();
            EndPoint = new Vector3();
            Color = shapeManager.ConvertHexToColor("0x979797");
            shapeManager.Object = this;
            // Set to the current lifter's ID while it is being created or loaded, then used as the
            // key into the designer's group map.
            ParentID = -1;
        }
        public override void Create(ModelDesigner editor)
        {
            // The preview box, 10 by 10 by 1, is also used as the elevator mesh when the lifter is
            // placed.
            Mesh mesh = base.GetBoxUnit(Color);

            mesh.Scale.Set(10, 10, 1);
            mesh.Name = "Box";
            TempMeshs.Add(mesh);

            mesh.Position.Set(999, 999, 999);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                var mesh = base.GetBoxUnit(Color);
                // Three template meshes are shared by all records: box for elevators, point for
                // endpoints, translucent box for the shaft.
                var PMesh = base.GetPointUnit(Color);
                var opacityMesh = base.GetOpacityBoxUnit(Color);
                foreach (Dictionary<string, string> instance in data)
                {
                    if (uint.TryParse(instance.GetValueOrDefault("_id", "1"), out uint ID))
                    {
                        if (editor.NodeReferenceByID.ContainsKey(ID))
                        {
                            var lifter = editor.NodeReferenceByID[ID] as RefLifter;
                            editor.DESIGNER.DicNameLabel[ID] = (lifter.Name, (lifter.Position.Clone())/100 );
                            // Dictionary.Add throws when the ID already has a group. The catch
                            // below then ends the whole load.
                            editor.DESIGNER._GroupByChildID.Add(lifter.ID, new List<uint>());
                            ParentID = (int)lifter.ID;
                            Color hex = Color;
                            // The colour chosen here applies to the lifter's shaft and to all of
                            // its sub-nodes.
                            if (lifter.ObjectColor.Name != "ffffff")
                            {
                                if (lifter.ObjectColor.Name != "Transparent")
                                    hex = SM.ConvertDrawingColorToTHREEColor(lifter.ObjectColor);
                            }

                            foreach (var subNode in lifter.CoupledModels)
                            {
                                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(subNode.ID);
                                Mesh SubModel;
                                if (subNode is RefElevator)
                                {
                                    SubModel = mesh;
                                    mesh.Scale.Set(10, 10, 1);
                                }
                                else
                                {
                                    SubModel = PMesh;
                                    PMesh.Scale.Set(1.5f, 0.1f, 1.5f);
                                    // Every non-elevator sub-node whose ID is not StartPoint_ID is
                                    // taken as the end point.
                                    if (subNode.ID == lifter.StartPoint_ID)
                                    {
                                        StartPoint = (subNode.Position) / 100;
                                    } else
                                    {
                                        EndPoint = (subNode.Position) / 100;
                                    }
                                }
                                SubModel.Position = (subNode.Position) / 100;
                                SM.SetInstanceMesh(SubModel, subNode.ID, hex, editor.DESIGNER);
                            }
                            // The shaft spans the gap between the points and starts at the lower
                            // one. For example, start Z 0 and end Z 50 give height 50 at Z 0.
                            // StartPoint and EndPoint are fields, so a lifter without one of its
                            // points reuses the value from the previous record.
                            var distance = Math.Abs(EndPoint.Clone().Sub(StartPoint).Z);
                            var maxPointZ = Math.Min(StartPoint.Z, EndPoint.Z);
                            opacityMesh.Scale.Set(11, 11, distance);
                            opacityMesh.Position.Set(StartPoint.X, StartPoint.Y, maxPointZ);
                            SM.SetInstanceMesh(opacityMesh, lifter.ID, hex, editor.DESIGNER);

                        }
                    }
                }
            }
            catch { }

        }
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            var button = eventArgs.Button; // 해당 버튼 정보 획득
        }
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs , Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Right) 				
            {
                // The lifter is created only when GetCheckNodeByRayCast accepts the cursor
                // position.
                if (GetCheckNodeByRayCast(editor))
                {
                    Dictionary<Object3D, NodeReference> refs = new Dictionary<Object3D, NodeReference>();

                    StartPoint = mousePos.Clone();

                    Mesh mesh = (Mesh)TempMeshs[0];
                    RefLifter lifter = new RefLifter();
                    // Creating the group assigns lifter.ID, which every following step uses as the
                    // parent key.
                    CreateGroup(editor, lifter, mesh.Position);

                    ParentID = (int)lifter.ID;
                    editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());

                    // The default shaft is 50 units tall. If a floor numbered SelectedFloor + 1
                    // exists, it is 100 units tall. For example, mouse Z 0 gives an end Z of 50 or
                    // 100.
                    EndPoint = new Vector3(mousePos.X, mousePos.Y, mousePos.Z + 50);
                    bool MultiLayer = false;
                    if (editor.dicFloorTreeItem.Count > 1)
                    {
                        var floor = (int)editor.SelectedFloor + 1;
                        if (editor.dicFloorTreeItem.Values.Any(floorPlan => floorPlan.FloorNum == floor))
                        {
                            EndPoint = new Vector3(mousePos.X, mousePos.Y, mousePos.Z + 100);
                            MultiLayer = true;
                        }
                    }

                    Mesh PMesh = GetPointUnit(Color);
                    Mesh EMesh = GetPointUnit(Color);
                    Mesh opacityMesh = GetOpacityBoxUnit(Color);

                    Vector3 distance = EndPoint.Clone().Sub(StartPoint);
                    // The shaft's height is the Z gap, and its base is at the start point, which
                    // is also the lifter's stored position (×100).
                    opacityMesh.Scale.Set(11, 11, distance.Z);
                    opacityMesh.Position.Set(StartPoint.X, StartPoint.Y, StartPoint.Z);
                    lifter.Position = new Vector3(opacityMesh.Position.X * 100, opacityMesh.Position.Y * 100, opacityMesh.Position.Z * 100);
                    PMesh.Scale.Set(1.5f, 0.1f, 1.5f);
                    EMesh.Scale.Set(1.5f, 0.1f, 1.5f);
                    PMesh.Position = StartPoint;
                    EMesh.Position = EndPoint;

                    RefElevator Elevator = new RefElevator();
                    RefLifterPoint StartRef = new RefLifterPoint();
                    RefLifterPoint EndRef = new RefLifterPoint();
                    lifter.StartFloor = editor.SelectedFloor;
                    lifter.EndFloor = editor.SelectedFloor;
                    lifter.StartPoint = StartRef;
                    lifter.EndPoint = EndRef;
                    lifter.Elevator = Elevator;
                    // A single-floor lifter is one LifterDepth tall, and one spanning two floors
                    // is twice that.
                    lifter.LifterHeight = lifter.LifterDepth;

                    if (MultiLayer) 
                    {
                        lifter.EndFloor = editor.SelectedFloor + 1;
                        lifter.LifterHeight = lifter.LifterDepth * 2;
                        EndRef.Node_Layer = lifter.EndFloor;
                    }

                    // Every mesh is instanced under its node's ID, and every child ID is added to
                    // the group, before CreatesComplete registers the nodes.
                    SM.SetInstanceMesh(PMesh, StartRef.ID, Color, editor.DESIGNER);
                    SM.SetInstanceMesh(EMesh, EndRef.ID, Color, editor.DESIGNER);
                    SM.SetInstanceMesh(mesh, Elevator.ID, Color, editor.DESIGNER);
                    SM.SetInstanceMesh(opacityMesh, lifter.ID, Color, editor.DESIGNER);

                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(StartRef.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(EndRef.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(Elevator.ID);

                    refs.Add(PMesh, StartRef);
                    refs.Add(EMesh, EndRef);
                    refs.Add(mesh, Elevator);

                    CreatesComplete(editor, refs);
                    // Starts a fresh preview so that another lifter can be placed right away.
                    new Lifter(shapeManager) { ClassName = this.ClassName }.Create(editor);
                }
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (TempMeshs.Count > 0)
            {
                TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z );
            }
        }
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
        /// <summary>
        /// Only the lifter nodes in simIDs are changed, and only for the LifterHeight, StartFloor
        /// and EndFloor parameters.
        /// </summary>
        public override void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs)
        {
            foreach (var parentID in simIDs)
            {
                if (editor.NodeReferenceByID[parentID] is RefLifter refLifter)
                {
                    if (parameter == "LifterHeight" || parameter == "StartFloor" || parameter== "EndFloor") 
                    {
                        // LifterHeight is stored ×100. For example, 5000 gives a shaft 50 units
                        // tall.
                        float elevationHeight = (float)refLifter.LifterHeight / 100; 

                        Vector3 depth = new Vector3(0, 0, 1); 

                        bool twoFloor = refLifter.StartFloor > refLifter.EndFloor;
                        float start = (float)editor.DESIGNER.floors[(int)refLifter.StartFloor]["floorHeight"];
                        float end = (float)editor.DESIGNER.floors[(int)refLifter.EndFloor]["floorHeight"];
                        // These layer heights replace the floor values read just above and are the
                        // ones used.
                        start = editor.DESIGNER.GetLayerHeight(refLifter.StartFloor);
                        end = editor.DESIGNER.GetLayerHeight(refLifter.EndFloor);
                        // The height is measured from the lower floor. When StartFloor is above
                        // EndFloor, the start is placed above the end floor's height. Otherwise
                        // the end is placed above the start. For example, start floor at height 0
                        // with elevation 50 gives end Z 50, whatever height the end floor has.
                        if (twoFloor)
                        {
                            start = end+ elevationHeight;
                        }
                        else 
                         {
                            end = start + elevationHeight;                            
                            
                        }
                        refLifter.StartPoint.Node_Layer = refLifter.StartFloor;
                        refLifter.EndPoint.Node_Layer = refLifter.EndFloor;
                        refLifter.Elevator.Node_Layer = refLifter.StartFloor;
                        // The group sits on the lower of the two floors, and the elevator stays on
                        // the start floor.
                        refLifter.Node_Layer = Math.Min(refLifter.StartFloor, refLifter.EndFloor);
                        Vector3 startPos = new Vector3(refLifter.Position.X / 100, refLifter.Position.Y / 100, start);
                        Vector3 endPos = new Vector3(refLifter.Position.X / 100, refLifter.Position.Y / 100, end);
                        
                        // Rescales the shaft along Z to the new height, passed back in ×100 units.
                        editor.DESIGNER.ChangeLenScale(parentID, depth, elevationHeight * 100);

                        // Stored positions are ×100, while ChangePos below takes scene units. Both
                        // are updated so that the model and the view agree.
                        refLifter.StartPoint.Position = startPos * 100;
                        refLifter.EndPoint.Position = endPos * 100;
                        refLifter.Elevator.Position = startPos * 100;

                        editor.DESIGNER.ChangePos(refLifter.StartPoint.ID, startPos);
                        editor.DESIGNER.ChangePos(refLifter.Elevator.ID, startPos);
                        editor.DESIGNER.ChangePos(refLifter.EndPoint.ID, endPos);
                        // The group node is moved to whichever endpoint is lower, which matches
                        // the shaft's base.
                        if (refLifter.StartFloor > refLifter.EndFloor)
                        {
                            editor.DESIGNER.ChangePos(refLifter.ID, endPos);
                        } else
                        {
                            editor.DESIGNER.ChangePos(refLifter.ID, startPos);
                        }

                        // Rebuilds the selection outline so that it fits the resized lifter.
                        editor.DESIGNER.selectionHelper.GenSelLineBySelBox();
                    }
                }
            }
        }
    }
}
