/*
 * Base of simulation objects. It holds identity, position, size and quantity, plus an orientation
 * kept as an axis, an angle, a 4x4 rotation matrix and a direction vector, which SetRotate updates
 * together. Its reflection helpers collect a type's fields and properties across the inheritance
 * chain and skip members marked [Storable(false)]. GetSaveDatas turns the public writable
 * properties and the [Storable] fields of simple types into name and text pairs, which SimNode
 * uses for saving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Jalvatia.Geometry;

namespace Simulation.Engine
{
    /// <summary>
    /// 시뮬레이션 객체 (노드, Part)
    /// </summary>
    public class SimObj
    {
        protected uint _id;

        protected string _name;

        protected PVector3 _position;

        /// <summary>
        /// Identity matrix, so an object starts unrotated.
        /// </summary>
        protected double[,] _rotateMatrix = new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

        protected PVector3 _direction = new PVector3(0, 1, 0);

        protected PVector3 _size;

        protected double _angleInRadians;

        /// <summary>
        /// Default axis used when only AngleInRadians is set.
        /// </summary>
        protected PVector3 _rotateAxis = PVector3.UnitZ;

        protected double _quantity = 1;

        public uint ID { get => _id; set => _id = value; }

        public string Name { get => _name; set => _name = value; }

        public PVector3 PosVec3 { get => _position; set => _position = value; }

        /// <summary>
        /// 회전 행렬 (4x4)
        /// </summary>
        public double[,] RotateMatrix { get => _rotateMatrix; set => _rotateMatrix = value; }

        /// <summary>
        /// 객체의 방향 (기본 +Y, SetRotate 하면 회전된 Y축)
        /// </summary>
        public PVector3 Direction { get => _direction; set => _direction = value; }

        public PVector3 Size { get => _size; set => _size = value; }

        /// <summary>
        /// Setting the angle rebuilds the matrix and the direction about the current axis.
        /// </summary>
        public double AngleInRadians { get => _angleInRadians; set => SetRotate(value, _rotateAxis); }

        public PVector3 RotateAxis => _rotateAxis;

        public double Quantity { get => _quantity; set => _quantity = value; }

        /// <summary>
        /// axis 축으로 radians 만큼 회전
        /// </summary>
        public void SetRotate(double radians, PVector3 axis)
        {
            // The matrix uses the unit-length axis, while _rotateAxis keeps the vector as it was
            // passed.
            PVector3 unit = PVector3.Normalize(axis);
            double x = unit.X, y = unit.Y, z = unit.Z;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);

            _angleInRadians = radians;
            _rotateAxis = axis;
            // Rotation about the unit axis by the Rodrigues formula; for example, axis Z and pi/2
            // give the rows (0,-1,0), (1,0,0), (0,0,1).
            _rotateMatrix = new double[,]
            {
                { cos + x * x * (1 - cos), x * y * (1 - cos) - z * sin, x * z * (1 - cos) + y * sin, 0 },
                { y * x * (1 - cos) + z * sin, cos + y * y * (1 - cos), y * z * (1 - cos) - x * sin, 0 },
                { z * x * (1 - cos) - y * sin, z * y * (1 - cos) + x * sin, cos + z * z * (1 - cos), 0 },
                { 0, 0, 0, 1 },
            };
            // Direction is the matrix's second column, the image of +Y; in the example above it
            // becomes (-1,0,0).
            _direction = new PVector3(_rotateMatrix[0, 1], _rotateMatrix[1, 1], _rotateMatrix[2, 1]);
        }

        #region Reflection
        /// <summary>
        /// nodeType의 모든 필드 (static, instance, public, non-public) : 자신의 것 먼저, 그다음 상위 클래스의 것
        /// </summary>
        public static void GetFieldInfo(Type nodeType, ref List<FieldInfo> fieldInfos)
        {
            // Each level uses DeclaredOnly, so no field is listed twice. Walking the base types
            // also reaches the private fields of base classes, which GetFields on the derived type
            // alone does not return. The walk stops before object.
            for (Type t = nodeType; t != null && t != typeof(object); t = t.BaseType)
                fieldInfos.AddRange(t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly));
        }

        /// <summary>
        /// 저장 대상 필드: 상위 클래스의 필드 포함, [Storable(false)] 제외
        /// </summary>
        public static void GetFiledInfos(Type type, ref List<FieldInfo> fieldInfos, SimObj obj)
        {
            // Same walk, but for instance fields only. The first field found under a name is kept,
            // so a derived field hides a base field with the same name.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo info in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsStorable(info) && !fieldInfos.Exists(x => x.Name == info.Name))
                        fieldInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// 저장 대상 속성: 쓰기 가능, [Storable(false)] 제외
        /// </summary>
        public static void GetPropertyInfos(Type type, ref List<PropertyInfo> propertyInfos, SimObj obj)
        {
            // Without DeclaredOnly, this already includes inherited public and protected
            // properties; private properties of base classes are not returned.
            foreach (PropertyInfo info in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Indexers are skipped, since GetValue on them would need an index.
                if (info.CanWrite && info.GetIndexParameters().Length == 0 && IsStorable(info) && !propertyInfos.Exists(x => x.Name == info.Name))
                    propertyInfos.Add(info);
            }
        }

        /// <summary>
        /// 저장할 (이름, 값): 쓰기 가능한 public 속성과 [Storable(true)] 필드 중 숫자, 문자열, 일시, PVector3
        /// </summary>
        protected static List<Tuple<string, string>> GetSaveDatas(SimObj obj)
        {
            // Properties come first and fields after; SaveDB keeps this order for its columns.
            List<Tuple<string, string>> datas = new List<Tuple<string, string>>();

            List<PropertyInfo> propertyInfos = new List<PropertyInfo>();
            GetPropertyInfos(obj.GetType(), ref propertyInfos, obj);
            foreach (PropertyInfo info in propertyInfos)
            {
                // Only properties with a public getter are saved, so a property with a private or
                // protected getter is left out.
                if (info.GetMethod != null && info.GetMethod.IsPublic)
                    AddSaveData(datas, info.Name, info.PropertyType, () => info.GetValue(obj));
            }

            List<FieldInfo> fieldInfos = new List<FieldInfo>();
            GetFiledInfos(obj.GetType(), ref fieldInfos, obj);
            foreach (FieldInfo info in fieldInfos)
            {
                // IsStorable has already removed [Storable(false)] fields, so this check keeps
                // only the fields marked [Storable] or [Storable(true)].
                if (info.GetCustomAttribute<StorableAttribute>() != null)
                    AddSaveData(datas, info.Name, info.FieldType, () => info.GetValue(obj));
            }

            return datas;
        }

        private static void AddSaveData(List<Tuple<string, string>> datas, string name, Type type, Func<object> getValue)
        {
            // Only primitives, string, DateTime, PVector3, enums and List<string> are kept; a
            // member of any other type gets no entry at all.
            if (!type.IsPrimitive && type != typeof(string) && type != typeof(DateTime) && type != typeof(PVector3) && !typeof(Enum).IsAssignableFrom(type) && type != typeof(List<string>))
                return;

            object value;
            // A getter that throws gives an empty value instead of stopping the save.
            try
            {
                value = getValue();
            }
            catch (Exception)
            {
                value = null;
            }

            // Invariant culture keeps '.' as the decimal point. For example, the PVector3 (1.5, 2,
            // 0) becomes "1.5,2,0", and a list holding a and b becomes "a;b".
            string str = value is PVector3 vec ? string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", vec.X, vec.Y, vec.Z)
                : value is List<string> lst ? string.Join(";", lst) : Convert.ToString(value, CultureInfo.InvariantCulture);
            datas.Add(new Tuple<string, string>(name, str ?? string.Empty));
        }

        private static bool IsStorable(MemberInfo info)
        {
            StorableAttribute attr = info.GetCustomAttribute<StorableAttribute>();
            // Members without the attribute count as storable.
            return attr == null || attr.Storable;
        }
        #endregion
    }
}
