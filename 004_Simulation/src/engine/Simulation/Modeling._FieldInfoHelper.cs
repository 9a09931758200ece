/*
 * Appends a type's fields, static and instance, public and non-public, to a list the caller
 * supplies.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Jalvatia.Simulation.UI.Modeling
{
    public static class FieldInfoHelper
    {
        public static void GetFieldInfo(Type nodeType ,ref  List<FieldInfo> fieldInfos)
        {
			if (nodeType == null || fieldInfos == null)
            {
                throw new ArgumentNullException("nodeType or fieldInfos is null.");
            }
            var attributes = nodeType.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            // Appends without clearing, so earlier entries remain and calling twice for one type
            // adds duplicates.
            fieldInfos.AddRange(attributes);
        }
    }
}
