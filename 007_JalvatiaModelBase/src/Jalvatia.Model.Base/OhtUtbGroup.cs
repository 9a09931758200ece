/*
 * Loads UTB buffer groups from the XML table "OhtUtbGroup" and adds each one to ModelManager. Each
 * row becomes a BufferGroup with its color, layer, buffer footprint and two-floor flag. OhtUtb
 * rows look these groups up by ID, so the groups have to be in SimNodes before the buffers are
 * loaded.
 */
using Simulation.Engine;
using System;
using System.Data;
using System.Drawing;

namespace Jalvatia.Model.Base
{
    public class OhtUtbGroup : BufferGroup
    {
        public OhtUtbGroup(uint id, string name) : base(id, name)
        {

        }
        public static void LoadNode_xml()
        {

            try
            {
                DataTable dataTable = Database.XmlDB.Instance.GetDataTablebyNodeName("OhtUtbGroup");
                // A missing table throws here and is reported on the console by the outer catch,
                // not through ErrorLogger.
                foreach (DataRow dr in dataTable.Rows)
                {
                    // A failing row prints only its exception message, and the loop goes on with
                    // the next row.
                    try
                    {
                        string name = dr["_name"].ToString();
                        uint id = Convert.ToUInt32(dr["_id"]);
                        string nodeLayer = Convert.ToString(dr["Node_Layer"]);
                        Color color = System.Drawing.Color.Transparent;
                        if (dataTable.Columns.Contains("Color"))
                        {
                            color = ParseColorString(dr["Color"].ToString());
                        }
                        BufferGroup _OhtUtbGroup = new BufferGroup(id, name);
                        _OhtUtbGroup.MeshColor = color;
                        _OhtUtbGroup.LayerName = nodeLayer;
                        // Node_Layer must parse as an integer, or the row fails.
                        _OhtUtbGroup.Layer = Convert.ToInt32(nodeLayer);
                        // Buffer width and depth each default to 620 when their columns are
                        // absent.
                        double bufWidth = dataTable.Columns.Contains("_bufWidth") ? Convert.ToDouble(dr["_bufWidth"].ToString()) : 620;
                        double bufDepth = dataTable.Columns.Contains("_bufDepth") ? Convert.ToDouble(dr["_bufDepth"].ToString()) : 620;
                        _OhtUtbGroup.SetBufWidth(bufWidth);
                        _OhtUtbGroup.SetBufDepth(bufDepth);
                        _OhtUtbGroup.IsTwoFloorGroup = dataTable.Columns.Contains("_isTwoFloorGroup") ? Convert.ToBoolean(dr["_isTwoFloorGroup"]) : false;
                        ModelManager.Instance.AddNode(_OhtUtbGroup);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[OhtUtbGroup.LoadNode_xml] Row Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[OhtUtbGroup.LoadNode_xml] Error: " + ex.Message);
            }
        }
        public static int LoadLevel = 3;
    }
}
