/*
 * Implements an interactive tool that draws directed links between existing nodes in the designer
 * scene and turns them into RefLink nodes with line and connector meshes. Create adds a marker
 * mesh to the scene. MouseMove raycasts for a hovered node and snaps the start point to it while
 * FirstClick is true, or the end point afterwards. The first left MouseUp fixes the start and adds
 * a preview line, and the second hands both node IDs to MakeLink. MakeLink may insert stations on
 * stocker rails or conveyors, expands buffer groups, applies CheckLinkValidity and builds each
 * link through MakeLinkNode, while Load rebuilds meshes for saved links and Escape discards the
 * temporary meshes.
 */
using Jalvatia.Animation;
using System.Windows.Forms;

using THREE;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Jalvatia.Designer;

/// <summary>
/// State lives in the properties below and in the base TempMeshs and TempLineSegments lists;
/// TempMeshs[0] is the marker added by Create, so Create must run before MouseMove or MouseUp index
/// it.
/// </summary>
public class Link : Shape
{
    /// <summary>
    /// Scene-space points for the two link ends (node positions divided by 100); they follow the
    /// mouse or snap to hovered nodes.
    /// </summary>
    public THREE.Vector3 StartPoint { get; set; }
    public THREE.Vector3 EndPoint { get; set; }
    /// <summary>
    /// True while the start is being chosen; the first accepted left click sets it false, and from
    /// then on MouseMove and MouseUp work on the end.
    /// </summary>
    public bool FirstClick { get; set; }
    public THREE.Color Color { get; set; }

    /// <summary>
    /// Mesh that shows the link; while drawing it is the preview line in TempMeshs, and MakeLink
    /// replaces it for each created link before MakeLinkNode positions it.
    /// </summary>
    public THREE.Mesh LinkLine { get; set; }
    /// <summary>
    /// Node ID under the start; 0 means no node, and MouseMove resets it to 0 on every move in the
    /// first stage before raycasting.
    /// </summary>
    public uint StartNodeID { get; set; }


    /// <summary>
    /// Node ID under the end; while it is 0 the second click makes no link.
    /// </summary>
    public uint EndNodeID { get; set; }

    /// <summary>
    /// When true, MakeLink also adds the reverse pair for every link it makes; MouseUp passes the
    /// value on to the next Link.
    /// </summary>
    public bool Twoway { get; set; }
    public Link(ShapeManager shapeManager) : base(shapeManager)
    {
        StartPoint = new Vector3();
        EndPoint = new Vector3();
        FirstClick = true;
        // Red, parsed from the hex string by the shape manager.
        this.Color = shapeManager.ConvertHexToColor("0xff0000");
        // Registers the new instance as the manager's current object, which is how a Link created
        // after a finished link takes over drawing.
        shapeManager.Object = this;
        ParentID = -1;
        EndNodeID = 0;
        Twoway = false;
    }
    public override void Create(ModelDesigner editor)
    {
        // The marker mesh becomes TempMeshs[0]; it is parked at (999, 999, 999) until MouseMove
        // places it at StartPoint.
        var mesh = GetShapeUnit(this.Color);
        TempMeshs.Add(mesh);
        mesh.Position.Set(999, 999, 999);
        mesh.Name = "Line";
        editor.DESIGNER._scene.Add(mesh);
    }

    public override string KeyDown(ModelDesigner editor, PreviewKeyDownEventArgs eventArgs, ShapeManager shapeManager)
    {
        // Escape clears the color labels and pulls every temporary mesh and outline from the
        // scene; it returns ClassName only when the start was already fixed, and an empty string
        // in every other case.
        if (eventArgs.KeyCode == Keys.Escape)
        {
            editor.DESIGNER.ColorLabelClear();
            this.TempMeshs.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            this.TempLineSegments.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            if (FirstClick)
            {
                return string.Empty;
            }
            return ClassName;
        }
        return string.Empty;
    }

