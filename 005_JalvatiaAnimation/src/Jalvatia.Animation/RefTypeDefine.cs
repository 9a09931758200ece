/*
 * Maps Ref types to the names of their simulation objects and builds, for each type, the lists of
 * fields and properties saved to the model file. Each list walks from the given type up through
 * its base types while they derive from ObjectReference. It keeps only members declared at each
 * level, so a derived member hides a base member of the same name.
 */
using Jalvatia.Database;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Animation
{
    /// <summary>
    /// Ref* 타입 정보: 시뮬레이션 객체 이름과 모델 파일에 저장할 멤버
    /// </summary>
    public static class RefTypeDefine
    {
        /// <summary>
        /// 저장 대상 필드 (타입부터 ObjectReference 까지, Storable(false) 제외)
        /// </summary>
        public static readonly MemberInfosByType<FieldInfo> NodeReferenceTypeFieldInfos = new MemberInfosByType<FieldInfo>(type =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Cast<MemberInfo>());

        /// <summary>
        /// 저장 대상 속성 (Storable(true) 인 속성)
        /// </summary>
        public static readonly MemberInfosByType<PropertyInfo> NodeReferenceTypePropertyInfos = new MemberInfosByType<PropertyInfo>(type =>
            type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => IsStorable(p) == true));

        /// <summary>
        /// Ref 타입의 시뮬레이션 객체 이름 (RefAgvRailLine → AgvRailLine)
        /// </summary>
        public static string GetObjName(Type refType)
        {
            string name = refType.Name;

            // For example, RefAgvRailLine gives AgvRailLine, refLink gives Link because case is
            // ignored, and Link stays Link.
            return name.StartsWith("Ref", StringComparison.OrdinalIgnoreCase) ? name.Remove(0, 3) : name;
        }

        /// <summary>
        /// Returns null when neither attribute is present. The indexer counts null as storable, but
        /// the property selector keeps only true.
        /// </summary>
        private static bool? IsStorable(MemberInfo member)
        {
            StorableAttribute storable = member.GetCustomAttribute<StorableAttribute>();
            if (storable != null)
                return storable.Storable;

            // A second attribute type is checked the same way, only when StorableAttribute is
            // absent.
            StorableAttrubute storableAttrubute = member.GetCustomAttribute<StorableAttrubute>();
            if (storableAttrubute != null)
                return storableAttrubute.Storable;

            return null;
        }

        public class MemberInfosByType<T> where T : MemberInfo
        {
            private readonly Func<Type, IEnumerable<MemberInfo>> _getMembers;

            public MemberInfosByType(Func<Type, IEnumerable<MemberInfo>> getMembers)
            {
                _getMembers = getMembers;
            }

            /// <summary>
            /// 부른 쪽이 고칠 수 있는 새 목록 (같은 이름은 파생 타입 것)
            /// </summary>
            public List<T> this[Type type]
            {
                get
                {
                    // Builds a new list on every call and caches nothing, so callers may change
                    // the result.
                    List<T> members = new List<T>();

                    // Stops at the first base type that does not derive from ObjectReference, so
                    // object itself is never scanned.
                    for (Type t = type; t != null && typeof(ObjectReference).IsAssignableFrom(t); t = t.BaseType)
                    {
                        foreach (MemberInfo member in _getMembers(t))
                        {
                            // Checking DeclaringType avoids counting inherited members again.
                            // Auto-property backing fields, whose names contain '<', are skipped.
                            // Because the walk starts at the derived type, its member wins on a
                            // name clash.
                            if (member.DeclaringType == t && !member.Name.Contains('<') && IsStorable(member) != false &&
                                !members.Any(m => m.Name == member.Name))
                                members.Add((T)member);
                        }
                    }

                    return members;
                }
            }
        }
    }
}
