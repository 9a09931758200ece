/*
 * Models an assembly storage in the discrete-event simulation: empty parent parts wait inside the
 * node, and child parts that enter are attached to them one at a time until a configured count is
 * reached. Enter flags each arrival and schedules an ARRIVE_INLINE internal event after ReadyTime.
 * InternalFunction then either queues the part as a waiting parent or matches it as a child, and
 * START_ASSEMBLY events, spaced by AssembleTime, move children into the oldest waiting parent. A
 * full parent is either fed onward as a child of a higher-level parent or announced through
 * READY_TO_OUT after ExitTime. All these steps share the per-part flags, the waiting-parent queues
 * and the child-to-parent name map, which InitializeNode must build before any part arrives.
 */
using Logger;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.CurrentManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Jalvatia.Database.XmlDB;

namespace Jalvatia.Model.Base
{
    using Jalvatia.Model.Base.TaskManagement;
    using Simulation.Engine;
    using System.Numerics;

    /// <summary>
    /// 쌓기(제품 생산)를 수행하기 위한 저장소
    /// </summary>
    public class Assembler : TXNode
    {

        /// <summary>
        /// Backing value for NumIncome; nothing in this class changes it.
        /// </summary>
        private uint _numIncome;
        /// <summary>
        /// Assembly configuration keyed by part name: capacity, timings, child name and count, and
        /// release flag. Every lookup indexes it directly, so a part whose name has no entry throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, AssemblerSetting> _assembleSetting;
        /// <summary>
        /// Keyed by child part name. It goes up by one each time a child is matched to a parent and
        /// goes down by ChildPartCnt when a parent completes and is released, so it tracks the
        /// children committed to the current parents.
        /// </summary>
        private Dictionary<string, uint> _selectSetting;
        /// <summary>
        /// 조립기에서 같은 말의 자식 이름을 가진 것을 확인하면 TPT와 TST가 같아야한다.
        /// ex) PT1, PT2, PT3, PT4의 말 부분을 가진 자식이 바로 나오게 된다면 후에 TST를 보고 반출됨
        /// </summary>
        private Dictionary<string, string> _selPartByChild;
        /// <summary>
        /// FIFO queue of parents waiting for children, keyed by parent name. Index 0 always
        /// receives the next child and is removed once it is full.
        /// </summary>
        private Dictionary<string, List<Part>> _parentEmptyPart;
        /// <summary>
        /// Per part ID: true once the part has been handled or scheduled for assembly, false for a
        /// child that arrived while no parent was waiting. CheckFillEmptyPart looks only for false
        /// entries.
        /// </summary>
        private Dictionary<uint, bool> _partBycompleteAssemble;

        /// <summary>
        /// key: child name list: parent name
        /// ex) "child_ProductA": "ProductB", ... -> "child_ProductA" child에 대한 setting이 ProductB parent의 값을 참조함.
        /// </summary>
        Dictionary<string, List<string>> _assemblyRecipe;

        /// <summary>
        /// 차량 총 도착량 (통계)
        /// </summary>
        public uint NumIncome
        {
            get { return _numIncome; }
            set { _numIncome = value; }
        }

        /// <summary>
        /// Built by DeserializeRecipe while LoadNode_xml runs; see that method for the string
        /// format.
        /// </summary>
        public Dictionary<string, List<string>> AssemblyRecipe { get { return _assemblyRecipe; } set { _assemblyRecipe = value; } }

        /// <summary>
        /// 조립기 클래스 구성 함수
        /// </summary>
        /// <param name="id">TXNode 기본키</param>
        /// <param name="name">조립기 이름</param>
        public Assembler(uint id, string name) : base(id, name)
        {
            // _assemblyRecipe is not created here; it stays null until LoadNode_xml or the
            // property setter assigns it.
            _assembleSetting = new Dictionary<string, AssemblerSetting>();
            _selPartByChild = new Dictionary<string, string>();
            _selectSetting = new Dictionary<string, uint>();
            _parentEmptyPart = new Dictionary<string, List<Part>>();
            _partBycompleteAssemble = new Dictionary<uint, bool>();
        }

