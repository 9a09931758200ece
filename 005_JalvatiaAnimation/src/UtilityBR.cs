/*
 * Builds the Eyeshot meshes and blocks used by the animation view: running block names, a single
 * mesh from a block reference or Brep, arrow, box, point and line blocks, a source pin, an
 * octagon, and layered equipment models. All state is static and shared across the process, so the
 * name counters and dictionaries outlive any single model. GetBlockName is the only method that
 * reads or changes that state. The equipment builders pass fixed dimensions to CreateEquipment1,
 * which combines extruded regions with the parts from CreateCornerEdge and CreateSteppingStone,
 * each drawn as a rectangle outline from GetCompositeCurveForRectangle and GetRecCornerPoints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Logger;
using Jalvatia.Geometry;
using Jalvatia.Model.User;
using Region = devDept.Eyeshot.Entities.Region;

namespace Jalvatia.Animation
{
    public class UtilityBR
    {
        #region Properties
        /// <summary>
        /// Lookup of node references by name, shared by every caller because it is static; the
        /// setter below replaces the whole dictionary rather than merging into it.
        /// </summary>
        private static Dictionary<string, NodeReference> _nodeReferenceByName = new Dictionary<string, NodeReference>();
        /// <summary>
        /// Running id for conveyor points, starting at 1; no code in this class moves it, so
        /// callers own the increment.
        /// </summary>
        private static int _iDConveyorPoint = 1;
        /// <summary>
        /// Running id for conveyor lines, starting at 1 and, like the point id, advanced only by
        /// callers.
        /// </summary>
        private static int _iDConveyorLine = 1;
        /// <summary>
        /// Points keyed by string for line dragging, held statically so they remain after the
        /// operation that filled them.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, Point3D> _lstDragLinePoint = new Dictionary<string, Point3D>();
        /// <summary>
        /// count number of blocks
        /// </summary>
        public static Dictionary<string, int> BlockCount = new Dictionary<string, int>();
        /// <summary>
        /// Plain pass-through accessors to the static fields; setting one swaps the shared value
        /// for all callers.
        /// </summary>
        public static int IDConveyorPoint { get => _iDConveyorPoint; set => _iDConveyorPoint = value; }
        public static int IDConveyorLine { get => _iDConveyorLine; set => _iDConveyorLine = value; }
        public static Dictionary<string, Point3D> LstDragLinePoint { get => _lstDragLinePoint; set => _lstDragLinePoint = value; }
        public static Dictionary<string, NodeReference> NodeReferenceByName { get => _nodeReferenceByName; set => _nodeReferenceByName = value; }
        #endregion
        /// <summary>
        /// Function that returns a unique block name: the node type followed by _ and a running number
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static string GetBlockName(string nodeType)
        {
            // Each node type has its own counter, so "Conveyor" gives "Conveyor_1", then
            // "Conveyor_2", while a first "Buffer" still gives "Buffer_1". Names stay unique only
            // while BlockCount is neither cleared nor edited elsewhere.
            if (BlockCount.ContainsKey(nodeType))
            {
                // Increment before formatting, so the returned number matches the stored count.
                BlockCount[nodeType]++;
                return nodeType + "_" + BlockCount[nodeType];
            }
            else
            {
                // The first request for a type stores 1, so numbering starts at 1, not 0.
                BlockCount.Add(nodeType, 1);
                return nodeType + "_" + BlockCount[nodeType];
            }
        }
        /// <summary>
        /// Function to generate mesh from given entity
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="blocks"></param>
        /// <returns></returns>
        public static Mesh GenerateObjectMesh(Entity ent, BlockKeyedCollection blocks)
        {
            // Stays null when nothing in a block reference is a Mesh, Solid or nested block that
            // yields geometry, and null is then returned.
            Mesh mesh = null;
            // Any entity that is not a BlockReference goes to the else branch and must be a Brep,
            // or the cast there throws InvalidCastException.
            if (ent is BlockReference)
            {
                // Explode resolves the reference against the given block collection, returning its
                // child entities in place.
                Entity[] entities = ((BlockReference)ent).Explode(blocks);
                // Total vertex count of the children, used below to choose between full geometry
                // and a bounding box.
                double count = 0;

                for (int i = 0; i < entities.Length; i++)
                {
                    // Entities with no vertex array add nothing to the count.
                    if (entities[i].Vertices != null)
                        count += entities[i].Vertices.Length;
                }
                // Above 10000 vertices a single box replaces the geometry. This early return skips
                // the Regen and LightWeight step at the end.
                if (count > 10000)
                {
                    // Start the extremes at the opposite limits so the first entity with a box
                    // sets all six values.
                    double minX = double.MaxValue; double minY = double.MaxValue; double minZ = double.MaxValue;
                    double maxX = double.MinValue; double maxY = double.MinValue; double maxZ = double.MinValue;
                    for (int i = 0; i < entities.Length; i++)
                    {
                        Entity ent1 = entities[i];
                        // Entities without a bounding box are left out of the combined extent.
                        if (ent1.BoxMax == null || ent1.BoxMin == null)
                            continue;
                        if (minX > ent1.BoxMin.X)
                            minX = ent1.BoxMin.X;
                        if (minY > ent1.BoxMin.Y)
                            minY = ent1.BoxMin.Y;
                        if (minZ > ent1.BoxMin.Z)
                            minZ = ent1.BoxMin.Z;

                        if (maxX < ent1.BoxMax.X)
                            maxX = ent1.BoxMax.X;
                        if (maxY < ent1.BoxMax.Y)
                            maxY = ent1.BoxMax.Y;
                        if (maxZ < ent1.BoxMax.Z)
                            maxZ = ent1.BoxMax.Z;
                    }
                    // Box dimensions are the spans of the combined extent; e.g. X from -100 to 300
                    // gives a width of 400.
                    Mesh box = Mesh.CreateBox(maxX - minX, maxY - minY, maxZ - minZ);
                    // Moves the box so its minimum corner sits on the extent's minimum, as
                    // CreateBox is placed from its own origin corner.
                    box.Translate(minX, minY, minZ);
                    return box;
                }
                for (int i = 0; i < entities.Length; i++)
                {
                    // Matches exact types only, so subclasses of Mesh, Solid or BlockReference
                    // fall through all three branches and are skipped.
                    if (entities[i].GetType() == typeof(Mesh))
                    {
                        if (mesh == null)
                        {
                            // The first mesh found becomes the accumulator that later pieces merge
                            // into.
                            mesh = (Mesh)entities[i];
                        }
                        else
                        {
                            mesh.MergeWith((Mesh)entities[i]);
                        }

                    }
                    else if (entities[i].GetType() == typeof(Solid))
                    {
                        if (mesh == null)
                        {
                            // Solids are converted to meshes before merging, since MergeWith takes
                            // a Mesh.
                            mesh = ((Solid)entities[i]).ConvertToMesh(true);
                        }
                        else
                        {
                            mesh.MergeWith(((Solid)entities[i]).ConvertToMesh(true));
                        }
                    }
                    else if (entities[i].GetType() == typeof(BlockReference))
                    {
                        // Nested block references recurse with the same block collection, so any
                        // depth of nesting is flattened into one mesh.
                        Mesh tmpMesh = GenerateObjectMesh(entities[i], blocks);
                        if (tmpMesh != null)
                        {
                            if (mesh == null)
                            {
                                mesh = tmpMesh;
                            }
                            else
                            {
                                // The nested result is rebuilt from its vertices and triangles
                                // when its nature differs from the accumulator's, giving it a
                                // matching form before MergeWith.
                                if (mesh.MeshNature != tmpMesh.MeshNature)
                                {
                                    tmpMesh = new Mesh(tmpMesh.Vertices, tmpMesh.Triangles);
                                }
                                mesh.MergeWith(tmpMesh);
                            }
                        }
                    }
                }
            }
            else
            {
                // Brep path: converted to a mesh and cloned, so the returned mesh is a separate
                // object from the conversion result.
                mesh = (Mesh)((Brep)ent).ConvertToMesh().Clone();
            }
            if (mesh != null)
            {
                // Meshes set to regenerate only when necessary are regenerated here with a 0.01
                // tolerance, so the result has display data ready.
                if (mesh.RegenMode == regenType.RegenOnlyWhenNecessary)
                {
                    mesh.Regen(0.01);
                }
                // Marks the result as lightweight for display.
                mesh.LightWeight = true;
            }
            return mesh;
        }
        /// <summary>
        /// Function that generate base Arrow Mesh
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Mesh CreateTriangleMesh(double size)
        {
            // Flat arrow-head triangle in the XY plane at z = 0; with size 10 the corners are (0,
            // 6), (-5, -5) and (5, -5), so the tip sits 0.6·size above the origin and the base
            // 0.5·size below it.
            Mesh blockModel = new Mesh();
            Point3D[] vertices = new Point3D[]
             {
                 new Point3D(0, size*0.6, 0),
                 new Point3D(-size/2, -size/2, 0),
                 new Point3D(size/2, -size/2, 0)

             };
            IndexTriangle[] triangles = new IndexTriangle[1]
            {
                 new IndexTriangle(0, 1, 2)
            };
            blockModel.Vertices = vertices;
            blockModel.Triangles = triangles;
            // byEntity makes the mesh show its own black colour rather than that of a parent.
            blockModel.ColorMethod = colorMethodType.byEntity;
            blockModel.Color = Color.Black;
            return blockModel;
        }
        /// <summary>
        /// Function that create box according to given size and color
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="height"></param>
        /// <param name="BlockName"></param>
        /// <param name="InsideColor"></param>
        /// <returns></returns>
        public static Block GetRectangleBlock(Rectangle rect, double height, string BlockName, Color InsideColor)
        {
            Block rectBlock = new Block(BlockName);
            Mesh boxBlockModel;
            // A zero or negative rectangle size falls back to a 1 by 1 footprint; the extrusion
            // height is still the given height.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                boxBlockModel = Mesh.CreateBox(1, 1, height);
            }
            else
            {
                boxBlockModel = Mesh.CreateBox(rect.Width, rect.Height, height);
            }
            boxBlockModel.ColorMethod = colorMethodType.byEntity;
            boxBlockModel.Color = InsideColor;
            // Centres the box on the origin in X and Y with its base on z = 0. Width and Height
            // are ints, so the halves are integer divisions: a width of 5 shifts by -2.
            boxBlockModel.Translate(-rect.Width / 2, -rect.Height / 2, 0);
            rectBlock.Entities.Add(boxBlockModel);
            return rectBlock;
        }

        /// <summary>
        /// Function that draw temporary line
        /// </summary>
        /// <param name="model"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void DrawLine(JalvatiaBaseModel model, Point3D from, Point3D to)
        {
            // XOR drawing means drawing the same line again over it restores the pixels
            // underneath, which is what lets this line act as a temporary overlay.
            model.renderContext.EnableXOR(true);
            // Depth test set to always so the line is drawn over the model; this state and the
            // line size are not put back afterwards.
            model.renderContext.SetState(devDept.Graphics.depthStencilStateType.xAlways);
            model.renderContext.SetLineSize(5f);
            // Endpoints are projected from world to screen coordinates, as the render context
            // draws in screen space.
            model.renderContext.DrawLine(model.WorldToScreen(from), model.WorldToScreen(to));
            model.renderContext.EnableXOR(false);
        }
        /// <summary>
        /// Function that get block that contains Circle, Circle and Dotted Line
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static Block GetLineBlock(string blockName, Point3D point1, Point3D point2)
        {
            // Everything in the block is placed relative to point1: a reference inserted at point1
            // puts the start marker there and the end marker at point2.
            Block block2Lines = new Block(blockName);
            try
            {
                Mesh meshStartPoint = GetPointMesh();
                Mesh meshEndPoint = GetPointMesh();
                // Offset from point1 to point2; it positions both the end marker and the line's
                // end.
                Point3D pntRelative = point2 - point1;
                meshEndPoint.Translate(pntRelative.X, pntRelative.Y, pntRelative.Z);
                // The line runs from the block origin, which is where the start marker sits.
                Line line = new Line(Point3D.Origin, pntRelative);
                // Line type and colour come from the parent reference; the blue set below is
                // stored on the line but not what displays under byParent.
                line.LineTypeMethod = colorMethodType.byParent;
                line.LineTypeScale = 10;
                line.LineWeight = 30;
                line.ColorMethod = colorMethodType.byParent;
                line.Color = System.Drawing.Color.Blue;

                block2Lines.Entities.Add(meshStartPoint);
                block2Lines.Entities.Add(meshEndPoint);
                block2Lines.Entities.Add(line);
            }
            catch (Exception exp)
            {
                // Failures are logged, not thrown, and the block is returned with whatever
                // entities were added before the failure.
                ErrorLogger.SaveLog(exp);
            }
            return block2Lines;
        }

        /// <summary>
        /// Function that return the Mesh of circle for conveyor from and to point
        /// </summary>
        /// <param name="isSimulation">true if request for color for simulation else false</param>
        /// <returns></returns>
        public static Mesh GetPointMesh(bool isSimulation = false)
        {
            try
            {
                // Thin disc made as a cylinder of radius 50 and height 1 with 20 slices, used as
                // the marker at each end of a line.
                Mesh sourceMesh = Mesh.CreateCylinder(50, 1, 20);
                // byParent means the reference's colour is shown; White or Black is stored on the
                // mesh only.
                sourceMesh.ColorMethod = colorMethodType.byParent;
                sourceMesh.Color = System.Drawing.Color.White;
                if (isSimulation)
                {
                    sourceMesh.Color = System.Drawing.Color.Black;
                }
                return sourceMesh;
            }
            catch (Exception exp)
            {
                ErrorLogger.SaveLog(exp);
            }
            // Reached only after a logged exception, so callers must allow for null.
            return null;
        }

        /// <summary>
        /// Function that retirun block for CreateSource3DModel
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Block CreateSourcePin3DBlockModel(string blockName, System.Drawing.Color color)
        {
            //Parameter for 3D model for source pin
            double size1 = 10;
            // With size1 10 and size2 500, the tip sits 10 above the origin, the wide end 510
            // above it, and the hole radius is 100.
            double size2 = 500;
            double cylinderRadius = size2 / 5;

            Block sourceBlockModel = new Block(blockName);
            Point2D p1 = new Point2D(0, size1);
            Point2D p2 = new Point2D(-size2 / 2, size1 + size2);
            // Centre of both the top arc and the inner circle, so the hole is concentric with the
            // rounded head.
            Point2D pCenter = new Point2D(0, size1 + size2);
            Point2D p3 = new Point2D(size2 / 2, size1 + size2);
            Point2D pCylinder = new Point2D(0, size1 + size2);

            // Profile plane spanned by world X and Z, so a 2D Y coordinate here becomes world
            // height.
            Plane plane2Axis = new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);

            // Outline: a line from the tip to (-250, 510), an arc around (0, 510) to (250, 510),
            // and a line back to the tip, giving a pin with a semicircular head.
            CompositeCurve cc1 = new CompositeCurve(new ICurve[] { new Line(plane2Axis, p1, p2), new Arc(plane2Axis, pCenter, p3, p2),
                new Line(plane2Axis, p3, p1)});
            // Full circle of radius 100 in the head, added as a second contour of the region.
            CompositeCurve cc2 = new CompositeCurve(new Arc(plane2Axis, pCylinder, cylinderRadius, 0, 2 * Math.PI));

            // The region of both contours is extruded by 50 with tolerance 1 into one mesh.
            Mesh sourceMesh = new Region(new ICurve[] { cc1, cc2}, plane2Axis).ExtrudeAsMesh(size2 / 10, 1d);
            sourceMesh.ColorMethod = colorMethodType.byEntity;
            sourceMesh.Color = color;
            sourceBlockModel.Entities.Add(sourceMesh);

            return sourceBlockModel;
        }
        /// <summary>
        /// Regular octagon prism: eight vertices on a circle of radius diameter / 2 in the default
        /// plane, extruded by 1.
        /// </summary>
        public static Block CreateOctagonBlock(string blockName, double diameter, System.Drawing.Color color)
        {
            Block block = new Block(blockName);
            // Default plane, used for both the outline and the extrusion.
            Plane plane = new Plane();
            double X_axis = diameter;
            double Y_axis = diameter;
            const int nVertices = 8;

            double A = X_axis / 2; // Radius along X
            double B = Y_axis / 2; // Radius along Y
            List<Point2D> vertices = new List<Point2D>();

            for (int i = 0; i < nVertices; i++)
            {
                // Steps of 45 degrees from 0; with diameter 100 the first two vertices are (50, 0)
                // and about (35.36, 35.36).
                double angle = (45 * i) * Math.PI / (180); // in radians

                vertices.Add(new Point2D(A * Math.Cos(angle), B * Math.Sin(angle)));
            }

            // Listing vertices[0] again closes the path; ExtrudeAsMesh uses depth 1, tolerance 0.1
            // and smooth nature.
            Mesh region = new Region(new LinearPath(plane, new Point2D[] { vertices[0], vertices[1], vertices[2], vertices[3], vertices[4], vertices[5], vertices[6], vertices[7], vertices[0] }), plane).ExtrudeAsMesh(1, 0.1, Mesh.natureType.Smooth);
            region.Color = color;
            // byParent means the octagon shows the reference's colour; the colour argument is
            // stored on the mesh only.
            region.ColorMethod = colorMethodType.byParent;
            block.Entities.Add(region);
            return block;
        }
        /// <summary>
        /// Function that create block that has axis
        /// </summary>
        /// <param name="nodeReferenceName"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static Block CreateEqp3DBlockModel(string nodeReferenceName, string blockName)
        {
            // Fixed base dimensions; the derived values below are h1 = 3600 + 1575 = 5175, h2 =
            // 3150, w2 = w4 = 787.5, w5 = 2100, xPos1 = 525 and xPos2 = 3600.
            Block eqpBlockModel = new Block(blockName);
            double HP_X_Axis = 1050;
            double HP_Y_Axis = 1050;
            double HP_Z_Axis = 3600;
            Point3D ctrPoint = new Point3D(0, 0, 0);

            double h1 = HP_Z_Axis + HP_X_Axis * 1.5;
            double h2 = HP_Y_Axis * 3;
            double w1 = HP_X_Axis;
            double w2 = HP_Y_Axis * 0.75;
            double w3 = HP_X_Axis;
            double w4 = HP_Y_Axis * 0.75;
            double w5 = HP_X_Axis * 2;
            double w6 = HP_X_Axis;
            double xPos1 = HP_X_Axis * 0.5;
            double yPos1 = 1500;
            double xPos2 = HP_Z_Axis;
            double yPos2 = 1500;

            // Arguments bind by position, so this h1 fills CreateEquipment1's w1, h2 fills w2,
            // HP_Y_Axis fills h3, and xPos1, yPos1, xPos2, yPos2 fill l1 to l4.
            List<Entity> lstEntities = CreateEquipment1(ctrPoint, h1, h2, w1, w2, w3, w4, w5, w6, HP_Y_Axis, xPos1, yPos1, xPos2, yPos2);

            foreach (Entity ent in lstEntities)
            {
                // Switches every part to byEntity so each shows its own colour, overriding the
                // byParent set on corner and stepping-stone parts.
                ent.ColorMethod = colorMethodType.byEntity;
            }
            eqpBlockModel.Entities.AddRange(lstEntities);

            // Only the largest X and Y box maxima are collected; minima are not used.
            double totalWidth = 0;
            double totalLength = 0;

            foreach (Entity equipmentEntity in eqpBlockModel.Entities)
            {
                if (totalWidth < equipmentEntity.BoxMax.X)
                {
                    totalWidth = equipmentEntity.BoxMax.X;
                }
                if (totalLength < equipmentEntity.BoxMax.Y)
                {
                    totalLength = equipmentEntity.BoxMax.Y;
                }
            }
            foreach (Entity equipmentEntity in eqpBlockModel.Entities)
            {
                // Every entity is shifted by half of those maxima, e.g. a max X of 5175 moves the
                // block by -2587.5 in X.
                equipmentEntity.Translate(new Vector3D(-totalWidth / 2, -totalLength / 2, 0));
            }
            return eqpBlockModel;
        }

        /// <summary>
        /// Function that create fab eqp's 3d block model
        /// </summary>
        /// <param name="nodeReferenceName"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static Block CreateFabEqp3DBlockModel(string nodeReferenceName, string blockName)
        {
            // Same layout as CreateEqp3DBlockModel with 700 and 2400 base sizes. There is no
            // recentering, and colour methods are left as CreateEquipment1 set them.
            double scale = 0.5;
            Block eqpBlockModel = new Block(blockName);
            double HP_X_Axis = 700;
            double HP_Y_Axis = 700;
            double HP_Z_Axis = 2400;
            Point3D ctrPoint = new Point3D(0, 0, 0);

            double h1 = HP_Z_Axis + HP_X_Axis * 1.5;
            double h2 = HP_Y_Axis * 3;
            double w1 = HP_X_Axis;
            double w2 = HP_Y_Axis * 0.75;
            double w3 = HP_X_Axis;
            double w4 = HP_Y_Axis * 0.75;
            double w5 = HP_X_Axis * 2;
            double w6 = HP_X_Axis;
            double xPos1 = HP_X_Axis * 0.5;
            double yPos1 = 1500;
            double xPos2 = HP_Z_Axis;
            double yPos2 = 1500;

            List<Entity> lstEntities = CreateEquipment1(ctrPoint, h1, h2, w1, w2, w3, w4, w5, w6, HP_Y_Axis, xPos1, yPos1, xPos2, yPos2);

            eqpBlockModel.Entities.AddRange(lstEntities);
            foreach (Entity ent in eqpBlockModel.Entities)
            {
                // Each entity is scaled by 0.5 about the origin, halving both size and distance
                // from the origin.
                ent.Scale(ctrPoint, scale);
            }
            return eqpBlockModel;
        }
        /// <summary>
        /// Function that create fab eqp's 3d block model
        /// </summary>
        /// <param name="nodeReferenceName"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static Block CreateCYNERAEqp3DBlockModel(string nodeReferenceName, string blockName)
        {
            // Identical to the fab builder except for the 0.45 scale factor.
            double scale = 0.45;
            Block eqpBlockModel = new Block(blockName);
            double HP_X_Axis = 700;
            double HP_Y_Axis = 700;
            double HP_Z_Axis = 2400;
            Point3D ctrPoint = new Point3D(0, 0, 0);

            double h1 = HP_Z_Axis + HP_X_Axis * 1.5;
            double h2 = HP_Y_Axis * 3;
            double w1 = HP_X_Axis;
            double w2 = HP_Y_Axis * 0.75;
            double w3 = HP_X_Axis;
            double w4 = HP_Y_Axis * 0.75;
            double w5 = HP_X_Axis * 2;
            double w6 = HP_X_Axis;
            double xPos1 = HP_X_Axis * 0.5;
            double yPos1 = 1500;
            double xPos2 = HP_Z_Axis;
            double yPos2 = 1500;

            List<Entity> lstEntities = CreateEquipment1(ctrPoint, h1, h2, w1, w2, w3, w4, w5, w6, HP_Y_Axis, xPos1, yPos1, xPos2, yPos2);

            eqpBlockModel.Entities.AddRange(lstEntities);
            foreach (Entity ent in eqpBlockModel.Entities)
            {
                ent.Scale(ctrPoint, scale);
            }
            return eqpBlockModel;
        }
        /// <summary>
        /// Function that creates equipment1
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="w1"></param>
        /// <param name="w2"></param>
        /// <param name="h1"></param>
        /// <param name="h2"></param>
        /// <returns></returns>
        public static List<Entity> CreateEquipment1(Point3D p1, double w1, double w2, double w3, double w4,
           double w5, double w6, double h1, double h2, double h3, double l1, double l2, double l3, double l4)
        {
            // With p1 at the origin, every part is drawn in the XZ profile plane and extruded
            // along that plane's normal, so parts stack in depth.
            List<Entity> lstEntities = new List<Entity>();
            Plane plane2Axis = new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);
            //for mesh using region and solid
            CompositeCurve cc1 = GetCompositeCurveForRectangle(p1, plane2Axis, w1, w2);
            // The second and third rectangles are offset from p1 by (l1, l2) and (l3, l4) and
            // sized w3 by w4 and w5 by w6.
            CompositeCurve cc2 = GetCompositeCurveForRectangle(new Point3D(p1.X + l1, p1.Y + l2), plane2Axis, w3, w4);
            CompositeCurve cc3 = GetCompositeCurveForRectangle(new Point3D(p1.X + l3, p1.Y + l4), plane2Axis, w5, w6);
            //Extrude
            Solid sourceSolid = new Region(new ICurve[] { cc1, cc2, cc3 }, plane2Axis).ExtrudeAsSolid(-h2, 1d);

            // Origin moved by h2 along the first plane's normal, opposite to it as the -h2
            // extrusion is, so the second solid begins where the first ends.
            Plane plane3Axis = new Plane(plane2Axis.Origin - plane2Axis.AxisZ * h2, Vector3D.AxisX, Vector3D.AxisZ);
            CompositeCurve cc11 = GetCompositeCurveForRectangle(p1, plane3Axis, w1, w2);
            // Only the first rectangle continues, for the remaining h1 - h2; with the
            // CreateEqp3DBlockModel values that is 2100 - 1050 = 1050.
            Solid sourceSolid1 = new Region(new ICurve[] { cc11 }, plane3Axis).ExtrudeAsSolid(-(h1 - h2), 1d);

            sourceSolid1.Color = System.Drawing.Color.LightGray;
            sourceSolid1.ColorMethod = colorMethodType.byEntity;
            sourceSolid.Color = System.Drawing.Color.LightGray;
            sourceSolid.ColorMethod = colorMethodType.byEntity;
            // Small smoothing angle so the faces of these block-shaped solids shade flat.
            sourceSolid.SmoothingAngle = 0.5;
            sourceSolid1.SmoothingAngle = 0.5;
            // Two frames, one at full w2 and one at 0.75·w2, each spanning h1.
            List<Entity> lstCorners1 = CreateCornerEdge(p1, w1 + 0, w2 + 0, h1);
            List<Entity> lstCorners2 = CreateCornerEdge(p1, w1 + 0, w2 * 0.75, h1);

            // Each stepping stone is centred on the middle of the second or third rectangle in X,
            // uses that rectangle's width, and takes its depth from l2 and its extrusion from h3.
            List<Entity> lstSteppingStone1 = CreateSteppingStone(plane2Axis, new Point3D(p1.X + l1 + w3 / 2, 0, 0), w3, l2, h3);
            List<Entity> lstSteppingStone2 = CreateSteppingStone(plane2Axis, new Point3D(p1.X + l3 + w5 / 2, 0, 0), w5, l2, h3);

            lstEntities.Add(sourceSolid);
            lstEntities.Add(sourceSolid1);
            lstEntities.AddRange(lstSteppingStone1);
            lstEntities.AddRange(lstSteppingStone2);
            lstEntities.AddRange(lstCorners1);
            lstEntities.AddRange(lstCorners2);

            return lstEntities;
        }
        /// <summary>
        /// Function to create Composite curve for rectngle
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="plane2Axis"></param>
        /// <param name="w1"></param>
        /// <param name="w2"></param>
        /// <returns></returns>
        private static CompositeCurve GetCompositeCurveForRectangle(Point3D startPoint, Plane plane2Axis, double w1, double w2)
        {
            // Only X and Y of startPoint are used; Z has no effect on the outline.
            Point2D[] pCornerPoints = GetRecCornerPoints(startPoint, w1, w2);
            // Four lines joined end to end, the last returning to the first corner, so the curve
            // is closed as Region requires.
            return new CompositeCurve(new ICurve[]{

                        new Line(plane2Axis, pCornerPoints[0].X, pCornerPoints[0].Y, pCornerPoints[1].X, pCornerPoints[1].Y),
                        new Line(plane2Axis, pCornerPoints[1].X, pCornerPoints[1].Y, pCornerPoints[2].X, pCornerPoints[2].Y),
                        new Line(plane2Axis, pCornerPoints[2].X, pCornerPoints[2].Y, pCornerPoints[3].X, pCornerPoints[3].Y),
                        new Line(plane2Axis, pCornerPoints[3].X, pCornerPoints[3].Y, pCornerPoints[0].X, pCornerPoints[0].Y)
                    });
        }
        /// <summary>
        /// Function to return 4 corner points for plane2axis
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="width1"></param>
        /// <param name="w2"></param>
        /// <returns></returns>
        private static Point2D[] GetRecCornerPoints(Point3D startPoint, double width1, double w2)
        {
            // Corners in order: start, +width along X, then +w2 along Y, then back over X; with
            // positive sizes this runs counterclockwise.
            return new Point2D[]{
                new Point2D(startPoint.X, startPoint.Y),
                new Point2D(startPoint.X+width1, startPoint.Y),
                new Point2D(startPoint.X+width1 , (startPoint.Y+ w2)),
                new Point2D(startPoint.X, (startPoint.Y+ w2)),
           };
        }
        /// <summary>
        /// Function that return the rectangle shape Counder on the top of equipment
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="w1"></param>
        /// <param name="w2"></param>
        /// <param name="h1"></param>
        /// <returns></returns>
        private static List<Entity> CreateCornerEdge(Point3D p1, double w1, double w2, double h1)
        {
            // Builds a frame of four solids: bottom and top bars of (w1 + 80) by 80 outline and
            // two side posts of 40 by 80 outline, each post extruded by h1.
            List<Entity> lstEntities = new List<Entity>();
            // Bar and post thickness; the outlines extend 40 beyond the w1 span on each side and
            // straddle the line at w2.
            double thickness = 40;
            #region Outer Corner
            //Bottom
            Point3D outerCorner = new Point3D(p1.X - thickness, p1.Y + w2 - thickness, p1.Z);
            // This plane's origin is p1, and the outline points also add p1.X and p1.Y, so p1
            // enters both.
            Plane plane2Axis = new Plane(p1, Vector3D.AxisX, Vector3D.AxisZ);
            CompositeCurve cc = GetCompositeCurveForRectangle(outerCorner, plane2Axis, w1 + 2 * thickness, (2 * thickness));
            Solid se = new Region(new ICurve[] { cc }, plane2Axis).ExtrudeAsSolid(thickness, 1d);
            se.Color = Color.FromArgb(255, 70, 70, 90);
            se.ColorMethod = colorMethodType.byParent;

            // Second bar drawn on a plane moved h1 along world Y and extruded -40, the opposite
            // way from the first bar's +40.
            Plane plane3Axis = new Plane(new Point3D(p1.X, p1.Y + h1, p1.Z), Vector3D.AxisX, Vector3D.AxisZ);
            CompositeCurve cc1 = GetCompositeCurveForRectangle(new Point3D(p1.X - thickness, p1.Y + w2 - thickness, p1.Z), plane3Axis, w1 + 2 * thickness, (2 * thickness));
            Solid se1 = new Region(new ICurve[] { cc1 }, plane3Axis).ExtrudeAsSolid(-thickness, 1d);
            se1.Color = Color.FromArgb(255, 70, 70, 90);
            se1.ColorMethod = colorMethodType.byParent;

            CompositeCurve cc2 = GetCompositeCurveForRectangle(new Point3D(p1.X - thickness, p1.Y + w2 - thickness, p1.Z), plane2Axis, thickness, 2 * thickness);
            // Side posts on the first plane extruded -h1: the left one starts 40 left of p1.X and
            // the right one at p1.X + w1.
            Solid se2 = new Region(new ICurve[] { cc2 }, plane2Axis).ExtrudeAsSolid(-h1, 1d);

            CompositeCurve cc3 = GetCompositeCurveForRectangle(new Point3D(p1.X + w1, p1.Y + w2 - thickness, p1.Z), plane2Axis, thickness, 2 * thickness);
            Solid se3 = new Region(new ICurve[] { cc3 }, plane2Axis).ExtrudeAsSolid(-h1, 1d);
            lstEntities.Add(se);
            lstEntities.Add(se1);
            lstEntities.Add(se2);
            lstEntities.Add(se3);
            #endregion
            return lstEntities;
        }
        /// <summary>
        /// Function that create the stepping stone for equipment
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="p1"></param>
        /// <param name="w1"></param>
        /// <param name="w2"></param>
        /// <param name="h1"></param>
        /// <returns></returns>
        private static List<Entity> CreateSteppingStone(Plane plane, Point3D p1, double w1, double w2, double h1)
        {
            // Three slabs that together cover p1.Y to p1.Y + w2: with w2 1500 the base runs 0 to
            // 1335, the wide band 1335 to 1485 and the lip 1485 to 1500.
            List<Entity> lstEntities = new List<Entity>();
            // The lip is centred on p1.X with width w1 and occupies the top 1% of w2.
            Point3D firstPnt = new Point3D(p1.X - w1 / 2, p1.Y + w2 * 0.99, p1.Z);
            Plane plane2Axis = plane;
            CompositeCurve cc = GetCompositeCurveForRectangle(firstPnt, plane2Axis, w1, w2 * 0.01);
            Solid se = new Region(new ICurve[] { cc }, plane2Axis).ExtrudeAsSolid(h1, 1d);

            // The band is 1.3 times wider than w1, centred the same way, and extruded 1.3·h1, so
            // it protrudes past the lip and the base.
            CompositeCurve cc1 = GetCompositeCurveForRectangle(new Point3D(p1.X - w1 * 1.3 / 2, p1.Y + w2 * 0.89, p1.Z), plane2Axis, w1 * 1.3, w2 * 0.1);
            Solid se1 = new Region(new ICurve[] { cc1 }, plane2Axis).ExtrudeAsSolid(h1 * 1.3, 1d);

            // The base is 1.1 times w1 wide and extruded h1.
            CompositeCurve cc2 = GetCompositeCurveForRectangle(new Point3D(p1.X - w1 * 1.1 / 2, p1.Y, p1.Z), plane2Axis, w1 * 1.1, w2 * 0.89);
            Solid se2 = new Region(new ICurve[] { cc2 }, plane2Axis).ExtrudeAsSolid(h1, 1d);

            // byParent on all three means the colours set here show only when no parent colour
            // applies; the equipment builders may override the method.
            se2.Color = Color.FromArgb(255, 70, 70, 90);
            se2.ColorMethod = colorMethodType.byParent;

            se.Color = Color.DarkGray;
            se.ColorMethod = colorMethodType.byParent;
            se1.Color = Color.DarkGray;
            se1.ColorMethod = colorMethodType.byParent;

            se.SmoothingAngle = 0.5;
            se1.SmoothingAngle = 0.5;
            lstEntities.Add(se);
            lstEntities.Add(se1);
            lstEntities.Add(se2);
            return lstEntities;
        }

    }
}
