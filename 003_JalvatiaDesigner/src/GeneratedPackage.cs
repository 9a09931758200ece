/*
 * Handles mouse-driven picking, rubber-band selection, dragging and copy placement of instanced
 * scene objects in the designer viewport. On mouse down it either picks the hit instance with the
 * lowest typeNum or starts a drag rectangle. Mouse up resolves that rectangle through the
 * selection box, applies a Shift toggle, or commits a move as a position command. The selection
 * itself lives in selectionBox.collection. GenSelLineBySelBox groups it by typeNum into
 * _dicSelNodes and builds one instanced edge overlay per type, and MoveProcess moves exactly those
 * groups, so that method must run before a move. Copy prunes the selection, shows translucent
 * plain-mesh previews that follow the mouse, and the next press in Copy mode issues the paste
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using OpenTK.WinForms;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using THREE;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 선택을 하기 위한 Helper 클래스 입니다.
    /// </summary>
    public class SelectionHelper
    {
        private float mouseWidth;
        private float mouseHeight;
        /// <summary>
        /// Shared with the viewport; its collection is the selection list that every method here
        /// reads and edits.
        /// </summary>
        public SelectionBox selectionBox; //선택 영역 상자
        private ImGuiManager imguiManager;
        /// <summary>
        /// True from a press on empty space until the matching mouse up; it gates the rectangle
        /// update and DrawSelectionBox.
        /// </summary>
        private bool isSelecting; //선택 하고있음
        /// <summary>
        /// Set by Shift at mouse down and reset at mouse up, or as soon as a move actually starts
        /// in Control_MouseMove.
        /// </summary>
        private bool isAddRemoveMode; //shift를 이용하여 추가, 빼기 상태인가?
        public  bool isDrag;
        /// <summary>
        /// Arms a move in two steps: a press that newly selects an instance clears this and then
        /// sets it again, so only a later press on a hit switches the editor to Move.
        /// </summary>
        private bool isMoveWait;
        private LineSegments _moveGuide; //Shift 누르고 드래그 하면 발생하는 선
        private bool _guideVisible;
        /// <summary>
        /// Maps (typeNum, instance index) to the mouse world position at press minus the instance
        /// position. Example: mouse (5,0,0) and instance (3,1,0) give (2,-1,0); with the mouse at
        /// (7,0,0), MoveProcess places the instance at (5,1,0).
        /// </summary>
        private Dictionary<(int typeID, int instID) , Vector3> _dicDiffFromPos = new();
        
        /// <summary>
        /// Pixel coordinates of the press; the two corners below are kept ordered for ImGui
        /// drawing.
        /// </summary>
        private Vector2 startPoint = new (); //화면상 마우스 눌러지는 위치
        private Vector2 pointTopLeft = new ();
        private Vector2 pointBottomRight = new ();
        /// <summary>
        /// World position at press, used by the Shift axis lock and by GetDiffVec for the committed
        /// move.
        /// </summary>
        private Vector3 _mouseDownPos = new ();
        /// <summary>
        /// Mouse world position when Copy started; the paste offset is measured from here.
        /// </summary>
        private Vector3 _mousePos4Copy = new ();

        /// <summary>
        /// The already-selected instance hit at mouse down, which a Shift mouse up removes from the
        /// selection.
        /// </summary>
        private List<(Object3D, int)> lstReadyObjs = new();
        
        /// <summary>
        /// 선택된 객체들.
        /// </summary>
        Dictionary<int,(InstancedMesh selObj, List<int> lstIndex)> _dicSelNodes = new(); //1
        /// <summary>
        /// One edge-overlay line object per typeNum, kept in step with _dicSelNodes.
        /// </summary>
        private Dictionary<int, LineSegments> _dicGenLines = new Dictionary<int, LineSegments>(); //2
        /// <summary>
        /// Per typeNum, the mouse world position minus the overlay position at build time, so the
        /// overlay follows the mouse with a fixed offset.
        /// </summary>
        private Dictionary<int, Vector3> _dicDiffFromInstPos = new ();
        /// <summary>
        /// Objects that ClearLines removes from the scene together with the overlays.
        /// </summary>
        public List<Object3D> _highlightObject = new(); //3
        
        ViewPort ViewPort;
        
        GLControl control;
        /// <summary>
        /// Builds each instance matrix from four vec4 attributes, which GLSL's mat4 constructor
        /// takes as columns, and then applies model-view and projection.
        /// </summary>
        private string vert = @"
    precision highp float;
    attribute vec3 position;
    attribute vec4 instanceMatrix0;
    attribute vec4 instanceMatrix1;
    attribute vec4 instanceMatrix2;
    attribute vec4 instanceMatrix3;

    uniform mat4 projectionMatrix;
    uniform mat4 modelViewMatrix;

    void main() {
        mat4 instanceMatrix = mat4(
            instanceMatrix0,
            instanceMatrix1,
            instanceMatrix2,
            instanceMatrix3
        );
        vec4 worldPosition = instanceMatrix * vec4(position, 1.0);
        gl_Position = projectionMatrix * modelViewMatrix * worldPosition;
    }
    ";
       
        /// <summary>
        /// Paints every fragment in one opaque uniform colour.
        /// </summary>
        private string frag = @"
    precision highp float;
    uniform vec3 color;
    void main() {
        gl_FragColor = vec4(color, 1.0);
    }
    ";
       

        /// <summary>
        /// ViewPort must be assigned before CreateMoveGuide, because the guide is added to
        /// ViewPort._scene.
        /// </summary>
        public SelectionHelper(ImGuiManager imGuiManager, GLControl control, ViewPort viewport, SelectionBox selectionBox)
        {
            control.MouseDown += Control_MouseDown;
            control.MouseMove += Control_MouseMove;
            control.MouseUp += Control_MouseUp;
            ViewPort = viewport;
            this.control = control;
            
            this.selectionBox = selectionBox;
            
            this.imguiManager = imGuiManager;
            CreateMoveGuide();
        }
        
        /// <summary>
        /// Two 1000-unit segments crossing at the local origin, one along X and one along Y. Depth
        /// testing is off so the guide stays visible through geometry. The early return keeps a
        /// second call from adding another guide.
        /// </summary>
        private void CreateMoveGuide()
        {
            if (_moveGuide != null) return;
            BufferGeometry geometry = new BufferGeometry();
            Single[]? array = new float[]{ -500, 0, 0, 500, 0, 0, 0, -500, 0, 0, 500, 0};
            geometry.SetAttribute("position", new BufferAttribute<Single>(array , 3));

            LineBasicMaterial material = new LineBasicMaterial() { Color = new Color(0x33CCFF), Transparent = true, Opacity = 0.6f, DepthTest = false };
            _moveGuide = new LineSegments(geometry, material);
            _moveGuide.Name = "MoveGuide";
            _moveGuide.Visible = false;
            ViewPort._scene.Add(_moveGuide);
        }

        public void Control_MouseDown(object? sender, MouseEventArgs e)
        {
            try
            {
                // Only non-middle, non-right buttons select, so the other buttons stay free for
                // other handlers.
                if (e.Button == MouseButtons.Middle || e.Button == MouseButtons.Right) return;
                
                // When ImGui wants the mouse, the click belongs to a UI panel and must not change
                // the scene selection.
                if (ImGuiNET.ImGui.GetIO().WantCaptureMouse ) return;
                
                if (ViewPort.editorType == EditorType.Select)
                {
                    _mouseDownPos = ViewPort._vector;
                    var lst = ViewPort.GetIntersectsByRayCast();
                    if (lst.Count > 0)
                    {
                        // Hits are ordered by typeNum, with non-instanced objects last through
                        // int.MaxValue. The pick is therefore decided by type rank, not by
                        // distance along the ray.
                        lst.Sort((a, b) =>
                        {
                            int ida = a.object3D is InstancedMesh mesh ? mesh.typeNum : int.MaxValue;
                            int idb = b.object3D is InstancedMesh mesh2 ? mesh2.typeNum : int.MaxValue;

                            return ida.CompareTo(idb);
                        });
                        
                        var intersect = lst[0]; //최종 선택 객체

                        int instanceId = intersect.instanceId; //instanced mesh의 index 번호
                        Object3D obj = intersect.object3D;
                        InstancedMesh? instMesh = obj as InstancedMesh;
                        if (instMesh != null)
                        {
                            //선택 배열 체크
                            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                                isAddRemoveMode = true;

                            // Returns null when this exact instance of this mesh is not yet
                            // selected.
                            var selObj = selectionBox.collection.Find((x) => x.object3D == instMesh && x.Index == instanceId);
                            if (selObj == null)
                            {
                                // A plain click replaces the selection, while a Shift click keeps
                                // what is already there.
                                if (!isAddRemoveMode)
                                    ClearSelection();

                                SelectObject so = new SelectObject(instMesh, instanceId);
                                
                                selectionBox.collection.Add(so);
                                isMoveWait = false;
                            }
                            else
                            {
                                // The instance is already selected: remember it so a Shift mouse
                                // up can deselect it.
                                lstReadyObjs.Clear();
                                lstReadyObjs.Add((intersect.object3D, instanceId));
                            }

                            // Maps the instance to its simulation id, then switches the editor to
                            // the floor layer of that node, so picking an object also changes the
                            // active floor.
                            var simID = ViewPort._InstanceToSimID[(((InstancedMesh)intersect.object3D).typeNum, instanceId)];
                            var floor = ViewPort._editor.NodeReferenceByID[simID].Node_Layer;
                            ViewPort._editor.ChangeFloorKey(floor);
                            
                            // Refreshes the raycaster from this event, so _vector holds this press
                            // position before it becomes the move reference.
                            ViewPort.UpdateRacaster(e);
                            _mouseDownPos = ViewPort._vector;
                            
                            
                        }

                        ClearLines();
                        GenSelectEffect();



                        // Offsets are rebuilt for every selected instance against the current
                        // press position. A selection holding the same (typeNum, index) twice
                        // makes Add throw, and the outer catch then logs it.
                        _dicDiffFromPos.Clear();
                        foreach (var selectObject in selectionBox.collection)
                        {
                            if (selectObject.object3D is InstancedMesh instanceMesh)
                            {
                                var row = ViewPort.GetDatafromInstaced(instanceMesh, selectObject.Index);
                                _dicDiffFromPos.Add((instanceMesh.typeNum, selectObject.Index), ViewPort._vector - row.posVector);
                            }
                        }
                        
                        // A second qualifying press, after the first one armed isMoveWait, enters
                        // Move mode.
                        if (isMoveWait)
                        {
                            ViewPort.editorType = EditorType.Move;
                        }
                        else
                        {
                            isMoveWait = true;
                        }
                    }
                    else //드래그 시작
                    {
                        isSelecting = true;
                        isMoveWait = false;
                        //미선택. 
                        if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                            isAddRemoveMode = true;
                        else
                        {
                            // A drag without Shift starts from an empty selection and an empty
                            // viewport select group.
                            ClearSelection();
                            ViewPort._selectGroup.Clear();
                        }
                        
                        StartSelect(e);
                        // Converts pixels to normalized device coordinates with Y flipped.
                        // Example: width 800 and x 200 give -0.5; height 600 and y 150 give 0.5.
                        selectionBox.startPoint.Set(
                            (e.X / (float)control.Width) * 2 - 1,
                            -(e.Y / (float)control.Height) * 2 + 1, 0.5f);
                    }

                    
                }
                else if(ViewPort.editorType == EditorType.Copy) //배치 상태라면... 자리 잡아주기
                {
                    // Collects each distinct simulation id behind the preview meshes.
                    List<uint> lstSimID4Paste = new();
                    
                    foreach (var item in _lstCopyTempMesh)
                    {
                        var simId = ViewPort._InstanceToSimID[(item.typeNum, item.instanceIndex)];
                        if(!lstSimID4Paste.Contains(simId))
                            lstSimID4Paste.Add(simId);
                    }

                    // The offset is the current mouse world position minus the position at Copy
                    // time, the same shift that CopyTempMoveProcess gives the previews.
                    ViewPort._editor.AddPasteCommand(ViewPort._selectGroup, ViewPort._vector - _mousePos4Copy);
                }
                
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed so the event handler returns normally.
                Logger.ErrorLogger.SaveLog(exc);
            }
        }

        private void Control_MouseMove(object? sender, MouseEventArgs e)
        {
            try
            {
            
                if (isSelecting)//드래그
                {
                    if (ViewPort.editorType == EditorType.Select)
                    {
                        isDrag = true;
                        // Min/max keeps the corners ordered for any drag direction. Example: start
                        // (300,200) and mouse (100,250) give top-left (100,200) and bottom-right
                        // (300,250).
                        pointBottomRight.Set(
                            Math.Max(startPoint.X, e.X),
                            Math.Max(startPoint.Y, e.Y)
                        );

                        pointTopLeft.Set(
                            Math.Min(startPoint.X, e.X),
                            Math.Min(startPoint.Y, e.Y)
                        );
                    }
                }
                else
                {
                    isDrag = false;
                    if (ViewPort.GetCanMove() && ViewPort.editorType == EditorType.Move)
                    {
                        // Clearing this once movement starts makes mouse up take the Move branch
                        // rather than the Shift-toggle branch, which is checked first.
                        isAddRemoveMode = false;
                        MoveProcess();
                    }
                    else if (ViewPort.editorType == EditorType.Copy)
                    {
                        CopyTempMoveProcess();
                    }
                }

                // The guide is hidden as soon as Shift is released, even in the middle of a move.
                if (!ViewPort.IsShift && _guideVisible && _moveGuide != null)
                {
                    _moveGuide.Visible = false;
                    _guideVisible = false;
                }
            }
            catch (Exception exc)
            {
                Logger.ErrorLogger.SaveLog(exc);
            }
        }
        
        private void Control_MouseUp(object? sender, MouseEventArgs e)
        {
            try
            {
                if (isSelecting)
                {
                    // The drag end in normalized device coordinates, converted the same way as the
                    // start point.
                    selectionBox.endPoint.Set(
                        e.X / (float)control.Width * 2 - 1,
                        -(e.Y / (float)control.Height) * 2 + 1, 0.5f);

                    var lstRemove = new List<SelectObject>();
                    if (isAddRemoveMode)
                    {
                        // This assigns the same list object as collection, not a copy.
                        lstRemove = selectionBox.collection;
                    }

                    // The selection box picks objects limited to the editor's selected floor.
                    selectionBox.select(ViewPort._editor.SelectedFloor);
                    // Each entry of lstRemove is removed from the collection if a matching mesh
                    // and index is found there, and added otherwise.
                    foreach (var remove in lstRemove)
                    {
                        bool isFind = false;
                        for (int i = selectionBox.collection.Count - 1; i >= 0; i--)
                        {
                            if (selectionBox.collection[i].object3D == remove.object3D &&
                                selectionBox.collection[i].Index == remove.Index)
                            {
                                selectionBox.collection.RemoveAt(i);
                                isFind = true;
                                break;
                            }
                        }

                        if (!isFind)
                        {
                            selectionBox.collection.Add(remove);
                        }
                    }
                    // 객체 선택했을 때 이펙트
                    GenSelectEffect();
                    isSelecting = false;
                    isAddRemoveMode = false;

                    // A non-empty rectangle selection arms a move, so the next press on a hit can
                    // drag it.
                    if (selectionBox.collection.Count > 0)
                    {
                        isMoveWait = true;
                    }
                }
                else if (isAddRemoveMode)//Shift키 누르고 단일 클릭 시 ...
                { 
                    // Only the instances recorded at mouse down as already selected are removed. A
                    // Shift click on a new instance keeps the addition made at mouse down.
                    foreach (var lstReadyObj in lstReadyObjs)
                    {
                        for (int i = selectionBox.collection.Count - 1; i >= 0 ; i--)
                        {
                            if (selectionBox.collection[i].object3D == lstReadyObj.Item1 &&
                                selectionBox.collection[i].Index == lstReadyObj.Item2)
                            {
                                selectionBox.collection.RemoveAt(i);
                                break;
                            }
                        }
                    }
                    lstReadyObjs.Clear();

                    ClearLines();

                    GenSelectEffect();

                    isAddRemoveMode = false;
                    // Also cancels a Move mode that mouse down may have armed during this Shift
                    // click.
                    ViewPort.editorType = EditorType.Select;
                }
                else if (ViewPort.editorType == EditorType.Move)//이동 상태라면... 위치 정상 정리해주기
                {
                    if (ViewPort.GetCanMove())
                    {
                        // The displacement is in metres; example (0.25,0,0) becomes (25,0,0)
                        // centimetres for the command.
                        var moveVec = GetDiffVec();
                        moveVec *= 100; //미터 -> 센티
                        
                        // A click without real movement yields a near-zero vector and records no
                        // command.
                        if (!ApproximatelyEquals(moveVec, new Vector3(0,0,0)))
                        {
                            ViewPort._editor.AddPositionsCommand(new Vector3(moveVec.X, moveVec.Y, moveVec.Z));
                            // Flattens _dicSelNodes into (typeNum, index) pairs to refresh the
                            // property grid after the move.
                            var lst = new List<(int,int)>();
                            foreach (var keyValuePair in _dicSelNodes)
                            {
                                foreach (var index in keyValuePair.Value.Item2)
                                {
                                    lst.Add((keyValuePair.Key,index));
                                }
                            }
                            ViewPort.UpdateObjectspropertyGridControl(lst);
                        }
                    }

                    // Mouse up always ends a move, whether or not a command was recorded.
                    ViewPort.editorType = EditorType.Select;
                }
            }
            catch (Exception exc)
            {
                Logger.ErrorLogger.SaveLog(exc);
            }
        }

        /// <summary>
        /// With an orthographic camera the raw difference is used. Otherwise each coordinate is
        /// rounded to two decimals first; example X from 0.006 to 1.234 rounds to 0.01 and 1.23,
        /// giving 1.22.
        /// </summary>
        private Vector3 GetDiffVec()
        {
            if (ViewPort._camera is OrthographicCamera)
            {
                return ViewPort._vector - _mouseDownPos;
            }
            else
            {
                var uP = ViewPort._vector;
                var dP = _mouseDownPos;
                return new Vector3((float)Math.Round(uP.X, 2), (float)Math.Round( uP.Y,2), (float)Math.Round(uP.Z, 2)) -
                       new Vector3((float)Math.Round(dP.X,2), (float)Math.Round(dP.Y,2), (float)Math.Round(dP.Z,2));
            }
        }

        /// <summary>
        /// Collapses both corners onto the press point, so no rectangle from an earlier drag is
        /// drawn.
        /// </summary>
        private void StartSelect(MouseEventArgs e)
        {
            try
            {
                startPoint.Set(e.X, e.Y);
                pointBottomRight.Set(e.X, e.Y);
                pointTopLeft.Set(e.X, e.Y);
            }
            catch (Exception exc)
            {
                Logger.ErrorLogger.SaveLog(exc);
            }
        }

        /// <summary>
        /// 실제 객체들이 움직이는 지점
        /// </summary>
        private void MoveProcess()
        {
            // Takes the current mouse world position, which all selected instances follow.
            Vector3 pos = ViewPort._vector;

           
            // Shift locks the move to the dominant screen axis. Example: a difference of (3,1)
            // pins Y to the press value so only X changes. Z is not constrained.
            if (ViewPort.IsShift)
            {
                Vector3 diffMove = pos - _mouseDownPos;

                if( Math.Abs(diffMove.X) > Math.Abs(diffMove.Y) ) // X 축이 더 움직임이 크면
                    pos.Y = _mouseDownPos.Y; //Y는 마우스를 다운할 때의 Y 값으로
                else
                    pos.X = _mouseDownPos.X;

                if (!_guideVisible)
                {
                    _moveGuide.Visible = true;
                    _guideVisible = true;
                }

                // The guide crosses at the press point, showing the two axes the move can follow.
                _moveGuide.Position.Copy(_mouseDownPos);
            }


            // Every (typeID, instID) here must be in _dicDiffFromPos and every typeID in
            // _dicGenLines, or the indexer throws and Control_MouseMove logs the error.
            foreach (var row in _dicSelNodes)
            {
                var typeID = row.Key;
                foreach (var instID in row.Value.Item2)
                {
                    var diffFrom = pos - _dicDiffFromPos[(typeID, instID)];
                    ViewPort.TranslateInstPos(typeID, instID, diffFrom);
                }

                // The type's overlay moves by the same displacement as its instances.
                _dicGenLines[typeID].Position = pos - _dicDiffFromInstPos[typeID];
            }
            
        }

        /// <summary>
        /// Each preview mesh with the mouse-to-instance offset taken at Copy time and the source
        /// type and instance.
        /// </summary>
        private List<(Mesh mesh, Vector3 startPos, int typeNum, int instanceIndex)> _lstCopyTempMesh = new();

        private void CopyTempMoveProcess()
        {
            foreach (var item in _lstCopyTempMesh)
            {
                // Preview position equals instance position plus mouse travel. Example: copy with
                // mouse (0,0,0) and instance (2,0,0) stores (-2,0,0); with the mouse at (5,0,0)
                // the preview sits at (7,0,0).
                item.mesh.Position = ViewPort._vector - item.startPos;
            }
        }

        /// <summary>
        /// Draws nothing unless a drag is active. It draws an outline in pixel coordinates and then
        /// a translucent fill inset by the border width, so the fill does not cover the outline.
        /// </summary>
        public void DrawSelectionBox()
        {
            if (isSelecting == false) return;
            
            var drawList = ImGuiNET.ImGui.GetForegroundDrawList();
         
            // 사각형의 테두리를 그리기
            float borderThickness = 1f;
            
            uint borderColor = 0xFFAA0000;
            drawList.AddRect(new System.Numerics.Vector2(pointTopLeft.X, pointTopLeft.Y), new System.Numerics.Vector2(pointBottomRight.X, pointBottomRight.Y),
                borderColor, 0, 0, borderThickness);

            float r = 0.5f;
            float g = 0.5f;
            float b = 0.8f;
            float a = 0.5f;
            uint blueWithAlpha =
                ImGuiNET.ImGui.ColorConvertFloat4ToU32(new System.Numerics.Vector4(r,g, b, a));
            drawList.AddRectFilled(new System.Numerics.Vector2(pointTopLeft.X + borderThickness, pointTopLeft.Y + borderThickness), new System.Numerics.Vector2(pointBottomRight.X - borderThickness, pointBottomRight.Y - borderThickness),
                blueWithAlpha, 0, 0 );
        }

        /// <summary>
        /// 선택된 객체들 Outliner / Selection 색상으로 뿌려주기
        /// </summary>
        public void GenSelectEffect()
        {
            try
            {
                UpdateProperBySelBox();
            }
            catch (Exception exc)
            {
                Logger.ErrorLogger.SaveLog(exc);
            }
        }

        
        /// <summary>
        /// Replaces the selection with the given (typeNum, instance) pairs and then refreshes the
        /// property grid.
        /// </summary>
        public void GenSelectEffect(List<(int objID, int instanceID)> dicObjID)
        {
            try
            {
                ClearSelection();
                AddSelCollection(dicObjID);
                GenSelectEffect();
            }
            catch (Exception exc)
            {
                Logger.ErrorLogger.SaveLog(exc);
            }
        }

        public void ClearSelection()
        {
            ClearLines();
            selectionBox.collection.Clear();
        }

        /// <summary>
        /// Clearing _dicGenLines lets the next GenSelLineBySelBox add each typeNum again without a
        /// duplicate-key error. _dicSelNodes is left as it is.
        /// </summary>
        private void ClearLines()
        {
            foreach (var li in _dicGenLines)
            {
                ViewPort._scene.Remove(li.Value);
            }

            foreach (var obj in _highlightObject)
            {
                ViewPort._scene.Remove(obj);
            }
            
            _dicGenLines.Clear();
        }

        /// <summary>
        /// Removes the old previews, prunes the selection with FilteringNode, and then builds one
        /// translucent preview per remaining selected instance. Every selected object is treated as
        /// an InstancedMesh. An empty selection returns the editor to Select.
        /// </summary>
        public void Copy()
        {
            _lstCopyTempMesh.ForEach(mesh =>
            {
                ViewPort._scene.Remove(mesh.mesh);
            });
            _lstCopyTempMesh.Clear();
            FilteringNode();
            if (selectionBox.collection.Count > 0)
            {
                //임시 붙여넣기용 Mesh Instanced 대신 일반 Mesh로...
                foreach (var selectObject in selectionBox.collection)
                {
                    var rMesh = selectObject.object3D as InstancedMesh;
                    var simID = ViewPort._InstanceToSimID[(rMesh.typeNum, selectObject.Index)];

                    var mesh = CloneInstanceToMesh(rMesh, selectObject.Index);
                    var row = ViewPort.GetDatafromInstaced(rMesh,selectObject.Index);
                    _lstCopyTempMesh.Add((mesh, ViewPort._vector - row.posVector, rMesh.typeNum, selectObject.Index));
                    ViewPort._scene.Add(_lstCopyTempMesh.Last().mesh);
                }
                ViewPort.editorType = EditorType.Copy;
                // Recorded after the previews exist, so the paste offset and the preview offsets
                // share one starting point.
                _mousePos4Copy = ViewPort._vector;
            }
            else
            {
                ViewPort.editorType = EditorType.Select;
            }
        }

        //무한 링크 방지용으로 특정 객체 지워줌.
        private void FilteringNode()
        {
            List<uint> lstUsed = new ();
            try
            {
                #region IRLine, IRPoint

                for (int i = selectionBox.collection.Count - 1; i >= 0; i--)
                {
                    var item = selectionBox.collection[i];
                    InstancedMesh rMesh = item.object3D as InstancedMesh;
                    var simID = ViewPort._InstanceToSimID[(rMesh.typeNum, item.Index)];
                    var startNode = ViewPort._editor.NodeReferenceByID[simID];
                    // For a child node, each model coupled to its parent is looked for in the
                    // selection. The scan can end as not found at a RefPoint or RefStation, or
                    // when a RefLink endpoint has no line relation to a selected item. The parent
                    // id is then recorded in lstUsed and the child dropped, and later children of
                    // a recorded parent are dropped at once.
                    if (startNode.ParentID != -1)
                    {
                        //자식 중 둘 중에 하나라도 있을 경우에만 고려
                        if (lstUsed.Contains((uint)startNode.ParentID))
                        {
                            selectionBox.collection.RemoveAt(i);
                            continue;
                        }
                        
                        var parentNode = ViewPort._editor.NodeReferenceByID[(uint)startNode.ParentID];
                        foreach (var coupledModel in parentNode.CoupledModels)
                        {
                            bool isFind = false;
                            for (int j = 0; j < selectionBox.collection.Count; j++)
                            {
                                int typeID = (selectionBox.collection[j].object3D as InstancedMesh).typeNum;
                                int instanceID = selectionBox.collection[j].Index;
                                var endSimID = ViewPort._InstanceToSimID[(typeID, instanceID)];
                                if (coupledModel.ID == endSimID)
                                {
                                    isFind = true;
                                    break;
                                }

                                var endNode = ViewPort._editor.NodeReferenceByID[endSimID];
                                if (endNode is RefLine)
                                {
                                    isFind = true;
                                    if (parentNode.CoupledModels.FirstOrDefault((i) => i.ParentID == -1) == null)
                                    {
                                    }
                                }
                                else if (endNode is RefPoint || endNode is RefStation)
                                {
                                    lstUsed.Add((uint)startNode.ParentID);
                                    isFind = false;
                                    break;
                                }
                                else if (endNode is RefLink link)
                                {
                                    foreach (var obj in selectionBox.collection)
                                    {
                                        InstancedMesh rMesh2 = obj.object3D as InstancedMesh;
                                        var simID2 = ViewPort._InstanceToSimID[(rMesh2.typeNum, obj.Index)];
                                        if (link.FromNode is RefPoint point)
                                        {
                                            bool hasFromLine = point.FromLine.Any((i) => i.ID == simID2);
                                            bool hasToLine = point.ToLine.Any((i) => i.ID == simID2);
                                            if (!hasFromLine && !hasToLine)
                                            {
                                                //폴리라인에서 둘 중 하나라도 전입관계가 없으면 p-line 서로 없애야함
                                                isFind = false;
                                            }
                                        }
                                        else if (link.ToNode is RefPoint point2)
                                        {
                                            bool hasFromLine = point2.FromLine.Any((i) => i.ID == simID2);
                                            bool hasToLine = point2.ToLine.Any((i) => i.ID == simID2);
                                            if (!hasFromLine && !hasToLine)
                                            {
                                                //폴리라인에서 둘 중 하나라도 전입관계가 없으면 p-line 서로 없애야함
                                                isFind = false;
                                            }
                                        }
                                        else if (link.FromNode is RefStation station)
                                        {
                                            var parent = ViewPort._editor.NodeReferenceByID[station.LineID];
                                            if (simID2 != parent.ID)
                                                isFind = false;

                                        }
                                        else if (link.ToNode is RefStation station2)
                                        {
                                            var parent = ViewPort._editor.NodeReferenceByID[station2.LineID];
                                            if (simID2 != parent.ID)
                                                isFind = false;

                                        }

                                    }
                                }
                            }
                            //-1 처리된 곳에서 false가 반환되었으니 ParentID를 사용해서 사용된 Parent 목록에 넣어준다. 
                            if (!isFind)
                            {
                                lstUsed.Add((uint)startNode.ParentID);
                                selectionBox.collection.RemoveAt(i);
                                // The child at i is gone, so the rest of the parent's coupled
                                // models are not checked.
                                break;
                            }
                        }
                    }
                        

                }

                #endregion

                #region RefLink

                // A RefLink stays only if both its FromNode and ToNode are selected. Example: with
                // link A to B and only A selected, the link is dropped. Kept links are collected
                // in lstNode.
                var lstNode = new List<RefLink>();
                for (int i = selectionBox.collection.Count - 1; i >= 0; i--)
                {
                    var item = selectionBox.collection[i];
                    InstancedMesh rMesh = item.object3D as InstancedMesh;
                    var simID = ViewPort._InstanceToSimID[(rMesh.typeNum, item.Index)];
                    
                    if (ViewPort._editor.NodeReferenceByID[simID] is RefLink node)
                    {
                        bool isFindFrom = false;
                        bool isFindTo = false;
                        foreach (var obj in selectionBox.collection)
                        {
                            InstancedMesh rMesh2 = obj.object3D as InstancedMesh;
                            var simID2 = ViewPort._InstanceToSimID[(rMesh2.typeNum, obj.Index)];
                            if (node.FromNode.ID == simID2)
                                isFindFrom = true;
                            if (node.ToNode.ID == simID2)
                                isFindTo = true;
                        }

                        if(!isFindFrom || !isFindTo)
                            selectionBox.collection.RemoveAt(i);
                        else
                            lstNode.Add(node);
                    }
                }
                

                #endregion

                #region IROCV

                for (int i = selectionBox.collection.Count - 1; i >= 0; i--)
                {
                    var item = selectionBox.collection[i];
                    InstancedMesh rMesh = item.object3D as InstancedMesh;
                    var simID = ViewPort._InstanceToSimID[(rMesh.typeNum, item.Index)];
                    
                    // A RefIROCV is dropped if any link in FromLinked or ToLinked is not one of
                    // the links kept in lstNode. A node with no links is kept.
                    if (ViewPort._editor.NodeReferenceByID[simID] is RefIROCV node)
                    {
                        bool isFind = false;
                        foreach (var refLink in node.FromLinked)
                        {
                            if (!lstNode.Contains(refLink))
                                isFind = true;
                        }
                        foreach (var refLink in node.ToLinked)
                        {
                            if (!lstNode.Contains(refLink))
                                isFind = true;
                        }

                        if(isFind)
                            selectionBox.collection.RemoveAt(i);
                    }
                }
                
                #endregion

                ClearLines();
                GenSelectEffect();
            }
            catch
            {
                return;
            }
            
        }

        /// <summary>
        /// Removes and forgets the copy previews; the editor mode is not changed here.
        /// </summary>
        public void Cancel()
        {
            _lstCopyTempMesh.ForEach(mesh =>
            {
                ViewPort._scene.Remove(mesh.mesh);
            });
            _lstCopyTempMesh.Clear();
        }
        
        
        /// <summary>
        /// Builds a plain Mesh that shares the instance's geometry object and carries that
        /// instance's transform, for use as a copy preview.
        /// </summary>
        public Mesh CloneInstanceToMesh(InstancedMesh instancedMesh, int index)
        {
            // 인스턴스의 변환 정보(위치, 회전, 크기) 추출
            var row = ViewPort.GetDatafromInstaced(instancedMesh, index);
            THREE.Geometry geometry = instancedMesh.Geometry;
            
            Object3D obj = new Object3D();
            obj.Matrix.Copy(row.mat);
            
            // Position, scale and rotation from the instance data are composed into obj.Matrix by
            // UpdateMatrix.
            obj.Position = row.posVector;
            obj.Scale = row.scaleVector;
            obj.Quaternion = row.destRot;
            obj.UpdateMatrix();
            // 반투명 Material 생성
            Material material = new MeshPhongMaterial()
            {
                Color = new Color(1, 1.0f, 1.0f),
                Transparent = true,
                Opacity = 0.4f,
                Side = Constants.DoubleSide
            };
            
            // 새 Mesh 생성
            Mesh mesh = new Mesh(geometry, material);

            // Bakes that matrix into the mesh transform, and the world-matrix update makes the
            // preview correct before its first render.
            mesh.ApplyMatrix4(obj.Matrix);
            
            mesh.UpdateMatrixWorld();

            return mesh;
        }

        /// <summary>
        /// For each pair, the first direct scene child that is an InstancedMesh with that typeNum
        /// is selected. Pairs with no match are skipped, and the instance index is not checked.
        /// </summary>
        public void AddSelCollection(List<(int objID, int instanceID)> dicObjID)
        {
            foreach (var valueTuple in dicObjID)
            {
                int objID = valueTuple.objID;
                int instID = valueTuple.instanceID;

                List<Object3D> lst = ViewPort._scene.Children.FindAll((x) =>
                    x is InstancedMesh && (x as InstancedMesh).typeNum == objID);
                if (lst.Count > 0)
                {
                    SelectObject so = new SelectObject(lst[0], instID);
                    selectionBox.collection.Add(so);
                }
            }
            
        }

        /// <summary>
        /// Non-instanced entries are skipped; each remaining entry becomes a (typeNum, index) pair
        /// for the property grid.
        /// </summary>
        private void UpdateProperBySelBox()
        {
            List<(int obj, int index)> lst = new List<(int obj, int index)>();
            foreach (var selectObject in selectionBox.collection)
            {
                if (selectObject.object3D is InstancedMesh)
                {
                    lst.Add((((InstancedMesh)selectObject.object3D).typeNum, selectObject.Index));
                }
            }
            
            ViewPort.UpdateObjectspropertyGridControl(lst);
        }


        /// <summary>
        /// Component-wise comparison; with centimetre vectors, a difference under 1e-5 counts as no
        /// movement.
        /// </summary>
        private bool ApproximatelyEquals(Vector3 a, Vector3 b, float epsilon = 1e-5f)
        {
            return Math.Abs(a.X - b.X) < epsilon &&
                   Math.Abs(a.Y - b.Y) < epsilon &&
                   Math.Abs(a.Z - b.Z) < epsilon;
        }

        /// <summary>
        /// 선택된 객체들 3개 병렬 리스트 초기화
        /// </summary>
        public void GenSelLineBySelBox()
        {
            _dicSelNodes.Clear();
            _dicDiffFromInstPos.Clear();
            ClearLines();
            
            foreach (var selectObject in selectionBox.collection)
            {
                if (selectObject.object3D is InstancedMesh instanceMesh)
                {
                    if (!_dicSelNodes.ContainsKey(instanceMesh.typeNum))
                    {
                        _dicSelNodes.Add(instanceMesh.typeNum, (instanceMesh, new List<int>()));
                    }
                    _dicSelNodes[instanceMesh.typeNum].Item2.Add(selectObject.Index);
                }
            }

            foreach (var selObj in _dicSelNodes)
            {
                var typeNum = selObj.Key;
                var insMesh = selObj.Value.selObj;
                var lstIndex = selObj.Value.lstIndex;

                List<float> lst = new List<float>();
                for (int i = 0; i < lstIndex.Count; i++)
                {
                    // Each instance matrix adds 16 column-major floats to lst.
                    Matrix4 mat4 = new Matrix4();
                    insMesh.getMatrixAt(lstIndex[i], mat4);
                    lst.AddRange(mat4.Elements);
                }

                var edges = new EdgesGeometry(insMesh.Geometry);
                InstancedBufferGeometry geometry = new InstancedBufferGeometry();
                geometry.Copy(edges);
                var matrices = lst.ToArray();
                // Splits each matrix into four per-instance vec4 attributes, one per column.
                // Example: for i = 1, elements 16, 20, 24 and 28 start slots 4 to 7 of the four
                // arrays.
                var maxtrices0 = new float[lstIndex.Count * 4];
                var maxtrices1 = new float[lstIndex.Count * 4];
                var maxtrices2 = new float[lstIndex.Count * 4];
                var maxtrices3 = new float[lstIndex.Count * 4];

                for (int i = 0; i < lstIndex.Count; i++)
                {
                    Array.Copy(matrices, i * 16 + 0, maxtrices0, i * 4, 4);
                    Array.Copy(matrices, i * 16 + 4, maxtrices1, i * 4, 4);
                    Array.Copy(matrices, i * 16 + 8, maxtrices2, i * 4, 4);
                    Array.Copy(matrices, i * 16 + 12, maxtrices3, i * 4, 4);
                }
                
                geometry.SetAttribute("instanceMatrix0",
                    new InstancedBufferAttribute<float>(maxtrices0, 4));
                geometry.SetAttribute("instanceMatrix1",
                    new InstancedBufferAttribute<float>(maxtrices1, 4));
                geometry.SetAttribute("instanceMatrix2",
                    new InstancedBufferAttribute<float>(maxtrices2, 4));
                geometry.SetAttribute("instanceMatrix3",
                    new InstancedBufferAttribute<float>(maxtrices3, 4));

                geometry.InstanceCount = int.MaxValue;
                
                LineBasicMaterial material = new LineBasicMaterial()
                {
                    Color = Color.ColorName(ColorKeywords.White),
                    LineWidth = 2,
                };
                // Patches the built-in line shader: the attributes are declared before main, the
                // instance matrix is built, and the transformed position is replaced by im times
                // position, so the usual model-view and projection steps apply on top.
                material.OnBeforeCompile = (parameters, renderer) =>
                {
                    string vertexShader = (string)parameters["vertexShader"];
                    vertexShader = vertexShader.Replace("void main() {", @"
        attribute vec4 instanceMatrix0;
        attribute vec4 instanceMatrix1;
        attribute vec4 instanceMatrix2;
        attribute vec4 instanceMatrix3;

        void main() {
            vec3 transformed;
            mat4 im = mat4(instanceMatrix0, instanceMatrix1, instanceMatrix2, instanceMatrix3);
    ");

                    vertexShader = vertexShader.Replace("#include <begin_vertex>", @"
        transformed = (im * vec4(position, 1.0)).xyz;
        
    ");

                    parameters["vertexShader"] = vertexShader;
                };

                LineSegments line = new LineSegments(geometry, material);
                
                ViewPort._scene.Add(line);
                // The bounds come from the untransformed edge geometry, so frustum culling could
                // hide instances placed far from it.
                line.FrustumCulled = false;
                // A new line's Position is the zero vector, so the stored offset equals the mouse
                // position. Example: built at (4,0,0) with the mouse now at (6,0,0), the overlay
                // sits at (2,0,0).
                _dicDiffFromInstPos.Add(typeNum, ViewPort._vector - line.Position);
                _dicGenLines.Add(typeNum, line);
            }
        }
         
        /// <summary>
        /// 마우스 포인터를 객체와 같은 Z축 방향으로 월드 좌표로 평면도임
        /// </summary>
        private Vector3 GetWorldPosition(Vector2 mousePos, Camera camera, Vector3 objPos)
        {
            Ray ray = ViewPort.raycaster.ray;
            
            Vector3 camDir = camera.Front;
            Plane plane = new Plane(camDir, -Vector3.Dot(camDir, objPos));
            
            float denom = Vector3.Dot(plane.Normal, ray.direction);
            // A ray parallel to the plane, or a hit behind the ray origin, returns objPos
            // unchanged.
            if (Math.Abs(denom) < 1e-6f)
            {
                return objPos;
            }
            float t = -(Vector3.Dot(plane.Normal, ray.origin) + plane.Constant) / denom;
            if (t < 0) return objPos;
            
            return ray.origin + ray.direction * t;

        }
        
        ///<summary>Float값을 소수점 언저리 값이면 정수로 변환해 줍니다.</summary>
        /// <param name="value">대상 Float값</param>
        /// <param name="epsilon">정수로 판단할 값</param>
        protected float FixFloat(float value, float epsilon = 0.001f)
        {
            // Snaps values close to a whole number. Example: 2.9996 becomes 3, while 2.95 is
            // returned unchanged.
            float rounded = MathF.Round(value);
            if (MathF.Abs(value - rounded) < epsilon)
            {
                return rounded;
            }
            return value;
        }
    }
}