        /// <summary>
        /// 시스템 시작 시 조립기 초기화 함수
        /// </summary>
        /// <param name="evtCal"></param>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // Only settings that name a child get a waiting-parent queue and a child-to-parent
            // mapping. Dictionary.Add throws if two settings name the same child, so each child
            // name may belong to one parent only. The maps are not cleared, so a second
            // InitializeNode on the same node also throws.
            foreach (var item in _assembleSetting)
            {
                if (!string.IsNullOrEmpty(item.Value.ChildPartName))
                {
                    _parentEmptyPart.Add(item.Key, new List<Part>());
                    _selPartByChild.Add(item.Value.ChildPartName, item.Key);
                }
            }
        }

        /// <summary>
        /// Non-empty parts are always accepted. An empty parent is accepted only while fewer parts
        /// of its name are inside than its Capa; for example, with Capa 2 and two already entered,
        /// the third is refused. Despite the default, port must not be null, because port.Object is
        /// read directly.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            Part part = port.Object as Part;
            List<Part> enterList = EnteredEntities.ConvertAll(x => (Part)x);
            if (part.IsEmpty)
            {
                if (_assembleSetting[part.Name].Capa > enterList.FindAll(x => (x.Name == part.Name && part.IsEmpty)).Count)
                {
                    //여기서 누적량 추가
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same capacity rule as IsEnter, for a caller that holds the part but has no
        /// port.
        /// </summary>
        public bool CanImportPart(Part part)
        {
            List<Part> enterList = EnteredEntities.ConvertAll(x => (Part)x);
            if (part.IsEmpty)
            {
                if (_assembleSetting[part.Name].Capa > enterList.FindAll(x => (x.Name == part.Name && part.IsEmpty)).Count)
                {
                    //여기서 누적량 추가
                    return true;
                }
                return false;
            }
            return true;
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);
            Part part = port.Object as Part;
            part.SetCurNode(this);

            // A part named "A" is forced into the empty (parent) state on entry, so it is queued
            // as a waiting parent and never matched as a child.
            if (part.Name == "A")
                part.IsEmpty = true;
            // The flag starts true so CheckFillEmptyPart does not offer the part yet; it becomes
            // false only if no parent is waiting when the part is processed. Add throws if the
            // same ID is already recorded.
            _partBycompleteAssemble.Add(part.ID, true);
            FactoryManager.Instance.MES.AlarmCompleteMR(simTime, part, this);
            SimPort port2 = new SimPort(SimPort.PORT_INT.ARRIVE_INLINE, port.Object, this);
            // Processing waits for the ReadyTime of the setting keyed by this part's own name, so
            // every entering part, child or parent, needs its own setting entry.
            EvtCalendar.AddEvent(simTime + _assembleSetting[part.Name].ReadyTime, this, port2);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            switch (port.PortType)
            {
                case SimPort.PORT_EXT.ARRIVE_STORAGE:
                    Part part = port.Object as Part;
                    SimPort port0 = new SimPort(SimPort.PORT_EXT.LINEINFO_READY_SEND, part, this);
                    // The readiness reply goes only to a sender that is one of this node's
                    // outgoing links; arrivals from other nodes get no answer.
                    if (OutLinkNodes.Contains(port.FromNode))
                    {
                        port.FromNode.ExternalFunction(simTime, port0);
                    }

                    break;
            }
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            Part part = port.Object as Part;
            switch (port.PortType)
            {
                case SimPort.PORT_INT.ARRIVE_INLINE:
                    // An empty parent joins its FIFO queue, the counter for its child name is
                    // created at zero on first use, and one child already waiting inside is pulled
                    // in at once.
                    if (part.IsEmpty)
                    {
                        _parentEmptyPart[part.Name].Add(part);
                        if (!_selectSetting.ContainsKey(_assembleSetting[part.Name].ChildPartName))
                        {
                            _selectSetting.Add(_assembleSetting[part.Name].ChildPartName, 0);
                        }
                        CheckFillEmptyPart(simTime, part);
                    }
                    else
                    {
                        // A non-empty part that is nobody's child is handled like a parent: it is
                        // queued under its own name and can collect children.
                        if (!_selPartByChild.ContainsKey(part.Name))
                        {
                            //만약 PT0처럼 IsEmpty가 아니지만 Config에 해당 부모 설정이 없다면 들어온 곳에 가만히 놔두자
                            _parentEmptyPart[part.Name].Add(part);
                            if (!_selectSetting.ContainsKey(_assembleSetting[part.Name].ChildPartName))
                            {
                                _selectSetting.Add(_assembleSetting[part.Name].ChildPartName, 0);
                            }
                            CheckFillEmptyPart(simTime, part);
                            break;
                        }
                        else
                        {
                            // The counter exists only once a parent of this child's type has
                            // arrived, so earlier arrivals are not counted here.
                            if (_selectSetting.ContainsKey(part.Name))
                                _selectSetting[part.Name]++;

                            // If a parent is waiting, assembly starts after the parent setting's
                            // AssembleTime. Otherwise the flag is cleared so that
                            // CheckFillEmptyPart picks this child up when a parent arrives.
                            if (CheckParentPart(_selPartByChild[part.Name]))//들어온 HPTR의 Name에 해당하는 PT을 매칭한다.
                            {
                                SimPort port1 = new SimPort(SimPort.PORT_INT.START_ASSEMBLY, part, this);
                                EvtCalendar.AddEvent(simTime + _assembleSetting[_selPartByChild[part.Name]].AssembleTime, this, port1);
                            }
                            else//근데 만약에 없다면 들어온 곳에 가만히 놔두자..
                            {
                                _partBycompleteAssemble[part.ID] = false;
                            }
                        }
                    }

                    break;
                case SimPort.PORT_INT.START_ASSEMBLY:
                    // The child always goes to the oldest waiting parent of its mapped parent
                    // name.
                    Part parent = _parentEmptyPart[_selPartByChild[part.Name]].First();
                    parent.LstPart.Add(part);

                    // A parent is complete when its attached list reaches ChildPartCnt; for
                    // example, with ChildPartCnt 4 the fourth START_ASSEMBLY for that parent fills
                    // it.
                    if (parent.LstPart.Count == _assembleSetting[_selPartByChild[part.Name]].ChildPartCnt)
                    {
                        parent.IsEmpty = false;
                        // A full parent that is itself a child in another setting, with a parent
                        // of that setting waiting and Release set on its own setting, is fed
                        // upward as a child instead of being released. This is how nested
                        // assemblies chain.
                        if (_selPartByChild.ContainsKey(parent.Name) && _parentEmptyPart[_selPartByChild[parent.Name]].Count > 0 && _assembleSetting[parent.Name].Release)
                        {
                            //방출 가능하러라~
                            SimPort port1 = new SimPort(SimPort.PORT_INT.START_ASSEMBLY, parent, this);
                            EvtCalendar.AddEvent(simTime + _assembleSetting[_selPartByChild[parent.Name]].AssembleTime, this, port1);
                        }
                        else
                        {
                            // Releasing subtracts the child count from the counter; for example, 5
                            // matched minus ChildPartCnt 4 leaves 1 for the next parent. The out
                            // event carries the queue head, which is the parent that was just
                            // filled.
                            _selectSetting[part.Name] -= _assembleSetting[_selPartByChild[part.Name]].ChildPartCnt;
                            //완성 신호
                            //렉이 있는지 없는지 확인하는 작업
                            SimPort port1 = new SimPort(SimPort.PORT_INT.READY_TO_OUT, _parentEmptyPart[_selPartByChild[part.Name]].First(), this);
                            EvtCalendar.AddEvent(simTime + _assembleSetting[_selPartByChild[part.Name]].ExitTime, this, port1);
                        }


                        // The filled parent leaves the queue in both branches, so the next queued
                        // parent becomes the target.
                        _parentEmptyPart[_selPartByChild[part.Name]].RemoveAt(0);

                    }
                    // Each START_ASSEMBLY pulls at most one more waiting child, so children
                    // already inside are attached one per AssembleTime while parents stay queued.
                    if (_parentEmptyPart[_selPartByChild[part.Name]].Count > 0)
                        CheckFillEmptyPart(simTime, parent);
                    break;
                case SimPort.PORT_INT.READY_TO_OUT:
                    // READY_TO_OUT only reports completion to the MES; the part physically departs
                    // later through Leave.
                    FactoryManager.Instance.MES.AlarmCompleteProcess(simTime, part, null);
                    break;
            }
        }

        public void CheckFillEmptyPart(Time simTime, Part part)
        {
            // Scans entered parts in entry order and schedules only the first one that carries the
            // child name of the given part's setting, is non-empty and is still unflagged. Marking
            // it true stops it from being scheduled twice.
            List<Part> enterList = EnteredEntities.ConvertAll(x => (Part)x);
            string name = _assembleSetting[part.Name].ChildPartName;

            foreach (Part item in enterList)
            {
                if (item.Name == name)
                {
                    if (!_partBycompleteAssemble[item.ID] && !item.IsEmpty)
                    {
                        _selectSetting[name]++;
                        _partBycompleteAssemble[item.ID] = true;
                        SimPort port1 = new SimPort(SimPort.PORT_INT.START_ASSEMBLY, item, this);
                        EvtCalendar.AddEvent(simTime + _assembleSetting[_selPartByChild[name]].AssembleTime, this, port1);
                        return;
                    }
                }
            }
        }

        public override void RequestEntity(Time simTime, SimPort port)
        {
            // Answers an entity request by sending REQ_OUTLINE back to the node that asked.
            SimPort port1 = new SimPort(SimPort.PORT_EXT.REQ_OUTLINE, port.Object, this);
            port.FromNode.ExternalFunction(simTime, port1);
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            Part part = port.Object as Part;
            // Removing a finished parent also removes its attached children from the node and
            // drops their flags, then lets parts waiting outside try to enter.
            EnteredEntities.Remove(part);
            for (int i = 0; i < part.LstPart.Count; i++)
            {
                EnteredEntities.Remove(part.LstPart[i]);
                _partBycompleteAssemble.Remove(part.LstPart[i].ID);
            }
            Request2EnterArrivedEntities(simTime);
        }

        private bool CheckParentPart(string PartName)
        {
            // True when at least one parent of that name is queued; throws for a name that has no
            // queue.
            if (_parentEmptyPart[PartName].Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 외부 Node 정보가 되는 Assembler 정보를 읽어서 세팅
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("Assembler");
                if (dt == null)
                {
                    return;
                }

                foreach (DataRow item in dt.Rows)
                {
                    string name = item["_name"].ToString();
                    // Position is stored as "x,y,z". Fewer than three values or a non-numeric
                    // value throws, and the catch below logs the exception and stops loading the
                    // remaining rows.
                    string[] strPos = Convert.ToString(item["Position"]).Split(',');
                    double x = Convert.ToDouble(strPos[0]);
                    double y = Convert.ToDouble(strPos[1]);
                    double z = Convert.ToDouble(strPos[2]);
                    double size = Convert.ToDouble(item["_size"]);

                    Assembler assembler = new Assembler(Convert.ToUInt32(item["_id"]), name);
                    assembler.PosVec3 = new PVector3(x, y, z);
                    assembler.LayerName = item["Node_Layer"].ToString();
                    // The layer name must parse as an integer.
                    assembler.Layer = int.Parse(assembler.LayerName);
                    // The recipe column is optional; without it the assembler gets an empty
                    // recipe.
                    string recipeData = dt.Columns.Contains("_assemblyRecipeString") ? item["_assemblyRecipeString"].ToString() : string.Empty;
                    assembler._assemblyRecipe = DeserializeRecipe(recipeData);
                    // The single _size value gives a cube.
                    assembler.Size = new PVector3(size, size, size);

                    ModelManager.Instance.AddNode(assembler);
                }

            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 데이터베이스에서 읽어온 recipe 의 string 으로 dictionary<string, list<string>> 을 리턴합니다.  
        /// </summary>
        /// <param name="data">recipe 의 string 입니다. char 값으로 ":", "," "|" 을 사용합니다. </param>
        /// <returns>Recipe 입니다. </returns>
        private static Dictionary<string,List<string>> DeserializeRecipe(string data)
        {

            // child_ProductA : ProductA, ProductB 의 recipe 에서 , "child_ProductA"는 parent가 Product_A, Product B로 돌아올수 있다는의미입니다. 

            // 방식은 child : parent로 해서 file 은 :로 child_name 을 배정하고, ,로 parent를 배정합니다
            // assembler 안에 다른 assembler가 있는 구조에서 parent리스트는 각각 ,로 나누고, parent와 parent list는 |로 나누어 입력합니다. 

            var dic = new Dictionary<string, List<string>>();


            // Null or empty input yields an empty dictionary.
            if (string.IsNullOrEmpty(data))
            {
                return dic;
            }

            // For example, "c1:p1,p2|c2:p3" gives c1 → [p1, p2] and c2 → [p3]. Segments without
            // ':' are skipped, text after a second ':' is ignored, spaces are not trimmed, and a
            // repeated child keeps its first list because TryAdd does not overwrite.
            var items = data.Split('|');


            foreach(var item in items)
            {
                var pair = item.Split(':');

                if (pair.Length < 2) continue;

                string child = pair[0];

                var parents = pair[1].Split(',').ToList();

                dic.TryAdd(child, parents);

            }


            return dic;

        }
    }
}
