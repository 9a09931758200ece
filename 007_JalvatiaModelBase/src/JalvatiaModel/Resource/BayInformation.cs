/*
 * Describes one bay's vehicle settings (name, counts, vehicle type, bay type, neighbour bays) for
 * display and editing in a property grid. TypeName's drop-down is filled at edit time by
 * reflection: the nested converter loads an assembly by name and reads a static dictionary of
 * vehicle type specs chosen by the bay's VehicleType. NeighborBay holds neighbour names and
 * converts between a list and one comma-separated string in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Jalvatia.Model.Base
{
    public class BayInformation
    {
        /// <summary>
        /// The numeric prefixes in the display names make a name-sorted property grid list these
        /// properties in the order 1 to 8.
        /// </summary>
        [DisplayName("1. BayName")]
        public string BayName { get; set; }

        /// <summary>
        /// ReadOnly only stops editing in the property grid; code can still change the value
        /// through the public setter or SetMaxCount.
        /// </summary>
        [ReadOnly(true)]
        [DisplayName("3. MaxCount")]
        public int MaxCount { get; set; }
        /// <summary>
        /// The converter turns this field into a drop-down whose choices depend on the current
        /// VehicleType.
        /// </summary>
        [DisplayName("7. Type Name")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string TypeName { get; set; }

        [DisplayName("2. Default_Cnt")]
        public uint Default_Cnt { get; set; }
        [DisplayName("8. VehicleType")]
        public VEHICLETYPE VehicleType { get; set; }

        [DisplayName("5. BayType")]
        public VEHICLE_BAYTYPE BayType { get; set; }

        [DisplayName("4. BayBalanceCnt")]
        public uint BayBalanceCnt { get; set; }

        /// <summary>
        /// Initialised here so the constructor's AddNeighbors call always has a list to fill.
        /// </summary>
        [DisplayName("6. NeighborBay")]
        [TypeConverter(typeof(ListConverter))]
        public NeighborList<string> NeighborBay { get; set; } = new NeighborList<string>();

        /// <summary>
        /// neighborBay is a comma-separated name list; null or empty leaves NeighborBay empty.
        /// </summary>
        public BayInformation(string bayName, int maxCount, string typeName, uint defaultCnt, VEHICLETYPE vehicleType, uint bayBalanceCnt, VEHICLE_BAYTYPE bayType = default, String neighborBay = null)
        {
            BayName = bayName;
            MaxCount = maxCount;
            TypeName = typeName;
            Default_Cnt = defaultCnt;
            VehicleType = vehicleType;
            BayBalanceCnt = bayBalanceCnt;
            BayType = bayType;
            NeighborBay.AddNeighbors(neighborBay);
        }

        /// <summary>
        /// Leaves strings null and numbers zero; NeighborBay still starts as an empty list.
        /// </summary>
        public BayInformation()
        {
        }
        public void SetMaxCount(int maxcnt)
        {
            MaxCount = maxcnt;
        }

        private class FormatStringConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
            {
                return true;
            }

            /// <summary>
            /// Exclusive standard values mean the grid accepts only names from the list, not free
            /// text.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
            {
                return true;
            }

            public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
            {
                //DLL 로드
                var asm = Assembly.LoadWithPartialName("Jalvatia.Animation.User");

                // If the grid is not editing a single BayInformation, the cast gives null and the
                // method returns null.
                var BayInfo = context?.Instance as BayInformation;
                if (BayInfo != null)
                {
                    //AGV인 경우
                    if (BayInfo.VehicleType == VEHICLETYPE.AGV)
                    {
                        string strObjName = "Jalvatia.Animation.User.RefAgv";
                        // Each branch finds a type by full name, reads a public static field as
                        // Dictionary<string, VehicleTypeSpec> and offers its keys as the choices.
                        var refAgv = asm.GetType(strObjName);
                        if (refAgv != null)
                        {
                            FieldInfo? fieldInfo = refAgv.GetField("AGV_TypeList", BindingFlags.Static | BindingFlags.Public);
                            var data = fieldInfo?.GetValue(null) as Dictionary<string, VehicleTypeSpec>;
                            var lst = data!.Keys.ToList();
                            return new StandardValuesCollection(lst);
                        }
                    }
                    else if (BayInfo.VehicleType == VEHICLETYPE.DUALARMAGV)
                    {
                        string strObjName = "Jalvatia.Animation.User.RefDualArmAgv";
                        var refAgv = asm.GetType(strObjName);
                        FieldInfo? fieldInfo = refAgv!.GetField("DualArmAgv_TypeList", BindingFlags.Static | BindingFlags.Public);
                        var data = fieldInfo?.GetValue(null) as Dictionary<string, VehicleTypeSpec>;
                        var lst = data!.Keys.ToList();
                        return new StandardValuesCollection(lst);
                    }
                    else if (BayInfo.VehicleType == VEHICLETYPE.PERSON)
                    {
                        string strObjName = "Jalvatia.Animation.User.RefPerson";
                        var refAgv = asm.GetType(strObjName);
                        FieldInfo? fieldInfo = refAgv!.GetField("Person_TypeList", BindingFlags.Static | BindingFlags.Public);
                        var data = fieldInfo?.GetValue(null) as Dictionary<string, VehicleTypeSpec>;
                        var lst = data!.Keys.ToList();
                        return new StandardValuesCollection(lst);
                    }
                    else //OHT인 경우
                    {
                        // This branch serves every VehicleType not matched above, reading
                        // Oht_TypeList.
                        string strObjName = "Jalvatia.Animation.User.RefOht";
                        var refAgv = asm.GetType(strObjName);
                        FieldInfo? fieldInfo = refAgv!.GetField("Oht_TypeList", BindingFlags.Static | BindingFlags.Public);
                        var data = fieldInfo?.GetValue(null) as Dictionary<string, VehicleTypeSpec>;
                        var lst = data!.Keys.ToList();
                        return new StandardValuesCollection(lst);
                    }
                }
                return null;
            }
        }
    }
    /// <summary>
    /// The list always holds strings; ToString and AddNeighbors use the same comma format.
    /// </summary>
    public class NeighborList<T> : List<String>
    {
        /// <summary>
        /// Joins entries with commas and no trailing comma: ["B1","B2"] gives "B1,B2"; an empty
        /// list gives "".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                if (i == Count - 1)
                {
                    sb.Append(this[i].ToString());
                }
                else
                {
                    sb.Append(this[i].ToString() + ",");
                }

            }

            return sb.ToString();
        }
        /// <summary>
        /// Null or empty input keeps the current entries; any other input replaces them. Empty
        /// pieces are dropped and pieces are not trimmed: "B1,,B2," gives ["B1","B2"], "B1, B2"
        /// gives ["B1"," B2"].
        /// </summary>
        public void AddNeighbors(String str)
        {
            if (string.IsNullOrEmpty(str))
                return;
            Clear();
            var lst = str.Split(',');
            for (int i = 0; i < lst.Length; i++)
            {
                if (!string.IsNullOrEmpty(lst[i]))
                {
                    Add(lst[i]);
                }
            }
        }
    }


}