    public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
    {
        // Any exception ends the loop for the remaining entries and is discarded.
        try
        {
            // The same LinkLine and conMesh objects are repositioned and passed to SetInstanceMesh
            // once per saved entry.
            this.LinkLine = this.GetLineUnit(this.Color);
            var conMesh = this.GetConUnit(this.Color);

            foreach (var d in data)
            {
                // An entry with no _id is read as ID 1; entries whose ID fails to parse or is not
                // a known node are skipped.
                if (uint.TryParse(d.GetValueOrDefault("_id", "1"), out uint simId) && editor.NodeReferenceByID.ContainsKey(simId))
                {

                    var linkData = editor.NodeReferenceByID[simId] as RefLink;

                    // Stored positions are 100 times scene units, so dividing by 100 gives scene
                    // coordinates; for example a node at (500, 200, 0) sits at (5, 2, 0).
                    THREE.Vector3 linkStart = (THREE.Vector3)linkData.FromNode.Position / 100;
                    THREE.Vector3 linkEnd = (THREE.Vector3)linkData.ToNode.Position / 100;

                    THREE.Vector3 direction = new THREE.Vector3().SubVectors(linkEnd, linkStart);  // 방향 벡터 계산
                    float distance = direction.Length();  // 방향 벡터의 길이 계산

                    // The line sits at the midpoint: from (0, 0, 0) to (4, 2, 0) gives direction
                    // (4, 2, 0), distance about 4.47 and position (2, 1, 0).
                    LinkLine.Position = new THREE.Vector3().AddVectors(linkStart, linkEnd).MultiplyScalar(.5f);

                    SM.ApplyQuaternionToMesh(LinkLine, direction, distance, 1);
                    conMesh.Quaternion.Copy(LinkLine.Quaternion);
                    conMesh.Position = LinkLine.Position.Clone();
                    // The connector copies the line's orientation and position and is raised 0.1
                    // on Z.
                    conMesh.Position.Z += .1f;
                    // The RefLink's stored position is set to the midpoint, scaled back up by 100
                    // to the storage scale.
                    linkData.Position = LinkLine.Position * 100;
                    SM.SetInstanceMesh(conMesh, simId, this.Color, editor.DESIGNER);
                    SM.SetInstanceMesh(LinkLine, simId, this.Color, editor.DESIGNER);
                }
            }
            
        }
        catch
        {

        }
    }

    /// <summary>
    /// Does nothing; both clicks are handled on button release in MouseUp.
    /// </summary>
    public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
    {
    }

    public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
    {
        // Only the left button acts; other buttons leave the state unchanged.
        if (eventArgs.Button == MouseButtons.Left)
        {
            if (FirstClick)
            {
                // With no hovered start node (StartNodeID 0) the click does nothing and FirstClick
                // stays true.
                if (StartNodeID != 0)
                {
                    //시작점 위치 찾는 곳
                    if (editor.NodeReferenceByID.ContainsKey(StartNodeID) && editor.NodeReferenceByID[StartNodeID] is RefStockerRail line)
                    {
                  
                        // These locals shadow the StartPoint and EndPoint properties; they hold
                        // the rail's ends in scene units, and only this.StartPoint writes the
                        // property.
                        THREE.Vector3 StartPoint = (THREE.Vector3)line.StartPoint.Position / 100;
                        THREE.Vector3 EndPoint = (THREE.Vector3)line.EndPoint.Position / 100;
                        // With an orthographic camera the mouse is projected straight onto the
                        // rail segment; with any other camera ProjectMouseOntoSegment uses the
                        // raycaster's ray instead.
                        if (editor.DESIGNER._camera is THREE.OrthographicCamera ortho)
                        {
                            // 선분 방향 벡터
                            THREE.Vector3 segmentDir = EndPoint.Clone()
                                                               .Sub(StartPoint)
                                                               .Normalize();

                            // 선분 시작점(StartPoint)에서 마우스 위치까지의 벡터
                            THREE.Vector3 pointVector = new Vector3(mousePos.X, mousePos.Y, StartPoint.Z)
                                              .Sub(StartPoint);

                            // 선분 방향에 대한 마우스 위치의 프로젝션 비율
                            // t는 0(선 시작점) ~ 선분 길이(선 끝점) 범위로 클램프됩니다.
                            float t = Math.Max(0, Math.Min(EndPoint.Clone().Sub(StartPoint).Length(), Vector3.Dot(pointVector, segmentDir)));

                            // t를 이용해 프로젝션된 점 계산 (X, Y 보간)
                            THREE.Vector3 projectedPoints = StartPoint.Clone()
                                                               .Add(segmentDir.MultiplyScalar(t));

                            THREE.Vector3 projected = StartPoint.Clone()
                                                              .Add(projectedPoints.Clone().Sub(StartPoint));
                            // Example: rail from (0, 0, 0) to (10, 0, 0); mouse at (4, 3) gives a
                            // dot product of 4 and the point (4, 0, 0), mouse at (12, 3) gives 12,
                            // clamped to the length 10, so (10, 0, 0), and a mouse behind the
                            // start clamps to 0.
                            this.StartPoint = projected;
                        }
                        else
                        {
                            this.StartPoint = ProjectMouseOntoSegment(editor.DESIGNER.raycaster.ray, editor.DESIGNER._camera, StartPoint, EndPoint);
                        }
                       
                    }
                    else if (editor.NodeReferenceByID.ContainsKey(StartNodeID) && (editor.NodeReferenceByID[StartNodeID] is RefStockerRailStation || editor.NodeReferenceByID[StartNodeID] is RefConveyor))
                    {

                        // Rail stations and conveyors are accepted on any floor and start at their
                        // node position.
                        this.StartPoint = ((THREE.Vector3)editor.NodeReferenceByID[StartNodeID].Position) / 100;
                  
                    }
                    else if(editor.NodeReferenceByID.ContainsKey(StartNodeID) && editor.NodeReferenceByID[StartNodeID] is RefLifter lifter)
                    {
                        // A lifter spans the floors between its two floor numbers in either order;
                        // StartFloor 3 and EndFloor 1 give a = 1 and b = 3.
                        uint a = Math.Min(lifter.StartFloor, lifter.EndFloor);
                        uint b = Math.Max(lifter.StartFloor, lifter.EndFloor);

                            // 층 필터링: 현재 화면 floor가 a~b 범위에 없으면 reject
                        if (editor.SelectedFloor < a || editor.SelectedFloor > b)
                        {
                            // Outside that span the click is ignored and FirstClick stays true.
                            return;
                        }
                        this.StartPoint = ((THREE.Vector3)editor.NodeReferenceByID[StartNodeID].Position) / 100;

                    }
                    else if (editor.NodeReferenceByID.ContainsKey(StartNodeID) && editor.NodeReferenceByID[StartNodeID].Node_Layer == editor.SelectedFloor)
                    {

                        // Any other node type is accepted only when its Node_Layer equals the
                        // selected floor.
                        this.StartPoint = ((THREE.Vector3)editor.NodeReferenceByID[StartNodeID].Position) / 100;
                        
                    }
                    else
                    {
                        // For an unknown or rejected node the hover outlines are removed and the
                        // tool stays in the first stage.
                        this.TempLineSegments.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
                       return;
                    }
                   


                    // The preview line is added to TempMeshs after the marker, so TempMeshs[0]
                    // stays the marker.
                    this.LinkLine = this.GetLineUnit(this.Color);
                    this.StartNodeID = StartNodeID;
                    TempMeshs.Add(this.LinkLine);
                    editor.DESIGNER._scene.Add(this.LinkLine);



                    // From here the tool is in the end stage; EndPoint starts at the mouse and the
                    // marker moves there.
                    FirstClick = false;
                    EndPoint = mousePos.Clone();
                

                    TempMeshs[0].Position = new Vector3(EndPoint.X, EndPoint.Y, EndPoint.Z);


                    THREE.Vector3 direction = new THREE.Vector3().SubVectors(EndPoint, StartPoint);  // 방향 벡터 계산
                    float distance = direction.Length();  // 방향 벡터의 길이 계산

                    // The preview is passed .3f where finished links pass 1, then centered between
                    // the two points.
                    SM.ApplyQuaternionToMesh(this.LinkLine, direction, distance, .3f);
                    LinkLine.Position = new THREE.Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(.5f);
                    LinkLine.UpdateMatrix();
                    
                    
                }

            }
            else
            {
                // A second click on the start node itself does nothing.
                if (StartNodeID == EndNodeID)
                {
                    return;
                }

                // Without a hovered end node the click does nothing and the preview stays.
                if (EndNodeID != 0)
                {

                    bool check;
                    // Twoway is copied so the next Link keeps the same direction mode.
                    bool copyTwoway = this.Twoway;
                    if (this.Twoway)
                    {
                        check = MakeLink(editor, StartNodeID, EndNodeID, StartPoint, EndPoint, this.Twoway);
                    }
                    else
                    {
                        check = MakeLink(editor, StartNodeID, EndNodeID, StartPoint, EndPoint);
                    }


                    // Only after a successful MakeLink is a new Link created; its constructor
                    // makes it the manager's current object and Create adds its marker, so drawing
                    // continues from a fresh start, while on failure this instance stays in the
                    // end stage.
                    if (check)
                    {
                        Link link = new Link(SM) { ClassName = this.ClassName, Twoway = copyTwoway };
                        link.Create(editor);

                    }


                }
            }

        }

    }

