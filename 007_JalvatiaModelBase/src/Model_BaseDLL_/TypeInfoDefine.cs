using System;
using System.Collections.Generic;
using System.Reflection;

namespace Jalvatia.Model.Base
{
    /// <summary>The storable fields of each node type, gathered once (SimObj.GetFiledInfos) and kept for saving.</summary>
    public static class TypeInfoDefine
    {
        public static Dictionary<Type, List<FieldInfo>> NodeTypeFieldInfos { get; } = new Dictionary<Type, List<FieldInfo>>();
    }
}
