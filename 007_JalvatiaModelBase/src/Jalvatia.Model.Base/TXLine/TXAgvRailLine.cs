/*
 * Defines three groups of string constants (report item labels, utilization descriptions and text
 * formulas) and lets callers look any of them up by field name through reflection.
 * ExpandableString shows a list of key/value pairs in a property grid as separate string
 * properties. It does this by acting as its own type descriptor and handing out one nested
 * property descriptor per pair. Edits made in the grid write back into the shared pair list.
 * GetIdxString turns that list back into a comma-separated string.
 */
using Jalvatia.Model.Base;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Maps report item names to their description text. The field name is the lookup key for
    /// GetConstantValue.
    /// </summary>
    public class REPORT
    {
        public const string RetrieveRatio = "Ratio of time spent retrieving";

        public const string State = "Current state";
        public const string Capa = "Maximum claimable count for this object";
        public const string CurStation = "Current location";
        public const string DestStation = "Destination location";
        public const string Parts = "List of parts held";
        public const string WaitParts = "List of parts waiting for vehicle";
        public const string DestCmd = "Nearest command to destination from vehicle position in queue";
        public const string DeliveryCnt = "Number of delivery trips";

        public const string DeliveryRatio = "Ratio of time spent delivering";
        public const string DeliveryTimeAvg = "Average time per delivery trip";

        public const string RetrieveCnt = "Number of retrieve trips";
        public const string RetrieveTimeAvg = "Average time per retrieve trip";

        public const string GoToParkRatio = "Ratio of time spent going to park";
        public const string GoToParkCnt = "Number of go-to-park trips";
        public const string GoToParkTimeAvg = "Average time per go-to-park trip";

        public const string ParkingTimeRatio = "Ratio of time spent parking";
        public const string DepartCmd = "Nearest command to departure from crane position in queue";

        public const string RestTimeAvg = "Average time per going-to-park trip";
        public const string RestRatio = "Ratio of time spent resting";
        public const string RestCnt = "Number of going-to-park trips";

        public const string AllClaimCnt = "Total claim count for this object";
        public const string CurClaimCnt = "Current claim count for this object";
        public const string AvgClaimCnt = "Average claim count for this object";
        public const string AvgStayTime = "Average stay time in this object";
        public const string MaxClaimCnt = "Maximum claim count for this object";
        public const string MinClaimCnt = "Minimum claim count for this object";
        public const string Priority = "Crane dispatching priority";
        public const string AvgClaimWaitTime = "Average wait time to import into this object";
        public const string ClaimSpareCnt = "Remaining count excluding current claims";
        public const string Utilization = "Utilization rate";


        public const string ClaimWaitAllCnt = "Total claims waited to import into this object";
        public const string ClaimWaitCurCnt = "Current claims waiting to import into this object";
        public const string ClaimWaitAvgCnt = "Average claims waited to import into this object";
        public const string ClaimWaitMaxCnt = "Maximum claims waited to import into this object";
        public const string ClaimWaitMinCnt = "Minimum claims waited to import into this object";

        public const string EquipDownCnt = "Number of equipment failures";
        public const string DownTimeRatio = "Ratio of downtime in total time";
        public const string AvgDownTime = "Average downtime for this object";
        public const string DownSumTime = "Total downtime for this object";
        public const string SpeedLimit = "Speed limit for vehicles in this object";
        public const string ImportBufferCapa = "Maximum import capacity for this object";
        public const string ExportBufferCapa = "Maximum export capacity for this object";
        public const string ProcessingCapa = "Maximum processing capacity for this object";
        public const string HistoryPartCnt = "Total number of parts passed through";
        public const string CurPartCnt = "Current number of parts passing through";
        public const string CommingPartCnt = "Number of parts waiting to enter this object";
        public const string StayCnt = "Number of parts stayed in this object";
        public const string ClaimWaitSumTime = "Total wait time to import into this object";
        public const string ClaimWaitCnt = "Total claims waited to import into this object";
        public const string LstAgv = "List of AGVs on this object";


        public const string StaySumTime = "Total stay time in this object";
        /// <summary>
        /// Returns the text of a public const field with the given name. An unknown name returns
        /// null, and any exception is printed to the console and also returns null.
        /// </summary>
        public static string GetConstantValue(string constantName)
        {
            try
            {
                var type = typeof(REPORT); // 상수를 정의한 클래스
                var fieldInfo = type.GetField(constantName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // IsLiteral and not IsInitOnly together select only true const fields, so a static
                // readonly field with a matching name would give null.
                if (fieldInfo != null && fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
                {
                    return (string)fieldInfo.GetRawConstantValue(); // 상수 값 반환
                }

                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[REPORT.GetConstantValue] Error: {ex.Message}");
                return null;
            }
        }
    }



    /// <summary>
    /// Utilization descriptions keyed by object kind. Two keys share the same text.
    /// </summary>
    public class REPORT_UTIL
    {
        public const string AgvRailLine_Utilization = "Ratio of time the line was utilized";
        public const string Conveyor_Utilization = "Ratio of time the line was utilized";
        public const string Eqp_Utilization = "Ratio of time Eqp was processing";
        public const string Stocker_Utilization = "Ratio of total rack utilization time to (total time * rack count)";

        /// <summary>
        /// Same reflection lookup as REPORT.GetConstantValue, applied to this class's constants.
        /// </summary>
        public static string GetConstantValue(string constantName)
        {
            try
            {
                var type = typeof(REPORT_UTIL); // 상수를 정의한 클래스
                var fieldInfo = type.GetField(constantName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                if (fieldInfo != null && fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
                {
                    return (string)fieldInfo.GetRawConstantValue(); // 상수 값 반환
                }

                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[REPORT_UTIL.GetConstantValue] Error: {ex.Message}");
                return null;
            }
        }
    }
    /// <summary>
    /// Formula texts naming the accumulated quantities behind each report ratio or average. They
    /// are only returned as strings and are not evaluated here.
    /// </summary>
    public class REPORT_FORMULA
    {
        public const string GoToParkTimeAvg = "GoToParkAccumTime / GoToParkCnt";
        public const string RetrieveTimeAvg = "RetrieveAccumTime / RetrieveCnt";
        public const string DeliveryTimeAvg = "DeliveryAccumTime / DeliveryCnt";
        public const string GoToParkRatio = "GoToParkAccumTime / SimTime";
        public const string DeliveryRatio = "DeliveryAccumTime / SimTime";
        public const string RetrieveRatio = "RetrieveAccumTime / SimTime";
        public const string ParkingTimeRatio = "RestAccumTime / SimTime";
        public const string RestTimeAvg = "RestAccumTime / DeliveryCnt";
        public const string RestRatio = "RestAccumTime / SimTime";



        public static string GetConstantValue(string constantName)
        {
            try
            {
                var type = typeof(REPORT_FORMULA); // 상수를 정의한 클래스
                var fieldInfo = type.GetField(constantName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                if (fieldInfo != null && fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
                {
                    return (string)fieldInfo.GetRawConstantValue(); // 상수 값 반환
                }

                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[REPORT_FORMULA.GetConstantValue] Error: {ex.Message}");
                return null;
            }
        }
    }


    /// <summary>
    /// Makes its key/value pairs appear as editable string properties. The grid shows ToString as
    /// the collapsed summary.
    /// </summary>
    public class ExpandableString : ICustomTypeDescriptor
    {

        /// <summary>
        /// The list keeps insertion order and allows duplicate keys, unlike the source
        /// dictionaries.
        /// </summary>
        private List<KeyValuePair<string, string>> _values;
        public ExpandableString(Dictionary<string, int> values)
        {
            _values = new List<KeyValuePair<string, string>>();
            foreach (var pair in values)
            {
                // Dots in keys become hyphens, for example "a.b" becomes "a-b". The int value is
                // stored as its text.
                var newKey = pair.Key.Replace('.', '-');  //서브파이의 각 "." 이름을 다시 "-"으로 변환 :: 예) 프레임.컨베어 => 프레임-컨베어 
                var newValue = pair.Value.ToString();
                _values.Add(new KeyValuePair<string, string>(newKey, newValue));
            }
        }

        public ExpandableString(Dictionary<string, uint> values)
        {
            _values = new List<KeyValuePair<string, string>>();
            foreach (var pair in values)
            {
                var newKey = pair.Key.Replace('.', '-');  //서브파이의 각 "." 이름을 다시 "-"으로 변환 :: 예) 프레임.컨베어 => 프레임-컨베어 
                // Each value is a node ID replaced by that node's name from ModelManager's
                // SimNodes. An ID that is not found there fails the lookup.
                var newValue = ModelManager.Instance.SimNodes[pair.Value].Name;
                _values.Add(new KeyValuePair<string, string>(newKey, newValue));
            }
        }
        public ExpandableString(string[] values)
        {
            _values = new List<KeyValuePair<string, string>>();
            // Reads the array as alternating key, value. Example: {"a.b","1","c"} gives
            // ("a_b","1") and ("c","N/A"), since an odd last key has no value.
            for (int i = 0; i < values.Length; i += 2)
            {
                string newKey = values[i].Replace('.', '_');
                string newValue = i + 1 < values.Length ? values[i + 1] : "N/A";
                _values.Add(new KeyValuePair<string, string>(newKey, newValue));
            }
        }

        public ExpandableString(ExpandableString order)
        {
            // Copies the list, so later edits to either instance do not change the other's pairs.
            this._values = new List<KeyValuePair<string, string>>(order._values);
        }

        #region ICustomTypeDescriptor 멤버


        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Ignores the attribute filter and builds fresh descriptors from the current pairs on
        /// every call.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            foreach (var item in _values)
            {
                list.Add(new MyPropertyDescriptor(this, item.Key, item.Value));
            }
            return new PropertyDescriptorCollection(list.ToArray());
        }



        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(typeof(ExpandableString));
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return new EventDescriptorCollection(new EventDescriptor[] { });
        }

        public EventDescriptorCollection GetEvents()
        {
            return GetEvents(null);
        }
        #endregion

        /// <summary>
        /// Shows the number of pairs, for example "3 Count".
        /// </summary>
        public override string ToString()
        {
            return _values.Count.ToString() + " Count";
        }

        /// <summary>
        /// Turns underscores in keys back into dots and joins key and value alternately. Example:
        /// ("a_b","1"),("c","2") gives "a.b,1,c,2". Keys built with hyphens keep them.
        /// </summary>
        public string GetIdxString()
        {
            List<string> combinedAll = new List<string>();
            foreach (var item in _values)
            {
                combinedAll.Add(item.Key.Replace('_', '.'));
                combinedAll.Add(item.Value);
            }
            return string.Join(",", combinedAll);
        }

        /// <summary>
        /// One pair exposed as a string property. It keeps its own copy of the value and a link to
        /// the parent so that edits reach the list.
        /// </summary>
        class MyPropertyDescriptor : PropertyDescriptor
        {
            private readonly ExpandableString _parent;
            private string _name;
            private string _value;

            public MyPropertyDescriptor(ExpandableString parent, string name, string value) : base(name, null)
            {
                _parent = parent;
                _name = name;
                _value = value;
            }

            #region PropertyDescriptor


            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(ExpandableString); }
            }


            /// <summary>
            /// Returns the descriptor's cached copy and ignores the component argument.
            /// </summary>
            public override object GetValue(object component)
            {
                return _value;
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override void ResetValue(object component)
            {
            }

            /// <summary>
            /// Ignores non-string values. Otherwise it updates the cache and replaces the first
            /// parent pair with this key. KeyValuePair is immutable, so it is swapped for a new
            /// one. With duplicate keys, only the first entry changes.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                string val = value as string;
                if (val != null)
                {
                    _value = val;
                    for (int i = 0; i < _parent._values.Count; i++)
                    {

                        if (_parent._values[i].Key == _name)
                        {
                            _parent._values[i] = new KeyValuePair<string, string>(_name, val);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Returning false keeps these values from being marked as changed or serialized by the
            /// grid.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            #endregion
            /// <summary>
            /// Shows keys with dots again, reversing the underscore form used by the string-array
            /// constructor.
            /// </summary>
            public override string DisplayName
            {
                get { return _name.Replace('_', '.'); }
            }


        }

    }
}
