/*
 * Converts the settings windows' data to and from named record tables. LayoutRecords builds, per
 * table name, rows as lists of (column, value) pairs covering vehicle bays, steps, equipment
 * steps, parts, plans and generation scenarios. LoadLayoutRecords reads the same table names back
 * from the open layout into the designer's dictionaries. When loading, PART must be read before
 * PART_STEP and PART_PLAN, because it creates the lists those rows are added to.
 */
using System.ComponentModel;
using System.Data;
using Jalvatia.Database;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 설정 창이 정한 것 (차량 타입, 베이, Schedule 의 공정·제품·계획·생성 시나리오) 을 배치 파일에 (ModelManager 의 RECORD 표)
    /// </summary>
    public partial class ModelDesigner
    {
        /// <summary>
        /// All bays from the four vehicle dictionaries, in the order AGV, dual-arm AGV, OHT,
        /// person.
        /// </summary>
        private IEnumerable<BayInformation> Bays => BayToMaxAgvCount.Values.Concat(BayToMaxDualArmAgvCount.Values).Concat(BayToMaxOhtCount.Values).Concat(BayToMaxPersonCount.Values);

        /// <summary>
        /// Each part named in steps or plans, once.
        /// </summary>
        private IEnumerable<string> Parts => _dicPartStep.Keys.Union(_dicPartPlan.Keys);

        /// <summary>
        /// 저장할 표: 이름 → 행들
        /// </summary>
        public Dictionary<string, List<List<Tuple<string, string>>>> LayoutRecords()
        {
            // Starts from the vehicle tables and adds to them; any table name below that
            // VehicleRecords also returned is overwritten.
            var records = ModelManager.Instance.VehicleRecords(Bays);
            records["STEP"] = _dicStep.Select(x => new List<Tuple<string, string>> { Tuple.Create("NAME", x) }).ToList();
            // One row per equipment and step pair: id 12 with steps {A, B} gives (EQP_ID 12, STEP
            // A) and (EQP_ID 12, STEP B).
            records["EQP_STEP"] = _dicEqpStep.SelectMany(x => x.Value.Select(step => new List<Tuple<string, string>> { Tuple.Create("EQP_ID", x.Key.ToString()), Tuple.Create("STEP", step) })).ToList();
            // A part without a stored detail is written with a default PartDetailInfo. Each row
            // carries a PART column with the part name, which the step and plan rows also carry to
            // refer back.
            records["PART"] = Parts.Select(x => ModelManager.ToRecord(_dicPartDetail.TryGetValue(x, out var detail) ? detail : new PartDetailInfo(), null, ("PART", x))).ToList();
            records["PART_STEP"] = _dicPartStep.SelectMany(x => x.Value.Select(row => ModelManager.ToRecord(row, null, ("PART", x.Key)))).ToList();
            records["PART_PLAN"] = _dicPartPlan.SelectMany(x => x.Value.Select(row => ModelManager.ToRecord(row, null, ("PART", x.Key)))).ToList();
            records["PART_SCENARIO"] = ModelManager.ScenarioRecords(ModelManager.Instance.PartGenerationScenarios);
            return records;
        }

        /// <summary>
        /// 연 배치 (XmlDB.Instance) 의 표를 설정 창들이 쓰는 자료로
        /// </summary>
        private void LoadLayoutRecords()
        {
            // A missing table gives null, which Rows turns into no rows.
            DataTable Table(string name) => ModelManager.SelectRecords(name, true);
            IEnumerable<DataRow> Rows(string name) => Table(name)?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>();

            ModelManager.Instance.LoadVehicleTypes(Table("VEHICLE_TYPE"));
            foreach (var bay in ModelManager.LoadBays(Table("BAY_INFO")))
            {
                // Vehicle types other than AGV, OHT and PERSON go to the dual-arm AGV dictionary.
                // A later bay with the same name replaces the earlier one.
                var bays = bay.VehicleType.ToString().ToUpper() switch { "AGV" => BayToMaxAgvCount, "OHT" => BayToMaxOhtCount, "PERSON" => BayToMaxPersonCount, _ => BayToMaxDualArmAgvCount };
                bays[bay.BayName] = bay;
            }

            _dicStep = Rows("STEP").Select(x => x["NAME"].ToString()).ToList();
            foreach (DataRow row in Rows("EQP_STEP"))
            {
                uint eqp = Convert.ToUInt32(row["EQP_ID"]);
                // Adds to whatever _dicEqpStep already holds, and the HashSet drops a step listed
                // twice for one equipment.
                if (!_dicEqpStep.ContainsKey(eqp))
                    _dicEqpStep[eqp] = new HashSet<string>();
                _dicEqpStep[eqp].Add(row["STEP"].ToString());
            }
            foreach (DataRow row in Rows("PART"))
            {
                string part = row["PART"].ToString();
                // Each PART row starts fresh step and plan lists, replacing any earlier ones for
                // that name.
                _dicPartStep[part] = new BindingList<PartProcRow>();
                _dicPartPlan[part] = new BindingList<PartPlanRow>();
                _dicPartDetail[part] = ModelManager.FromRecord(row, new PartDetailInfo());
            }
            // A PART_STEP or PART_PLAN row whose part has no PART row makes this indexer throw.
            foreach (DataRow row in Rows("PART_STEP"))
                _dicPartStep[row["PART"].ToString()].Add(ModelManager.FromRecord(row, new PartProcRow()));
            foreach (DataRow row in Rows("PART_PLAN"))
                _dicPartPlan[row["PART"].ToString()].Add(ModelManager.FromRecord(row, new PartPlanRow()));
            // Without this table, the current scenarios are kept.
            if (Table("PART_SCENARIO") != null)
                ModelManager.Instance.PartGenerationScenarios = ModelManager.LoadScenarios(Table("PART_SCENARIO"));
        }
    }
}
