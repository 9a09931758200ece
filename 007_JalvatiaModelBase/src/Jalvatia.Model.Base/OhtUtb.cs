/*
 * Loads UTB buffers from the XML table "OhtUtb" and attaches each one to its buffer group. Every
 * row needs a _parentID that names a BufferGroup already present in SimNodes. The new Buffer joins
 * that group's BufferList and is then added to ModelManager.
 */
using Simulation.Engine;
using System;
using System.Data;
using System.Drawing;

namespace Jalvatia.Model.Base
{
    public class OhtUtb : Buffer
    {
        public OhtUtb(uint id, string name) : base(id, name)
        {

        }

        public static void LoadNode_xml()
        {
            try
            {
                DataTable dataTable = Database.XmlDB.Instance.GetDataTablebyNodeName("OhtUtb");
                // A missing table makes this loop throw, and the outer catch logs it through
                // ErrorLogger.
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Any row error is swallowed with no output, so a bad row simply does not
                    // appear in the model.
                    try
                    {
                        string name = dr["_name"].ToString();
                        uint id = Convert.ToUInt32(dr["_id"]);
                        string nodeLayer = Convert.ToString(dr["Node_Layer"]);
                        string[] strArray = dr["Position"].ToString().Split(',');
                        double x = Convert.ToDouble(strArray[0]);
                        double y = Convert.ToDouble(strArray[1]);
                        double z = Convert.ToDouble(strArray[2]);

                        System.Drawing.Color color = Color.Transparent;
                        if (dataTable.Columns.Contains("Color"))
                        {
                            color = ParseColorString(dr["Color"].ToString());
                        }


                        Buffer _OhtUtb = new Buffer(id, name);
                        uint BufferGroupID = Convert.ToUInt32(dr["_parentID"]);
                        _OhtUtb.SetParentID(BufferGroupID);
                        (ModelManager.Instance.SimNodes[BufferGroupID] as BufferGroup).BufferList.Add(_OhtUtb);
                        _OhtUtb.MeshColor = color;
                        _OhtUtb.IsGenEmptyPart = dataTable.Columns.Contains("_isGenEmptyPart") ? Convert.ToBoolean(dr["_isGenEmptyPart"]) : false;
                        _OhtUtb.GenPartType = dataTable.Columns.Contains("_genPartType") ? dr["_genPartType"].ToString() : string.Empty;
                        _OhtUtb.LayerName = nodeLayer;
                        _OhtUtb.Layer = Convert.ToInt32(nodeLayer);
                        // Only the height is set, 0.5 * 1000 = 500 along z, with zero width and
                        // depth.
                        _OhtUtb.Size = new Jalvatia.Geometry.PVector3(0, 0, 0.5 * 1000);
                        _OhtUtb.PosVec3 = new Jalvatia.Geometry.PVector3(x, y, z);

                        // Loading and unloading times default to 30 when their columns are absent.
                        _OhtUtb.LoadingTime = dataTable.Columns.Contains("_loadingTime") ? Convert.ToDouble(dr["_loadingTime"]) : 30;
                        _OhtUtb.UnLoadingTime = dataTable.Columns.Contains("_unLoadingTime") ? Convert.ToDouble(dr["_unLoadingTime"]) : 30;

                        ModelManager.Instance.AddNode(_OhtUtb);
                    }
                    catch
                    { }

                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        public static int LoadLevel = 4;
    }
}
