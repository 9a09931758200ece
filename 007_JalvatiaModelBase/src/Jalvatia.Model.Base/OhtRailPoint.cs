/*
 * Loads overhead-rail points from the XML table "OhtRailPoint" into the model and reports part
 * arrivals on them. LoadNode_xml turns each row into an OhtRailPoint and links it to the ZCU nodes
 * listed for it, which must already be in ModelManager.Instance.SimNodes. It then registers bay
 * adjacency with FactoryManager and adds the point to ModelManager. At run time ExternalFunction
 * forwards arrivals to the controller held in CS.
 */
using Simulation.Engine;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System;
using System.Linq;
using Jalvatia.Geometry;

namespace Jalvatia.Model.Base
{
    public class OhtRailPoint : TransportPoint
    {
        public ZCU Zcu { get; set; }
        //!상위 노드 ID(Rail 예외 Zone)
        public int ParentID { get { return _parentID; } set { _parentID = value; } }
        private int _parentID = -1;
        public OhtRailPoint(uint id, string name) : base(id, name)
        {
            _lstBay = new List<string>();
        }


        public override void SaveNode()
        {
            base.SaveNode();
        }
        public static void LoadNode_xml()
        {
            try
            {
                DataTable dataTable = Database.XmlDB.Instance.GetDataTablebyNodeName("OhtRailPoint");
                // A missing table means nothing to load, and the method returns without logging.
                if (dataTable == null) return;
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Each row is parsed in its own try, so a bad row is written to the console
                    // and skipped while later rows still load.
                    try
                    {
                        uint id = Convert.ToUInt32(dr["_id"].ToString());
                        string name = dr["_name"].ToString();
                        // Position needs at least three comma-separated numbers; "100,200,0" gives
                        // x=100, y=200, z=0, while fewer parts throw and the row is skipped.
                        string[] strArray = dr["Position"].ToString().Split(',');
                        double x = Convert.ToDouble(strArray[0]);
                        double y = Convert.ToDouble(strArray[1]);
                        double z = Convert.ToDouble(strArray[2]);
                        string lstBayID = string.Empty;
                        string zcuListID = string.Empty;
                        Enum type = (STATION_TYPE)Convert.ToInt32(dr["_type"].ToString());
                        List<ZCU> zcuList = new List<ZCU>();
                        List<string> lstBay = new List<string>();
                        // The bay and ZCU columns are optional; when they are absent the ID
                        // strings stay empty and nothing is attached.
                        if (dataTable.Columns.Contains("_bayList_ID"))
                        {
                            lstBayID = dr["_bayList_ID"].ToString();
                        }
                        if (dataTable.Columns.Contains("_ZcuList_ID"))
                        {
                            zcuListID = dr["_ZcuList_ID"].ToString();
                        }
                        OhtRailPoint _OhtRailPoint = new OhtRailPoint(id, name);
                        _OhtRailPoint._type = type;
                        string[] zcuArr = zcuListID.Split(',');
                        foreach (string zcuID in zcuArr)
                        {
                            // Empty entries and the ID 0 are skipped, so "12,0,,15" links ZCUs 12
                            // and 15, and each linked ZCU also gets this point in its LstStation.
                            if (!zcuID.Equals(string.Empty) && !zcuID.Equals("0"))
                            {
                                zcuList.Add(ModelManager.Instance.SimNodes[uint.Parse(zcuID)] as ZCU);
                                (ModelManager.Instance.SimNodes[uint.Parse(zcuID)] as ZCU).LstStation.Add(_OhtRailPoint);
                            }
                        }
                        string[] bayArr = lstBayID.Split(',');
                        foreach (string bayID in bayArr)
                        {
                            if (bayID != string.Empty)
                            {
                                lstBay.Add(bayID);
                            }
                        }
                        // Color 파싱 (Load 시):
                        string colorStr = dataTable.Columns.Contains("Color") ? dr["Color"].ToString() : string.Empty;
                        _OhtRailPoint.MeshColor = BaseUtill.ConvertStringToColor(colorStr);

                        _OhtRailPoint.PosVec3 = new PVector3(x, y, z);
                        // LstBay/Zcu
                        _OhtRailPoint.LstBay.AddRange(lstBay);
                        // Only the first listed ZCU becomes Zcu (node 12 in the example above);
                        // with none it is null.
                        _OhtRailPoint.Zcu = zcuList.Count == 0 ? null : zcuList.First();
                        _OhtRailPoint._parentID = Convert.ToInt32(dr["_parentID"]);
                        _OhtRailPoint.LayerName = dr["Node_Layer"].ToString();
                        // Node_Layer is kept both as text and as an integer, so a non-numeric
                        // value makes the row fail.
                        _OhtRailPoint.Layer = Convert.ToInt32(dr["Node_Layer"].ToString());
                        // Only a point shared by two or more bays, such as "B1,B2", tells
                        // FactoryManager that those bays neighbor each other.
                        if (lstBay.Count > 1)
                        {
                            FactoryManager.Instance.SetNeighborBay(lstBay);
                        }
                        ModelManager.Instance.AddNode(_OhtRailPoint);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Only arrivals on port type 0 are reported; the controller in CS, as OCS, gets the time,
        /// this point, the carried object as a Part and the sending node as a TXNode. Other port
        /// types are ignored.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            if (port.PortType == 0) //Inport
            {
                (CS as OCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
            }
        }
        public static int LoadLevel = 1;
    }
}
