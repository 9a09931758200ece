/*
 * Pairs an Eyeshot block reference with a simulation object, so that a placed 3D object can be
 * saved, placed with the mouse and animated. While editing, CurrentPoint, Matrix and the move
 * handlers change the block's Transformation and then call SetTransformationCore, which pushes the
 * translation column and rotation into the paired SimObj. During animation the flow reverses:
 * UpdateCorePos reads the SimObj pose into CurrentTransformationForAnimation, and MoveTo and
 * IsInFrustum use that instead of Transformation. Saving works by reflection: the cached field and
 * property lists for the runtime type are narrowed to whitelisted, non-null members, each value
 * becomes a string, and the name/value pairs go into a SQLite table or the XML store. Placement
 * starts with CreateTempEntity, moves the preview meshes in Insert_MouseMove, and ends with
 * Insert_MouseUp_second and FinishAddNode.
 */
using Logger;
using Jalvatia.Database;
using Jalvatia.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using devDept.Eyeshot;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Translators;
using View = devDept.Eyeshot.Labels.View;
using Simulation.Engine;
using Jalvatia.Model.User;
using Jalvatia.Model.Base;


namespace Jalvatia.Animation
{
    [Serializable()]
    public partial class ObjectReference : BlockReference
    {
        public static double InitialHeight = 0;

        /// <summary>
        /// Whitelist of member types that the save filters accept. Lookup is by exact type through
        /// ContainsKey, so a subclass or another generic such as List&lt;int&gt; is not matched and
        /// that member is dropped from saving.
        /// </summary>
        [Storable(false)]
        protected static Dictionary<Type, bool> StorableType = new Dictionary<Type, bool>()
        {
            { typeof(double), true },
            { typeof(int), true },
            { typeof(char), true },
            { typeof(string), true },
            { typeof(float), true },
            { typeof(long), true },
            { typeof(List<object>), true },
            { typeof(Point3D), true },
            { typeof(uint), true },
            { typeof(bool), true },
            { typeof(DateTime), true },
            { typeof(double[,]), true },
            { typeof(THREE.Vector3), true },
            { typeof(Color), true }
        };

        #region _core
        /// <summary>
        /// Simulation object paired with this block, or null before one is created.
        /// SetTransformationCore writes the block pose into it, and UpdateCorePos reads its pose
        /// back for animation.
        /// </summary>
        [Storable(false)]
        protected SimObj _core = null;

        /// <summary>
        /// Cache for MatchingObjType. It stays null until a simulation type with the same name as
        /// this reference type is found, or until a name is set explicitly.
        /// </summary>
        [Storable(false)]
        protected string _matchingObjType = null;

        #endregion

        /// <summary>
        /// When non-null, MoveTo and IsInFrustum use this instead of Transformation, so the drawn
        /// pose follows the simulation without changing the stored pose. UpdateCorePos sets it.
        /// </summary>
        public Transformation CurrentTransformationForAnimation;

        #region Properties

        /// <summary>
        /// Plain stored value. Nothing in this class reads it while drawing or placing.
        /// </summary>
        [Storable(true)]
        public double Height
        {
            set; get;
        }

        public SimObj Core
        {
            get
            {
                return _core;
            }
            set
            {
                _core = value;
            }
        }

        //Preview 3D Modeling을 생성하는 과정에서 사용되는 중간 과정의 Enitity
        [Storable(false)]
        private List<Entity> _tempEntities = new List<Entity>();

        /// <summary>
        /// Preview meshes made by CreateTempEntity and moved by Insert_MouseMove.
        /// Insert_MouseUp_second and FinishAddNode remove them from the model's temporary list, but
        /// this list itself is not cleared.
        /// </summary>
        public List<Entity> TempEntities
        {
            get
            {
                return _tempEntities;
            }
            set
            {
                _tempEntities = value;
            }
        }

        /// <summary>
        /// Once a core exists, its ID wins over the local _id, so the displayed and saved ID follow
        /// the simulation object. There is no setter, but RemovePropertyInfoList exempts ID from
        /// its writability check.
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        [Category("0. Obj 정보"), DisplayName("0.Obj ID")]
        [Description("Obj의 고유한 ID 입니다.")]
        public uint ID
        {
            get
            {
                if (_core != null)
                    return _core.ID;
                else
                    return _id;
            }
        }

        /// <summary>
        /// Reads the position from the fourth column of the 4x4 transformation. The setter keeps
        /// the current orientation, moves the block, and then syncs the core. For example, setting
        /// (10, 20, 0) leaves rows 0 to 2 of column 3 holding 10, 20 and 0.
        /// </summary>
        [Browsable(true)]
        [Category("0. Obj 정보"), DisplayName("1.Obj 좌표")]
        [Description("Obj의 좌표입니다.")]
        [Storable(false)]
        public virtual Point3D CurrentPoint
        {
            get
            {
                return new Point3D(this.Transformation[0, 3], this.Transformation[1, 3], this.Transformation[2, 3]);
            }
            set
            {
                Translation t = new Translation(value.X, value.Y, value.Z);
                var rotate = Transformation.GetTransformationForNormals(); //만약 T*R로 계산시 translation이 추가되어 계산되므로 RotatMatrix만 추출함.
                // Translation times rotation applies the rotation first and the translation last,
                // so the new point ends up unchanged in the translation column.
                Transformation = t * rotate;

                // Without this call the SimObj would keep the old position until the next move.
                SetTransformationCore();
            }
        }

