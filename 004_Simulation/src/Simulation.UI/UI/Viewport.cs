/*
 * Builds the 3D instanced meshes that draw stocker racks as semi-transparent shelf plates and
 * vertical posts along each stocker's rail. GenStockerRack2 receives rack groups keyed by
 * simulation node id and makes one InstancedMesh per key. It walks a width-by-height grid of cells
 * for each visible rack, using the stocker's size settings to vary depth, height, width and colour
 * per cell. It fills instance matrices and colours in order and records each instance index in
 * _dicIdByInstanced under that node id. Each finished mesh is added to the scene and to
 * _lstSelectableObjs.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL4;
using Jalvatia.Database.Utils;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI.ImGUI;
using Jalvatia.Simulation.UI.ImGUI.Windows;
using Jalvatia.UI.Base.Object3D;
using THREE;
using Jalvatia.Geometry;
using Jalvatia.Utils;
using System.Diagnostics.Eventing.Reader;
using static global::Simulation.Engine.SimHost;
using global::Simulation.Engine;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Collections.Concurrent;
using DevExpress.Utils.Filtering;
using static DevExpress.XtraGrid.ColumnFilterPopup;
using DevExpress.Charts.Native;
using System.CodeDom;
using DevExpress.Utils;

namespace Jalvatia.Simulation.UI {
    public partial class Viewport {

        #region GenerateMeshes


        /// <summary>
        /// Builds one InstancedMesh per dictionary key from that key's racks, then adds it to the
        /// scene and to the selectable list. The racks are changed in place: PosVec3 gets the aisle
        /// offset and Width_Size may be negated, so these changes build up if the same racks are
        /// passed in again. Any exception is written to the console and stops the remaining keys.
        /// Meshes already added stay in the scene.
        /// </summary>
        void GenStockerRack2(Dictionary<uint, List<StockerRack>> dic) {
            try {
                // Each key is a simulation node id that must exist in
                // ModelManager.Instance.SimNodes. Its list holds the racks that share one
                // instanced mesh.
                foreach(var rackInfo in dic) {
                    // A unit cube is shared by all instances, and each instance's matrix scales it
                    // to the size of a shelf or a post.
                    BoxGeometry boxGeometry = new BoxGeometry(1, 1, 1);
                    MeshBasicMaterial basicMaterial = new MeshBasicMaterial();
                    basicMaterial.Wireframe = false;
                    basicMaterial.Transparent = true;
                    basicMaterial.Opacity = 0.5f;
                    basicMaterial.Blending = Constants.NormalBlending;
                    var rack = ModelManager.Instance.SimNodes[rackInfo.Key] as StockerRack;
                    int position = 0;
                    // The instance capacity is four times the total RackList.Count over all racks
                    // in this group. For example, two racks with 3 and 5 entries give 32 instance
                    // slots.
                    var Max = 0;
                for (int i = 0; i < rackInfo.Value.Count; i++)
                    {
                        Max += rackInfo.Value[i].RackList.Count;
                    }
                    Max = Max * 4;
                    // The instance count is fixed here, and the code below writes slots 0, 1, 2
                    // and onward through the position counter.
                    var iMesh = new InstancedMesh(boxGeometry, basicMaterial, Max);
                    iMesh.SimID = rackInfo.Key;
                    iMesh.IsSimNode = true;
                    // The mesh takes the node's layer and node id so it is tied back to this
                    // simulation node.
                    iMesh.Layer = ModelManager.Instance.SimNodes[iMesh.SimID].Layer;
                    iMesh.Name = "StockerRack";
                    // Setting FrustumCulled to false keeps the whole mesh from being skipped by
                    // the camera frustum test.
                    iMesh.FrustumCulled = false;
                    var rackAreaDic = new Dictionary<int,List<Tuple<int,int,Color>>>();
                foreach (var tRackObj in rackInfo.Value) {


                        var rackCount = Convert.ToInt32(tRackObj.IsRight);
                        var railStart = tRackObj.ConnectedStocker.Rail.StartPoint.PosVec3;
                        var railEnd = tRackObj.ConnectedStocker.Rail.EndPoint.PosVec3;
                        // The rail's unit direction decides which axis receives the aisle offset
                        // and whether the width sign is flipped.
                        var dirRail = railEnd - railStart;
                        dirRail.Normalize();
                        // Racks that are not visible still count toward Max, but they get no
                        // instances.
                        if (tRackObj.IsVisible) {
                            var offsetVec = new PVector3();
                            // Half the stocker's aisle width is taken: positive for the right-side
                            // rack and negative for the left. For example, an aisle width of 200
                            // gives +100 or -100.
                            var offset = tRackObj.ConnectedStocker.RackAisleWidth / 2.0;
                            if (!tRackObj.IsRight) {
                                offset = -tRackObj.ConnectedStocker.RackAisleWidth / 2.0;
                            }
                            // When the rail points toward +Y the rack is shifted along X. In every
                            // other case it is shifted along Y.
                            if (dirRail.Y > 0) {
                                offsetVec = new PVector3(offset, 0, 0);
                            }
                            else {
                                offsetVec = new PVector3(0, offset, 0);
                            }
                            tRackObj.PosVec3 += offsetVec;

                            // Width_Size is negated for rails running toward -X or -Y, so the
                            // per-column steps below go the other way.
                            if (dirRail.X < 0 || dirRail.Y < 0) {
                                tRackObj.Width_Size = -tRackObj.Width_Size;
                            }

                            Color tempColor = new Color();
                            // When the stocker's mesh colour is named "ffffff", a fixed fallback
                            // colour is used. Otherwise its RGB is passed through NormalizeRGB.
                            if ((tRackObj.ConnectedStocker as TXNode).MeshColor.Name == "ffffff") {
                                tempColor = THREE.Color.Hex(0xADB5BD);
                            }
                            else {
                                var color1 = NormalizeRGB((tRackObj.ConnectedStocker as TXNode).MeshColor.R, (tRackObj.ConnectedStocker as TXNode).MeshColor.G,
                                    (tRackObj.ConnectedStocker as TXNode).MeshColor.B);
                                tempColor = new Color(color1.Item1, color1.Item2, color1.Item3);
                            }

                            var angleY = tRackObj.ConnectedStocker.Radian;
                            Quaternion quaternionY = new Quaternion();
                            // The inner map goes from instance index to node id and is created
                            // once per mesh id.
                            if (!_dicIdByInstanced.ContainsKey(iMesh.Id))
                                _dicIdByInstanced.Add(iMesh.Id, new Dictionary<int, uint>());
                            List<StockerRailStation> StationInfoList = new List<StockerRailStation>();
                            var list = tRackObj.ConnectedStocker.LstSizeSetting;

                            // Only the size settings that apply to this rack's side, or to "Both",
                            // are kept. They are ordered by StartX, so First() on a later match
                            // gives the setting with the lowest StartX.
                            if (tRackObj.IsRight)
                                list = list.FindAll(x => x.Side == "Both" || x.Side == "Right").OrderBy(x => x.StartX).ToList();
                            else
                                list = list.FindAll(x => x.Side == "Both" || x.Side == "Left").OrderBy(x => x.StartX).ToList();

                            // pos is the running base point for this rack. width and height are
                            // the default cell depth and cell height used when no setting covers a
                            // cell.
                            PVector3 pos = tRackObj.PosVec3;
                            int width = tRackObj.Width_Size;
                            int height = tRackObj.Height_Size;
                            PVector3 direction = tRackObj.ConnectedStocker.Rail.Direction;
                            Dictionary<(double,double), PVector3> xyRackList = new Dictionary<(double,double), PVector3>();
                            

                            // The setting that covers cell (1,1) supplies the first column's
                            // depth. Without such a setting the default width is used.
                            var defaultSet = list.Find(x => x.StartX <= 1 & x.EndX >= 1 &&
                                                            x.StartY <= 1 && x.EndY >= 1);
                            PVector3 rackDepth;
                            if (defaultSet == null)
                                rackDepth = width * direction;
                            else
                                rackDepth = defaultSet.RackDepth * direction;
                            // pos is moved back by half the first column's depth along the rail,
                            // so the first cell is measured from that edge. For positive
                            // directions this is pos - depth/2. For negative directions it is pos
                            // + depth/2, because the depth vector already points backward.
                            if (direction.X < 0 || direction.Y < 0)
                            {
                                pos += rackDepth / 2;
                            }
                            else
                            {
                                pos -= rackDepth / 2;
                            }
                            // Columns are walked from 1 to Width. A matching setting can make w
                            // jump ahead (see the stepping at the end of this loop), so only that
                            // setting's column positions are visited.
                            for (double w = 1; w <= tRackObj.Width; w++) {
                                // list1 holds the settings that cover column w in row 1, and they
                                // drive the column stepping after the height loop.
                                var list1 = list.FindAll(x => x.StartX <= (int)w & x.EndX >= (int)w && x.StartY <= 1 && x.EndY >= 1);
                                if (w < 1) {
                                    list1 = list.FindAll(x => x.StartX <= 1 & x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                                }
                                List<PVector3> rackAxix = new List<PVector3>();
                                int hWidth = 0;
                                int heightIncrease = 0;
                                // Rows are walked with a decimal counter so the fractional steps
                                // from a setting can be rounded exactly. The (int)h cast picks the
                                // grid cell being matched.
                                for (decimal h = 1.0m; (int)h <= tRackObj.Height; h++) {
                                    var depthIncrease = 0;
                                     
                                    // list2 holds the settings that cover cell (w,h). More than
                                    // one match aborts the whole method below.
                                    var list2 = list.FindAll(x => x.StartX <= (int)w & x.EndX>=(int)w && x.StartY <= (int)h && x.EndY >= (int)h);
                                    var subWidth = 0.0;
                                    // This pass adds up the depth of every visited column from 1
                                    // to w at row h. A column uses its setting's RackDepth, or the
                                    // default width when no setting covers it. It steps through
                                    // the columns the same way the outer w loop does.
                                    for (double w2 = 1; w2 <= w; w2++) {
                                        var listwidth = list.FindAll(x => x.StartX <= (int)w2 & x.EndX >= (int)w2 && x.StartY <= (int)h && x.EndY >= (int)h);
                                        // subWidth starts as the first column's depth. It is
                                        // replaced only when w2 lands exactly on w, so it ends as
                                        // the depth of the current column.
                                        if (w2 == 1) {
                                            if (listwidth.Count == 0)
                                                subWidth = width;
                                            else
                                                subWidth = listwidth.First().RackDepth;
                                        }
                                        if (listwidth.Count == 0) {
                                            depthIncrease += width;
                                            if (w2 == w)
                                                subWidth = width;

                                        }
                                        else {
                                            depthIncrease += listwidth.First().RackDepth;
                                            if (w2 == w) {
                                                subWidth = listwidth.First().RackDepth;

                                            }
                                            // Jump rule: w2 becomes w2 - 1 + (EndX -
                                            // StartX)/(Width - 1), rounded to two places. When the
                                            // setting's Width is 1 the jump is EndX instead. The
                                            // result is then clamped to EndX.
                                            if (w2 < listwidth.First().EndX) {

                                                w2 -= 1;
                                                w2 += listwidth.First().Width == 1 ? listwidth.First().EndX : (listwidth.First().EndX - listwidth.First().StartX) / (listwidth.First().Width - 1.0);
                                                w2 = Math.Round(w2, 2);
                                            }
                                            if (w2 > listwidth.First().EndX) {
                                                w2 = listwidth.First().EndX;
                                            }
                                        }

                                    }
                                    // A cell is only placed while the summed depth stays within
                                    // Width times the default depth in magnitude. Abs is used
                                    // because either value may be negative.
                                    if (Math.Abs((tRackObj.Width * width)) >= Math.Abs((depthIncrease))) {
                                        if (list2.Count == 0) {
                                            // hWidth is the cumulative height of the rows. Each
                                            // placed row adds its setting's RackHeight, or the
                                            // default height when no setting matches.
                                            if (heightIncrease != 0 && heightIncrease != height)
                                                hWidth += heightIncrease;
                                            else
                                                hWidth += height;
                                        }
                                        else if (heightIncrease != 0 && heightIncrease != list2.First().RackHeight) {
                                            hWidth += heightIncrease;
                                        }
                                        else {
                                            hWidth += list2.First().RackHeight;
                                        }
                                        // Overlapping settings for one cell end the whole method.
                                        // The current mesh and any later keys are never added to
                                        // the scene.
                                        if (list2.Count > 1) {
                                            Console.WriteLine("설정한 sizeSetting이 중복");
                                            return;
                                        }
                                        var rackPos = pos;
                                        // rackPos is pos moved along the rail by the summed depth
                                        // and lifted by hWidth. For direction (-1,0,0) and a depth
                                        // of 300, the value -300 gives X - (-300)(-1) = X - 300.
                                        // For (1,0,0) it gives X + 300, so both cases step along
                                        // the rail.
                                        if (direction.X < 0 || direction.Y < 0)
                                        {
                                            if (depthIncrease > 0)
                                                depthIncrease = -depthIncrease;
                                            rackPos = new PVector3(rackPos.X - depthIncrease * direction.X, rackPos.Y - depthIncrease * direction.Y, rackPos.Z + hWidth);
                                        }
                                        else
                                        {
                                            rackPos = new PVector3(rackPos.X + depthIncrease * direction.X, rackPos.Y + depthIncrease * direction.Y, rackPos.Z + hWidth);
                                        }
                                        // rackAxix gathers this column's cell positions. Only the
                                        // last entry is read, as the corner of the current cell.
                                        rackAxix.Add(rackPos);
                                        if (list2.Count > 0) {
                                            // Rows step the same way as columns. For example,
                                            // StartY=1, EndY=5 and Height=3 jump h from 1 to 2,
                                            // and the loop's h++ makes it 3. From 3 the jump gives
                                            // 4 and then 5, so rows 1, 3 and 5 are visited.
                                            if (h < list2.First().EndY) {

                                                h -= 1;
                                                h += list2.First().Height == 1 ? list2.First().EndY : (list2.First().EndY - list2.First().StartY) / (list2.First().Height - 1M);
                                                h = Math.Round(h, 2);
                                            }
                                            if (h > list2.First().EndY) {
                                                h = list2.First().EndY;
                                            }
                                        }
                                        

                                        // Shelf plate: it spans subWidth back along the rail from
                                        // the cell corner. Its size across the rail is the
                                        // setting's RackWidth or the rack's Depth_Size, and it is
                                        // 0.2 thick.
                                        if (subWidth != 0) {
                                            if (direction.X < 0 || direction.Y < 0)
                                            {
                                                if (subWidth > 0)
                                                    subWidth = -subWidth;
                                            }
                                            PVector3 pos1 = rackAxix[^1];
                                            // scale1 equals -subWidth times direction, so its
                                            // component along the rail is the cell depth. subWidth
                                            // was forced negative above for negative directions.
                                            PVector3 scale1 = (rackAxix[^1] - subWidth * direction) - pos1;
                                            Color stockerColor1 = tempColor;
                                            if (list2.Count > 0) {
                                                // When direction.X is 0 the rail runs along Y, so
                                                // the cross-rail size goes into X, and the other way
                                                // round.
                                                scale1 = direction.X == 0 ? new PVector3(list2.First().RackWidth, scale1.Y, 0.2f) : new PVector3(scale1.X, list2.First().RackWidth, 0.2f);

                                                if (list2.First().SetColor.Name == "ffffff") {
                                                    stockerColor1 = THREE.Color.Hex(0xADB5BD);
                                                }
                                                else {
                                                    var color1 = NormalizeRGB(list2.First().SetColor.R, list2.First().SetColor.G,
                                                    list2.First().SetColor.B);
                                                    stockerColor1 = new Color(color1.Item1, color1.Item2, color1.Item3);
                                                }
                                            }
                                            else {
                                                scale1 = dirRail.X == 0 ? new PVector3(tRackObj.Depth_Size, scale1.Y, 0.2f) : new PVector3(scale1.X, tRackObj.Depth_Size, 0.2f);
                                                stockerColor1 = THREE.Color.Hex(0xADB5BD);
                                            }
                                            // Each instance index is recorded once against the
                                            // rack's node id, so an index always maps to this
                                            // mesh's node.
                                            if (!_dicIdByInstanced[iMesh.Id].ContainsKey(position))
                                                _dicIdByInstanced[iMesh.Id].Add(position, iMesh.SimID);
                                            var o111 = new Object3D();
                                            // The plate is centred by moving it half its
                                            // along-rail scale from the corner. It moves backward
                                            // for negative directions and forward otherwise. All
                                            // coordinates are divided by 100 to give scene units.
                                            if (direction.X < 0 || direction.Y < 0) {
                                                o111.Position = dirRail.X == 0 ? new Vector3((float)pos1.X / 100f, (float)pos1.Y / 100f - (float)(scale1.Y / 100.0) / 2.0f, (float)pos1.Z / 100f)
                                                : new Vector3((float)pos1.X / 100f - (float)(scale1.X / 100.0) / 2.0f, (float)pos1.Y / 100f, (float)pos1.Z / 100f);
                                            }
                                            else {
                                                o111.Position = dirRail.X == 0 ? new Vector3((float)pos1.X / 100f, (float)pos1.Y / 100f + (float)(scale1.Y / 100.0) / 2.0f, (float)pos1.Z / 100f)
                                                : new Vector3((float)pos1.X / 100f + (float)(scale1.X / 100.0) / 2.0f, (float)pos1.Y / 100f, (float)pos1.Z / 100f);
                                            }
                                            // The Z scale is set to the raw 0.2 and is not divided
                                            // by 100 like X and Y.
                                            o111.Scale.Set((float)scale1.X / 100, (float)scale1.Y / 100, (float)scale1.Z);
                                            o111.UpdateMatrix();
                                            
                                            
                                            // The matrix and colour are written at the current
                                            // slot, then position moves to the next free instance.
                                            iMesh.setMatrixAt(position, o111.Matrix);
                                            iMesh.setColorAt(position, stockerColor1);
                                            position++;
                                        }
                                        // Front post: a vertical box from the cell corner down by
                                        // the row height (the setting's RackHeight or the default
                                        // height), 0.2 thick along one axis.
                                        var pos2 = new PVector3(0, 0, 0);
                                        PVector3 rackP = rackAxix.Last();
                                        var scale2 = new PVector3(0, 0, 0);
                                        Color columnColor;
                                        if (list2.Count > 0) {
                                            pos2 = new PVector3(rackP.X, rackP.Y, rackP.Z - list2.First().RackHeight);
                                            var diff2 = rackP - pos2;
                                            scale2 = dirRail.X == 0 ? new PVector3(list2.First().RackWidth, 0.2f, (float)diff2.Z) : new PVector3(0.2f, list2.First().RackWidth, (float)diff2.Z);

                                            if (list2.First().SetColor.Name == "ffffff") {

                                                columnColor = THREE.Color.Hex(0xADB5BD);
                                            }
                                            else {
                                                var color1 = NormalizeRGB(list2.First().SetColor.R, list2.First().SetColor.G,
                                                    list2.First().SetColor.B);
                                                columnColor = new Color(color1.Item1, color1.Item2, color1.Item3);
                                            }
                                        }
                                        else {
                                            // With no setting, the post uses the default height,
                                            // the rack's Depth_Size and the fixed fallback colour.
                                            pos2 = new PVector3(rackP.X, rackP.Y, rackP.Z - height);
                                            var diff2 = rackP - pos2;
                                            scale2 = dirRail.X == 0 ? new PVector3(tRackObj.Depth_Size, 0.2f, (float)diff2.Z) : new PVector3(0.2f, tRackObj.Depth_Size, (float)diff2.Z);
                                            columnColor = Color.Hex(0xADB5BD);
                                        }

                                        // The first column also gets a back post. It is the same
                                        // kind of vertical box, moved back along the rail by one
                                        // cell depth from the corner.
                                        if (w == 1) {
                                            var pos3 = new PVector3(0, 0, 0);
                                            var rackP1 = rackAxix.Last();
                                            var scale3 = new PVector3(0, 0, 0);
                                            Color sideColor;
                                            if (list2.Count > 0) {
                                                // For negative rail directions the back post moves
                                                // toward +X or +Y by RackDepth, and for positive
                                                // directions toward -X or -Y. This closes the
                                                // starting end of the rack.
                                                if (direction.X < 0 || direction.Y < 0) {
                                                    rackP1 = dirRail.X == 0 ? new PVector3(rackP1.X, rackP1.Y + list2.First().RackDepth, rackP1.Z) : new PVector3(rackP1.X + list2.First().RackDepth, rackP1.Y, rackP1.Z);
                                                }
                                                else {
                                                    rackP1 = dirRail.X == 0 ? new PVector3(rackP1.X, rackP1.Y - list2.First().RackDepth, rackP1.Z) : new PVector3(rackP1.X - list2.First().RackDepth, rackP1.Y, rackP1.Z);
                                                }
                                                pos3 = new PVector3(rackP1.X, rackP1.Y, rackP1.Z - list2.First().RackHeight);
                                                var diff3 = rackP1 - pos3;
                                                scale3 = dirRail.X == 0 ? new PVector3(list2.First().RackWidth, 0.2f, (float)diff3.Z) : new PVector3(0.2f, list2.First().RackWidth, (float)diff3.Z);
                                                if (list2.First().SetColor.Name == "ffffff") {
                                                    sideColor = THREE.Color.Hex(0xADB5BD);
                                                }
                                                else {
                                                    var color1 = NormalizeRGB(list2.First().SetColor.R, list2.First().SetColor.G,
                                                    list2.First().SetColor.B);
                                                    sideColor = new Color(color1.Item1, color1.Item2, color1.Item3);
                                                }
                                            }
                                            else {
                                                // Without a setting the default width is used as the
                                                // offset. For negative directions it is made
                                                // positive first.
                                                if (direction.X < 0 || direction.Y < 0) {
                                                    int width1 = width;
                                                    if (width1 < 0)
                                                        width1 = -width1;
                                                    rackP1 = dirRail.X == 0 ? new PVector3(rackP1.X, rackP1.Y + width1, rackP1.Z) : new PVector3(rackP1.X + width1, rackP1.Y, rackP1.Z);
                                                }
                                                else {
                                                    int width1 = width;
                                                    if (width1 < 0)
                                                        width1 = width1;
                                                    rackP1 = dirRail.X == 0 ? new PVector3(rackP1.X, rackP1.Y - width1, rackP1.Z) : new PVector3(rackP1.X - width1, rackP1.Y, rackP1.Z);
                                                }
                                                pos3 = new PVector3(rackP1.X, rackP1.Y, rackP1.Z - height);
                                                var diff3 = rackP1 - pos3;
                                                scale3 = dirRail.X == 0 ? new PVector3(tRackObj.Depth_Size, 0.2f, (float)diff3.Z) : new PVector3(0.2f, tRackObj.Depth_Size, (float)diff3.Z);
                                                sideColor = THREE.Color.Hex(0xADB5BD);
                                            }
                                            if (!_dicIdByInstanced[iMesh.Id].ContainsKey(position))
                                                _dicIdByInstanced[iMesh.Id].Add(position, iMesh.SimID);
                                            var o1113 = new Object3D();
                                            // Vertical posts are placed by their bottom point plus
                                            // half their height, so the box covers the range from
                                            // pos3.Z up to the cell corner.
                                            o1113.Position.Set((float)pos3.X / 100, (float)pos3.Y / 100, (float)pos3.Z / 100 + (float)scale3.Z / 100 / 2);
                                            o1113.Scale.Set((float)scale3.X / 100, (float)scale3.Y / 100, (float)scale3.Z / 100);
                                            o1113.UpdateMatrix();
                                            iMesh.setMatrixAt(position, o1113.Matrix);
                                            iMesh.setColorAt(position, sideColor);
                                            position++;
                                        }

                                        // The front post takes the next instance slot after the
                                        // shelf plate and the optional back post, so each cell
                                        // uses two or three slots.
                                        if (!_dicIdByInstanced[iMesh.Id].ContainsKey(position))
                                            _dicIdByInstanced[iMesh.Id].Add(position, iMesh.SimID);
                                        var o11 = new Object3D();
                                        // As with the back post, the centre is the bottom point
                                        // plus half the scaled height.
                                        o11.Position.Set((float)pos2.X / 100, (float)pos2.Y / 100, (float)pos2.Z / 100 + (float)scale2.Z / 100 / 2);
                                        o11.Scale.Set((float)scale2.X / 100, (float)scale2.Y / 100, (float)scale2.Z / 100);
                                        o11.UpdateMatrix();
                                        iMesh.setMatrixAt(position, o11.Matrix);
                                        iMesh.setColorAt(position, columnColor);
                                        position++;
                                    }
                                    
                                }
                                // Column stepping follows the row rule. For example, StartX=1,
                                // EndX=5 and Width=3 move w from 1 to 2, and the loop makes it 3.
                                // From 3 it moves to 4 and then 5, so columns 1, 3 and 5 are
                                // visited. When Width is 1, the jump w - 1 + EndX passes EndX and
                                // is clamped back to EndX.
                                if (list1.Count != 0) {
                                    if (w < list1.First().EndX) {
                                        w -= 1;
                                        w += list1.First().Width == 1 ? list1.First().EndX : Math.Round((list1.First().EndX - list1.First().StartX) / (list1.First().Width - 1.0), 2);
                                   
                                    }
                                    if (w > list1.First().EndX) {
                                        w = list1.First().EndX;
                                    }
                                }
                            }

                        }
                    }
                    // The mesh is added only after every rack in the group has been processed
                    // without an early return or exception.
                    AddScene(iMesh);
                    _lstSelectableObjs.Add(iMesh);
                }
            }
            catch (Exception e1) {

                // The exception is only logged. Meshes added for earlier keys remain in the scene
                // and in the selectable list.
                Console.WriteLine(e1);
            }


        }
        #endregion
    }
}
