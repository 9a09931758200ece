/*
 * Loads PlateJoining_MC rows from the XML table into RefPlateJoining_MC nodes, each of which also
 * keeps a comma-separated plate order text read from the _plateOrderDataText column.
 * UpdatePlateData rebuilds that text from the in-memory plate list, and LoadPlateDate splits
 * stored text into entries. Each node goes into the caller's ID dictionary under its offset ID. A
 * row that throws is printed to the console and skipped, and later rows still load.
 */
using DevExpress.XtraPrinting.Native;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using THREE;
using DevExpress.XtraEditors.Filtering.Templates;
using DevExpress.XtraRichEdit.Handlers;
using System.Drawing.Design;

namespace Jalvatia.Animation.User.UserClass
{
     public class RefPlateJoining_MC : NodeReference
    {
        #region Dispatcher
        /// <summary>
        /// Holds the Text of the plates joined by commas, in list order. PlateListText exposes it
        /// and is hidden from property grids.
        /// </summary>
        string _plateOrderDataText = "";
        List<PartItem> _lstPlate = new List<PartItem>();

        [Browsable(false)]
        public string PlateListText { get => _plateOrderDataText; set => _plateOrderDataText = value; }

        #endregion
        public RefPlateJoining_MC(uint id, string name) : base(id, name)
        {

        }

        public static object CreateObject()
        {
            return new Box(1000, 1000, 1000);
        }
        /// <summary>
        /// Overwrites the order text with the Text of every plate joined by commas, with no
        /// trailing comma. Plates A, B and C give "A,B,C", a single plate gives "A", and an empty
        /// list gives an empty string.
        /// </summary>
        public void UpdatePlateData()
        {
            _plateOrderDataText = string.Empty;
            // 각각의 부품 편집
            for (int i = 0; i < _lstPlate.Count; i++)
            {
                if (i == _lstPlate.Count - 1)// 마지막이면 , 없이 저장
                {
                    _plateOrderDataText = _plateOrderDataText + _lstPlate[i].Text.ToString();
                }
                else // 있으면 , 있게 저장
                {
                    _plateOrderDataText = _plateOrderDataText + _lstPlate[i].Text.ToString() + ",";
                }
            }
        }

        void LoadPlateDate(string text)
        {
            // Empty pieces, such as the one from an empty text or from ",,", are skipped.
            string[] parts = text.Split(',');
            foreach (string item in parts)
            {
                if (string.IsNullOrEmpty(item)) continue;

            }



        }



        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //Xml로 디비 가져오기
            XmlDB xmlDB = XmlDB.Instance;


            foreach (System.Data.DataRow reader in xmlDB.GetDataTablebyNodeName("PlateJoining_MC").Rows)
            {
                try
                {
                    string name = NodeReference.TryGetString(reader, "_name", string.Empty);
                    // The stored _id is shifted by IndexFactor, so a missing _id gives IndexFactor
                    // itself.
                    uint ID = NodeReference.TryGetUInt(reader, "_id", 0) + IndexFactor;
                    uint NodeLayer = NodeReference.TryGetUInt(reader, "Node_Layer", 1);
                    RefPlateJoining_MC progress = new RefPlateJoining_MC(ID, name);

                    progress.Node_Layer = NodeLayer;
                    progress.Position = TryGetPosition(reader, "Position", "0,0,0"); ;
                    // PlateListText must be filled before the next call, because that call reads
                    // it back.
                    progress.PlateListText = TryGetString(reader, "_plateOrderDataText", string.Empty);
                    progress.LoadPlateDate(progress.PlateListText);
                    progress.ModelFilePath = TryGetString(reader, "modelFilePath", string.Empty);
                    progress.AnimationFilePath = TryGetString(reader, "AniFilePath", string.Empty);
                    // A duplicate ID makes Dictionary.Add throw, so that row is printed and
                    // dropped, and the first node is kept.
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