        /// <summary>
        /// The floor number is stored as the Eyeshot layer name. A name that does not parse as an
        /// unsigned integer, such as "Default", reads as 0. The setter writes the decimal text, so
        /// 3 becomes layer "3".
        /// </summary>
        [Browsable(true)]
        [Category("0. Obj 정보"), DisplayName("3.레이어(Floor)")]
        [Description("Obj가 속한 층 수입니다.")]
        [Storable(true)]
        public uint Node_Layer
        {
            get { return uint.TryParse(LayerName, out uint layer) ? layer : 0; }
            set { LayerName = value.ToString(); }
        }

        /// <summary>
        /// Mirrors ID: the core's name once a core exists, otherwise the local _name.
        /// </summary>
        [Browsable(true)]
        [Storable(false)]
        [Category("0. Obj 정보"), DisplayName("4.Obj 이름")]
        [Description("Obj의 이름입니다.")]
        public string Name
        {
            get
            {
                if (_core != null)
                    return _core.Name;
                else
                    return _name;
            }
        }

        /// <summary>
        /// Getter: resolves lazily by comparing the name RefTypeDefine gives this type with each
        /// registered SimObj type name. If nothing matches, it returns null and searches again on
        /// every read. Setter: changing the name while a core exists removes the old Part or
        /// SimNode from ModelManager and builds a replacement from the new type. Setting the same
        /// value does nothing.
        /// </summary>
        [Browsable(true)]
        [Category("Simulation Object 정보")]
        [Description("해당 3D Model을 사용할 Simulation Class 이름 선택")]
        [DisplayName("Matched simulation object class name")]
        [Storable(false)]
        [Editor(typeof(SimNodeMatchingEditor), typeof(UITypeEditor))]
        public string MatchingObjType
        {
            get
            {
                if (_matchingObjType == null)
                {
                    string objname = RefTypeDefine.GetObjName(this.GetType());
                    var simObjTypeList = TypeDefine.SimObjTypes;

                    for (int i = 0; i < simObjTypeList.Count; i++)
                    {
                        if (simObjTypeList[i].Name.Equals(objname))
                        {
                            _matchingObjType = objname;
                            break;
                        }
                    }
                }

                return _matchingObjType;
            }
            set
            {
                if (_matchingObjType != value)
                {
                    _matchingObjType = value;
                    if (_core != null)
                    {
                        if (_core is Part)
                            ModelManager.Instance.RemovePart(_core as Part);
                        else if (_core is SimNode)
                            ModelManager.Instance.RemoveNode(_core as SimNode);
                        // This uses the field just assigned, so the new core is built from the
                        // newly chosen class.
                        _core = CreateMatchSimObj();
                    }
                }
                    
            }
        }

        Vector3D _stddirection = new Vector3D(0, 1, 0);

        protected Vector3D StdDirection
        {
            get
            {
                return _stddirection;
            }
            set
            {
                _stddirection = value;
            }
        }

        /// <summary>
        /// Exposes the raw 4x4 array for saving. double[,] is whitelisted, and GetStringByObject
        /// writes it row by row. Assigning it on load also updates the core, so a loaded block and
        /// its SimObj start at the same pose.
        /// </summary>
        [Browsable(false)]
        [Storable(true)]
        public double[,] Matrix
        {
            get
            {
                return Transformation.Matrix;
            }
            set
            {
                Transformation.Matrix = value;
                SetTransformationCore();
            }
        }