    public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
    {
        // Labels are cleared on every move and re-added below for the node hovered now.
        editor.DESIGNER.ColorLabelClear();

        // Both branches need the marker from Create; with TempMeshs empty a move does nothing
        // beyond clearing labels.
        if (FirstClick && TempMeshs.Count > 0)
        {
            // Hover lookup order: stations first, then stocker rails, then any other instanced
            // mesh through GetIntersectsByRayCastLinkSimID; the first nonzero ID wins.
            uint id = GetStationIDByRayCast(editor, true);

            if (id == 0)
            {
                id = GetSTKLineIDByRayCast(editor);
            }
            if (id == 0)
            {
                id = GetIntersectsByRayCastLinkSimID(editor, true);
            }

            // Reset on each move so a node the mouse has left no longer counts as the start.
            StartNodeID = 0;
            if (id != 0)
            {

                StartNodeID = id;

                // Stations, rail stations and points snap to their node position.
                if (editor.NodeReferenceByID[id] is RefStation ||  editor.NodeReferenceByID[id] is RefStockerRailStation || editor.NodeReferenceByID[id] is RefPoint)
                {

                    StartPoint = ((THREE.Vector3)editor.NodeReferenceByID[id].Position) / 100;


                }
                else if (editor.NodeReferenceByID[id] is RefStockerRail line)
                {
                    // A rail snaps the point onto the segment between its two end nodes through
                    // SnapMouseToLine.
                    THREE.Vector3 linePoint1 = ((THREE.Vector3)editor.NodeReferenceByID[line.StartPoint_ID].Position) / 100;
                    THREE.Vector3 linePoint2 = ((THREE.Vector3)editor.NodeReferenceByID[line.EndPoint_ID].Position) / 100;
                    StartPoint = SnapMouseToLine(editor, linePoint1, linePoint2, mousePos);
                }
                else
                {

                    StartPoint = ((THREE.Vector3)editor.NodeReferenceByID[id].Position) / 100;

                }

                

                // A colored name label is added at the mouse, offset by (+5, -5), unless that node
                // already has a point-name label and point names are shown.
                if (editor.DESIGNER.DicPointNameLabel.ContainsKey(id) == false || editor.DESIGNER._isVisiblePointName == false)
                {
                    editor.DESIGNER.ColorLabelAdd(id, editor.NodeReferenceByID[id].Name ?? "", new Vector3(mousePos.X + 5, mousePos.Y - 5, mousePos.Z));
                }

            }
            else
            {
                // Nothing hovered: the point follows the mouse freely.
                StartPoint = mousePos.Clone();
            }

            TempMeshs[0].Position = new Vector3(StartPoint.X, StartPoint.Y, StartPoint.Z);



        }
        else if (!FirstClick && TempMeshs.Count > 0)
        {

            // Reset on each move, so a click only links to the node hovered at the latest move.
            EndNodeID = 0;
            // StartNodeID is passed to the station lookup here, and
            // GetIntersectsByRayCastLinkSimID with false returns 0 on the start node or its group
            // siblings.
            uint id = GetStationIDByRayCast(editor, false, StartNodeID);
            if (id == 0)
            {
                id = GetSTKLineIDByRayCast(editor);
            }
            if (id == 0)
            {
                id = GetIntersectsByRayCastLinkSimID(editor, false);
            }

            if (id != 0)
            {
                EndNodeID = id;

                if (editor.NodeReferenceByID[id] is RefStation || editor.NodeReferenceByID[id] is RefStockerRailStation || editor.NodeReferenceByID[id] is RefPoint)
                {

                    EndPoint = ((THREE.Vector3)editor.NodeReferenceByID[id].Position) / 100;


                }
                else if (editor.NodeReferenceByID[id] is RefStockerRail line)
                {
                    THREE.Vector3 linePoint1 = ((THREE.Vector3)editor.NodeReferenceByID[line.StartPoint_ID].Position) / 100;
                    THREE.Vector3 linePoint2 = ((THREE.Vector3)editor.NodeReferenceByID[line.EndPoint_ID].Position) / 100;
                    EndPoint = SnapMouseToLine(editor, linePoint1, linePoint2, mousePos);
                }
                else
                {

                    EndPoint = ((THREE.Vector3)editor.NodeReferenceByID[id].Position) / 100;

                }

                if (editor.DESIGNER.DicPointNameLabel.ContainsKey(id) == false || editor.DESIGNER._isVisiblePointName == false)
                {
                    editor.DESIGNER.ColorLabelAdd(id, editor.NodeReferenceByID[id].Name ?? "", new Vector3(mousePos.X + 5, mousePos.Y - 5, mousePos.Z));
                }

            }
            else
            {



                EndPoint = mousePos.Clone();


            }

            // The marker follows the end, and the preview line is re-oriented and re-centered
            // between StartPoint and EndPoint on each move.
            TempMeshs[0].Position = new Vector3(EndPoint.X, EndPoint.Y, EndPoint.Z);



            THREE.Vector3 direction = new THREE.Vector3().SubVectors(EndPoint, StartPoint);  // 방향 벡터 계산
            float distance = direction.Length();  // 방향 벡터의 길이 계산

            SM.ApplyQuaternionToMesh(this.LinkLine, direction, distance, .3f);
            LinkLine.Position = new THREE.Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(.5f);
            LinkLine.UpdateMatrix();


        }
    }

