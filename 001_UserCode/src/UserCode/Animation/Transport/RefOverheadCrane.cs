/*
 * Turns each row of the OverheadCrane XML table into a RefOverheadCrane node with a name, an
 * offset ID, a layer, a position and model and animation file paths, and adds it to the caller's
 * ID dictionary. CreateObject supplies a Box 1000 on each side.
 */
using DevExpress.XtraPrinting.Native;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using THREE;
using DevExpress.XtraEditors.Filtering.Templates;
using DevExpress.XtraRichEdit.Handlers;
using System.Drawing.Design;

namespace Jalvatia.Animation.User.UserClass
{
    class RefOverheadCrane : NodeReference
    {
        public RefOverheadCrane(uint id, string name) : base(id, name)
        {

        }

        public static object CreateObject()
        {
            return new Box(1000, 1000, 1000);
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //Xml로 디비 가져오기
            XmlDB xmlDB = XmlDB.Instance;


            foreach (System.Data.DataRow reader in xmlDB.GetDataTablebyNodeName("OverheadCrane").Rows)
            {
                try
                {
                    string name = NodeReference.TryGetString(reader, "_name", string.Empty);
                    // A missing _id reads as 0, so the ID becomes IndexFactor itself; with
                    // IndexFactor 1000, an _id of 5 gives 1005.
                    uint ID = NodeReference.TryGetUInt(reader, "_id", 0) + IndexFactor;
                    uint NodeLayer = NodeReference.TryGetUInt(reader, "Node_Layer", 1);
                    RefOverheadCrane progress = new RefOverheadCrane(ID, name);

                    progress.Node_Layer = NodeLayer;
                    progress.Position = TryGetPosition(reader, "Position", "0,0,0"); ;
                    progress.ModelFilePath = TryGetString(reader, "modelFilePath", string.Empty);
                    progress.AnimationFilePath = TryGetString(reader, "AniFilePath", string.Empty);


                    // Dictionary.Add throws on a key already present, so a second row with the
                    // same offset ID goes to the catch and the first node stays registered.
                    NodeReferenceByID.Add(progress.ID, progress);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }

        }

    }                //End Class
}                                //End NameSpace
