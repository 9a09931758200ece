/*
 * Builds one instanced 3D mesh of rack boxes for each entry of a dictionary that maps a simulation
 * node ID to its stocker racks, and adds each mesh to the scene. Every rack is moved off its
 * stocker's rail by half the aisle width. It is then laid out column by column along the rail and
 * level by level upward. For each cell it writes a horizontal plate, a vertical panel and, for the
 * first column, an extra panel on the near side. Size settings on the connected stocker can cover
 * a rectangle of columns and levels and override depth, height, width and color there. Instance
 * indices are recorded in _dicIdByInstanced against the node ID, and each mesh is also registered
 * as selectable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using THREE;
using Color = THREE.Color;


namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        /// <summary>
        /// Each key of dic becomes the SimID of one InstancedMesh, and its racks share that mesh.
        /// The racks' PosVec3 and Width_Size are changed in place as a side effect.
        /// </summary>
        private void GenStockerRack(Dictionary<uint, List<StockerRack>> dic)
        {
            // Any exception inside this block stops generation for the remaining keys. Meshes
            // already added to the scene for earlier keys stay there.
            try
            {

                // A unit box, centred on the origin, serves as the shared shape of every instance.
                // Position and scale matrices turn it into plates and panels.
                var rackGeom = new BoxGeometry(1f, 1f, 1f, 1, 1, 1);

                // One translucent metallic material is shared by every rack mesh. Per-instance
                // colors are then set with setColorAt.
                var material = new MeshStandardMaterial
                {
                    Color = Color.Hex(0xADB5BD),
                    Metalness = 0.6f,
                    Roughness = 0.2f,
                    Opacity = 0.8f,
                    Transparent = true,
                };

                // One InstancedMesh is created per key, so all racks of one simulation node are
                // drawn in a single call.
                foreach (var kv in dic)
                {
                    // The capacity is worked out before any instance is written, because the
                    // InstancedMesh count is fixed when it is created.
                    int maxSize = 0;
                    int maxLaySize = 0;
                    int cnt = 0;
                    for (int h = 0; h < kv.Value.Count; h++)
                    {
                        maxSize += kv.Value[h].RackList.Count;
                        maxLaySize += kv.Value[h].Width * 2;
                    }
                    // Example: two racks with RackList counts 3 and 5 and Width 4 and 6 give
                    // maxSize = 8 × 4 = 32 and maxLaySize = 32 + 20 = 52.
                    maxSize *= 4;
                    maxLaySize = maxSize + maxLaySize;
                    // Base-copy instances start right after the main block at maxSize + 1. In the
                    // example above that is index 33, so they use slots 33 to 51.
                    cnt = maxSize + 1;

                    // The capacity counts invisible racks too, so their reserved slots are never
                    // written.
                    var stockerrackMesh = new InstancedMesh(rackGeom, material, maxLaySize);
                    stockerrackMesh.SimID = kv.Key;
                    stockerrackMesh.IsSimNode = true;
                    // The mesh takes the layer of its simulation node, looked up by the same key
                    // that the dictionary uses.
                    stockerrackMesh.Layer = ModelManager.Instance.SimNodes[stockerrackMesh.SimID].Layer;
                    stockerrackMesh.Name = "StockerRack";
                    stockerrackMesh.FrustumCulled = false;

                    // Running index for plates and panels, shared by all racks of this key. It
                    // starts at 0 and grows toward the maxSize block.
                    var stockerrackMeshTotalCnt = 0;

                    for (int perCount = 0; perCount < kv.Value.Count; perCount++)
                    {
                        var per = kv.Value[perCount];

                        // The stocker's rail must be a TransportLine here. Otherwise the explicit
                        // cast throws and the catch block ends generation.
                        PVector3 startPoint = ((TransportLine)per.ConnectedStocker.Rail).StartPoint.PosVec3;
                        PVector3 directTransform = ((TransportLine)per.ConnectedStocker.Rail).EndPoint.PosVec3 - startPoint;
                        directTransform.Normalize();
                        // Racks that are not visible add nothing to the mesh and are not offset.
                        if (per.IsVisible)
                        {
                            // Half the aisle width puts the rack beside the rail: positive for the
                            // right side, negative for the left.
                            double stockerRackAisleWidth = (double)per.ConnectedStocker.RackAisleWidth / 2;
                            if (!per.IsRight)
                            {
                                stockerRackAisleWidth = (double)-per.ConnectedStocker.RackAisleWidth / 2;
                            }

                            PVector3 resultDir;

                            // A rail heading toward positive Y gets its offset along X. Any other
                            // heading, including negative Y or a pure X heading, gets its offset
                            // along Y.
                            if (directTransform.Y > 0)
                            {
                                resultDir = new PVector3(stockerRackAisleWidth, 0, 0);
                            }
                            else
                            {
                                resultDir = new PVector3(0, stockerRackAisleWidth, 0);
                            }
                            // The offset is written back into the rack's PosVec3, so every later
                            // computation starts from the shifted point.
                            per.PosVec3 += resultDir;

                            // A rail heading into negative X or Y flips the sign of Width_Size.
                            // The default depth then points against the rail's coordinates.
                            if (directTransform.X < 0 || directTransform.Y < 0)
                            {
                                per.Width_Size = -per.Width_Size;
                            }

                            Color stockercolor;
                            // A stocker color named "ffffff" falls back to the default gray. Any
                            // other color is converted with NormalizeRGB.
                            if (per.ConnectedStocker.MeshColor.Name == "ffffff")
                            {
                                stockercolor = Color.Hex(0xADB5BD);
                            }
                            else
                            {
                                (float r, float g, float b) = NormalizeRGB(per.ConnectedStocker.MeshColor.R, per.ConnectedStocker.MeshColor.G, per.ConnectedStocker.MeshColor.B);
                                stockercolor = new Color(r, g, b);
                            }

                            // The index map for this mesh is created once, on the first visible
                            // rack. Later racks of the same key add their indices to it.
                            if (!_dicIdByInstanced.ContainsKey(stockerrackMesh.Id))
                                _dicIdByInstanced.Add(stockerrackMesh.Id, new Dictionary<int, uint>());

                            List<RackSizeClass> lstRackSizeSetting = per.ConnectedStocker.LstSizeSetting;

                            // Only settings for this rack's side, or for "Both", are kept. Sorting
                            // by StartX makes First() return the leftmost matching span.
                            if (per.IsRight)
                            {
                                lstRackSizeSetting = lstRackSizeSetting.FindAll(x => x.Side == "Both" || x.Side == "Right").OrderBy(x => x.StartX).ToList();
                            }
                            else
                            {
                                lstRackSizeSetting = lstRackSizeSetting.FindAll(x => x.Side == "Both" || x.Side == "Left").OrderBy(x => x.StartX).ToList();
                            }

                            // 설정한 start position, direction, width, height 정보
                            PVector3 setStartPoint = per.PosVec3;
                            int setWidth = per.Width_Size;
                            int setHeight = per.Height_Size;



                            // Cell placement uses the rail's own Direction, while the aisle offset
                            // and panel axis use the normalized start-to-end vector.
                            PVector3 compareDisTransform = per.ConnectedStocker.Rail.Direction;

                            PVector3 dicStartPoint = new PVector3();

                            // The setting that covers cell (1,1) decides the depth of the first
                            // column. Without one, the rack's Width_Size is used.
                            var calData = lstRackSizeSetting.Find(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                            PVector3 depthAdd;
                            if (calData == null)
                            {
                                depthAdd = (setWidth * compareDisTransform);
                            }
                            else
                            {
                                depthAdd = (calData.RackDepth * compareDisTransform);
                            }



                            // The start point moves by half the first column's depth along the
                            // rail. It is added for a negative direction and subtracted otherwise.
                            if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                            {
                                setStartPoint += (depthAdd / 2);
                            }
                            else
                            {
                                setStartPoint -= (depthAdd / 2);
                            }
                            // width is a double because a setting whose Width is greater than 1
                            // spreads its racks across its StartX to EndX span in fractional
                            // steps. The loop body moves width forward past each span.
                            for (double width = 1; width <= per.Width;)
                            {
                                // widthClassList is taken from level 1 of the current column. It
                                // decides how far width jumps at the end of this column.
                                var widthClassList = lstRackSizeSetting.FindAll(x => x.StartX <= (int)width && x.EndX >= (int)width && x.StartY <= 1 && x.EndY >= 1);
                                // Set again for each column, so only the first plate drawn in each
                                // column gets a base copy.
                                var forXRight = true;
                                if (width < 1)
                                {
                                    widthClassList = lstRackSizeSetting.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                                }

                                // Points placed in this column are collected here. The panels are
                                // built from the most recent one.
                                List<PVector3> addList = new List<PVector3>();
                                int setVhCheck = 0;
                                int setCdCheck = 0;

                                // height is a decimal and advances through a setting's StartY to
                                // EndY span in steps rounded to two decimals. (int)height is used
                                // to match settings and to test the level limit.
                                for (decimal height = 1.0M; (int)height <= per.Height;)
                                {
                                    int setChangeRackDepth = 0;
                                    // All settings covering this exact column and level. The code
                                    // needs at most one: more than one aborts the whole method
                                    // below.
                                    var heightClassList = lstRackSizeSetting.FindAll(x => x.StartX <= (int)width && x.EndX >= (int)width && x.StartY <= (int)height && x.EndY >= (int)height);
                                    double setXRackDepth = 0;
                                    // The walk repeats the outer width stepping from column 1 to
                                    // the current one. setChangeRackDepth ends up as the total
                                    // depth from the start to the far side of this column, and
                                    // setXRackDepth as this column's own depth.
                                    for (double w = 1; w <= width; w++)
                                    {
                                        var removeDupe = lstRackSizeSetting.FindAll(x => x.StartX <= (int)w && x.EndX >= (int)w && x.StartY <= (int)height && x.EndY >= (int)height);

                                        // The first column always sets setXRackDepth, so a width
                                        // that the walk never hits exactly still has a depth.
                                        if (w == 1)
                                        {
                                            if (removeDupe.Count == 0)
                                            {
                                                setXRackDepth = setWidth;
                                            }
                                            else
                                            {
                                                setXRackDepth = removeDupe.First().RackDepth;
                                            }
                                        }

                                        // Columns with no setting add the default depth, setWidth,
                                        // which may be negative after the sign flip above.
                                        if (removeDupe.Count == 0)
                                        {
                                            setChangeRackDepth += setWidth;
                                            if (w == width)
                                            {
                                                setXRackDepth = setWidth;
                                            }
                                        }
                                        else
                                        {
                                            setChangeRackDepth += removeDupe.First().RackDepth;
                                            if (w == width)
                                            {
                                                setXRackDepth = removeDupe.First().RackDepth;
                                            }
                                            // Example: StartX 2, EndX 6, Width 3 gives a step of
                                            // (6 − 2)/(3 − 1) = 2, so w visits 2, 4 and 6 and adds
                                            // three depths. With Width 1, w jumps past EndX and is
                                            // clamped.
                                            if (w < removeDupe.First().EndX)
                                            {
                                                w = w - 1;
                                                w += removeDupe.First().Width == 1 ? removeDupe.First().EndX : (double)(removeDupe.First().EndX - removeDupe.First().StartX) / (removeDupe.First().Width - 1);
                                                // 소수주 둘째자리 까지만 적용
                                                w = Math.Round(w, 2);
                                            }
                                            // Clamping to EndX makes the next w++ land on the
                                            // first column after the span.
                                            if (w > removeDupe.First().EndX)
                                            {
                                                w = removeDupe.First().EndX;
                                            }
                                        }
                                    }

                                    // A cell is drawn only while the total depth fits inside Width
                                    // × Width_Size. For example, Width 5 and Width_Size 100 allow
                                    // a total depth of up to 500.
                                    if (Math.Abs(per.Width * setWidth) >= Math.Abs(setChangeRackDepth))
                                    {
                                        // setVhCheck adds this level's height, either the
                                        // setting's RackHeight or the rack's Height_Size. Each
                                        // level's point therefore sits at the top of its own
                                        // level.
                                        if (heightClassList.Count == 0)
                                        {
                                            if (setCdCheck != 0 && setCdCheck != setHeight)
                                            {
                                                setVhCheck += setCdCheck;
                                            }
                                            else
                                            {
                                                setVhCheck += setHeight;
                                            }
                                        }
                                        else
                                        {
                                            if (setCdCheck != 0 && setCdCheck != heightClassList.First().RackHeight)
                                            {
                                                setVhCheck += setCdCheck;
                                            }
                                            else
                                            {
                                                setVhCheck += heightClassList.First().RackHeight;
                                            }

                                        }
                                        // If two settings cover the same cell, the method prints a
                                        // duplicate message and returns. The current mesh is never
                                        // added, and remaining keys are skipped.
                                        if (heightClassList.Count > 1)
                                        {
                                            Console.WriteLine("설정한 sizeSetting이 중복");
                                            return;
                                        }

                                        // The cell's point is the start point moved along the rail
                                        // by the total depth and raised by the total height so
                                        // far.
                                        dicStartPoint = setStartPoint;
                                        if (heightClassList.Count == 0)
                                        {
                                            // For a negative direction, the depth is made negative
                                            // before it is subtracted. The point then moves the
                                            // same way along the negative axis as it would for a
                                            // positive depth.
                                            if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                            {
                                                if (setChangeRackDepth > 0)
                                                {
                                                    setChangeRackDepth = -setChangeRackDepth;
                                                }
                                                dicStartPoint = new PVector3(dicStartPoint.X - (setChangeRackDepth * (double)compareDisTransform.X), dicStartPoint.Y - (setChangeRackDepth * (double)compareDisTransform.Y), dicStartPoint.Z + setVhCheck);
                                            }
                                            else
                                            {
                                                dicStartPoint = new PVector3(dicStartPoint.X + (setChangeRackDepth * (double)compareDisTransform.X), dicStartPoint.Y + (setChangeRackDepth * (double)compareDisTransform.Y), dicStartPoint.Z + setVhCheck);
                                            }
                                            addList.Add(dicStartPoint);

                                        }
                                        else
                                        {
                                            if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                            {
                                                if (setChangeRackDepth > 0)
                                                {
                                                    setChangeRackDepth = -setChangeRackDepth;
                                                }

                                                dicStartPoint = new PVector3(dicStartPoint.X - (setChangeRackDepth * (double)compareDisTransform.X), dicStartPoint.Y - (setChangeRackDepth * (double)compareDisTransform.Y), dicStartPoint.Z + setVhCheck);
                                            }
                                            else
                                            {
                                                dicStartPoint = new PVector3(dicStartPoint.X + (setChangeRackDepth * (double)compareDisTransform.X), dicStartPoint.Y + (setChangeRackDepth * (double)compareDisTransform.Y), dicStartPoint.Z + setVhCheck);
                                            }
                                            addList.Add(dicStartPoint);

                                            // Example: StartY 1, EndY 5, Height 3 gives a step of
                                            // 2, so height visits 1, 3 and 5 and then leaves the
                                            // span. Height 1 jumps straight past EndY and is
                                            // clamped.
                                            if (height < (decimal)heightClassList.First().EndY)
                                            {
                                                height = height - 1;
                                                height += heightClassList.First().Height == 1 ? (decimal)heightClassList.First().EndY : ((decimal)heightClassList.First().EndY - (decimal)heightClassList.First().StartY) / ((decimal)heightClassList.First().Height - (decimal)1);
                                                // 소수주 둘째자리 까지만 적용
                                                height = Math.Round(height, 2);

                                            }
                                            if (height > (decimal)heightClassList.First().EndY)
                                            {
                                                height = (decimal)heightClassList.First().EndY;
                                            }
                                        }


                                        // The horizontal plate for this cell. It is drawn only
                                        // when the column has a nonzero depth.
                                        if (setXRackDepth != 0)
                                        {
                                            if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                            {
                                                if (setXRackDepth > 0)
                                                {
                                                    setXRackDepth = -setXRackDepth;
                                                }
                                            }
                                            var cellTransformClass = dicStartPoint;
                                            // The plate's size vector is this column's depth laid
                                            // along the rail. The other components come from the
                                            // rail direction.
                                            var cellScaleClass = dicStartPoint - setXRackDepth * compareDisTransform - cellTransformClass;
                                            var cellcolorClass = stockercolor;
                                            if (heightClassList.Count > 0)
                                            {
                                                // With a setting, the extent across the rail becomes
                                                // RackWidth and the thickness becomes 0.2. That Z
                                                // value is later used without dividing by 100.
                                                cellScaleClass = compareDisTransform.X == 0 ? new PVector3(heightClassList.First().RackWidth, cellScaleClass.Y, 0.2f) : new PVector3(cellScaleClass.X, heightClassList.First().RackWidth, 0.2f);
                                                if (heightClassList.First().SetColor.Name == "ffffff")
                                                {
                                                    cellcolorClass = Color.Hex(0xADB5BD);
                                                }
                                                else
                                                {
                                                    (float r, float g, float b) = NormalizeRGB(heightClassList.First().SetColor.R, heightClassList.First().SetColor.G, heightClassList.First().SetColor.B);
                                                    cellcolorClass = new Color(r, g, b);
                                                }
                                            }
                                            else
                                            {
                                                // Without a setting, the extent across the rail is
                                                // the rack's Depth_Size, the thickness is 1 and the
                                                // color is the default gray.
                                                cellScaleClass = directTransform.X == 0 ? new PVector3(per.Depth_Size, cellScaleClass.Y, 1) : new PVector3(cellScaleClass.X, per.Depth_Size, 1);
                                                cellcolorClass = Color.Hex(0xADB5BD);
                                            }

                                            // Main instance indices are mapped to this mesh's
                                            // SimID. The base copies written at cnt are not added
                                            // to this map.
                                            if (!_dicIdByInstanced[stockerrackMesh.Id].ContainsKey(stockerrackMeshTotalCnt))
                                                _dicIdByInstanced[stockerrackMesh.Id].Add(stockerrackMeshTotalCnt, stockerrackMesh.SimID);

                                            var cellOdjClass = new Object3D();
                                            // The unit box is centred, so the position moves half
                                            // the plate's length along the rail. That makes the
                                            // plate start at the cell's point; the sign depends on
                                            // the direction.
                                            if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                            {
                                                cellOdjClass.Position = directTransform.X == 0 ? new THREE.Vector3((float)cellTransformClass.X / 100, ((float)cellTransformClass.Y / 100 - (float)(cellScaleClass.Y / 100) / 2), (float)cellTransformClass.Z / 100) : new THREE.Vector3(((float)cellTransformClass.X / 100 - (float)(cellScaleClass.X / 100) / 2), (float)cellTransformClass.Y / 100, (float)cellTransformClass.Z / 100);
                                            }
                                            else
                                            {
                                                cellOdjClass.Position = directTransform.X == 0 ? new THREE.Vector3((float)cellTransformClass.X / 100, ((float)cellTransformClass.Y / 100 + (float)(cellScaleClass.Y / 100) / 2), (float)cellTransformClass.Z / 100) : new THREE.Vector3(((float)cellTransformClass.X / 100 + (float)(cellScaleClass.X / 100) / 2), (float)cellTransformClass.Y / 100, (float)cellTransformClass.Z / 100);
                                            }
                                            // Absolute values stop negative depths from mirroring
                                            // the box. X and Y are divided by 100 into scene
                                            // units, but Z is not.
                                            cellOdjClass.Scale.Set(Math.Abs((float)cellScaleClass.X / 100), Math.Abs((float)cellScaleClass.Y / 100), Math.Abs((float)cellScaleClass.Z));
                                            cellOdjClass.UpdateMatrix();
                                            stockerrackMesh.setMatrixAt(stockerrackMeshTotalCnt, cellOdjClass.Matrix);
                                            stockerrackMesh.setColorAt(stockerrackMeshTotalCnt, cellcolorClass);
                                            stockerrackMeshTotalCnt++;



                                            // The first plate of each column is copied again,
                                            // Height_Size/100 lower. The copy goes into the
                                            // separate block that starts at cnt.
                                            if (forXRight)
                                            {
                                                var forMainObs = new Object3D();
                                                forMainObs.Position = cellOdjClass.Position;
                                                forMainObs.Scale = cellOdjClass.Scale;
                                                forMainObs.Position.Z = cellOdjClass.Position.Z - per.Height_Size / 100f;
                                                forMainObs.UpdateMatrix();
                                                // cnt only grows, once per column that draws a
                                                // plate, in a range separate from
                                                // stockerrackMeshTotalCnt.
                                                stockerrackMesh.setMatrixAt(cnt, forMainObs.Matrix);
                                                stockerrackMesh.setColorAt(cnt, cellcolorClass);
                                                forXRight = false;
                                                cnt++;

                                            }
                                        }

                                        PVector3 cellSetTransformClass = new PVector3(0, 0, 0);
                                        // The panels hang from the point just added for this
                                        // level.
                                        var test = addList.Last();
                                        PVector3 cellSetScaleClass = new PVector3(0, 0, 0);
                                        Color cellSetColorClass;

                                        if (heightClassList.Count > 0)
                                        {
                                            // With a setting, the panel reaches down by RackHeight
                                            // and is 0.2 thick along the rail.
                                            cellSetTransformClass = new PVector3(test.X, test.Y, test.Z - heightClassList.First().RackHeight);
                                            var cellScaleDepthClass = test - cellSetTransformClass;

                                            cellSetScaleClass = directTransform.X == 0 ? new PVector3(heightClassList.First().RackWidth, 0.2f, (float)cellScaleDepthClass.Z) : new PVector3(0.2f, heightClassList.First().RackWidth, (float)cellScaleDepthClass.Z);
                                            if (heightClassList.First().SetColor.Name == "ffffff")
                                            {
                                                cellSetColorClass = Color.Hex(0xADB5BD);
                                            }
                                            else
                                            {
                                                (float r, float g, float b) = NormalizeRGB(heightClassList.First().SetColor.R, heightClassList.First().SetColor.G, heightClassList.First().SetColor.B);
                                                cellSetColorClass = new Color(r, g, b);
                                            }
                                        }
                                        else
                                        {
                                            cellSetTransformClass = new PVector3(test.X, test.Y, test.Z - setHeight);
                                            var cellScaleDepthClass = test - cellSetTransformClass;

                                            // Without a setting, the panel reaches down by
                                            // Height_Size, is 100 along the rail and Depth_Size
                                            // across it.
                                            cellSetScaleClass = directTransform.X == 0 ? new PVector3(per.Depth_Size, 100, (float)cellScaleDepthClass.Z) : new PVector3(100, per.Depth_Size, (float)cellScaleDepthClass.Z);
                                            cellSetColorClass = Color.Hex(0xADB5BD);
                                        }



                                        // Only in the first column is a second panel added on the
                                        // near side, one column depth back. Column 1 therefore has
                                        // panels at both ends.
                                        if (width == 1)
                                        {
                                            PVector3 cellTransformDepthClassOne = new PVector3(0, 0, 0);
                                            PVector3 testOne = addList.Last();

                                            PVector3 cellScaleClassOne = new PVector3(0, 0, 0);
                                            Color cellcolorClassOne;

                                            if (heightClassList.Count > 0)
                                            {
                                                if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                                {

                                                    // The point moves back against the rail by the
                                                    // setting's RackDepth. The sign of the shift depends
                                                    // on the rail direction.
                                                    testOne = directTransform.X == 0 ? new PVector3(testOne.X, testOne.Y + heightClassList.First().RackDepth, testOne.Z) : new PVector3(testOne.X + heightClassList.First().RackDepth, testOne.Y, testOne.Z);
                                                }
                                                else
                                                {
                                                    testOne = directTransform.X == 0 ? new PVector3(testOne.X, testOne.Y - heightClassList.First().RackDepth, testOne.Z) : new PVector3(testOne.X - heightClassList.First().RackDepth, testOne.Y, testOne.Z);
                                                }
                                                cellTransformDepthClassOne = new PVector3(testOne.X, testOne.Y, testOne.Z - heightClassList.First().RackHeight);
                                                var cellScaleDepthClassOne = testOne - cellTransformDepthClassOne;

                                                cellScaleClassOne = directTransform.X == 0 ? new PVector3(heightClassList.First().RackWidth, 0.2f, (float)cellScaleDepthClassOne.Z) : new PVector3(0.2f, heightClassList.First().RackWidth, (float)cellScaleDepthClassOne.Z);
                                                if (heightClassList.First().SetColor.Name == "ffffff")
                                                {
                                                    cellcolorClassOne = Color.Hex(0xADB5BD);
                                                }
                                                else
                                                {
                                                    (float r, float g, float b) = NormalizeRGB(heightClassList.First().SetColor.R, heightClassList.First().SetColor.G, heightClassList.First().SetColor.B);
                                                    cellcolorClassOne = new Color(r, g, b);
                                                }
                                            }
                                            else
                                            {
                                                if (compareDisTransform.X < 0 || compareDisTransform.Y < 0)
                                                {
                                                    // The absolute value is used here because setWidth
                                                    // may have been negated earlier.
                                                    int rackDepthOne = setWidth;
                                                    if (rackDepthOne < 0)
                                                    {
                                                        rackDepthOne = -rackDepthOne;
                                                    }

                                                    testOne = directTransform.X == 0 ? new PVector3(testOne.X, testOne.Y + rackDepthOne, testOne.Z) : new PVector3(testOne.X + rackDepthOne, testOne.Y, testOne.Z);
                                                }
                                                else
                                                {
                                                    testOne = directTransform.X == 0 ? new PVector3(testOne.X, testOne.Y - setWidth, testOne.Z) : new PVector3(testOne.X - setWidth, testOne.Y, testOne.Z);
                                                }
                                                cellTransformDepthClassOne = new PVector3(testOne.X, testOne.Y, testOne.Z - setHeight);
                                                var cellScaleDepthClassOne = testOne - cellTransformDepthClassOne;

                                                cellScaleClassOne = directTransform.X == 0 ? new PVector3(per.Depth_Size, 100, (float)cellScaleDepthClassOne.Z) : new PVector3(100, per.Depth_Size, (float)cellScaleDepthClassOne.Z);
                                                cellcolorClassOne = Color.Hex(0xADB5BD);
                                            }
                                            if (!_dicIdByInstanced[stockerrackMesh.Id].ContainsKey(stockerrackMeshTotalCnt))
                                                _dicIdByInstanced[stockerrackMesh.Id].Add(stockerrackMeshTotalCnt, stockerrackMesh.SimID);

                                            var cellOdjClassOne = new Object3D();
                                            // Z is raised by half the panel height, so the centred
                                            // box reaches from the lower point up to the level's
                                            // point.
                                            cellOdjClassOne.Position.Set((float)cellTransformDepthClassOne.X / 100, (float)cellTransformDepthClassOne.Y / 100, (float)cellTransformDepthClassOne.Z / 100 + ((float)cellScaleClassOne.Z / 100) / 2);
                                            cellOdjClassOne.Scale.Set((float)cellScaleClassOne.X / 100, (float)cellScaleClassOne.Y / 100, (float)cellScaleClassOne.Z / 100);
                                            cellOdjClassOne.UpdateMatrix();
                                            stockerrackMesh.setMatrixAt(stockerrackMeshTotalCnt, cellOdjClassOne.Matrix);
                                            stockerrackMesh.setColorAt(stockerrackMeshTotalCnt, cellcolorClassOne);
                                            stockerrackMeshTotalCnt++;

                                        }
                                        // The end panel takes the next main index, so each drawn
                                        // level uses two or three consecutive indices.
                                        if (!_dicIdByInstanced[stockerrackMesh.Id].ContainsKey(stockerrackMeshTotalCnt))
                                            _dicIdByInstanced[stockerrackMesh.Id].Add(stockerrackMeshTotalCnt, stockerrackMesh.SimID);

                                        var cellOdjClass2 = new Object3D();
                                        // The panel at the far side of the column is placed and
                                        // scaled the same way as the first-column panel, at the
                                        // level's point.
                                        cellOdjClass2.Position.Set((float)cellSetTransformClass.X / 100, (float)cellSetTransformClass.Y / 100, (float)cellSetTransformClass.Z / 100 + ((float)cellSetScaleClass.Z / 100) / 2);
                                        cellOdjClass2.Scale.Set((float)cellSetScaleClass.X / 100, (float)cellSetScaleClass.Y / 100, (float)cellSetScaleClass.Z / 100);
                                        cellOdjClass2.UpdateMatrix();
                                        stockerrackMesh.setMatrixAt(stockerrackMeshTotalCnt, cellOdjClass2.Matrix);
                                        stockerrackMesh.setColorAt(stockerrackMeshTotalCnt, cellSetColorClass);
                                        stockerrackMeshTotalCnt++;
                                    }

                                    // After any span jump and clamp, this moves to the next level.
                                    height++;
                                }



                                // The jump uses the same step rule as the inner walk, so width
                                // lands on the same columns that the walk visits for later
                                // columns.
                                if (widthClassList.Count != 0)
                                {
                                    if (width < widthClassList.First().EndX)
                                    {
                                        width = width - 1;
                                        width += widthClassList.First().Width == 1 ? widthClassList.First().EndX : Math.Round((double)(widthClassList.First().EndX - widthClassList.First().StartX) / (widthClassList.First().Width - 1), 2);
                                    }
                                    if (width > widthClassList.First().EndX)
                                    {
                                        width = widthClassList.First().EndX;
                                    }
                                }
                                // After any span jump and clamp, this moves to the next column.
                                width++;
                            }

                        }
                    }
                    // Culling is turned off so that instances placed far from the unit box's
                    // bounds are still drawn.
                    stockerrackMesh.FrustumCulled = false;
                    this.AddScene(stockerrackMesh);
                    // The mesh is added to the scene and then passed to InstancedLineMesh.
                    this.InstancedLineMesh(stockerrackMesh);
                    // The mesh is registered as selectable. Its instance indices map to the SimID
                    // through _dicIdByInstanced.
                    _lstSelectableObjs.Add(stockerrackMesh);
                }

            }
            catch (Exception e)
            {
                // The exception is only written to the console and nothing is rethrown. The caller
                // gets no sign that generation stopped early.
                Console.WriteLine(e);
            }
        }
    }
}
