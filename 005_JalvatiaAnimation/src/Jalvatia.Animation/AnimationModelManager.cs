/*
 * Builds Eyeshot blocks and adds them to a model's block collection, either from OBJ files and
 * generated meshes or by asking reflected types to build or load their own data. The reflection
 * methods load the assembly named after this namespace plus a ".User" companion, keep types
 * related to NodeReference (or PartReference), and invoke a static CreateBlock or LoadXml on each
 * by name. A failing type is logged and the loop moves on to the next. CreateStoker and genRM only
 * place BlockReferences by name and create none of the blocks those names refer to.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Animation
{
    public class AnimationModelManager
    {

        #region MyRegion
        /// <summary>
        /// Copies every entity read from the OBJ file at partPath into a block named partName, then
        /// scales each about the origin before translating it, so the offset is not multiplied by
        /// Scale. Any failure, such as a bad path or an Alpha outside 0 to 255, is logged rather
        /// than thrown, and no block is added.
        /// </summary>
        public static void CreatePart(string partName, string partPath, devDept.Eyeshot.Model model, double Scale, Point3D translate,int Alpha, Color color)
        {
            try
            {
                Block block = new Block(partName);
                devDept.Eyeshot.Translators.ReadOBJ readFile = new devDept.Eyeshot.Translators.ReadOBJ(partPath);
                readFile.DoWork();

                for (int i = 0; i < readFile.Entities.Length; i++)
                {
                    readFile.Entities[i].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    block.Entities.Add(readFile.Entities[i]);
                }

                foreach (var item in block.Entities)
                {
                    // This part name always uses 0.7, whatever Scale was passed.
                    if (partName == "RefLineStation")
                        Scale = 0.7;
                    item.Scale(Scale);
                    item.Translate(translate.X, translate.Y, translate.Z);
                    // With Color.Empty the colors read from the file are kept; otherwise FromArgb
                    // keeps the RGB of color and replaces only its alpha.
                    if (color != Color.Empty)
                    {
                        item.Color = Color.FromArgb(Alpha, color);
                        item.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    }
                }
                if (!model.Blocks.Contains(block))
                    model.Blocks.Add(block);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Builds a block holding one cylinder of radius 50, length 300 and 20 slices. Unlike
        /// CreatePart it has no try/catch, so errors reach the caller.
        /// </summary>
        public static void CreateCylinder(string partName, devDept.Eyeshot.Model model, double Scale, int Alpha, Color color)
        {
            Block block = new Block(partName);
            Entity entity = Mesh.CreateCylinder(50, 300, 20);
            // The mesh's axis starts along Z; a quarter turn about Y moves it to X and one about Z
            // moves it to Y. Scaling comes after, so with Scale 2 the cylinder runs 600 along +Y
            // with radius 100.
            entity.Rotate(Math.PI / 2, new Vector3D(0, 1, 0));
            entity.Rotate(Math.PI / 2, new Vector3D(0, 0, 1));
            entity.Scale(Scale);
            Block block2 = new Block(typeof(RefLink).Name);

            if (color != Color.Empty)
                entity.Color = Color.FromArgb(Alpha, color);
            entity.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            block.Entities.Add(entity);
            if (!model.Blocks.Contains(block))
                model.Blocks.Add(block);
        }

        /// <summary>
        /// Finds the types whose name, after dropping its first three characters, equals the
        /// ObjName for this node's runtime type. For example, a type named "RefFoo" matches an
        /// ObjName of "Foo". It then runs each matching type's CreateBlock against the model.
        /// </summary>
        public static void CreateNodeReferenceBlockSingleByBase(devDept.Eyeshot.Model model, NodeReference node)
        {
            try
            {
                List<Type> refType = new List<Type>();
                Assembly assembly = Assembly.LoadWithPartialName(typeof(AnimationModelManager).Namespace);
                if (assembly != null) refType.AddRange(assembly.GetTypes().ToList());
                assembly = Assembly.LoadWithPartialName(typeof(AnimationModelManager).Namespace + ".User");
                if (assembly != null) refType.AddRange(assembly.GetTypes().ToList());

                List<Type> TypesName = new List<Type>();

                string ObjName = RefTypeDefine.GetObjName(node.GetType());
                foreach (Type item in refType)
                {
                    if (item.Name.Remove(0, 3).Equals(ObjName) && BaseUtill.IsSameBaseType(item, typeof(NodeReference)))
                        TypesName.Add(item);
                }
                foreach (var item in TypesName)
                {
                    try
                    {
                        var methodinfo = item.GetMethods().ToList().Find(x => x.Name == "CreateBlock");
                        if (methodinfo != null)
                            methodinfo.Invoke(null, new object[] { model, new object[] { } });
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorLogger.SaveLog(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Runs CreateBlock on every NodeReference or PartReference type in both assemblies. The
        /// outer catch covers assembly loading and GetTypes; the inner one lets the remaining types
        /// still build when one fails.
        /// </summary>
        public static void CreateNodeReferenceBlock(devDept.Eyeshot.Model model)
        {
            try
            {
                ///All Project Type in Assembly
                List<Type> refType = new List<Type>();

                //Core
                Assembly coreAssembly = Assembly.LoadWithPartialName(typeof(AnimationModelManager).Namespace);
                if (coreAssembly != null)
                {
                    refType.AddRange(coreAssembly.GetTypes().ToList());
                }
                //Custom
                Assembly userAssembly = Assembly.LoadWithPartialName(typeof(AnimationModelManager).Namespace + ".User");
                if (userAssembly != null)
                {
                    refType.AddRange(userAssembly.GetTypes().ToList());
                }

                List<Type> TypesName = new List<Type>();
                foreach (Type item in refType)
                {
                    if (BaseUtill.IsSameBaseType(item, typeof(NodeReference)) || BaseUtill.IsSameBaseType(item, typeof(PartReference)))
                        TypesName.Add(item);
                }
                foreach (var item in TypesName)
                {
                    MethodInfo methodInfo = item.GetMethods().ToList().Find(x => (x.Name == "CreateBlock"));

                    try
                    {
                        if (methodInfo != null)
                        {
                            methodInfo.Invoke(null, new object[] { model, new object[] { } });
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorLogger.SaveLog(ex);
                        // The type name is logged too, since the exception alone may not show
                        // which type failed.
                        Logger.ErrorLogger.SaveLog(item.Name + " Type CreateBlock Fail...");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(" CreateNodeReferenceBlock Fail...");
                Logger.ErrorLogger.SaveLog(ex);
            }

        }

        /// <summary>
        /// 모델 파일 (XmlDB.Instance) 의 노드를 Ref 타입마다 LoadXml 로 읽는다 (LoadLevel 이 낮은 타입부터)
        /// </summary>
        public static void LoadXml(uint indexFactor, Dictionary<uint, NodeReference> nodeReferenceByID)
        {
            List<Type> refTypes = new List<Type>();
            foreach (string assemblyName in new[] { typeof(AnimationModelManager).Namespace, typeof(AnimationModelManager).Namespace + ".User" })
            {
                Assembly assembly = Assembly.LoadWithPartialName(assemblyName);
                if (assembly != null)
                    refTypes.AddRange(assembly.GetTypes().Where(x => BaseUtill.IsSameBaseType(x, typeof(NodeReference))));
            }

            // LoadLevel is read as a static field. A type without that field, or whose value is
            // not an int, sorts as 0. OrderBy is stable, so types with equal levels keep assembly
            // order, with core types before ".User" types.
            foreach (Type item in refTypes.OrderBy(x => x.GetField("LoadLevel")?.GetValue(null) as int? ?? 0))
            {
                try
                {
                    // Looking the method up by exact parameter types means types without this
                    // overload are skipped by ?. rather than failing. Every type gets the same
                    // dictionary instance, so anything an earlier level adds is present for later
                    // ones.
                    item.GetMethod("LoadXml", new[] { typeof(uint), typeof(Dictionary<uint, NodeReference>) })?.Invoke(null, new object[] { indexFactor, nodeReferenceByID });
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }
        }

        /// <summary>
        /// Stacks one 3000 x 4000 x 10000 box per floor, centered on X and Y. Each box starts at i
        /// * 10000, so the boxes touch; with floor = 3 they cover Z from 0 to 30000. With floor 0
        /// an empty block is still added.
        /// </summary>
        public static void CreateLifterPart(JalvatiaBaseModel model, int floor, string Name)
        {
            Block block = new Block(Name);
            for (int i = 0; i < floor; i++)
            {
                Entity entity = Mesh.CreateBox(3000, 4000, 10000);

                entity.Translate(-entity.BoxSize.X / 2, -entity.BoxSize.Y / 2, i * 10000);
                entity.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                entity.Color = Color.Tan;
                block.Entities.Add(entity);
            }

            model.Blocks.Add(block);
        }

        /// <summary>
        /// Lays out ColNum by RowNum cells of the given size. Rows are centered on Y at size.Y * j
        /// minus size.Y * (RowNum - 1) / 2; with RowNum 3 that gives -1302.54, 0 and +1302.54.
        /// Racks sit 1.1 * size.X to each side and rise size.Z per column from a base of 400, while
        /// the rail keeps pos.Z.
        /// </summary>
        public static Block CreateStoker(string blockName , int ColNum, int RowNum, int RMNum)
        {
            Block block = new Block(blockName);
            Size3D size = new Size3D(1469.01, 1302.54, 1293.45);
            PVector3 pos = new PVector3(0, 0, 0);
            for (int i = 0; i < ColNum; i++)
            {
                for (int j = 0; j < RowNum; j++)
                {
                    BlockReference Stocker_Rack_L = new BlockReference(ReferenceDefine.RackBlockName);
                    BlockReference Stocker_Rack_R = new BlockReference(ReferenceDefine.RackBlockName);
                    BlockReference Stocker_Rail = new BlockReference(ReferenceDefine.RailBlockName);

                    Stocker_Rail.Translate(new Vector3D(pos.X , pos.Y + size.Y * j - size.Y * (RowNum - 1) / 2, pos.Z));
                    Stocker_Rack_L.Translate(new Vector3D(pos.X - size.X * 1.1, pos.Y + size.Y * j - size.Y * (RowNum - 1) / 2, pos.Z + size.Z * i + 400));
                    Stocker_Rack_R.Translate(new Vector3D(pos.X + size.X * 1.1, pos.Y + size.Y * j - size.Y * (RowNum - 1) / 2, pos.Z + size.Z * i + 400));
                    block.Entities.Add(Stocker_Rail);
                    block.Entities.Add(Stocker_Rack_L);
                    block.Entities.Add(Stocker_Rack_R);
                }
            }
            Dictionary<uint, PVector3> RM_OffSet = new Dictionary<uint, PVector3>();
            for (uint i = 0; i < RMNum; i++)
            {
                // For i = 0 the offset is -(RowNum - 1) * size.Y / 2, the first row's center, and
                // for i = 1 it is +(RowNum - 1) * size.Y / 2, the last row's center. With RowNum 3
                // these are -1302.54 and +1302.54.
                RM_OffSet.Add(i, new PVector3(0, -RowNum * size.Y / 2 + i * (RowNum - 1) * size.Y + size.Y / 2, 0));
                genRM(pos + RM_OffSet[i], block);
            }
            return block;
        }

        /// <summary>
        /// All seven references get the same translation, so their relative placement comes only
        /// from the geometry of the blocks they name.
        /// </summary>
        private static void genRM(PVector3 pos, Block block)
        {
            BlockReference refFrame = new BlockReference(ReferenceDefine.Stocker_rm_frame);
            BlockReference ref1Z = new BlockReference(ReferenceDefine.Stocker_rm_1_elevator);
            BlockReference ref1R1 = new BlockReference(ReferenceDefine.Stocker_rm_1_2_right_1);
            BlockReference ref1R2 = new BlockReference(ReferenceDefine.Stocker_rm_1_2_right_2);
            BlockReference ref1L1 = new BlockReference(ReferenceDefine.Stocker_rm_1_2_left_1);
            BlockReference ref1L2 = new BlockReference(ReferenceDefine.Stocker_rm_1_2_left_2);
            BlockReference refZig = new BlockReference(ReferenceDefine.Stocker_rm_1_2_zig);

            refFrame.Translate(new Vector3D(pos.X, pos.Y, pos.Z));
            ref1Z.Translate(new Vector3D(pos.X, pos.Y,pos.Z));
            ref1R1.Translate(new Vector3D(pos.X, pos.Y, pos.Z));
            ref1R2.Translate(new Vector3D(pos.X, pos.Y , pos.Z));
            ref1L1.Translate(new Vector3D(pos.X, pos.Y, pos.Z));
            ref1L2.Translate(new Vector3D(pos.X, pos.Y , pos.Z));
            refZig.Translate(new Vector3D(pos.X, pos.Y , pos.Z));

            block.Entities.Add(refFrame);
            block.Entities.Add(ref1Z);
            block.Entities.Add(ref1R1);
            block.Entities.Add(ref1R2);
            block.Entities.Add(ref1L1);
            block.Entities.Add(ref1L2);
            block.Entities.Add(refZig);
        }
        #endregion
    }
}
