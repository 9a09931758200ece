/*
 * Refreshes the 3D scene from the simulation model on each call while the animation toggle is on,
 * by reading positions, angles and states from ModelManager.Instance and writing them into
 * instanced meshes and scene objects. The pass runs in a fixed order: queued nodes are generated,
 * AGV, person and OHT instances get new matrices, shuttles and other animated nodes are moved,
 * equipment joints are posed from time-based state timelines, part entities are created, moved or
 * released, and conveyors are recoloured and animated. Simulation coordinates are divided by 100
 * to get scene units, and hidden instances are parked at z = 30000 instead of being removed, so
 * instance indices stay tied to node ids through the viewport's lookup dictionaries. Two early
 * returns end the whole pass for that call, and any exception is caught and written to the
 * console.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Simulation.Engine;
using Jalvatia.Model.Base;
using THREE;
using Matrix4 = THREE.Matrix4;
using Quaternion = THREE.Quaternion;
using Vector3 = THREE.Vector3;
using MathUtils = THREE.MathUtils;

namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        #region Event handling

        //Animation 상태에서 구동(대차, 샤틀) 호출
        private void PosUpdate()
        {
            // Everything below runs inside one try, so an exception in any section stops the rest
            // of this call; matrices and flags already written earlier in the call stay as they
            // are.
            try{
                // With the toggle off nothing is read or written, so the scene keeps whatever pose
                // it had last.
                if (_mainFrame.Animation_Tog_Switch == true)
                {
                    // The count is taken once before the loop because RemoveAt shrinks the list;
                    // each pass builds the node for the oldest queued id and then drops that id,
                    // so ids are handled first in, first out.
                    int addCount = _lstAddNode.Count;
                    for(int i=0; i<addCount; i++)
                    {
                        var nodeData = ModelManager.Instance.SimNodes[_lstAddNode.First()];
                        GenNode(nodeData);
                        _lstAddNode.RemoveAt(0);
                    }

                    //AGV Matrix Update
                    Matrix4 matrixAgv;

                    // _AgvMesh is one instanced mesh for all AGVs; instance i is linked to its
                    // simulation node through _dicIdByInstanced[_AgvMesh.Id][i].
                    if (_AgvMesh != null)
                    {
                        for (int i = 0; i < _AgvMesh.Count; i++)
                        {
                            // The node id for instance i is looked up, and the node is then read
                            // as an Agv for its visibility, angle and state.
                            var nodeData      = ModelManager.Instance.SimNodes[_dicIdByInstanced[_AgvMesh.Id][i]];
                            var AgvObject     = nodeData as Jalvatia.Model.Base.Agv;

                            matrixAgv = new Matrix4();
                            Object3D object3d = new Object3D();
                            
                            // Simulation values are divided by 100 for scene units and Z is raised
                            // by half the vehicle height, so the position names the box centre
                            // rather than its base. Example: PosVec3 (1500, 200, 0) with Size.Z 80
                            // gives (15, 2, 0.4).
                            Vector3 vecPos = new THREE.Vector3((float)(nodeData.PosVec3.X / 100), 
                                                  (float)(nodeData.PosVec3.Y / 100), 
                                                  (float)(nodeData.PosVec3.Z / 100) + (float)nodeData.Size.Z / 100 / 2);

                            // The current instance matrix is read only to recover its scale;
                            // position and rotation are rebuilt from the node each frame on a
                            // fresh Object3D, so the scale the instance already had is carried
                            // over unchanged.
                            _AgvMesh.getMatrixAt(i, matrixAgv);

                            var pos = new THREE.Vector3();
                            var quat = new THREE.Quaternion();
                            var scl = new THREE.Vector3();
                            matrixAgv.Decompose(pos, quat, scl);

                            // A hidden AGV keeps its instance slot but is moved up to z = 30000 so
                            // it leaves the view; its colour is not changed while hidden.
                            if (!AgvObject.IsVisible)
                            {
                                object3d.Position.Set(0, 0, 30000f);
                                //Display setting의 vehicle에서 비율 조정을 하지 않고 default 값으로 출력되게
                                object3d.Scale.Set(scl.X, scl.Y, scl.Z);
                                object3d.UpdateMatrix();
                            }
                            else
                            {
                                // Math.PI / (180 / AniAngle) equals AniAngle × π / 180, a
                                // degrees-to-radians turn about the Z axis; AniAngle 90 gives 180
                                // / 90 = 2 and a turn of π / 2. An angle of zero skips the call
                                // and the fresh object keeps no rotation.
                                if (AgvObject.AniAngle != 0d)
                                {
                                    object3d.SetRotationFromAxisAngle(new THREE.Vector3(0, 0, 1), (float)(Math.PI / ((float)(180f / AgvObject.AniAngle))));
                                }
                                object3d.Position = vecPos;
                                object3d.Scale.Set(scl.X, scl.Y, scl.Z);
                                
                                // A state missing from stateColors leaves color at its type's
                                // default, and that value is still written to the instance.
                                stateColors.TryGetValue(AgvObject.State, out var color);
                                _AgvMesh.setColorAt(i, color);
                                
                                object3d.UpdateMatrix();
                            }

                            // object3d.Matrix was composed by UpdateMatrix in both branches, so it
                            // holds the new position, rotation and kept scale.
                            _AgvMesh.setMatrixAt(i, object3d.Matrix);

                            // When the hovered or picked object is this mesh and the picked
                            // instance is i, the selection outline is moved to the same centre and
                            // heading; it uses vecPos even while the AGV is hidden.
                            if (INTERSECTED != null && INTERSECTED.Id == _AgvMesh.Id)
                            {
                                if (_selIntersection != null && _outlineMesh != null)
                                {
                                    if (_selIntersection.instanceId == i)
                                    {
                                        _outlineMesh.Position.Set(vecPos.X, vecPos.Y, vecPos.Z);

                                        if(AgvObject.AniAngle != 0)
                                        {
                                            _outlineMesh.SetRotationFromAxisAngle(new THREE.Vector3(0, 0, 1), (float)(Math.PI / ((float)(180f / AgvObject.AniAngle))));
                                        }
                                    }
                                }
                            }

                            // These flags make the renderer upload the changed colour and matrix
                            // buffers; they are set for every instance inside the loop.
                            _AgvMesh.InstanceColor.NeedsUpdate = true;
                            _AgvMesh.InstanceMatrix.NeedsUpdate = true;
                        }
                    }
                    
                    // People can be split over several instanced meshes, each with its own id in
                    // _dicIdByInstanced; unlike AGVs, no half-height lift is added to Z.
                    if (_personMesh.Count > 0)
                    {
                        for (int count2 = 0; count2 < _personMesh.Count; count2++)
                        {
                            for (int i = 0; i < _personMesh[count2].Count; i++)
                            {
                                var nodeData = ModelManager.Instance.SimNodes[_dicIdByInstanced[_personMesh[count2].Id][i]];

                                Matrix4 matrixPerson = new Matrix4();
                                Object3D object3dPerson = new Object3D();

                                Vector3 vecPos = new THREE.Vector3((float)(nodeData.PosVec3.X / 100),
                                                      (float)(nodeData.PosVec3.Y / 100),
                                                      (float)(nodeData.PosVec3.Z / 100));

                                _personMesh[count2].getMatrixAt(i, matrixPerson);

                                Vector3 pos = new THREE.Vector3();
                                Quaternion quat = new THREE.Quaternion();
                                Vector3 scl = new THREE.Vector3();
                                // As for AGVs, only the scale from the stored matrix is reused.
                                matrixPerson.Decompose(pos, quat, scl);

                                if (nodeData as Person != null)
                                {
                                    Person PersonObject = nodeData as Person;

                                    THREE.Quaternion AngleQuat = new THREE.Quaternion();

                                    if (PersonObject.AniAngle != 0)
                                    {
                                        // 0.0174533 is π / 180, so AniAngle in degrees becomes
                                        // radians about Z; 90 gives about 1.5708. Zero leaves
                                        // AngleQuat as the identity rotation.
                                        AngleQuat.SetFromAxisAngle(new THREE.Vector3(0, 0, 1), 0.0174533f * (float)PersonObject.AniAngle);
                                    }

                                    object3dPerson.SetRotationFromQuaternion(AngleQuat);

                                    // Each entity the person carries, and each entry in its
                                    // LstPart, receives the heading quaternion now, before the
                                    // extra X turn below, so carried parts get only the heading.
                                    foreach (SimObj enterEntities in PersonObject.EnteredEntities)
                                    {
                                        (enterEntities as Part).AttatchQuaternion       = new Geometry.Quaternion(object3dPerson.Quaternion.X,
                                                                                                object3dPerson.Quaternion.Y,
                                                                                                object3dPerson.Quaternion.Z,
                                                                                                object3dPerson.Quaternion.W);

                                        if (enterEntities is Part)
                                        {
                                            var PartObject = enterEntities as Part;

                                            foreach (var part in PartObject.LstPart)
                                            {
                                                part.AttatchQuaternion                  = new Geometry.Quaternion(object3dPerson.Quaternion.X,
                                                                                                object3dPerson.Quaternion.Y,
                                                                                                object3dPerson.Quaternion.Z,
                                                                                                object3dPerson.Quaternion.W);
                                            }
                                        }
                                    }

                                    // RotateX turns about the object's own X axis after the
                                    // heading, so the instance ends up as the heading followed by
                                    // a quarter turn; the outline below repeats the same two steps
                                    // to match it.
                                    object3dPerson.RotateX((float)Math.PI / 2);

                                    if (INTERSECTED != null && INTERSECTED.Id == _personMesh[count2].Id)
                                    {
                                        if (_selIntersection != null && _outlineMesh != null)
                                        {
                                            if (_selIntersection.instanceId == i)
                                            {
                                                // The outline is lifted by Size.Z / 20 above the
                                                // person's scene position; Size.Z 170 gives a lift
                                                // of 8.5.
                                                _outlineMesh.Position.Set(vecPos.X, vecPos.Y, vecPos.Z + (float)(PersonObject.Size.Z / 20));
                                                _outlineMesh.SetRotationFromQuaternion(object3dPerson.Quaternion);
                                                _outlineMesh.RotateX((float)Math.PI / 2);
                                            }
                                        }
                                    }
                                }

                                // Hidden people are parked at z = 30000 like AGVs; visible ones
                                // take the node's scene position. Person instances get no colour
                                // update in this loop.
                                if (!(nodeData as Person).IsVisible)
                                {
                                    object3dPerson.Position.Set(0, 0, 30000f);
                                    object3dPerson.Scale.Set(scl.X, scl.Y, scl.Z);
                                    object3dPerson.UpdateMatrix();
                                }
                                else
                                {
                                    object3dPerson.Position.Set(vecPos.X, vecPos.Y, vecPos.Z);

                                    object3dPerson.Scale.Set(scl.X, scl.Y, scl.Z);
                                    object3dPerson.UpdateMatrix();
                                }
                                object3dPerson.UpdateMatrix();
                                // The composed matrix is written back and flagged so the renderer
                                // uploads it.
                                _personMesh[count2].setMatrixAt(i, object3dPerson.Matrix);
                                _personMesh[count2].InstanceMatrix.NeedsUpdate = true;
                            }
                        }
                    }

                    //Shuttle Update
                    foreach (var objShuttle in new Dictionary<uint, THREE.Object3D>(_dicAniShuttle))
                    {
                        // The loop walks a copy of _dicAniShuttle, so changes to the dictionary
                        // itself cannot break the enumeration. Each shuttle is its own Object3D
                        // and only its position is set, with the same /100 scaling and half-height
                        // lift as AGVs; rotation and scale are left alone.
                        var obj = objShuttle.Value;
                        var shuttle = ModelManager.Instance.SimNodes[objShuttle.Key];
                        obj.Position.X = (float)shuttle.PosVec3.X / 100;
                        obj.Position.Y = (float)shuttle.PosVec3.Y / 100;
                        obj.Position.Z = (float)shuttle.PosVec3.Z / 100 + (float)shuttle.Size.Z / 100 / 2;
                    }

                    //Oht Matrix Update
                    if (_lstOhtMesh.Count > 0)
                    {
                        // OHT instances may be spread over several instanced meshes in
                        // _lstOhtMesh, looked up through _dicIdByInstanced like people.
                        for (int count3=0; count3 < _lstOhtMesh.Count; count3++)
                        {
                            for (int i = 0; i < _lstOhtMesh[count3].Count; ++i)
                            {
                                // The node is read as an Oht for its angles, carried entities,
                                // visibility and state.
                                var nodeData = ModelManager.Instance.SimNodes[_dicIdByInstanced[_lstOhtMesh[count3].Id][i]];
                                var ohtNode  =  nodeData as Oht;

                                Matrix4 matrixOht = new Matrix4();
                                Object3D object3dOht = new Object3D();

                                // Z is lowered by half the body height instead of raised:
                                // PosVec3.Z 500 with Size.Z 100 gives 5 − 0.5 = 4.5.
                                Vector3 vecPos = new THREE.Vector3((float)(nodeData.PosVec3.X / 100),
                                                      (float)(nodeData.PosVec3.Y / 100),
                                                      (float)(nodeData.PosVec3.Z / 100) - (float)nodeData.Size.Z / 100 / 2);

                                _lstOhtMesh[count3].getMatrixAt(i, matrixOht);
                                
                                Vector3 pos = new THREE.Vector3();
                                Quaternion quat = new THREE.Quaternion();
                                Vector3 scl = new THREE.Vector3();
                                matrixOht.Decompose(pos, quat, scl);

                                THREE.Quaternion AngleQuat = new THREE.Quaternion();

                                // The heading about Z uses the same 0.0174533 (π / 180) degree
                                // conversion as for people.
                                if (ohtNode.AniAngle != 0)
                                {
                                    AngleQuat.SetFromAxisAngle(new THREE.Vector3(0, 0, 1), 0.0174533f * (float)ohtNode.AniAngle);
                                }

                                // A nonzero AttatchAngle adds a tilt about X; multiplying it on
                                // the right applies it in the frame already turned by the heading,
                                // so the tilt follows the vehicle's direction.
                                if (!ohtNode.AttatchAngle.Equals(0))
                                {
                                    THREE.Quaternion AttatchAngle = new THREE.Quaternion();
                                    AttatchAngle.SetFromAxisAngle(new THREE.Vector3(1, 0, 0), (0.0174533f * (float)ohtNode.AttatchAngle));
                                    AngleQuat.Multiply(AttatchAngle);
                                }

                                object3dOht.SetRotationFromQuaternion(AngleQuat);

                                // Carried parts and their LstPart entries copy the full OHT
                                // rotation, tilt included, since no extra turn follows here.
                                foreach (SimObj enterEntities in ohtNode.EnteredEntities)
                                {
                                    (enterEntities as Part).AttatchQuaternion       = new Geometry.Quaternion(object3dOht.Quaternion.X,
                                                                                                         object3dOht.Quaternion.Y,
                                                                                                         object3dOht.Quaternion.Z,
                                                                                                         object3dOht.Quaternion.W);

                                    if (enterEntities is Part)
                                    {
                                        var PartObject = enterEntities as Part;

                                        foreach (var part in PartObject.LstPart)
                                        {
                                            part.AttatchQuaternion                  = new Geometry.Quaternion(object3dOht.Quaternion.X,
                                                                                            object3dOht.Quaternion.Y,
                                                                                            object3dOht.Quaternion.Z,
                                                                                            object3dOht.Quaternion.W);
                                        }
                                    }
                                }

                                // The outline takes the OHT's position and full rotation when
                                // instance i is the one picked.
                                if (INTERSECTED != null && INTERSECTED.Id == _lstOhtMesh[count3].Id)
                                {
                                    if (_selIntersection != null && _outlineMesh != null)
                                    {
                                        if (_selIntersection.instanceId == i)
                                        {
                                            _outlineMesh.Position.Set(vecPos.X, vecPos.Y, vecPos.Z);
                                            _outlineMesh.SetRotationFromQuaternion(object3dOht.Quaternion);
                                        }
                                    }
                                }

                                // Hidden OHTs are parked at z = 30000; only visible ones get a
                                // position and a state colour, with the same default-colour
                                // behaviour as AGVs for unknown states.
                                if (!(nodeData as Oht).IsVisible)
                                {
                                    object3dOht.Position.Set(0, 0, 30000f);
                                    object3dOht.Scale.Set(scl.X, scl.Y, scl.Z);
                                    object3dOht.UpdateMatrix();
                                }
                                else
                                {
                                    object3dOht.Position = vecPos;

                                    object3dOht.Scale.Set(scl.X, scl.Y, scl.Z);

                                    stateColors.TryGetValue(ohtNode.State, out var color);
                                    _lstOhtMesh[count3].setColorAt(i, color);
                                }
                                // A single UpdateMatrix after both branches composes the final
                                // matrix before it is stored and both buffers are flagged.
                                object3dOht.UpdateMatrix();
                                _lstOhtMesh[count3].setMatrixAt(i, object3dOht.Matrix);
                                _lstOhtMesh[count3].InstanceColor.NeedsUpdate = true;
                                _lstOhtMesh[count3].InstanceMatrix.NeedsUpdate = true;
                            }
                        }
                    }

                    // _dicAniNode maps node ids to scene objects for nodes that are moved or posed
                    // one by one rather than through instancing.
                    foreach (var item in _dicAniNode)
                    {
                        Object3D obj = item.Value;

                        var node = ModelManager.Instance.SimNodes[item.Key];
                        
                        // Equipment without state animation data is skipped entirely, so it is
                        // neither moved nor posed.
                        if (node is Equipment && (node as TXNode).StateAniData.Count < 1)
                            continue;

                        // Nodes implementing IROCV are only recoloured, and only while
                        // NeedColorUpdate is set; their position is not touched here.
                        if (node is IROCV ocv)
                        {
                            if (ocv.NeedColorUpdate)
                            {
                                ColorChangeEqp(item.Value as THREE.Mesh, ocv);
                            }
                        }
                        else
                        {
                            // All other nodes except stocker cranes take the node position divided
                            // by 100, with no half-height offset.
                            if(node is not StockerCrane)
                            {
                                if (obj != null)
                                {
                                    obj.Position.X = (float)node.PosVec3.X / 100;
                                    obj.Position.Y = (float)node.PosVec3.Y / 100;
                                    obj.Position.Z = (float)node.PosVec3.Z / 100;

                                    if (node is Elevator elevator)
                                    {
                                        // An elevator whose Z is NaN uses its Line's position
                                        // instead, overwriting all three coordinates just set.
                                        if(double.IsNaN(node.PosVec3.Z))
                                        {
                                            obj.Position.X = (float)elevator.Line.PosVec3.X / 100;
                                            obj.Position.Y = (float)elevator.Line.PosVec3.Y / 100;
                                            obj.Position.Z = (float)elevator.Line.PosVec3.Z / 100;
                                        }
                                    }
                                }
                            }

                            if (node is StockerCrane)
                            {
                                // A crane group is expected to hold the hoist as child 0 and the
                                // guide as child 1.
                                var crane = obj as Group;
                                var mHoist = crane.Children[0] as Mesh;
                                var mGuide = crane.Children[1] as Mesh;

                                var direction = (node as StockerCrane).Line.Direction;
                                // The rail axis comes from the line direction: with Direction.X
                                // equal to 0 travel is along Y, otherwise along negative X. p is
                                // the group's scene position on that axis and x the node's raw
                                // position on it.
                                float p = direction.X == 0 ? crane.Position.Y : -crane.Position.X;
                                float x = direction.X == 0 ? (float)node.PosVec3.Y : -(float)node.PosVec3.X;

                                // Dividing by 1 leaves the value unchanged, so y is the node
                                // height in scene units. z = p − x / 100 is the carriage offset
                                // from the group origin along the rail; with the Y axis, group Y
                                // 10 and node Y 1250, z = (−1250 + 1000) / 100 = −2.5.
                                float y = (float)node.PosVec3.Z / (float)1 / 100;
                                float z = (-x / (float)1 + p * 100) / 100;
                                
                                // The children use local Y for height and local Z for travel; the
                                // hoist takes both, while the guide only slides along Z and keeps
                                // its height.
                                mHoist.Position.X = 0f;
                                mHoist.Position.Y = y;
                                mHoist.Position.Z = z;
                                mGuide.Position.X = 0f;
                                mGuide.Position.Z = z;
                            }

                            if (node is TXNode ani)
                            {
                                if (ani.StateAniData.Count > 0)
                                {
                                    // On Reset, equipment joints are put back to their stored pose
                                    // for the state named by the last LstUtil entry.
                                    if (ani.Reset)
                                    {
                                        if (node is Equipment machineObject)
                                        {
                                            // Item1 of the last LstUtil entry is the latest state;
                                            // its string form, lower-cased, is the key used in
                                            // StateAniData, StateByMatrix and _nodeByMatrix.
                                            var stateKey = machineObject.LstUtil.Last().Item1;

                                            if (!string.IsNullOrEmpty(stateKey.ToString()))
                                            {
                                                var keyData = ani.StateAniData;
                                                stateKey = machineObject.LstUtil.Last().Item1;

                                                if (keyData.ContainsKey(stateKey.ToString().ToLower()))
                                                {
                                                    var dictOffsetMatrix = ani.StateByMatrix;
                                                    stateKey = machineObject.LstUtil.Last().Item1;

                                                    // For each joint listed under that state,
                                                    // _nodeByMatrix[(id, state, joint)] supplies Item1,
                                                    // the stored position, and Item2, the stored matrix;
                                                    // the rotation is pulled out of the matrix while its
                                                    // position and scale are dropped.
                                                    foreach (var updatePart in dictOffsetMatrix[stateKey.ToString().ToLower()])
                                                    {
                                                        if (ani.JointData.ContainsKey(updatePart.Key))
                                                        {
                                                            var leafObject = ani.JointData[updatePart.Key].Item3 as Group;

                                                            Quaternion info = new THREE.Quaternion();

                                                            // Clones are assigned so later changes to the joint
                                                            // cannot alter the stored pose.
                                                            leafObject.Matrix = _nodeByMatrix[(ani.ID, stateKey.ToString().ToLower(), updatePart.Key)].Item2.Clone() as Matrix4;
                                                            _nodeByMatrix[(ani.ID, stateKey.ToString().ToLower(), updatePart.Key)].Item2.Decompose(new Vector3(), info, new Vector3());

                                                            leafObject.Position = _nodeByMatrix[(ani.ID, stateKey.ToString().ToLower(), updatePart.Key)].Item1.Clone();
                                                            leafObject.Quaternion = info.Clone() as Quaternion;

                                                            // When this joint carries a part and the node holds
                                                            // an entity, name-based adjustments apply: a name
                                                            // containing Magnetic_MC turns the joint a quarter
                                                            // turn about Z, and BackWelding raises it by 10
                                                            // along Z.
                                                            if (ani.LstPartMesh.Contains(updatePart.Key) && ani.EnteredEntities.Count > 0)
                                                            {
                                                                if(node.Name.Contains("Magnetic_MC"))
                                                                {
                                                                    var targetOffset = ani.JointData[ani.LstPartMesh.Last()];
                                                                    leafObject.RotateZ((float)Math.PI / 2);
                                                                }
                                                                else
                                                                {
                                                                    if(node.Name.Contains("BackWelding"))
                                                                    {
                                                                        var targetOffset = ani.JointData[ani.LstPartMesh.Last()];
                                                                        leafObject.Position = new Vector3(leafObject.Position.X, leafObject.Position.Y, leafObject.Position.Z + 10);
                                                                    }
                                                                }
                                                            }
                                                        }


                                                    }

                                                    // Clearing AnimationState and Reset makes the reset
                                                    // run once; the return leaves PosUpdate altogether,
                                                    // so entities, conveyor colours and conveyor
                                                    // animation are not updated in this call, and nodes
                                                    // later in _dicAniNode wait for the next call.
                                                    ani.AnimationState = ("", 0);
                                                    ani.Reset = false;
                                                    return;
                                                }
                                            }
                                        }
                                    }

                                    // AnimationState holds the state name and the simulation time
                                    // the state began; an empty name means no timeline is playing.
                                    if (!string.IsNullOrEmpty(ani.AnimationState.Item1))
                                    {
                                        if (ani.StateAniData.ContainsKey(ani.AnimationState.Item1.ToLower()))
                                        {
                                            // InitPos gates a one-time restore of the base pose
                                            // for every joint in the state, the same restore the
                                            // reset path does, so the timeline starts from the
                                            // stored pose; it is set to true afterwards.
                                            if (!ani.InitPos)
                                            {
                                                foreach (var keyOffset in ani.StateByMatrix[ani.AnimationState.Item1.ToLower()])
                                                {
                                                    if (ani.JointData.ContainsKey(keyOffset.Key))
                                                    {
                                                        var leafObject = ani.JointData[keyOffset.Key].Item3 as Group;

                                                        Quaternion info = new THREE.Quaternion();

                                                        leafObject.Matrix = _nodeByMatrix[(ani.ID, ani.AnimationState.Item1.ToLower(), keyOffset.Key)].Item2.Clone() as Matrix4;
                                                        _nodeByMatrix[(ani.ID, ani.AnimationState.Item1.ToLower(), keyOffset.Key)].Item2.Decompose(new Vector3(), info, new Vector3());

                                                        leafObject.Position = _nodeByMatrix[(ani.ID, ani.AnimationState.Item1.ToLower(), keyOffset.Key)].Item1.Clone();
                                                        leafObject.Quaternion = info.Clone() as Quaternion;

                                                        if (ani.LstPartMesh.Contains(keyOffset.Key) && ani.EnteredEntities.Count > 0)
                                                        {
                                                            if (node.Name.Contains("Magnetic_MC"))
                                                            {
                                                                var targetOffset = ani.JointData[ani.LstPartMesh.Last()];
                                                                leafObject.RotateZ((float)Math.PI / 2);
                                                            }
                                                            else
                                                            {
                                                                if (node.Name.Contains("BackWelding"))
                                                                {
                                                                    var targetOffset = ani.JointData[ani.LstPartMesh.Last()];
                                                                    leafObject.Position = new Vector3(leafObject.Position.X, leafObject.Position.Y, leafObject.Position.Z + 10);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                ani.InitPos = true;
                                            }

                                            var state = ani.AnimationState.Item1.ToLower();
                                            var init = ani.AnimationState.Item2;

                                            var LstTestAni = ani.StateAniData[state];
                                            // Elapsed time is the engine's current time minus the
                                            // state's start; every pose below is computed from
                                            // this value alone rather than added to last frame's
                                            // pose, so an uneven frame rate does not make joints
                                            // drift.
                                            var time_now = SimEngine.Instance.TimeNow;

                                            double currentTime = (double)(time_now - init);

                                            //조건에 충족하는 애니메이션 후보들
                                            var filteredAnime = LstTestAni.FindAll(x => x.Item3 <= currentTime);
                                            // Entries of StateAniData[state] are (part, type,
                                            // start, end, direction flag, speed), and FindAll
                                            // keeps those with start ≤ elapsed. Per-part totals of
                                            // rotation in radians and of translation distance are
                                            // summed over every segment that has begun, so one
                                            // part can have several consecutive segments.
                                            var _appliedAngleDelta = new Dictionary<string, double>();
                                            var _appliedPosDelta = new Dictionary<string, double>();

                                            foreach (var ani_data in filteredAnime)
                                            {
                                                string partName = ani_data.Item1;

                                                if (!_appliedAngleDelta.ContainsKey(partName))
                                                    _appliedAngleDelta.Add(partName, 0);
                                                if (!_appliedPosDelta.ContainsKey(partName))
                                                    _appliedPosDelta.Add(partName, 0);

                                                double startTimeSeconds = ani_data.Item3;
                                                double endTimeSeconds = ani_data.Item4;
                                                double rotationSpeedPerSecond = ani_data.Item6;
                                                bool isClockwise = ani_data.Item5;      // true for clockwise, false for counterclockwise

                                                // A segment exactly at its start time would add
                                                // nothing, so it is skipped.
                                                if (currentTime <= startTimeSeconds) continue;

                                                if (ani_data.Item2 == AnimationType.Rotation)
                                                {
                                                    // The active time is clamped to the segment length,
                                                    // so a finished segment keeps contributing its full
                                                    // amount. Example: speed 30 deg/s, start 2, end 5:
                                                    // at elapsed 4 it adds 60°, at elapsed 10 it adds
                                                    // 90°, negated when Item5 is false.
                                                    double rotationTimeSeconds = Math.Min(currentTime - startTimeSeconds, endTimeSeconds - startTimeSeconds);
                                                    double appliedRotationDegrees = rotationSpeedPerSecond * rotationTimeSeconds * (isClockwise ? 1 : -1);

                                                    _appliedAngleDelta[partName] += MathUtils.DegToRad((float)appliedRotationDegrees);
                                                }
                                                else if (ani_data.Item2 == AnimationType.Translation)
                                                {
                                                    // Translation uses the same clamp with Item6 as
                                                    // distance per second: speed 50, start 0, end 4
                                                    // gives 200 at elapsed 6.
                                                    double translationTimeSeconds = Math.Min(currentTime - startTimeSeconds, endTimeSeconds - startTimeSeconds);

                                                    double translation = rotationSpeedPerSecond * translationTimeSeconds * (isClockwise ? 1 : -1);
                                                    _appliedPosDelta[partName] += translation;
                                                }
                                            }

                                            // Both dictionaries are filled with the same keys, so
                                            // iterating the angle totals visits every animated
                                            // part; parts with no joint data or with both totals
                                            // zero keep the pose set by the base restore.
                                            foreach (var part in _appliedAngleDelta)
                                            {
                                                string partName = part.Key;

                                                if (!ani.JointData.ContainsKey(partName)) continue;

                                                var rootObj = ani.JointData[partName].Item3 as Group;

                                                double angleRadians = part.Value;
                                                double posDelta = _appliedPosDelta.TryGetValue(partName, out var p) ? p : 0;

                                                if (angleRadians == 0 && posDelta == 0) continue;

                                                if (angleRadians != 0)
                                                {
                                                    // Item2 of the joint data is the axis and Item1 the
                                                    // pivot. The base position is rotated about the
                                                    // pivot, rotated = R(offset − pivot) + pivot, and
                                                    // the joint's quaternion is replaced by R rather
                                                    // than combined with its stored rotation. Example:
                                                    // pivot at the origin, base (1, 0, 0), Z axis, 90°
                                                    // gives (0, 1, 0).
                                                    Vector3 jointVec = new THREE.Vector3((float)ani.JointData[partName].Item2.X, (float)ani.JointData[partName].Item2.Y, (float)ani.JointData[partName].Item2.Z);
                                                    jointVec.Normalize();
                                                    float totalAngleDelta = (float)angleRadians;

                                                    Vector3 offset = _nodeByMatrix[(ani.ID, ani.AnimationState.Item1.ToLower(), partName)].Item1;
                                                    Vector3 pos = new THREE.Vector3((float)ani.JointData[partName].Item1.X, (float)ani.JointData[partName].Item1.Y, (float)ani.JointData[partName].Item1.Z);


                                                    //누적 delta 기준 회전
                                                    Quaternion currentRotation = new Quaternion();
                                                    currentRotation.SetFromAxisAngle(jointVec, totalAngleDelta);
                                                    // Clone is needed because Sub, ApplyQuaternion and
                                                    // Add change the vector in place; without it the
                                                    // stored base position in _nodeByMatrix would change
                                                    // on every frame.
                                                    Vector3 rotatedVec = offset.Clone().Sub(pos);
                                                    rotatedVec.ApplyQuaternion(currentRotation);
                                                    rotatedVec.Add(pos);

                                                    //누적 연산된 position, quaternion 계산
                                                    rootObj.Position.Set(rotatedVec.X, rotatedVec.Y, rotatedVec.Z);
                                                    rootObj.Quaternion.Copy(currentRotation);

                                                    // When the moved joint carries the part and the node
                                                    // holds an entity, the world matrix of the last
                                                    // part-mesh joint is written into the tray instance
                                                    // of the first entered entity;
                                                    // _dicInstancedIdxByTrayID gives the mesh index in
                                                    // _lstTrayMesh as Item1 and the instance index as
                                                    // Item2.
                                                    if (ani.LstPartMesh.Contains(partName) && ani.EnteredEntities.Count > 0)
                                                    {
                                                        var targetOffset = GetWorldMatrixFromLeaf(ani.JointData[ani.LstPartMesh.Last()].Item3 as Object3D);

                                                        var trayIdx = _dicInstancedIdxByTrayID[(int)ani.EnteredEntities[0].ID];
                                                        var instancedMaterial = _lstTrayMesh[trayIdx.Item1];
                                                        instancedMaterial.setMatrixAt(trayIdx.Item2, targetOffset);

                                                        _lstTrayMesh[trayIdx.Item1].InstanceMatrix.NeedsUpdate = true;
                                                    }
                                                }

                                                if (posDelta != 0)
                                                {
                                                    // Translation moves the joint from its base position
                                                    // along the Item2 axis, which is not normalised
                                                    // here, so its length scales the distance: axis (0,
                                                    // 0, 2) with posDelta 5 moves 10 along Z. If the
                                                    // part also rotated, this position replaces the
                                                    // rotated one while the new quaternion stays.
                                                    Vector3 offset = _nodeByMatrix[(ani.ID, ani.AnimationState.Item1.ToLower(), partName)].Item1;
                                                    Vector3 pos = new THREE.Vector3((float)ani.JointData[partName].Item2.X, (float)ani.JointData[partName].Item2.Y, (float)ani.JointData[partName].Item2.Z);
                                                    Vector3 newPos = offset.Clone().AddScaledVector(pos, (float)posDelta);
                                                    rootObj.Position.Set(newPos.X, newPos.Y, newPos.Z);

                                                    if (ani.LstPartMesh.Contains(partName) && ani.EnteredEntities.Count > 0)
                                                    {
                                                        Matrix4 targetOffset = new Matrix4();

                                                        // An exact BackWelding name selects the
                                                        // GetWorldMatrixFromLeaf overload that also receives
                                                        // the node.
                                                        if (ani.Name == "BackWelding")
                                                        {
                                                            targetOffset = GetWorldMatrixFromLeaf(ani.JointData[ani.LstPartMesh.Last()].Item3 as Object3D, ani);
                                                        }
                                                        else
                                                        {
                                                            targetOffset = GetWorldMatrixFromLeaf(ani.JointData[ani.LstPartMesh.Last()].Item3 as Object3D);
                                                        }

                                                        var trayIdx = _dicInstancedIdxByTrayID[(int)ani.EnteredEntities[0].ID];
                                                        var instancedMaterial = _lstTrayMesh[trayIdx.Item1];
                                                        instancedMaterial.setMatrixAt(trayIdx.Item2, targetOffset); 
                                                        _lstTrayMesh[trayIdx.Item1].InstanceMatrix.NeedsUpdate = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // _dicEntity maps entity ids to a flag; visible entities flagged true are kept
                    // in step with the model, and visible ones flagged false are released and
                    // removed.
                    foreach (var item in _dicEntity)
                    {
                        bool be;

                        var nodeData = (Jalvatia.Model.Base.Part)ModelManager.Instance.SimEntities[item.Key];

                        // A null entity ends the whole PosUpdate call, so later entities and the
                        // conveyor steps are not run this time.
                        if (nodeData == null)
                            return;

                        SimObj updatePos;

                        if (nodeData.ParentID != 0)
                        {
                            var ParentNode = ModelManager.Instance.SimEntities[nodeData.ParentID];
                        }

                        // An entity that qualifies for generation but has no tray instance yet
                        // gets one created before its position is handled.
                        if (IsGenTarget(nodeData))
                        {
                            if (!_dicInstancedIdxByTrayID.TryGetValue((int)item.Key, out _))
                            {
                                GenEntity(nodeData);
                            }
                        }

                        // Visible, flagged entities are recoloured when ColorUpdate is set and
                        // repositioned when IsUpdateTarget returns the object to position against.
                        if (nodeData.IsVisible)
                        {
                            if (item.Value)
                            {
                                if(nodeData.ColorUpdate == true)
                                {
                                    ColorChangeEntity(nodeData);
                                }

                                if (IsUpdateTarget(nodeData, out updatePos))
                                {
                                    UpdateTrayPos(nodeData, updatePos);
                                }
                            }
                            else
                            {
                                // A visible entity flagged false gives back its tray instance; the
                                // slot is marked -1 only when _dicTrayIDByInstancedIdx still maps
                                // it to this entity, so a slot mapped to another entity is left as
                                // is. The entry is then removed.
                                var initIdx = InitTrayPos((int)item.Key);

                                if(initIdx != null)
                                {
                                    if(_dicTrayIDByInstancedIdx[initIdx] == nodeData.ID)
                                    {
                                        _dicTrayIDByInstancedIdx[initIdx] = -1;
                                    }
                                }

                                _dicEntity.Remove(item.Key, out be);
                            }
                        }
                        else
                        {
                            // Hidden entities only have their tray instance reset and stay in
                            // _dicEntity for later passes.
                            InitTrayPos((int)item.Key);
                        }
                    }

                    foreach (var setColorNode in _dicAniColorNode)
                    {
                        // Nodes no longer in SimNodes are skipped; for a conveyor the colour is
                        // applied once and NeedColorUpdate is cleared so it is not reapplied every
                        // frame.
                        if (ModelManager.Instance.SimNodes.ContainsKey(setColorNode.Key))
                        {
                            if (ModelManager.Instance.SimNodes[setColorNode.Key] is Conveyor coolingRack)
                            {
                                if (coolingRack.NeedColorUpdate)
                                {
                                    SetConveyorColor(coolingRack.IsTwoWay, coolingRack.Color, setColorNode.Value);
                                    coolingRack.NeedColorUpdate = false;
                                }
                            }
                        }
                    }

                    // Conveyor animation runs in two-way mode only when both meshes exist; with
                    // just the one-way mesh it runs in one-way mode, and without the one-way mesh
                    // it does not run.
                    if(_ConveyorMesh != null && _ConveyorTwoWayMesh != null)
                    {
                        UpdateConveyorAnimation(true);
                        _ConveyorMesh.InstanceColor.NeedsUpdate = true;
                        _ConveyorTwoWayMesh.InstanceColor.NeedsUpdate = true;
                    }
                    else if(_ConveyorMesh != null)
                    {
                        UpdateConveyorAnimation(false);
                        _ConveyorMesh.InstanceColor.NeedsUpdate = true;
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is only written to the console; the next call starts a fresh pass.
                Console.WriteLine(ex);
            }
        }

        #endregion
    }
}