    public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
    {
        // Copying is delegated to CopyEqp with the mesh and target position.
        return SM.CopyEqp(editor, mesh, pos);
    }

    /// <summary>
    /// Returns true when at least one RefLink was created. Both IDs must be known and pass
    /// CheckLinkValidity; ends on stocker rails or conveyors may first be replaced by stations, and
    /// a buffer group end is expanded to its members.
    /// </summary>
    public bool MakeLink(ModelDesigner editor, uint startNodeID, uint endNodeID, THREE.Vector3 startPos, THREE.Vector3 endPos, bool twoway = false)
    {
        if (editor.NodeReferenceByID.ContainsKey(startNodeID) && editor.NodeReferenceByID.ContainsKey(endNodeID))
        {
            var startNode = editor.NodeReferenceByID[startNodeID];
            var endNode = editor.NodeReferenceByID[endNodeID];
            if (!this.CheckLinkValidity(startNode, endNode))
                return false;
            bool SPTCreated = false;
            // Stations created here, keyed by their mesh; they go to CreatesComplete before the
            // links and are removed again if no link results.
            Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference> SPTmakeLink = new();
            // With a rail at the start, a new RefStockerRailStation is placed at startPos raised
            // 0.1 on Z, registered in the rail's StationList and its parent group, and it replaces
            // the rail as startNode.
            if (startNode is RefStockerRail || startNode is RefStockerRailStation)
            {
                if (startNode is RefStockerRail rail)
                {


                    var station = this.GetStationUnit();
                    station.Scale = new Vector3(2, .5f, 2);
                    station.Rotation.X = (float)Math.PI / 2;
                    startPos.Z += .1f;
                    station.Position = startPos;
                    RefStockerRailStation stationRef = new();
                    stationRef.Line = rail;
                    stationRef.Lineid = rail.ID;
                    rail.StationList.Add(stationRef);
                    stationRef.RackIDText = string.Empty;

                    stationRef.ParentID = rail.ParentID;
                    stationRef.Node_Layer = rail.Node_Layer;
                    // Requires the rail's ParentID to be a key of _GroupByChildID.
                    editor.DESIGNER._GroupByChildID[(uint)rail.ParentID].Add(stationRef.ID);



                    SPTmakeLink.Add(station, stationRef);



                    startNode = stationRef;
                    SM.SetInstanceMesh(station, stationRef.ID, new Color(255, 255, 0), editor.DESIGNER);
                }
                // If the other end is a conveyor, a RefConveyorStation of that conveyor found
                // among its parent's CoupledModels is reused; otherwise a new one is created at
                // the conveyor's position and the conveyor's type is set.
                if (endNode is RefConveyor startCon)
                {
                    // Picks the first station whose ConveyorID equals the conveyor's ID.
                    var findcon = editor.NodeReferenceByID[(uint)startCon.ParentID].CoupledModels.OfType<RefConveyorStation>().ToList().FirstOrDefault(station => { return station.ConveyorID == startCon.ID; });
                    if (findcon != null)
                    {
                        var find = findcon as RefConveyorStation;
                        if (find != null)
                        {
                            var con = find;
                            endNode = con;
                            endPos = new THREE.Vector3((float)startCon.Position.X / 100, (float)startCon.Position.Y / 100, (float)startCon.Position.Z / 100);
                            endPos.Z += .1f;
                        }


                    }
                    else
                    {
                        var station = this.GetStationUnit();
                        station.Rotation.X = (float)Math.PI / 2;
                        station.Scale = new Vector3(2, .5f, 2);
                        station.Position = new THREE.Vector3((float)startCon.Position.X / 100, (float)startCon.Position.Y / 100, (float)startCon.Position.Z / 100);
                        endPos = station.Position;
                        endPos.Z += .1f;
                        RefConveyorStation stationRef = new();
                        startCon.SetType("HOMEPOSTION");
                        stationRef.ConveyorID = endNode.ID;
                        (endNode as RefConveyor).StationList.Add(stationRef);
                        stationRef.ParentID = endNode.ParentID;
                        stationRef.Node_Layer = startCon.Node_Layer;
                        editor.DESIGNER._GroupByChildID[(uint)endNode.ParentID].Add(stationRef.ID);
                        SPTmakeLink.Add(station, stationRef);
                        endNode = stationRef;

                        SM.SetInstanceMesh(station, stationRef.ID, new Color(255, 255, 0), editor.DESIGNER);
                    }

                }
                // Any rail or rail-station start skips the same-floor check below.
                SPTCreated = true;
            }
            // Mirrors the block above for a rail or rail-station end, with a conveyor at the
            // start.
            if (endNode is RefStockerRail || endNode is RefStockerRailStation)
            {
                if (endNode is RefStockerRail rail)
                {
                    
                    // The station on the end rail is placed by projecting endPos onto the rail
                    // segment with the same clamped projection as MouseUp, so it lands between the
                    // rail's end points.
                    THREE.Vector3 startP = (THREE.Vector3)rail.StartPoint.Position / 100;
                    THREE.Vector3 endP = (THREE.Vector3)rail.EndPoint.Position / 100;

                    THREE.Vector3 mousePos = new THREE.Vector3(endPos.X, endPos.Y, startP.Z);
                  
                    THREE.Vector3 segmentDir = endP.Clone()
                                                       .Sub(startP)
                                                       .Normalize();

                    // 선분 시작점(StartPoint)에서 마우스 위치까지의 벡터
                    THREE.Vector3 pointVector = new Vector3(mousePos.X, mousePos.Y, startP.Z)
                                      .Sub(startP);

                    // 선분 방향에 대한 마우스 위치의 프로젝션 비율
                    // t는 0(선 시작점) ~ 선분 길이(선 끝점) 범위로 클램프됩니다.
                    float t = Math.Max(0, Math.Min(endP.Clone().Sub(startP).Length(), Vector3.Dot(pointVector, segmentDir)));

                    // t를 이용해 프로젝션된 점 계산 (X, Y 보간)
                    THREE.Vector3 projectedPoints = startP.Clone()
                                                       .Add(segmentDir.MultiplyScalar(t));

                    THREE.Vector3 projected = startP.Clone()
                                                      .Add(projectedPoints.Clone().Sub(startP));

                    endPos = projected;

                    var station = this.GetStationUnit();
                    station.Rotation.X = (float)Math.PI / 2;
                    station.Scale = new Vector3(2, .5f, 2);
                    endPos.Z += .1f;
                    station.Position = endPos;
                    RefStockerRailStation stationRef = new();
                    stationRef.Line = rail;
                    stationRef.Lineid = rail.ID;
                    stationRef.RackIDText = string.Empty;
                    rail.StationList.Add(stationRef);
                    stationRef.ParentID = rail.ParentID;
                    stationRef.Node_Layer = rail.Node_Layer;
                    editor.DESIGNER._GroupByChildID[(uint)rail.ParentID].Add(stationRef.ID);


               
                        SPTmakeLink.Add(station, stationRef);
                        endNode = stationRef;
                    SM.SetInstanceMesh(station, stationRef.ID, new Color(255, 255, 0), editor.DESIGNER);
                }

                if (startNode is RefConveyor endCon)
                {
                    var findcon = editor.NodeReferenceByID[(uint)endCon.ParentID].CoupledModels.OfType<RefConveyorStation>().ToList().FirstOrDefault(station => { return station.ConveyorID == endCon.ID; });
                    if (findcon != null)
                    {

                        var find = findcon as RefConveyorStation;
                        if (find != null)
                        {
                            var con = find;
                            startNode = con;
                            startPos = new THREE.Vector3((float)endCon.Position.X / 100, (float)endCon.Position.Y / 100, (float)endCon.Position.Z / 100);
                            startPos.Z += .1f;
                        }

                    }
                    else
                    {
                        var station = this.GetStationUnit();
                        station.Rotation.X = (float)Math.PI / 2;
                        station.Scale = new Vector3(2, .5f, 2);
                        station.Position = new THREE.Vector3((float)endCon.Position.X / 100, (float)endCon.Position.Y / 100, (float)endCon.Position.Z / 100);
                        startPos = station.Position;
                        startPos.Z += .1f;
                        RefConveyorStation stationRef = new();
                        endCon.SetType("HOMEPOSTION");
                        stationRef.ConveyorID = startNode.ID;
                        (startNode as RefConveyor).StationList.Add(stationRef);
                        stationRef.ParentID = startNode.ParentID;
                        stationRef.Node_Layer = endCon.Node_Layer;
                        editor.DESIGNER._GroupByChildID[(uint)startNode.ParentID].Add(stationRef.ID);

                        SPTmakeLink.Add(station, stationRef);


                        startNode = stationRef;
                        SM.SetInstanceMesh(station, stationRef.ID, new Color(255, 255, 0), editor.DESIGNER);
                    }
                }
                SPTCreated = true;
            }

            // loader / unloader 계열 연결 허용
            if (startNode is RefLifter || endNode is RefLifter)
            {
                // A lifter at either end also lifts the floor restriction.
                SPTCreated = true;
            }

            if (SPTmakeLink.Count > 0)
            {
                // Created stations are passed to CreatesComplete before any link is built on them.
                this.CreatesComplete(editor, SPTmakeLink);

            }

            if (SPTCreated == false)
            {
                // Without a station or lifter, ends on different layers are refused; Node_Layer 1
                // and 2 return false.
                if (startNode.Node_Layer != endNode.Node_Layer)
                {
                    return false;
                }

            }


            // Directed (from, to) pairs to link.
            List<(NodeReference sNode, NodeReference eNode)> tuples = new();

            // A buffer group end is replaced by each member of its CoupledModels, and two groups
            // return false; for example a group of 3 with twoway gives 6 pairs.
            if (startNode is RefBufferGroup || endNode is RefBufferGroup)
            {
                if (startNode is RefBufferGroup bufferGroupStart)
                {
                    if (endNode is RefBufferGroup)
                    {
                        return false;
                    }
                    foreach (var item in bufferGroupStart.CoupledModels)
                    {
                        tuples.Add((item, endNode));
                        if (twoway)
                        {
                            tuples.Add((endNode, item));
                        }
                    }
                }
                else
                {
                    foreach (var item in (endNode as RefBufferGroup).CoupledModels)
                    {
                        tuples.Add((startNode, item));
                        if (twoway)
                        {
                            tuples.Add((item, startNode));
                        }
                    }
                }

            }
            else
            {
                // Plain case: one pair, plus its reverse when twoway.
                tuples.Add((startNode, endNode));
                if (twoway)
                {
                    tuples.Add((endNode, startNode));
                }
            }

            Dictionary<Object3D, NodeReference> createNodes = new();
            foreach (var item in tuples)
            {
                bool create = true;
                // A pair is skipped if the from node already has a ToLinked entry to the same
                // target, so repeated clicks add no duplicate.
                foreach (var item2 in item.sNode.ToLinked)
                {
                    if (item2.ToNode.ID == item.eNode.ID)
                    {
                        create = false;
                    }
                }

                // Validity is checked again per pair because the ends may now be stations or group
                // members that the first check never saw.
                if (!this.CheckLinkValidity(item.sNode, item.eNode))
                    create = false;

                if (create)
                {
                    // Each created link gets its own line mesh, assigned to LinkLine because
                    // MakeLinkNode reads it from there.
                    LinkLine = this.GetLineUnit(this.Color);
                    var linkRef = this.MakeLinkNode(editor, item.sNode, item.eNode);
                    createNodes.Add(LinkLine, linkRef);
                }
            }

            // Every pair can be dropped by the two checks above, for example a one-way link that
            // already exists.
            if (createNodes.Count == 0)
            {
                // no link to make: the rail station made for it goes again (a conveyor's new station always gets its link)
                foreach (var station in SPTmakeLink.Values.OfType<RefStockerRailStation>())
                {
                    // The StationList and group entries are undone before MultipleRemove receives
                    // all stations made in this call.
                    station.Line.StationList.Remove(station);
                    editor.DESIGNER._GroupByChildID[(uint)station.ParentID].Remove(station.ID);
                }
                this.MultipleRemove(editor, SPTmakeLink.Values.ToList());
                return false;
            }
            this.CreatesComplete(editor, createNodes);



            // Only on success are the marker, preview line and outlines taken out of the scene.
            this.TempMeshs.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            this.TempLineSegments.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Builds one RefLink between the two nodes and positions the mesh currently in LinkLine, so
    /// the caller must set LinkLine first; the line spans the nodes' stored positions, not the
    /// points passed to MakeLink.
    /// </summary>
    RefLink MakeLinkNode(ModelDesigner editor, NodeReference startNode, NodeReference endNode)
    {
        var linkRef = new RefLink();
        THREE.Vector3 linkStart = (THREE.Vector3)startNode.Position / 100;
        THREE.Vector3 linkEnd = (THREE.Vector3)endNode.Position / 100;

        THREE.Vector3 direction = new THREE.Vector3().SubVectors(linkEnd, linkStart);  // 방향 벡터 계산
        float distance = direction.Length();  // 방향 벡터의 길이 계산

        LinkLine.Position = new THREE.Vector3().AddVectors(linkStart, linkEnd).MultiplyScalar(.5f);
        // SetLink receives the midpoint scaled back up by 100, the storage scale.
        linkRef.SetLink(LinkLine.Position * 100, startNode, endNode);
        SM.ApplyQuaternionToMesh(LinkLine, direction, distance, 1);
        var conMesh = this.GetConUnit(this.Color);
        conMesh.Quaternion.Copy(LinkLine.Quaternion);
        conMesh.Position = LinkLine.Position.Clone();
        conMesh.Position.Z += .1f;
        SM.SetInstanceMesh(conMesh, linkRef.ID, this.Color, editor.DESIGNER);
        SM.SetInstanceMesh(LinkLine, linkRef.ID, this.Color, editor.DESIGNER);
        return linkRef;
    }

    /// <summary>
    /// Links two known nodes directly: only CheckLinkValidity is applied, with no station creation,
    /// buffer group expansion, duplicate check or reverse link, and the passed positions are
    /// replaced by the nodes' own.
    /// </summary>
    public bool NotCommandMakeLink(ModelDesigner editor, uint startNodeID, uint endNodeID, THREE.Vector3 startPos, THREE.Vector3 endPos)
    {
        if (editor.NodeReferenceByID.ContainsKey(startNodeID) && editor.NodeReferenceByID.ContainsKey(endNodeID))
        {
            var startNode = editor.NodeReferenceByID[startNodeID];
            var endNode = editor.NodeReferenceByID[endNodeID];
            if (!this.CheckLinkValidity(startNode, endNode))
                return false;

            startPos = ((THREE.Vector3)startNode.Position) / 100;
            endPos = ((THREE.Vector3)endNode.Position) / 100;


            THREE.Vector3 direction = new THREE.Vector3().SubVectors(endPos, startPos);  // 방향 벡터 계산
            float distance = direction.Length();  // 방향 벡터의 길이 계산

            // Reuses LinkLine when set and creates one only when it is null.
            if (this.LinkLine == null)
            {
                this.LinkLine = this.GetLineUnit(this.Color);
            }
            LinkLine.Position = new THREE.Vector3().AddVectors(startPos, endPos).MultiplyScalar(.5f);
            RefLink linkRef = new();
            linkRef.SetLink(LinkLine.Position * 100, startNode, endNode);

            // CreatesComplete receives the pair before the line's orientation is applied on the
            // next line.
            this.CreatesComplete(editor, new KeyValuePair<Object3D, NodeReference>(LinkLine, linkRef));
            SM.ApplyQuaternionToMesh(LinkLine, direction, distance, 1);
            var conMesh = this.GetConUnit(this.Color);
            conMesh.Quaternion.Copy(LinkLine.Quaternion);
            conMesh.Position = LinkLine.Position.Clone();
            conMesh.Position.Z += .1f;

            SM.SetInstanceMesh(conMesh, linkRef.ID, this.Color, editor.DESIGNER);
            SM.SetInstanceMesh(LinkLine, linkRef.ID, this.Color, editor.DESIGNER);
            this.TempMeshs.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            this.TempLineSegments.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
            return true;
        }
        else
        {
            return false;
        }
    }



    /// <summary>
    /// Rules for one directed pair, returning false at the first one broken.
    /// </summary>
    private bool CheckLinkValidity(NodeReference sNode, NodeReference eNode)
    {
        // These types may have at most one outgoing link; a RefConveyor that already links out
        // cannot start another, though it may receive several.
        if (sNode is RefConveyor || sNode is RefConveyorStation || sNode is RefTeleportStation || sNode is RefIROCV)
        {
            if (sNode.ToLinked.Count > 0)
            {
                return false;
            }
        }

        // These types may have at most one incoming link; RefConveyor is not among them.
        if (eNode is RefConveyorStation || eNode is RefTeleportStation || eNode is RefIROCV)
        {
            if (eNode.FromLinked.Count > 0)
            {
                return false;
            }
        }

        // RefIROCV 는 반드시 RefConveyor, RefConveyorStation 에 연결
        if (sNode is RefIROCV && !(eNode is RefConveyor) && !(eNode is RefConveyorStation))
        {
            return false;
        }
        if (eNode is RefIROCV && !(sNode is RefConveyor) && !(sNode is RefConveyorStation))
        {
            return false;
        }

        // RefDiverter 1. 는 다른 RefDiverter, RefConveyor, RefSource 만 연결할 수 있어야 함
        if (sNode is RefDiverter && !(eNode is RefConveyor || eNode is RefDiverter || eNode is RefSource))
        {
            return false;
        }
        if (eNode is RefDiverter && !(sNode is RefConveyor || sNode is RefDiverter || sNode is RefSource))
        {
            return false;
        }

        //RefBuffer 끼리는 연결 불가
        if (sNode is RefBuffer && eNode is RefBuffer)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Finds the node under the mouse among instanced meshes, outlines it and returns its ID, or 0
    /// when no hit qualifies.
    /// </summary>
    public uint GetIntersectsByRayCastLinkSimID(ModelDesigner editor, bool isStart)
    {
        var intersects = editor.DESIGNER.GetIntersectsByRayCast();


        // Outlines from the previous call are removed first, so at most one outline is shown.
        TempLineSegments.ForEach((mesh => { editor.DESIGNER._scene.Remove(mesh); }));
        TempLineSegments.Clear();

        if (intersects.Count > 0)
        {

            foreach (var d in intersects)
            {

                int instanceId = d.instanceId; // instanceId 속성 사용
                var dd = d.object3D as InstancedMesh;
                if (dd != null)
                {
                    // Instances map to node IDs through the pair of mesh type number and instance
                    // index.
                    var key = (dd.typeNum, instanceId);
                    if (editor.DESIGNER._InstanceToSimID.ContainsKey(key))
                    {



                        var simId = editor.DESIGNER._InstanceToSimID[key];

                        if (isStart == false)
                        {
                            // In the end stage a hit on the start node returns 0 at once instead
                            // of trying later hits.
                            if (StartNodeID == simId)
                            {
                                return 0;
                            }
                        }

                        if (editor.NodeReferenceByID.TryGetValue(simId, out var item))
                        {
                            // Hits on the listed types are passed over and the next hit is tried.
                            if (item is RefConveyorPoint ||
                                item is RefStockerRack ||
                                item is RefStockerCrane ||
                                item is RefStockerRailPoint ||
                                item is RefAgvRailLine ||
                                item is RefOhtRailLine ||
                                item is RefShuttleRailLine ||
                                item is RefIROCV ||
                                item is RefElevator ||
                                item is RefLifterPoint ||
                                item is RefConveyorStation ||
                                item is RefPortEquipment ||
                                item is RefLink

                                )
                                continue;

                            // In the end stage a node in the same parent group as the start is
                            // refused as well; this indexes _GroupByChildID with the item's
                            // ParentID.
                            if (isStart == false && item.ParentID > 0 && editor.DESIGNER._GroupByChildID[(uint)item.ParentID].Contains(StartNodeID))
                            {
                                return 0;
                            }

                            // 위치 정보 가져오기
                            var (_, position, scale, rotation, _) = editor.DESIGNER.GetDatafromInstaced(dd, instanceId);




                            // Outline edges are built for the hit instance and given its position,
                            // scale and rotation.
                            var selectObject = new SelectObject(dd, instanceId);
                            var tmpLine = this.GetEdges(selectObject);
                            tmpLine.Position = position; // 위치 설정
                            tmpLine.Scale = scale;
                            tmpLine.Quaternion = rotation;

                            TempLineSegments.Add(tmpLine);
                            // The outline is kept in TempLineSegments so the next call, Escape or
                            // a finished link removes it.
                            editor.DESIGNER._scene.Add(TempLineSegments[TempLineSegments.Count - 1]);
                            return simId; // 성공적으로 ID를 찾았으면 반환

                        }
                    }

                }
            }
        }

        return 0; // 일치하는 ID를 찾지 못한 경우
    }

}
