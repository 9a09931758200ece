/*
 * Keeps a stocker crane's entry in the equipment tree and its real-time property list current, and
 * lets a part or a named node be chosen for tracking in the designer view. RTTimerLoop_EQP polls
 * the crane every 100 ms for as long as the form exists and the crane reports NeedUpdate. On each
 * pass that refreshes, it rebuilds the child nodes under the tree's "Parts" and "WaitParts" nodes.
 * It then turns the crane's state, positions, command positions and delivery, retrieve and rest
 * statistics into ordered name/value pairs for RTUpdate. The two tracking methods resolve their
 * argument to an ID, pass it to DESIGNER, and write any exception message to the console.
 */
using DevExpress.CodeParser;
using DevExpress.Utils.CommonDialogs;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using THREE;
using Vector3 = System.Numerics.Vector3;
using Simulation.Engine;
using Jalvatia.Model.Base;
using System.Collections.Concurrent;
using Jalvatia.UI.Base;
using DevExpress.XtraLayout.Controls;
using Jalvatia.Simulation.DataInfo;
using DevExpress.XtraGrid.Columns;
using Jalvatia.Database;
using DevExpress.Utils;

namespace Jalvatia.Simulation.UI
{
    public partial class MainFrame : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// A pass refreshes while isInitialized is still 0 or while Animation_Tog_Switch is on.
        /// RTUpdate receives the flag by reference and so decides whether later passes skip the
        /// refresh.
        /// </summary>
        private async void RTTimerLoop_EQP(StockerCrane crane)
        {

            int isInitialized = 0;

            while (!IsDisposed && crane.NeedUpdate)
            {

                if (isInitialized == 0 || Animation_Tog_Switch)
                {
                    string st_eqp_State = VEHICLE_STATE.GetStateName(crane.State);
                    string st_eqp_Current = crane.GetCurPos();
                    string st_eqp_Destination = crane.GetDestPos();


                    // Both nodes are found by the text in column 0. A null result, for example
                    // before RTUpdate has built the rows, skips that section.
                    TreeListNode PartsNode = Eqp_TreeList.FindNode(x => x.GetValue(0).ToString() == "Parts");  // Update Nodes
                    TreeListNode WaitingPartsNode = Eqp_TreeList.FindNode(x => x.GetValue(0).ToString() == "WaitParts");

                    if (PartsNode != null)  //crane node가 생성되어 있고 그 하부에 parts 노드가 현재 시간을 갱신중일때
                    {
                        // Children are cleared and re-added on each refresh so that the list
                        // matches the crane's current contents instead of growing.
                        PartsNode.Nodes.Clear();

                        // The entities are copied into a new list first, so the loop enumerates a
                        // snapshot rather than the crane's live collection.
                        foreach (var entity in new List<SimObj>(crane.EnteredEntities))
                        {
                            AddChildNodes(PartsNode, entity.Name);
                        }

                        PartsNode.Expand(); //보이지 않는 상하부 부모 노드를 자동 확장
                    }

                    if (WaitingPartsNode != null)   //crane node가 생성되어 있고 그 하부에 waitparts 노드가 현재 시간을 갱신중일때
                    {
                        WaitingPartsNode.Nodes.Clear();

                        if (crane.CS != null)   //파트가 없을 경우 CS가 없기때문에 nullexception error 발생
                        {
                            // Both command dictionaries are copied before enumeration, so the
                            // loops below work on a snapshot of the controller's tables.
                            var stock_dic = new Dictionary<uint, VCommand>(((crane.CS as VSubCS)).DicWaitingCommand);
                            var moving_dic = new Dictionary<uint, VCommand>(((crane.CS as VSubCS)).DicQueuedCommand);

                            if (crane.CS != null)
                            {
                                foreach (var dic in stock_dic)
                                {
                                    // Only waiting commands assigned to this crane's vehicle ID
                                    // are listed, while every queued command below is added
                                    // without that check.
                                    if (dic.Value.Vhcl.ID == crane.ID)
                                    {
                                        var name = dic.Value.Part.Name;

                                        AddChildNodes(WaitingPartsNode, name);
                                    }
                                }

                                foreach (var dic in moving_dic)
                                {
                                    var name = dic.Value.Part.Name;
                                    AddChildNodes(WaitingPartsNode, name);
                                }
                            }
                        }
                        WaitingPartsNode.Expand();  //보이지 않는 상하부 부모 노드를 자동 확장
                    }

                    Command dest = null; //command 지정
                    Command dpt = null;
                    // Both commands start as null and are filled by reference. Each one is then
                    // cast to StockerCommand and converted to a rack position.
                    crane.GetCommandMinMaxDistance(ref dest, ref dpt);

                    //  Crane Earliest, Latest Command Position
                    var Depart = crane.GetCommandRackPos(dest as StockerCommand);
                    var Dest = crane.GetCommandRackPos(dpt as StockerCommand); //output 값 지정

                    var Total_cnt = crane.RetrieveNum + crane.DeliveryNum;
                    var Priority = 1;

                    //  Crane Delivery Ratio, Pickup Ratio, Avg Time
                    var m_AGVDeliveryRatio = Math.Round(crane.GetDeliveryRatio() * 100f, 2).ToString() + "%";
                    var m_AGVDeliveryCount = crane.DeliveryNum;
                    // A zero count yields 0 instead of dividing by zero. Otherwise accumulated
                    // time 250 over 4 deliveries gives 62.5.
                    var m_AGVDeliveryTimeAvg = crane.DeliveryNum == 0 ? 0 : Math.Round((double)crane.DeliveryAccumTime / crane.DeliveryNum, 2);

                    var m_AGVRetriveRatio = Math.Round(crane.GetRetriveRatio() * 100f, 2).ToString() + "%";
                    var m_AGVRetriveCount = crane.RetrieveNum;
                    var m_AGVRetriveTimeAvg = crane.RetrieveNum == 0 ? 0 : Math.Round((double)crane.RetrieveAccumTime / crane.RetrieveNum, 2);

                    var m_AGVRestRatio = Math.Round(crane.GetRestRatio() * 100f, 2).ToString() + "%";
                    var m_AGVRestCount = crane.RestNum;
                    // Rest uses the same zero-count guard as the delivery and retrieve averages.
                    var m_AGVRestTimeAvg = crane.RestNum == 0 ? 0 : Math.Round(crane.RestAccumTime / crane.RestNum, 2);

                    // The keys "Parts" and "WaitParts" carry empty values because they are the
                    // rows whose child nodes are filled by the lookups above.
                    List<KeyValuePair<string, string>> cd = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("State", st_eqp_State.ToString()),
                        new KeyValuePair<string, string>("CurStation", st_eqp_Current.ToString()),
                        new KeyValuePair<string, string>("DestStation", st_eqp_Destination.ToString()),
                        new KeyValuePair<string, string>("DepartCmd", Depart.ToString()),
                        new KeyValuePair<string, string>("DestCmd", Dest.ToString()),
                        new KeyValuePair<string, string>("Parts", ""),
                        new KeyValuePair<string, string>("WaitParts", ""),
                        new KeyValuePair<string, string>("Retrieve+Delivery", Total_cnt.ToString()),
                        new KeyValuePair<string, string>("Priority", Priority.ToString()),
                        new KeyValuePair<string, string>("DeliveryRatio", m_AGVDeliveryRatio.ToString()),
                        new KeyValuePair<string, string >("DeliveryCnt",m_AGVDeliveryCount.ToString()),
                        new KeyValuePair<string, string>("DeliveryTimeAvg", m_AGVDeliveryTimeAvg.ToString()),
                        new KeyValuePair<string, string>("RetrieveRatio", m_AGVRetriveRatio.ToString()),
                        new KeyValuePair<string, string >("RetrieveCnt",m_AGVRetriveCount.ToString()),
                        new KeyValuePair<string, string>("RetrieveTimeAvg", m_AGVRetriveTimeAvg.ToString()),
                        new KeyValuePair<string, string>("RestRatio", m_AGVRestRatio.ToString()),
                        new KeyValuePair<string, string >("RestCnt",m_AGVRestCount.ToString()),
                        new KeyValuePair<string, string>("RestTimeAvg", m_AGVRestTimeAvg.ToString())
                    };
                    // The crane's name identifies which tree entry RTUpdate fills with these
                    // pairs.
                    RTUpdate(crane.Name, cd, ref isInitialized);

                }

                // Awaiting the delay yields between polls instead of blocking the thread.
                await Task.Delay(100);
            }
        }

        private delegate void ReroutingLogDelegate();


        private async void TrackingPartIdPlease(string id)
        {
            try
            {
                // uint.Parse throws on empty, non-numeric, negative or out-of-range text. The
                // catch below only logs the message, so no tracking is set.
                DESIGNER.SetTracking4Part(uint.Parse(id));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private async void TrackingNodeNamePlease(string Name)
        {
            try
            {
                // The indexer throws for an unknown name, which the catch turns into a console
                // message. A node that is neither Agv nor OCU sets no tracking.
                SimNode snode = ModelManager.Instance.SimNodesByName[Name];
                if (snode is Agv)
                {
                    DESIGNER.SetTracking4Agv(snode.ID);
                }
                else if (snode is OCU)
                {
                    DESIGNER.SetTracking4Ocu(snode.ID);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private delegate void TimerEventFiredDelegate();

        private delegate void TimerTreeCommand();

        private delegate void ribbonTimeUpdate();
    }
}
