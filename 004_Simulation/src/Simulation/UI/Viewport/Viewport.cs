/*
 * Builds the 3D rack shelving for stockers as instanced unit boxes, one InstancedMesh per
 * dictionary key. For each visible rack node, the node is first offset to its side of the rail
 * aisle. Its grid of columns (w) and rows (h) is then walked, with size settings that can pack
 * fewer, differently sized racks into a block of cells. Each built cell adds a thin horizontal
 * shelf and a vertical panel below it, and the first column adds one more end panel. Every box
 * takes the next instance slot, and the slot is recorded in _dicIdByInstanced. The finished mesh
 * goes to AddScene and _lstSelectableObjs, while the shift and sign flip are written back into
 * each node's PosVec3 and Width_Size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using THREE;

using Color = THREE.Color;
using Object3D = THREE.Object3D;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        /// <summary>
        /// Entries are processed in dictionary order, and each entry's key becomes the mesh SimID.
        /// Processing stops early on a duplicate size setting or on any exception, and later
        /// entries then get no mesh.
        /// </summary>
        private void GenStockerRack1(Dictionary<uint, List<StockerRack>> dic)
        {
            // One try covers every entry, so an exception in one entry is only printed and skips
            // all entries after it. Meshes already passed to AddScene stay in the scene.
            try
            { 
                foreach (var pair in dic)
                {

                    // A unit cube with one segment per axis, so each instance's dimensions come
                    // entirely from the scale in its matrix.
                    var boxGeo = new THREE.BoxGeometry(1, 1, 1, 1, 1, 1);

                    // POINT: STANDARD MATERIAL WITHOUT CUBE MAP (For Faster rendering)
                    Material material = new MeshStandardMaterial();
                    // One material serves every instance of this mesh, and each instance also gets
                    // its own color through setColorAt below.
                    material.Color = Color.Hex(0xadb5bd);
                    ((MeshStandardMaterial)material).Metalness = 0.6f;
                    ((MeshStandardMaterial)material).Roughness = 0.2f;
                    material.Transparent = true;

                    var rackCount = 0;

                    for (int ti = 0; ti < pair.Value.Count; ti++)
                    {
                        rackCount += pair.Value[ti].RackList.Count;
                    }

                    // Capacity is the total RackList entries of all nodes times four, e.g. nodes
                    // with 3 and 5 entries reserve 32 slots; indexByInstanced counts up from zero
                    // into this range.
                    rackCount *= 4;
                    var instancedMesh = new InstancedMesh(boxGeo, material, rackCount);
                    // The mesh is tagged with the dictionary key, and _dicIdByInstanced later maps
                    // each of its instance slots back to that same key.
                    instancedMesh.SimID = pair.Key;
                    instancedMesh.IsSimNode = true;
                    // Layer is copied from the simulation node registered under the same key.
                    instancedMesh.Layer = ModelManager.Instance.SimNodes[instancedMesh.SimID].Layer;

                    instancedMesh.Name = "StockerRack";

                    // With culling off, the instances are drawn regardless of where the mesh's own
                    // bounds fall relative to the camera.
                    instancedMesh.FrustumCulled = false;

                    // Running slot counter shared by all nodes of this entry; every box placed
                    // increments it once.
                    var indexByInstanced = 0;

                    foreach (var rNode in pair.Value)
                    {
                        var Start_PosVec3 = rNode.ConnectedStocker.Rail.StartPoint.PosVec3;
                        var End_PosVec3 = rNode.ConnectedStocker.Rail.EndPoint.PosVec3;
                        // The aisle vector runs from the rail start to end, normalized. It picks
                        // the offset axis and the sign flip, while Rail.Direction below drives
                        // stepping and sign tests inside the grid.
                        var Node_AisleVec = End_PosVec3 - Start_PosVec3;

                        Node_AisleVec.Normalize();
                        // Invisible nodes add no instances and take no slots.
                        if (rNode.IsVisible)
                        {
                            // The rack sits half the aisle width off the rail, e.g. an aisle width
                            // of 300 gives +150 on the right side and -150 on the left.
                            double rackX = rNode.ConnectedStocker.RackAisleWidth / 2.0;

                            if (!rNode.IsRight)
                            {
                                rackX = -rNode.ConnectedStocker.RackAisleWidth / 2.0;
                            }

                            PVector3 fixWidthVec;
                            // An aisle with a positive Y component gets its offset along X; any
                            // other aisle gets it along Y. For example, a right-side rack on aisle
                            // (0,1,0) with width 300 moves by (150,0,0).
                            if (Node_AisleVec.Y > 0)
                            {
                                fixWidthVec = new PVector3(rackX, 0, 0);
                            }
                            else
                            {
                                fixWidthVec = new PVector3(0, rackX, 0);
                            }

                            // The shift is stored back on the node, so its PosVec3 changes each
                            // time this method processes it.
                            rNode.PosVec3 = rNode.PosVec3 + fixWidthVec;

                            // The sign flip is also stored on the node when the aisle points
                            // toward negative X or Y; the end-panel code below takes the absolute
                            // value where it needs a length.
                            if (Node_AisleVec.X < 0 || Node_AisleVec.Y < 0)
                            {
                                rNode.Width_Size = -rNode.Width_Size;
                            }

                            Color setColor = new Color();

                            // A stocker color whose Name is "ffffff" falls back to the default
                            // 0xadb5bd; any other color goes through NormalizeRGB to build the
                            // Color.
                            if (rNode.ConnectedStocker.MeshColor.Name == "ffffff")
                            {

                                setColor = Color.Hex(0xadb5bd);
                            }
                            else
                            {
                                var meshColorRGB = NormalizeRGB(rNode.ConnectedStocker.MeshColor.R, rNode.ConnectedStocker.MeshColor.G, rNode.ConnectedStocker.MeshColor.B);

                                setColor = new Color(meshColorRGB.Item1, meshColorRGB.Item2, meshColorRGB.Item3);
                            }

                            // Created once per mesh; keys are instance slots, values are the mesh
                            // SimID.
                            if (!_dicIdByInstanced.ContainsKey(instancedMesh.Id)) { _dicIdByInstanced.Add(instancedMesh.Id, new Dictionary<int, uint>()); }

                            // Keeps the settings for "Both" and for this node's side, sorted by
                            // StartX. Each setting covers cells StartX..EndX by StartY..EndY
                            // (1-based) and carries its own rack count, sizes and color.
                            var lstSizeSetting = rNode.ConnectedStocker.LstSizeSetting;
                            if (rNode.IsRight)
                            {
                                lstSizeSetting = lstSizeSetting.FindAll(x => x.Side == "Both" || x.Side == "Right").OrderBy(x => x.StartX).ToList();
                            }
                            else
                            {
                                lstSizeSetting = lstSizeSetting.FindAll(x => x.Side == "Both" || x.Side == "Left").OrderBy(x => x.StartX).ToList();
                            }

                            PVector3 PosCalc = rNode.PosVec3;
                            int Width_Size = rNode.Width_Size;
                            int Height_Size = rNode.Height_Size;
                            // Node_AisleVecInLoop (rail Direction) sets the sign tests and the
                            // along-aisle steps; Node_AisleVec decides which axis receives sizes
                            // and centering offsets.
                            PVector3 Node_AisleVecInLoop = rNode.ConnectedStocker.Rail.Direction;
                            // The setting covering cell (1,1), if any, gives the first column's
                            // depth; without one, Width_Size is used.
                            RackSizeClass RackSizeDefault = lstSizeSetting.Find(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                            PVector3 vecDVAdd;
                            if (RackSizeDefault == null)
                            {
                                vecDVAdd = Width_Size * Node_AisleVecInLoop;
                            }
                            else
                            {
                                vecDVAdd = RackSizeDefault.RackDepth * Node_AisleVecInLoop;
                            }

                            // The start point moves by half of vecDVAdd, added for a negative
                            // direction and subtracted otherwise. For example, direction (1,0,0)
                            // with RackDepth 100 subtracts 50 from PosCalc.X.
                            if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                            {
                                PosCalc += vecDVAdd / 2.0;
                            }
                            else
                            {
                                PosCalc -= vecDVAdd / 2.0;
                            }

                            // w is the 1-based column. It can skip columns when a setting packs
                            // fewer racks into its range; see the jump after the row loop.
                            for (double w = 1; w <= rNode.Width; w++)
                            {
                                // Settings covering column w in row 1; they are used only for the
                                // column jump after the row loop.
                                var setSize = lstSizeSetting.FindAll(x => x.StartX <= (int)(w) && x.EndX >= (int)(w) && x.StartY <= 1 && x.EndY >= 1);
                                if (w < 1)
                                {
                                    setSize = lstSizeSetting.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                                }
                                // Holds this column's CalcVec positions per row. Every built row
                                // adds one before setPostion.Last() is read, so Last() is always
                                // the current row's position.
                                var setPostion = new List<PVector3>();
                                // Running height of the rows built so far in this column, so each
                                // row stacks on the previous one.
                                int addHeight = 0;
                                int ySize = 0;
                                // h is the 1-based row. It is decimal and compared via (int)h, so
                                // a fractional row such as 2.5 still uses row 2's settings.
                                for (decimal h = (decimal)(1); (int)h <= rNode.Height; h++)
                                {
                                    int addWidth = 0;
                                    // Settings covering exactly this cell (w,h); more than one
                                    // counts as a duplicate below.
                                    var setWidthSize = lstSizeSetting.FindAll(x => x.StartX <= (int)(w) && x.EndX >= (int)(w) && x.StartY <= (int)(h) && x.EndY >= (int)(h));

                                    // Walks columns 1..w of row h. addWidth ends as the total
                                    // length up to and including column w, and widthSum as column
                                    // w's own length.
                                    var wTemp = 1.0;
                                    var widthSum = 0.0;
                                    while (wTemp <= w)
                                    {
                                        var shareWidthSize = lstSizeSetting.FindAll(x => x.StartX <= (int)(wTemp) && x.EndX >= (int)(wTemp) && x.StartY <= (int)(h) && x.EndY >= (int)(h));
                                        if (wTemp == 1)
                                        {
                                            if (shareWidthSize.Count == 0)
                                            {
                                                widthSum = Width_Size;
                                            }
                                            else
                                            {
                                                // The first column sets widthSum up front, so w == 1
                                                // has a length even before the wTemp == w check.
                                                widthSum = shareWidthSize.First().RackDepth;
                                            }
                                        }

                                        if (shareWidthSize.Count == 0)
                                        {
                                            addWidth += Width_Size;
                                            if (wTemp == w)
                                            {
                                                widthSum = Width_Size;
                                            }
                                        }
                                        else
                                        {
                                            addWidth += shareWidthSize.First().RackDepth;
                                            if (wTemp == w)
                                            {
                                                widthSum = shareWidthSize.First().RackDepth;
                                            }

                                            // This jump spreads a setting's Width racks over its
                                            // range. With StartX 1, EndX 5 and Width 3, the step
                                            // is (5-1)/(3-1)=2, so wTemp visits 1, 3 and 5, each
                                            // adding RackDepth. With Width 1, wTemp jumps straight
                                            // to EndX, so one rack spans the block.
                                            if (wTemp < shareWidthSize.First().EndX)
                                            {
                                                wTemp = (wTemp - 1) + (shareWidthSize.First().Width == 1 ? shareWidthSize.First().EndX : (double)(shareWidthSize.First().EndX - shareWidthSize.First().StartX) / (shareWidthSize.First().Width - 1));
                                                wTemp = Math.Round(wTemp, 2);
                                            }

                                            // The clamp keeps the walk from passing the block's
                                            // end, so after the increment it resumes at EndX+1.
                                            if (wTemp > shareWidthSize.First().EndX)
                                            {
                                                wTemp = shareWidthSize.First().EndX;
                                            }
                                        }
                                        wTemp++;
                                    }

                                    // A cell is built only while the accumulated length fits
                                    // within rNode.Width times Width_Size, both taken as absolute
                                    // values. Otherwise h just advances with nothing placed.
                                    if (Math.Abs(rNode.Width * Width_Size) >= Math.Abs(addWidth))
                                    {
                                        // Each built row adds its RackHeight, or Height_Size
                                        // without a setting. For example, rows of 80 then 100 put
                                        // the first row at +80 and the second at +180, so each
                                        // shelf sits at the top of its row.
                                        if (setWidthSize.Count == 0)
                                        {
                                            if (ySize != 0 && ySize != Height_Size)
                                            {
                                                addHeight += ySize;
                                            }
                                            else
                                            {
                                                addHeight += Height_Size;
                                            }
                                        }
                                        else
                                        {
                                            if (ySize != 0 && ySize != setWidthSize.First().RackHeight)
                                            {
                                                addHeight += ySize;
                                            }
                                            else
                                            {
                                                addHeight += setWidthSize.First().RackHeight;
                                            }
                                        }

                                        // Two settings covering the same cell print a message and
                                        // return from the whole method. This mesh and all
                                        // remaining entries are then never added to the scene.
                                        if (setWidthSize.Count > 1)
                                        {
                                            Console.WriteLine("설정한 sizeSetting이 중복");
                                            return;
                                        }

                                        // CalcVec is PosCalc moved along the direction by addWidth
                                        // and raised by addHeight. For a negative direction
                                        // addWidth is made non-positive and then subtracted, e.g.
                                        // direction (0,-1,0) with addWidth 200 gives Y-200;
                                        // direction (1,0,0) gives X+200.
                                        var CalcVec = PosCalc;
                                        if (setWidthSize.Count == 0)
                                        {
                                            if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                            {
                                                if (addWidth > 0)
                                                {
                                                    addWidth = -addWidth;
                                                }
                                                CalcVec = new PVector3(CalcVec.X - (addWidth * Node_AisleVecInLoop.X), CalcVec.Y - (addWidth * Node_AisleVecInLoop.Y), CalcVec.Z + addHeight);
                                            }
                                            else
                                            {
                                                CalcVec = new PVector3(CalcVec.X + (addWidth * Node_AisleVecInLoop.X), CalcVec.Y + (addWidth * Node_AisleVecInLoop.Y), CalcVec.Z + addHeight);
                                            }
                                            setPostion.Add(CalcVec);
                                        }
                                        else
                                        {
                                            if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                            {
                                                if (addWidth > 0)
                                                {
                                                    addWidth = -addWidth;
                                                }
                                                CalcVec = new PVector3(CalcVec.X - (addWidth * Node_AisleVecInLoop.X), CalcVec.Y - (addWidth * Node_AisleVecInLoop.Y), CalcVec.Z + addHeight);
                                            }
                                            else
                                            {
                                                CalcVec = new PVector3(CalcVec.X + (addWidth * Node_AisleVecInLoop.X), CalcVec.Y + (addWidth * Node_AisleVecInLoop.Y), CalcVec.Z + addHeight);
                                            }
                                            setPostion.Add(CalcVec);

                                            // Rows jump the same way as columns. With StartY 1,
                                            // EndY 4 and Height 2, the step is 3, so h visits rows
                                            // 1 and 4 inside that block.
                                            if (h < setWidthSize.First().EndY)
                                            {
                                                h = (h - 1) + (setWidthSize.First().Height == 1 ? setWidthSize.First().EndY : (decimal)(setWidthSize.First().EndY - setWidthSize.First().StartY) / ((decimal)setWidthSize.First().Height - 1));
                                                h = Math.Round(h, 2);
                                            }

                                            if (h > setWidthSize.First().EndY)
                                            {
                                                h = setWidthSize.First().EndY;
                                            }
                                        }

                                        // With a zero column length no shelf is placed, but the
                                        // panels below are still built.
                                        if (widthSum != 0)
                                        {
                                            if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                            {
                                                if (widthSum > 0)
                                                {
                                                    widthSum = -widthSum;
                                                }
                                            }

                                            var rAndExistPosVec = CalcVec;
                                            // CalcVec minus rAndExistPosVec is zero, so nVecAdd
                                            // reduces to -widthSum times the direction, which is
                                            // the shelf's size along the aisle axis.
                                            var nVecAdd = (CalcVec - rAndExistPosVec) - (widthSum * Node_AisleVecInLoop);
                                            var renderColor = setColor;

                                            if (setWidthSize.Count > 0)
                                            {
                                                // The cross-aisle component becomes RackWidth and Z
                                                // becomes 0.2. For example, direction (1,0,0),
                                                // widthSum 100 and RackWidth 120 give nVecAdd (-100,
                                                // 120, 0.2).
                                                nVecAdd = (Node_AisleVecInLoop.X == 0) ? new PVector3(setWidthSize.First().RackWidth, nVecAdd.Y, 0.2f) : new PVector3(nVecAdd.X, setWidthSize.First().RackWidth, 0.2f);
                                                if (setWidthSize.First().SetColor.Name == "ffffff")
                                                {
                                                    renderColor = Color.Hex(0xadb5bd);
                                                }
                                                else
                                                {
                                                    var meshColorRGB = NormalizeRGB(setWidthSize.First().SetColor.R, setWidthSize.First().SetColor.G, setWidthSize.First().SetColor.B);

                                                    renderColor = new Color(meshColorRGB.Item1, meshColorRGB.Item2, meshColorRGB.Item3);
                                                }
                                            }
                                            else
                                            {
                                                // Without a cell setting, the cross-aisle size is
                                                // the node's Depth_Size and the color is the default
                                                // 0xadb5bd.
                                                nVecAdd = (Node_AisleVec.X == 0) ? new PVector3(rNode.Depth_Size, nVecAdd.Y, 0.2f) : new PVector3(nVecAdd.X, rNode.Depth_Size, 0.2f);
                                                renderColor = Color.Hex(0xadb5bd);

                                            }

                                            // Each slot is recorded before it is written, so every
                                            // instance in this mesh maps back to the SimID.
                                            if (!_dicIdByInstanced[instancedMesh.Id].ContainsKey(indexByInstanced)) { _dicIdByInstanced[instancedMesh.Id].Add(indexByInstanced, instancedMesh.SimID); }

                                            var instanceObject = new Object3D();

                                            if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                            {
                                                // Model values are divided by 100 for scene units,
                                                // and the box is centered half its aisle size away
                                                // from CalcVec. For example, direction (1,0,0),
                                                // CalcVec.X 500 and nVecAdd.X -100 give X = 5 - 0.5
                                                // = 4.5, so the shelf spans 4.0 to 5.0.
                                                instanceObject.Position = (Node_AisleVec.X == 0) ? new Vector3(((float)rAndExistPosVec.X / 100), (((float)rAndExistPosVec.Y / 100) - ((((float)nVecAdd.Y / 100) / 2))), (((float)rAndExistPosVec.Z / 100))) : new Vector3(((float)rAndExistPosVec.X / 100) - (((float)nVecAdd.X / 100) / 2), ((float)rAndExistPosVec.Y / 100), ((float)rAndExistPosVec.Z / 100));
                                            }
                                            else
                                            {
                                                instanceObject.Position = (Node_AisleVec.X == 0) ? new Vector3(((float)rAndExistPosVec.X / 100), (((float)rAndExistPosVec.Y / 100) + ((((float)nVecAdd.Y / 100) / 2))), (((float)rAndExistPosVec.Z / 100))) : new Vector3(((float)rAndExistPosVec.X / 100) + (((float)nVecAdd.X / 100) / 2), ((float)rAndExistPosVec.Y / 100), ((float)rAndExistPosVec.Z / 100));
                                            }
                                            // X and Y scale are divided by 100 like the position,
                                            // but Z takes nVecAdd.Z (0.2) as is, so the shelf is
                                            // 0.2 scene units thick.
                                            instanceObject.Scale.Set((float)nVecAdd.X / 100, (float)nVecAdd.Y / 100, (float)nVecAdd.Z);
                                            instanceObject.UpdateMatrix();
                                            // Writes this slot's transform and color; the counter
                                            // then moves on so the next box takes the next slot.
                                            instancedMesh.setMatrixAt(indexByInstanced, instanceObject.Matrix);
                                            instancedMesh.setColorAt(indexByInstanced, renderColor);
                                            indexByInstanced++;
                                        }

                                        // The vertical panel fills the row below the shelf, from
                                        // CalcVec.Z minus the row height up to CalcVec.Z. It is
                                        // thin along the aisle and as wide as the shelf across it.
                                        PVector3 LowPose = new PVector3(0, 0, 0);
                                        PVector3 UserInPose = setPostion.Last();
                                        PVector3 LowSize = new PVector3(0, 0, 0);
                                        Color lowColor;
                                        if (setWidthSize.Count > 0)
                                        {
                                            // For example, RackHeight 80 at a shelf Z of 180 gives
                                            // a bottom of 100 and LowSize.Z 80. The panel center
                                            // then lands at 1.0 + 0.4 = 1.4 scene units.
                                            LowPose = new PVector3(UserInPose.X, UserInPose.Y, UserInPose.Z - setWidthSize.First().RackHeight);
                                            var includeLowHeight = UserInPose - LowPose;
                                            LowSize = (Node_AisleVec.X == 0) ? new PVector3(setWidthSize.First().RackWidth, 0.2f, (float)includeLowHeight.Z) : new PVector3(0.2f, setWidthSize.First().RackWidth, (float)includeLowHeight.Z);
                                            if (setWidthSize.First().SetColor.Name == "ffffff")
                                            {
                                                lowColor = Color.Hex(0xadb5bd);
                                            }
                                            else
                                            {
                                                var meshColorRGB = NormalizeRGB(setWidthSize.First().SetColor.R, setWidthSize.First().SetColor.G, setWidthSize.First().SetColor.B);

                                                lowColor = new Color(meshColorRGB.Item1, meshColorRGB.Item2, meshColorRGB.Item3);
                                            }
                                        }
                                        else
                                        {
                                            LowPose = new PVector3(UserInPose.X, UserInPose.Y, UserInPose.Z - Height_Size);
                                            var includeLowHeight = UserInPose - LowPose;
                                            LowSize = (Node_AisleVec.X == 0) ? new PVector3(rNode.Depth_Size, 0.2f, (float)includeLowHeight.Z) : new PVector3(0.2f, rNode.Depth_Size, (float)includeLowHeight.Z);
                                            lowColor = Color.Hex(0xadb5bd);

                                        }
                                        // Only the first column gets an extra end panel. For w ==
                                        // 1 the cumulative length equals the column's own depth,
                                        // so stepping back by that depth along a unit axis-aligned
                                        // direction returns to the column's starting edge.
                                        if (w == 1)
                                        {

                                            var userInPose2 = new PVector3(0, 0, 0);
                                            var lowPose2 = setPostion.Last();
                                            var lowSize2 = new PVector3(0, 0, 0);
                                            Color sideColor;

                                            if (setWidthSize.Count > 0)
                                            {
                                                if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                                {
                                                    lowPose2 = (Node_AisleVec.X == 0) ? new PVector3(lowPose2.X, lowPose2.Y + setWidthSize.First().RackDepth, lowPose2.Z) : new PVector3(lowPose2.X + setWidthSize.First().RackDepth, lowPose2.Y, lowPose2.Z);
                                                }
                                                else
                                                {
                                                    lowPose2 = (Node_AisleVec.X == 0) ? new PVector3(lowPose2.X, lowPose2.Y - setWidthSize.First().RackDepth, lowPose2.Z) : new PVector3(lowPose2.X - setWidthSize.First().RackDepth, lowPose2.Y, lowPose2.Z);
                                                }

                                                userInPose2 = new PVector3(lowPose2.X, lowPose2.Y, lowPose2.Z - setWidthSize.First().RackHeight);
                                                var includeLowHeightSize2 = lowPose2 - userInPose2;
                                                lowSize2 = (Node_AisleVec.X == 0) ? new PVector3(setWidthSize.First().RackWidth, 0.2f, (float)includeLowHeightSize2.Z) : new PVector3(0.2f, setWidthSize.First().RackWidth, (float)includeLowHeightSize2.Z);
                                                if (setWidthSize.First().SetColor.Name == "ffffff")
                                                {
                                                    sideColor = Color.Hex(0xadb5bd);
                                                }
                                                else
                                                {
                                                    var meshColorRGB = NormalizeRGB(setWidthSize.First().SetColor.R, setWidthSize.First().SetColor.G, setWidthSize.First().SetColor.B);

                                                    sideColor = new Color(meshColorRGB.Item1, meshColorRGB.Item2, meshColorRGB.Item3);
                                                }
                                            }
                                            else
                                            {
                                                if (Node_AisleVecInLoop.X < 0 || Node_AisleVecInLoop.Y < 0)
                                                {
                                                    // Width_Size may have been negated on the node
                                                    // earlier, so its absolute value is used as the step
                                                    // length here.
                                                    var calcHeightSize = Convert.ToInt32(rNode.Width_Size);
                                                    if (calcHeightSize < 0)
                                                    {
                                                        calcHeightSize = -calcHeightSize;
                                                    }
                                                    lowPose2 = (Node_AisleVec.X == 0) ? new PVector3(lowPose2.X, lowPose2.Y + calcHeightSize, lowPose2.Z) : new PVector3(lowPose2.X + calcHeightSize, lowPose2.Y, lowPose2.Z);
                                                }
                                                else
                                                {
                                                    var calcHeightSize = Convert.ToInt32(rNode.Width_Size);
                                                    if (calcHeightSize < 0)
                                                    {
                                                        calcHeightSize = calcHeightSize;
                                                    }
                                                    lowPose2 = (Node_AisleVec.X == 0) ? new PVector3(lowPose2.X, lowPose2.Y - calcHeightSize, lowPose2.Z) : new PVector3(lowPose2.X - calcHeightSize, lowPose2.Y, lowPose2.Z);
                                                }

                                                userInPose2 = new PVector3(lowPose2.X, lowPose2.Y, lowPose2.Z - Height_Size);
                                                var includeLowHeightSize2 = lowPose2 - userInPose2;
                                                lowSize2 = (Node_AisleVec.X == 0) ? new PVector3(rNode.Depth_Size, 0.2f, (float)includeLowHeightSize2.Z) : new PVector3(0.2f, rNode.Depth_Size, (float)includeLowHeightSize2.Z);
                                                sideColor = Color.Hex(0xadb5bd);
                                            }

                                            if (!_dicIdByInstanced[instancedMesh.Id].ContainsKey(indexByInstanced)) { _dicIdByInstanced[instancedMesh.Id].Add(indexByInstanced, instancedMesh.SimID); }

                                            var yinstanceObject = new Object3D();
                                            // The Z center sits half the panel height above its
                                            // bottom, so the panel spans from userInPose2.Z up to
                                            // the shelf height.
                                            yinstanceObject.Position.Set(((float)userInPose2.X / 100), ((float)userInPose2.Y / 100), (((float)userInPose2.Z / 100) + ((float)lowSize2.Z / 100) / 2));
                                            yinstanceObject.Scale.Set((float)lowSize2.X / 100, (float)lowSize2.Y / 100, (float)lowSize2.Z / 100);
                                            yinstanceObject.UpdateMatrix();
                                            instancedMesh.setMatrixAt(indexByInstanced, yinstanceObject.Matrix);
                                            instancedMesh.setColorAt(indexByInstanced, sideColor);
                                            indexByInstanced++;
                                        }

                                        // Every column and row gets this panel at its far edge.
                                        // Together with the first column's end panel, this puts a
                                        // divider at each column boundary.
                                        if (!_dicIdByInstanced[instancedMesh.Id].ContainsKey(indexByInstanced)) { _dicIdByInstanced[instancedMesh.Id].Add(indexByInstanced, instancedMesh.SimID); }

                                        var dymInstanceObject = new Object3D();
                                        dymInstanceObject.Position.Set(((float)LowPose.X / 100), ((float)LowPose.Y / 100), (((float)LowPose.Z / 100) + ((float)LowSize.Z / 100) / 2));
                                        // Unlike the shelf, all three scale components are divided
                                        // by 100, so the panel's 0.2 thickness becomes 0.002 scene
                                        // units.
                                        dymInstanceObject.Scale.Set((float)LowSize.X / 100, (float)LowSize.Y / 100, (float)LowSize.Z / 100);
                                        dymInstanceObject.UpdateMatrix();
                                        instancedMesh.setMatrixAt(indexByInstanced, dymInstanceObject.Matrix);
                                        instancedMesh.setColorAt(indexByInstanced, lowColor);

                                        indexByInstanced++;
                                    }
                                }

                                // Columns jump like the wTemp walk, but the step is rounded before
                                // it is added. With StartX 1, EndX 5 and Width 3, w builds columns
                                // 1, 3 and 5, matching what the walk summed for each row.
                                if (setSize.Count != 0)
                                {
                                    if (w < setSize.First().EndX)
                                    {
                                        w = (w - 1) + (setSize.First().Width == 1 ? setSize.First().EndX : Math.Round((double)(setSize.First().EndX - setSize.First().StartX) / (setSize.First().Width - 1), 2));
                                    }

                                    if (w > setSize.First().EndX)
                                    {
                                        w = setSize.First().EndX;
                                    }
                                }
                            }
                        }
                    }

                    // The mesh enters the scene and the selectable list only after every node of
                    // this entry has been placed.
                    AddScene(instancedMesh);
                    _lstSelectableObjs.Add(instancedMesh);
                }
            }
            catch (Exception ex)
            {
                // The exception is only printed and not rethrown, so the caller gets no signal
                // that some entries were skipped.
                Console.WriteLine(ex);
            }
        }
    }
}
