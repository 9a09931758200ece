using System.Collections.Generic;
using Jalvatia.Animation;

namespace Jalvatia.Designer
{
    public static class MathExtension
    {
        public const double PI = System.Math.PI;

        // Math.Clamp, which .NET Framework 4.8 does not have
        extension(System.Math)
        {
            public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
            public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;
        }
    }

    /// <summary>Dictionary.GetValueOrDefault, which .NET Framework 4.8 does not have.</summary>
    internal static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }
    }

    /// <summary>
    /// FloorPlan members the designer's files read: its height (FloorPlan shows FloorBottom as "Floor Height")
    /// and the ID of its row in the designer's node tree.
    /// </summary>
    public static class FloorPlanExtension
    {
        internal static Dictionary<FloorPlan, int> TreeIDs = new Dictionary<FloorPlan, int>();

        extension(FloorPlan floor)
        {
            public int FloorHeight => floor.FloorBottom;
            public int TreeID => TreeIDs.TryGetValue(floor, out int id) ? id : -1;
        }
    }
}
