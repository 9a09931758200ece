using Jalvatia.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// What the designer's dialogs set beside its nodes, kept in the layout's files as RECORD tables (.xml) and tables of the
    /// same name (.db): vehicle types and bays (VEHICLE_TYPE, BAY_INFO), and Setting > Schedule's steps, parts, plans and
    /// part-generation scenarios. One row per entry, a column per member; a scenario, nested, is one JSON column.
    /// </summary>
    public partial class ModelManager
    {
        /// <summary>The vehicle type lists by the name saved in VEHICLE_TYPE's KIND column.</summary>
        private static readonly string[] VehicleTypeLists = { nameof(AGV_TypeList), nameof(OHT_TypeList), nameof(Person_TypeList), nameof(Shuttle_TypeList), nameof(DualArmAgv_TypeList), nameof(Crane_TypeList) };

        #region Rows
        public static string ToText(object value)
        {
            return value == null ? string.Empty : value is NodeSize || value is NeighborList<string> ? value.ToString() : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        public static object FromText(string text, Type type)
        {
            return type == typeof(NodeSize) ? new NodeSize(text) : type.IsEnum ? Enum.Parse(type, text) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        /// <summary>A row of the object's members (or its public properties), led by the key columns.</summary>
        public static List<Tuple<string, string>> ToRecord(object obj, IEnumerable<MemberInfo> members = null, params (string, string)[] keys)
        {
            var row = keys.Select(x => Tuple.Create(x.Item1, x.Item2)).ToList();
            foreach (MemberInfo m in members ?? obj.GetType().GetProperties())
                row.Add(Tuple.Create(m.Name, ToText(m is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)m).GetValue(obj))));
            return row;
        }

        /// <summary>Sets the object's members (or public properties) that the row has a column for.</summary>
        public static T FromRecord<T>(DataRow row, T obj, IEnumerable<MemberInfo> members = null)
        {
            foreach (MemberInfo m in members ?? obj.GetType().GetProperties())
            {
                if (!row.Table.Columns.Contains(m.Name) || row[m.Name] is DBNull)
                    continue;
                if (m is FieldInfo f)
                    f.SetValue(obj, FromText(row[m.Name].ToString(), f.FieldType));
                else
                    ((PropertyInfo)m).SetValue(obj, FromText(row[m.Name].ToString(), ((PropertyInfo)m).PropertyType));
            }
            return obj;
        }

        /// <summary>Writes the rows into the open .db as table name (the .xml gets them as RECORD rows of name).</summary>
        public static void SaveRecords(string name, List<List<Tuple<string, string>>> rows)
        {
            if (rows.Count == 0)
                return;
            SQLiteDB.Instance.RunSQLQuery("CREATE TABLE IF NOT EXISTS [" + name + "] (" + string.Join(", ", rows[0].Select(x => "[" + x.Item1 + "]")) + ")");
            foreach (var row in rows)
                SQLiteDB.Instance.Insert(name, row.Select(x => (object)x.Item2).ToList());
        }

        /// <summary>The table name of the model file read last (.xml: its RECORD rows; .db: its table), or null.</summary>
        public static DataTable SelectRecords(string name, bool xml)
        {
            if (xml)
                return XmlDB.Instance.SelectTable(XML_ELEMENT.RECORD, name);
            return SQLiteDB.Instance.IsExistDataTable(name) ? SQLiteDB.Instance.SelectDataTable(name) : null;
        }

        private static IEnumerable<DataRow> Rows(DataTable dt)
        {
            return dt == null ? Enumerable.Empty<DataRow>() : dt.Rows.Cast<DataRow>();
        }
        #endregion

        #region Vehicles
        private static IEnumerable<MemberInfo> VehicleTypeMembers => typeof(VehicleTypeSpec).GetFields().Cast<MemberInfo>().Append(typeof(VehicleTypeSpec).GetProperty(nameof(VehicleTypeSpec.VehicleType)));

        /// <summary>VEHICLE_TYPE (every type of every list) and BAY_INFO (the bays given) rows.</summary>
        public Dictionary<string, List<List<Tuple<string, string>>>> VehicleRecords(IEnumerable<BayInformation> bays)
        {
            var types = VehicleTypeLists.SelectMany(kind => ((Dictionary<string, VehicleTypeSpec>)GetType().GetProperty(kind).GetValue(this))
                .Select(x => ToRecord(x.Value, VehicleTypeMembers, ("KIND", kind), ("NAME", x.Key)))).ToList();
            var bayRows = bays.Select(x => ToRecord(x, typeof(BayInformation).GetProperties())).ToList();
            return new Dictionary<string, List<List<Tuple<string, string>>>> { { "VEHICLE_TYPE", types }, { "BAY_INFO", bayRows } };
        }

        /// <summary>Empties every vehicle type list.</summary>
        private void ClearVehicleTypes()
        {
            foreach (string kind in VehicleTypeLists)
                ((Dictionary<string, VehicleTypeSpec>)GetType().GetProperty(kind).GetValue(this)).Clear();
        }

        /// <summary>The vehicle type lists become those of VEHICLE_TYPE (when the file has the table).</summary>
        public void LoadVehicleTypes(DataTable dt)
        {
            if (dt == null)
                return;
            ClearVehicleTypes();
            foreach (DataRow row in Rows(dt))
            {
                var spec = new VehicleTypeSpec((VEHICLETYPE)FromText(row[nameof(VehicleTypeSpec.VehicleType)].ToString(), typeof(VEHICLETYPE)));
                ((Dictionary<string, VehicleTypeSpec>)GetType().GetProperty(row["KIND"].ToString()).GetValue(this))[row["NAME"].ToString()] = FromRecord(row, spec, VehicleTypeMembers);
            }
        }

        public static List<BayInformation> LoadBays(DataTable dt)
        {
            return Rows(dt).Select(row => new BayInformation(row["BayName"].ToString(), Convert.ToInt32(row["MaxCount"]), row["TypeName"].ToString(), Convert.ToUInt32(row["Default_Cnt"]),
                (VEHICLETYPE)FromText(row["VehicleType"].ToString(), typeof(VEHICLETYPE)), Convert.ToUInt32(row["BayBalanceCnt"]),
                (VEHICLE_BAYTYPE)FromText(row["BayType"].ToString(), typeof(VEHICLE_BAYTYPE)), row["NeighborBay"].ToString())).ToList();
        }
        #endregion

        #region Open File
        /// <summary>
        /// Open File: the vehicle types and bays, and the production the designer saved with the layout, where the simulator reads them:
        /// the type lists and BayToInformation (ACS.SetAgv, PCS), MES's part steps, equipments by step and plans (MCS_GARDETRA.SetListRoute),
        /// the part details (SourcePinSample.GenPartbyScenario), and each source pin's scenarios (SourcePinSample.SetPartScenario).
        /// </summary>
        public void LoadLayoutRecords(bool xml)
        {
            LoadVehicleTypes(SelectRecords("VEHICLE_TYPE", xml));
            var bays = SelectRecords("BAY_INFO", xml);
            if (bays != null)
                BayToInformation = LoadBays(bays).Select(x => { x.VehicleType = (VEHICLETYPE)Enum.Parse(typeof(VEHICLETYPE), x.VehicleType.ToString().ToUpper()); return x; }).ToList(); // 편집기 이름(Agv, Oht, Person) → 제어기가 읽는 이름(AGV, OHT, PERSON)

            var mes = FactoryManager.Instance.MES;
            foreach (DataRow row in Rows(SelectRecords("EQP_STEP", xml)))
            {
                if (!mes._dicEqpByStep.ContainsKey(row["STEP"].ToString()))
                    mes._dicEqpByStep[row["STEP"].ToString()] = new List<uint>();
                mes._dicEqpByStep[row["STEP"].ToString()].Add(Convert.ToUInt32(row["EQP_ID"]));
            }
            foreach (DataRow row in Rows(SelectRecords("PART", xml)))
            {
                string part = row["PART"].ToString();
                mes.DicPartProc[part] = new List<PartProcRow>();
                mes._dicPartPlan[part] = new List<PartPlanRow>();
                _dicPartDetail[part] = FromRecord(row, new PartDetailInfo());
            }
            foreach (DataRow row in Rows(SelectRecords("PART_STEP", xml)))
                mes.DicPartProc[row["PART"].ToString()].Add(FromRecord(row, new PartProcRow()));
            foreach (DataRow row in Rows(SelectRecords("PART_PLAN", xml)))
                mes._dicPartPlan[row["PART"].ToString()].Add(FromRecord(row, new PartPlanRow()));

            var scenarios = SelectRecords("PART_SCENARIO", xml);
            if (scenarios != null)
                PartGenerationScenarios = LoadScenarios(scenarios);
            foreach (SourcePinSample pin in SimNodes.Values.OfType<SourcePinSample>())
                if (PartGenerationScenarios.TryGetValue(pin.Name, out var lst))
                    pin.SetPartScenario(lst);
        }

        public static List<List<Tuple<string, string>>> ScenarioRecords(Dictionary<string, List<PartGenerationScenario>> scenarios)
        {
            return scenarios.SelectMany(x => x.Value.Select(s => ToRecord(s, new MemberInfo[0], ("SOURCE_PIN", x.Key), ("SCENARIO", JsonConvert.SerializeObject(s))))).ToList();
        }

        public static Dictionary<string, List<PartGenerationScenario>> LoadScenarios(DataTable dt)
        {
            return Rows(dt).GroupBy(x => x["SOURCE_PIN"].ToString()).ToDictionary(x => x.Key, x => x.Select(row => JsonConvert.DeserializeObject<PartGenerationScenario>(row["SCENARIO"].ToString())).ToList());
        }
        #endregion
    }
}