        /// <summary>
        /// Copies the block pose into the core. The translation column becomes PosVec3 and the
        /// rotation-only part becomes RotateMatrix, the same split UpdateCorePos combines again as
        /// Translation times rotation. It does nothing without a core, and any exception is logged
        /// rather than thrown.
        /// </summary>
        private void SetTransformationCore()
        {
            try
            {
                if (_core != null)
                {
                    _core.PosVec3 = new PVector3(this.Transformation[0, 3], this.Transformation[1, 3], this.Transformation[2, 3]);
                    
                    var invertM = Transformation.GetTransformationForNormals(); //만약 T*R로 계산시 translation이 추가되어 계산되므로 RotatMatrix만 추출함.
                    _core.RotateMatrix = invertM.Matrix;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Builds a 4x4 axis-angle rotation: the upper 3x3 comes from the Rodrigues formula, and
        /// the last row and column stay identity. For example, 90 degrees (pi/2) about (0,0,1)
        /// gives cos 0 and sin 1, so [0,1] is -1 and [1,0] is 1, which turns X onto Y. The axis is
        /// normalized first, so its length does not matter, but a zero-length axis is not guarded.
        /// </summary>
        public double[,] GetRotate(double angleInRadians, PVector3 axis)
        {
            double[,] rotate = new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

            axis.Normalize();

            double cos = Math.Cos(angleInRadians);
            double sin = Math.Sin(angleInRadians);

            rotate[0, 0] = cos + axis.X * axis.X * (1 - cos);
            rotate[0, 1] = axis.X * axis.Y * (1 - cos) - axis.Z * sin;
            rotate[0, 2] = axis.X * axis.Z * (1 - cos) + axis.Y * sin;
            rotate[1, 0] = axis.Y * axis.X * (1 - cos) + axis.Z * sin;
            rotate[1, 1] = cos + axis.Y * axis.Y * (1 - cos);
            rotate[1, 2] = axis.Y * axis.Z * (1 - cos) - axis.X * sin;
            rotate[2, 0] = axis.Z * axis.X * (1 - cos) - axis.Y * sin;
            rotate[2, 1] = axis.Y * axis.Z * (1 - cos) + axis.X * sin;
            rotate[2, 2] = cos + axis.Z * axis.Z * (1 - cos);

            return rotate;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Narrows a member list in place, and the same list is returned. A field is kept only if
        /// it is not declared by BlockReference or Entity, its type is whitelisted, its name has
        /// none of the characters . [ ] ! " &lt; &gt;, it can be read as non-null, and it is not
        /// marked Storable(false). Fields with no Storable attribute are kept. After each RemoveAt,
        /// i is decreased so the element that moved into slot i is still checked.
        /// </summary>
        protected static List<FieldInfo> RemoveFieldInfos(List<FieldInfo> fieldInfos, object obj)
        {
            for (int i = 0; i < fieldInfos.Count; i++)
            {
                var t = fieldInfos[i];

                // The character test drops names that would not work as SQL column names, such as
                // compiler-generated backing fields like <Height>k__BackingField.
                if (t.DeclaringType.Equals(typeof(BlockReference)) || t.DeclaringType.Equals(typeof(Entity)) ||
                    !StorableType.ContainsKey(t.FieldType) || t.Name.Contains('.') || t.Name.Contains('[') ||
                    t.Name.Contains(']') || t.Name.Contains('!') || t.Name.Contains('"') || t.Name.Contains('<') || t.Name.Contains('>'))
                {
                    fieldInfos.RemoveAt(i);
                    i--;
                    continue;
                }

                try
                {
                    if (t.GetValue(obj) == null)
                    {
                        fieldInfos.RemoveAt(i);
                        i--;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    fieldInfos.RemoveAt(i);
                    i--;
                    continue;
                }

                foreach (var attr in t.CustomAttributes)
                {
                    if (attr.AttributeType.Equals(typeof(StorableAttribute)))
                    {
                        if (!((StorableAttribute)t.GetCustomAttribute(typeof(StorableAttribute))).Storable)
                        {
                            fieldInfos.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
            return fieldInfos;
        }

        /// <summary>
        /// Property version of RemoveFieldInfos with stricter rules. The property must be writable,
        /// non-null and carry Storable(true). A property with no Storable attribute at all is
        /// removed. ID and Name are exempt from every check, so they are kept even though they have
        /// no setter.
        /// </summary>
        protected static List<PropertyInfo> RemovePropertyInfoList(List<PropertyInfo> propertyInfos, object obj)
        {
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                var t = propertyInfos[i];

                if (t.Name != "ID" && t.Name != "Name" &&
                    (t.DeclaringType.Equals(typeof(BlockReference)) || t.DeclaringType.Equals(typeof(Entity)) ||
                    !t.CanWrite ||
                    !StorableType.ContainsKey(t.PropertyType) || t.Name.Contains('.') || t.Name.Contains('[') ||
                    t.Name.Contains(']') || t.Name.Contains('!') || t.Name.Contains('"') || t.Name.Contains('<') || t.Name.Contains('>')))
                {
                    propertyInfos.RemoveAt(i);
                    i--;
                    continue;
                }

                // ID and Name skip the null and attribute checks, so they stay in the list even
                // when they are null.
                if (t.Name == "ID" || t.Name == "Name")
                    continue;

                try
                {
                    if (t.GetValue(obj) == null)
                    {
                        propertyInfos.RemoveAt(i);
                        i--;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    propertyInfos.RemoveAt(i);
                    i--;
                    continue;
                }
                
                bool isExistStorableAttributes = false;
                foreach (var attr in t.CustomAttributes)
                {
                    if (attr.AttributeType.Equals(typeof(StorableAttribute)))
                    {
                        isExistStorableAttributes = true;
                        if (!((StorableAttribute)t.GetCustomAttribute(typeof(StorableAttribute))).Storable)
                        {
                            propertyInfos.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // Properties need an explicit Storable attribute, while fields without one are
                // kept. Undecorated properties are therefore not saved.
                if (!isExistStorableAttributes)
                {
                    propertyInfos.RemoveAt(i);
                    i--;
                }
            }
            
            return propertyInfos;
        }

        /// <summary>
        /// Turns each field into a (name, text) pair in list order. An exception stops the loop and
        /// returns the pairs collected so far.
        /// </summary>
        protected static List<Tuple<string,string>> GetParameterNames(List<FieldInfo> fieldInfos, object obj)
        {
            List<Tuple<string, string>> values = new List<Tuple<string, string>>();
            try
            {
                for (int i = 0; i < fieldInfos.Count; i++)
                {
                    var t = fieldInfos[i];
                    var saveData = GetSaveData(t, obj);
                    values.Add(new Tuple<string, string>(t.Name, saveData));
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return values;
        }

        /// <summary>
        /// Arrays, List&lt;object&gt; and string all implement IEnumerable. This is why
        /// GetStringByObject tests string and double[,] before falling back to this check.
        /// </summary>
        private static bool IsIEnumerable(Type t)
        {
            try
            {
                foreach (var instacne in t.GetInterfaces())
                {
                    if (instacne.Equals(typeof(IEnumerable)))
                        return true;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
            
            return false;
        }

        /// <summary>
        /// Reads the field or property value and formats it. A null value makes GetStringByObject
        /// throw on GetType, so any failure is logged here and the result is an empty string.
        /// </summary>
        protected static string GetSaveData(MemberInfo memberInfo, object obj)
        {
            string result = string.Empty;

            try
            {
                object value;
                if (memberInfo is FieldInfo f)
                {
                    value = f.GetValue(obj);
                }
                else
                    value = ((PropertyInfo)memberInfo).GetValue(obj);

                result = GetStringByObject(value, memberInfo);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return result;
        }

        /// <summary>
        /// Value-to-text conversion used for saving. Formats: Vector3 becomes "x,y,z" with
        /// invariant culture, and Color becomes its Name. A double[,] has columns joined by commas
        /// and rows by semicolons, so {{1,2},{3,4}} becomes "1,2;3,4". Other enumerables have their
        /// elements joined by semicolons. Scalars go through Convert.ChangeType to the declared
        /// member type and then ToString, and a Vector3D is written in Point3D form.
        /// </summary>
        protected static string GetStringByObject(object os, MemberInfo memberInfo)
        {
            Type t = os.GetType();
            
            try
            {
                if (t.Equals(typeof(string)))
                    return os.ToString();
                else if (os is THREE.Vector3 v3)
                    return FormattableString.Invariant($"{v3.X},{v3.Y},{v3.Z}");
                else if (os is Color color)
                    return color.Name;
                else if (t.Equals(typeof(double[,])))
                {
                    var each = os as double[,];
                    string values = string.Empty;
                    for (int i = 0; i < each.GetLength(0); i++)
                    {
                        if (i != 0)
                        {
                            values += ";";
                        }
                        for (int j = 0; j < each.GetLength(1); j++)
                        {
                            if (j == 0)
                                values += each[i, j].ToString();
                            else
                                values = values + "," + each[i, j].ToString();
                        }
                    }
                    return values;
                }
                else if (IsIEnumerable(t))
                {
                    var vec = os as IEnumerable;
                    string value = string.Empty;
                    foreach (var each in vec)
                    {
                        // Each element is passed with its Type as the MemberInfo. That matches
                        // neither FieldInfo nor PropertyInfo, so scalar elements end in the
                        // Vector3D check or plain ToString. For example, a List<object> {1, "a"}
                        // becomes "1;a".
                        value = value + GetStringByObject(each, each.GetType()) + ";";
                    }
                    // Removes the trailing separator. An empty collection stays "".
                    if (value.Length > 0)
                        value = value.Remove(value.Length - 1, 1);
                    
                    return value;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            // Reached by every type that none of the special cases returned, and also when a
            // special case threw and the error was logged.
            if (memberInfo is FieldInfo f) 
            {
                if (os.GetType() == typeof(Vector3D))
                {
                    var v = (Vector3D)os;

                    Point3D p = new Point3D(v.X, v.Y, v.Z);

                    return p.ToString();
                }
                return Convert.ChangeType(os, f.FieldType).ToString();
            }                
            else if (memberInfo is PropertyInfo p)
            {
                if (os.GetType() == typeof(Vector3D))
                {
                    var v = (Vector3D)os;

                    Point3D q = new Point3D(v.X, v.Y, v.Z);

                    return q.ToString();
                }
                return Convert.ChangeType(os, p.PropertyType).ToString();
            }
            else if (os.GetType() == typeof(Vector3D))
            {
                var v = (Vector3D)os;

                Point3D q = new Point3D(v.X, v.Y, v.Z);

                return q.ToString();
            }
            else               
                return os.ToString();
        }

        /// <summary>
        /// Builds a SQLite CREATE TABLE with one NVARCHAR column per pair name, in list order. For
        /// example, the pairs Height and ID on type Foo give "CREATE TABLE Foo (Height NVARCHAR, ID
        /// NVARCHAR)". Only Item1 is used; values are inserted separately.
        /// </summary>
        protected string GetTableQuery(string nodeName, List<Tuple<string, string>> values)
        {
            string query = "CREATE TABLE ";

            query += nodeName;
            query += " (";
            for (int i = 0; i < values.Count; i++)
            {
                string memberName = values[i].Item1;
                if (i == values.Count - 1)
                {
                    query += memberName + " NVARCHAR)";
                }
                else
                    query += memberName + " NVARCHAR, ";
            }

            return query;
        }

        /// <summary>
        /// Takes the cached field list for the type and drops entries whose type is not whitelisted
        /// or whose value is null or unreadable. It does not look at Storable attributes. The
        /// remaining fields are then formatted.
        /// </summary>
        protected static List<Tuple<string,string>> GetParameterNamesByFieldInfo(Type t, object obj)
        {
            var fieldInfos = RefTypeDefine.NodeReferenceTypeFieldInfos[t];
            
            RemoveObjectValueNullFieldInfos(ref fieldInfos, obj);

            return GetParameterNames(fieldInfos, obj);
        }

        /// <summary>
        /// Filters in place, with the same index step-back after RemoveAt as RemoveFieldInfos. A
        /// GetValue that throws is treated like a null value, and the entry is dropped.
        /// </summary>
        public static void RemoveObjectValueNullFieldInfos(ref List<FieldInfo> fieldInfos, object obj)
        {
            for (int i = 0; i < fieldInfos.Count; i++)
            {
                var t = fieldInfos[i];
                try
                {
                    if (!StorableType.ContainsKey(t.FieldType))
                    {
                        fieldInfos.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (t.GetValue(obj) == null)
                    {
                        fieldInfos.RemoveAt(i);
                        i--;
                    }
                }
                catch (Exception e)
                {
                    fieldInfos.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Property counterpart of GetParameterNamesByFieldInfo. Properties are filtered only by
        /// whitelisted type and non-null value; writability and Storable attributes are not checked
        /// on this path.
        /// </summary>
        protected static List<Tuple<string,string>> GetParameterNamesByPropertyInfo(Type t, object obj)
        {
            var propertyInfos = new List<PropertyInfo>();

            propertyInfos = RefTypeDefine.NodeReferenceTypePropertyInfos[t];

            RemoveObjectValueNullPropertyInfos(ref propertyInfos, obj);
            
            return GetParameterNames(propertyInfos, obj);
        }

        /// <summary>
        /// A getter that throws removes the property instead of stopping the save.
        /// </summary>
        public static void RemoveObjectValueNullPropertyInfos(ref List<PropertyInfo> propertyInfos, object obj)
        {
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                var t = propertyInfos[i];
                try
                {
                    if (!StorableType.ContainsKey(t.PropertyType))
                    {
                        propertyInfos.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (t.GetValue(obj) == null)
                    {
                        propertyInfos.RemoveAt(i);
                        i--;
                    }
                }
                catch (Exception e)
                {
                    propertyInfos.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Collects the pairs for any object: fields first, then properties. If the property step
        /// throws, the field pairs already collected are returned.
        /// </summary>
        public static List<Tuple<string, string>> GetSaveDatas(object obj)
        {
            var type = obj.GetType();
            List<Tuple<string, string>> values = new List<Tuple<string, string>>();
            try
            {
                values = GetParameterNamesByFieldInfo(type, obj);

                var propertyInfos = GetParameterNamesByPropertyInfo(type, obj);

                values.AddRange(propertyInfos);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return values;
        }

        /// <summary>
        /// Property overload of GetParameterNames with the same partial-result behavior when an
        /// exception occurs.
        /// </summary>
        protected static List<Tuple<string, string>> GetParameterNames(List<PropertyInfo> propertyInfos, object obj)
        {
            List<Tuple<string, string>> values = new List<Tuple<string, string>>();

            try
            {
                for (int i = 0; i < propertyInfos.Count; i++)
                {
                    PropertyInfo t = propertyInfos[i];
                    string saveData = GetSaveData(t, obj);
                    values.Add(new Tuple<string, string>(t.Name, saveData));
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return values;
        }

        #endregion

        #region Database

        /// <summary>
        /// Saves one row into a table named after the runtime type. The table is created from this
        /// instance's pairs only if it does not exist yet. Values are then inserted by position, so
        /// their order must match the columns, which comes from the fields-then-properties order.
        /// It returns false only when creating the missing table fails; other exceptions are logged
        /// and it still returns true.
        /// </summary>
        public virtual bool SaveDB()
        {
            try
            {
                var type = this.GetType();
                var nodeName = type.Name;

                var values = GetParameterNamesByFieldInfo(type, this);
                var propertyInfos = GetParameterNamesByPropertyInfo(type, this);
                values.AddRange(propertyInfos);

                bool isExistDataTable = SQLiteDB.Instance.IsExistDataTable(nodeName);
                bool queryResult = true;

                if (!isExistDataTable)
                {
                    var query = GetTableQuery(nodeName, values);
                    queryResult = SQLiteDB.Instance.RunSQLQuery(query);
                }

                if (queryResult)
                {
                    List<object> saveValues = new List<object>();
                    for (int i = 0; i < values.Count; i++)
                    {
                        saveValues.Add(values[i].Item2);
                    }

                    // Only Item2 is passed. Column names come solely from the table definition.
                    SQLiteDB.Instance.Insert(nodeName, saveValues);
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return true;
        }

        /// <summary>
        /// Runs the same collect, create-if-missing and insert steps as SaveDB against the same
        /// type-named table.
        /// </summary>
        public virtual bool SaveDB4SnapShot()
        {
            try
            {
                var type = this.GetType();
                var nodeName = type.Name;

                var values = GetParameterNamesByFieldInfo(type, this);
                var propertyInfos = GetParameterNamesByPropertyInfo(type, this);
                values.AddRange(propertyInfos);

                bool isExistDataTable = SQLiteDB.Instance.IsExistDataTable(nodeName);
                bool queryResult = true;

                if (!isExistDataTable)
                {
                    var query = GetTableQuery(nodeName, values);
                    queryResult = SQLiteDB.Instance.RunSQLQuery(query);
                }

                if (queryResult)
                {
                    List<object> saveValues = new List<object>();
                    for (int i = 0; i < values.Count; i++)
                    {
                        saveValues.Add(values[i].Item2);
                    }

                    SQLiteDB.Instance.Insert(nodeName, saveValues);
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return true;
        }

        /// <summary>
        /// Passes the same fields-then-properties pairs to the XML store under the define element,
        /// keyed by type name. Errors are logged and the result is true in every case.
        /// </summary>
        public virtual bool SaveXmlDB()
        {
            try
            {
                var type = this.GetType();
                var nodeName = type.Name;

                var values = GetParameterNamesByFieldInfo(type, this);
                var propertyInfos = GetParameterNamesByPropertyInfo(type, this);
                values.AddRange(propertyInfos);

                XmlDB.SaveInstance.InsertData(XML_ELEMENT.DefineElement, nodeName, values);

            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return true;
        }

        # endregion

        public virtual void SaveAccDB()
        {

        }

        /// <summary>
        /// Nodeobject의 정보를 이용하여 Simulation Object를 생성/리턴함.
        /// </summary>
        public virtual SimObj CreateMatchSimObj()
        {
            // Steps: map the cached field and property lists by name, resolve the simulation class
            // from MatchingObjType, and construct it with the first public parameterless
            // constructor. Then copy each same-named, non-null field value that
            // IsSameTypeNConverting accepts, after its possible conversion, and finally run
            // InitializeAfterLoad. Duplicate names, or a constructed object that is not a SimNode,
            // raise an exception that is logged, and the result is null.
            try
            {
                var type = this.GetType();
                // Reading the property here also fills the lazy _matchingObjType cache.
                string matchObjName = this.MatchingObjType;
                var nodeValues = RefTypeDefine.NodeReferenceTypeFieldInfos[type];
                Dictionary<string, FieldInfo> nodeFieldValues = new Dictionary<string, FieldInfo>();

                foreach (var each in nodeValues)
                {
                    nodeFieldValues.Add(each.Name, each);
                }

                List<PropertyInfo> nodePropertyInfos = new List<PropertyInfo>();
                nodePropertyInfos = RefTypeDefine.NodeReferenceTypePropertyInfos[type];
                Dictionary<string, PropertyInfo> nodePropertyValues = new Dictionary<string, PropertyInfo>();

                foreach (var each in nodePropertyInfos)
                {
                    nodePropertyValues.Add(each.Name, each);
                }

                //matching object name
                var matchingType = GetSimulationType(MatchingObjType);

                // A class name with no registered SimObj type gives no core.
                if (matchingType == null)
                    return null;

                //interprete Simobj to simulation class by constructor's parameter
                var constructors = matchingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public);

                SimNode core = null;

                foreach (var constructor in constructors)
                {
                    var param = constructor.GetParameters();
                    if (param.Length == 0)
                    {
                        // The result goes through dynamic into a SimNode variable, so a type that
                        // is not a SimNode fails at this conversion and ends in the outer catch.
                        dynamic n = constructor.Invoke(new object[] { });

                        core = n;
                        break;
                    }
                }
                if (core == null)
                    return null;

                var feilds = new List<FieldInfo>();
                SimObj.GetFieldInfo(core.GetType(), ref feilds);

                foreach (var each in feilds)
                {
                    if (nodeFieldValues.ContainsKey(each.Name))
                    {
                        try
                        {
                            var value = nodeFieldValues[each.Name].GetValue(this);
                            if (value == null)
                                continue;
                            // The value is passed by ref, so the converted form is what gets
                            // assigned. A value that cannot be converted is skipped, not treated
                            // as an error.
                            if (UtillFunction.IsSameTypeNConverting(ref value, each.FieldType))
                            {
                                each.SetValue(core, value);
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                }

                // InitializeAfterLoad runs only after all fields are copied, so it sees the copied
                // values.
                if (core != null)
                    core.InitializeAfterLoad();

                return core;
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return null;
        }

        /// <summary>
        /// Same construction and field copy as the parameterless overload, but the class name comes
        /// from the argument. MatchingObjType and its cache are not read or changed.
        /// </summary>
        public virtual SimObj CreateMatchSimObj(string matchingObjType)
        {
            try
            {
                var type = this.GetType();
                var nodeValues = RefTypeDefine.NodeReferenceTypeFieldInfos[type];

                Dictionary<string, FieldInfo> nodeFieldValues = new Dictionary<string, FieldInfo>();

                foreach (var each in nodeValues)
                {
                    nodeFieldValues.Add(each.Name, each);
                }

                List<PropertyInfo> nodePropertyInfos = new List<PropertyInfo>();
                nodePropertyInfos = RefTypeDefine.NodeReferenceTypePropertyInfos[type];
                Dictionary<string, PropertyInfo> nodePropertyValues = new Dictionary<string, PropertyInfo>();

                foreach (var each in nodePropertyInfos)
                {
                    nodePropertyValues.Add(each.Name, each);
                }

                //matching object name
                var matchingType = GetSimulationType(matchingObjType);
                if (matchingType == null)
                    return null;

                //interprete Simobj to simulation class by constructor's parameter
                var constructors = matchingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public);

                SimNode core = null;

                foreach (var constructor in constructors)
                {
                    var param = constructor.GetParameters();

                    if (param.Length == 0)
                    {
                        dynamic n = constructor.Invoke(new object[] { });

                        core = n;
                        break;
                    }
                }

                if (core == null)
                    return null;

                var feilds = new List<FieldInfo>();
                SimObj.GetFieldInfo(core.GetType(), ref feilds);

                foreach (var each in feilds)
                {
                    if (nodeFieldValues.ContainsKey(each.Name))
                    {
                        try
                        {
                            var value = nodeFieldValues[each.Name].GetValue(this);
                            if (value == null)
                                continue;
                            if (UtillFunction.IsSameTypeNConverting(ref value, each.FieldType))
                            {
                                each.SetValue(core, value);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                if (core != null)
                    core.InitializeAfterLoad();

                return core;
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return null;
        }

        /// <summary>
        /// Linear search through the registered SimObj types that returns the first whose Name
        /// equals the argument, compared ordinal and case-sensitive. A null or unknown name gives
        /// null.
        /// </summary>
        public static Type GetSimulationType(string simulationClassName)
        {
            try
            {
                foreach (var each in TypeDefine.SimObjTypes)
                {
                    if (each.Name.Equals(simulationClassName))
                        return each;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
            return null;
        }

        public ObjectReference(string blockName) : base(blockName)
        {
        }

        /// <summary>
        /// The id and name arguments are not stored here, so ID and Name show the _id and _name
        /// fields until a core is attached.
        /// </summary>
        public ObjectReference(string blockName, uint id, string name) : base(blockName)
        {

        }

        public ObjectReference(string blockName, string name) : base(blockName)
        {

        }

        public ObjectReference(string blockName, uint id) : base(blockName)
        {

        }

        private void GetMatchedSimObj()
        {

        }

        #region Add node - PutOnGround

        /// <summary>
        /// Builds the placement preview. It first tries a mesh generated from this block's
        /// definition. If that gives null, it uses a 600-size triangle for RefVehicle2D or a red
        /// sphere of radius 200 for other types. The preview is added to _tempEntities so the mouse
        /// handlers and FinishAddNode can find it. If an exception occurs, it is logged and the
        /// returned value may be null and was not recorded.
        /// </summary>
        public virtual Entity CreateTempEntity(devDept.Eyeshot.Environment model)
        {
            Entity tempEntity = null;
            try
            {
                tempEntity = UtilityBR.GenerateObjectMesh(this, model.Blocks);
                if (tempEntity == null)
                {
                    if(this is RefVehicle2D)
                        tempEntity = UtilityBR.CreateTriangleMesh(600);
                    else
                    {
                        tempEntity = Mesh.CreateSphere(200, 10, 10);
                        // byEntity makes the sphere use its own red color instead of a layer
                        // color.
                        tempEntity.ColorMethod = colorMethodType.byEntity;
                        tempEntity.Color = Color.Red;
                    }
                }
                _tempEntities.Add(tempEntity);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return tempEntity;
        }

        public virtual void Insert_MouseDown(JalvatiaBaseModel model, Point3D moveTo)
        {

        }

        /// <summary>
        /// Moves every preview mesh by moveTo minus moveFrom and redraws. For example, going from
        /// (0,0,0) to (5,-2,0) shifts each preview by (5,-2,0). The block itself does not move
        /// until placement is committed.
        /// </summary>
        public virtual void Insert_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            var delta = Point3D.Subtract(moveTo, moveFrom);
            // The foreach casts each element to Mesh.
            foreach (Mesh each in TempEntities)
            {
                TranslateTempEntity(each, delta);
            }
            model.Invalidate();
        }

        public virtual void Move_MouseDown(JalvatiaBaseModel model, Point3D moveTo)
        {
        }

        /// <summary>
        /// Moves the placed block by the cursor delta, syncs the core, then regenerates and redraws
        /// the entities.
        /// </summary>
        public virtual void Move_MouseUp(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                var delta = Point3D.Subtract(moveTo, moveFrom);
                Translate(delta.X, delta.Y, delta.Z);

                SetTransformationCore();

                model.Entities.Regen();
                model.Invalidate();
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
           
        }

        /// <summary>
        /// Same steps as Move_MouseUp, run on each move event, so the block and its SimObj follow
        /// the cursor step by step.
        /// </summary>
        public virtual void Move_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                var delta = Point3D.Subtract(moveTo, moveFrom);
                Translate(delta.X, delta.Y, delta.Z);

                SetTransformationCore();

                model.Entities.Regen();
                model.Invalidate();
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Commits placement. It creates a core if none exists before setting CurrentPoint, so the
        /// setter's sync reaches the new core. The point is put at the cursor X/Y with Z forced to
        /// 0, and the layer is set to the selected floor. It then takes this object's previews off
        /// the model's temporary list and returns this object in returnValues. It returns false if
        /// any step throws.
        /// </summary>
        public virtual bool Insert_MouseUp_second(JalvatiaBaseModel model, Point3D moveTo, uint idx, out List<ObjectReference> returnValues)
        {
            returnValues = new List<ObjectReference>();

            try
            {
                if (Core == null)
                    Core = CreateMatchSimObj();

                CurrentPoint = new Point3D(moveTo.X, moveTo.Y, 0);

                LayerName = model.SelectedFloorID.ToString();

                foreach (var each in TempEntities)
                {
                    model.TempEntities.Remove(each);
                }

                returnValues.Add(this);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
                return false;
            }

            return true;
        }

        public virtual void DrawOverlay(JalvatiaBaseModel model, devDept.Eyeshot.Environment.DrawSceneParams myParams)
        {
        }

        /// <summary>
        /// Moves the entity and adds the offset to the total kept in EntityData as a Vector3D. For
        /// example, moves of (1,0,0) and then (0,2,0) leave (1,2,0). If EntityData is missing or
        /// holds another type, it is replaced by this delta.
        /// </summary>
        protected void TranslateTempEntity(Entity tempEntity, Vector3D delta)
        {
            tempEntity.Translate(delta);

            if (tempEntity.EntityData == null || tempEntity.EntityData.GetType() != typeof(Vector3D))
            {
                tempEntity.EntityData = delta;
                return;
            }
            tempEntity.EntityData = (Vector3D)tempEntity.EntityData + delta;
        }

        /// <summary>
        /// Removes this object's previews and then clears the model's whole temporary list, so
        /// previews of other objects are dropped too. TempEntities here keeps its items.
        /// </summary>
        public void FinishAddNode(JalvatiaBaseModel model)
        {
            for (var i = 0; i < TempEntities.Count; i++)
            {
                model.TempEntities.Remove(TempEntities[i]);
            }

            model.TempEntities.Clear();
        }

        #endregion

        #region Animation

        /// <summary>
        /// Draws with the simulation-driven pose while one is set. Otherwise it uses the stored
        /// Transformation.
        /// </summary>
        public override void MoveTo(DrawParams data)
        {
            if (CurrentTransformationForAnimation != null)
            {
                data.RenderContext.MultMatrixModelView(CurrentTransformationForAnimation);
            }
            else
                data.RenderContext.MultMatrixModelView(Transformation);
        }

        public void UpdateSimulationPosition()
        {
        }

        /// <summary>
        /// Moves the bounding-sphere center by the animation pose before the frustum test, so
        /// culling matches where MoveTo draws the block.
        /// </summary>
        public override bool IsInFrustum(FrustumParams data, Point3D center, double radius)
        {
            if (CurrentTransformationForAnimation != null)
            {
                return base.IsInFrustum(data, CurrentTransformationForAnimation * center, radius);
            }
            else
                return base.IsInFrustum(data, center, radius);
        }

        /// <summary>
        /// Runs only while ModelManager has an animation node that is in use. After the base
        /// animation step, the pose is refreshed from the core.
        /// </summary>
        protected override void Animate(int frameNumber)
        {
            if (ModelManager.Instance.AnimationNode != null && ModelManager.Instance.AnimationNode.IsUse)
            {
                base.Animate(frameNumber);

                UpdateCorePos();
            }
        }

        /// <summary>
        /// Rebuilds the core pose as Translation(PosVec3) times RotateMatrix. It stores the result
        /// only when it differs from the stored Transformation and the engine is running. For
        /// example, a core at (100,0,0) with an identity rotation and a block at the origin sets an
        /// animation pose that draws the block at x = 100.
        /// </summary>
        public virtual void UpdateCorePos()
        {
            if (_core != null && ModelManager.Instance.IsNodeWithAnimation(_core))
            {
                var sPosx = _core.PosVec3;
                var tr = new Transformation(_core.RotateMatrix);
                Transformation temp = new Translation(sPosx.X, sPosx.Y, sPosx.Z) * tr;
                if (!EqualTransformation(temp, Transformation) && SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING)
                {
                    CurrentTransformationForAnimation = temp;
                }
            }
        }

        /// <summary>
        /// Element-wise comparison of the 4x4 matrices with a tolerance of 1e-7. A difference of
        /// 1e-8 counts as equal, and 1e-6 does not. A null argument or an exception gives false.
        /// </summary>
        protected bool EqualTransformation(Transformation t1, Transformation t2)
        {
            try
            {
                if (t1 == null || t2 == null)
                    return false;

                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (Math.Abs(t1[i, j]- t2[i, j]) > 0.0000001)
                            return false;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
                return false;
            }

            return true;
        }

        #endregion
    }
}
