/*
 * Round-trips rows through the XmlDB save document and a fresh load, and checks the XML layout
 * that a reader walking the elements expects. Rows are lists of (column, value) pairs filed under
 * an element kind (PARAM or RECORD) and a node name. After LoadInstance they come back as
 * DataTables in insertion order. The first test also pins how lookups answer a name that was never
 * saved; the second builds result nodes on a document loaded from a bare root element and reads
 * the saved file with XmlReader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Jalvatia.Database;
using Xunit;

namespace Jalvatia.Tests.Database
{
    public class XmlDBTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "jv_xmldb_" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            File.Delete(_path);
        }

        private static List<Tuple<string, string>> Row(string id, string name)
        {
            return new List<Tuple<string, string>> { Tuple.Create("ID", id), Tuple.Create("Name", name), Tuple.Create("_pos vec", "1,2,3") };
        }

        [Fact]
        public void SavedModelRows_ComeBackFromAFreshLoad()
        {
            // The save document is one for the program: empty it first, as the designer's save does.
            XmlDB.SaveInstance.SimClassNames.Values.ToList().ForEach(x => x.RemoveNodes());
            // The two Conveyor rows go in as PARAM and the zone row as RECORD, which decides where
            // the lookups below find them.
            XmlDB.SaveInstance.InsertData(XML_ELEMENT.PARAM, "Conveyor", Row("3", "CV_3"));
            XmlDB.SaveInstance.InsertData(XML_ELEMENT.PARAM, "Conveyor", Row("5", "CV_5"));
            XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE.ToString(), Row("1", "BAY_1"));
            XmlDB.SaveInstance.Save(_path);

            XmlDB db = XmlDB.LoadInstance(_path);

            // An empty path to LoadInstance gives back the instance already loaded instead of
            // reading a file.
            Assert.Same(db, XmlDB.LoadInstance(""));
            Assert.True(db.SimClassNames.ContainsKey("Conveyor"));
            DataTable conveyors = db.SelectTable(XML_ELEMENT.PARAM, "Conveyor");
            Assert.Equal(2, conveyors.Rows.Count);
            // Rows keep insertion order, so index 1 is the row for ID 5; a column name with a
            // space, "_pos vec", survives the round trip.
            Assert.Equal("CV_5", conveyors.Rows[1]["Name"]);
            Assert.Equal("1,2,3", conveyors.Rows[0]["_pos vec"]);
            // The zone row was filed as RECORD, so asking for it as PARAM gives an empty table
            // rather than null.
            Assert.Empty(db.SelectTable(XML_ELEMENT.PARAM, TABLE_TYPE.ZONE.ToString()).Rows);
            // GetDataTablebyNodeName, given only the node name, finds the record on
            // XmlDB.Instance, which now answers with the loaded data.
            Assert.Equal("BAY_1", XmlDB.Instance.GetDataTablebyNodeName(TABLE_TYPE.ZONE.ToString()).Rows[0]["Name"]);

            // For a name never saved the two lookups differ: SelectTable returns null, while
            // GetDataTablebyNodeName returns an empty table.
            Assert.Null(db.SelectTable(XML_ELEMENT.PARAM, "NoSuchNode"));
            Assert.Empty(db.GetDataTablebyNodeName("OverheadCrane").Rows);
        }

        [Fact]
        public void ResultTables_ReadTheWayXmlViewFormReadsThem()
        {
            // Loads a document that is only an empty XmlDB root, so the two nodes added next are
            // the only ones saved.
            XmlDB.LoadInstance(WriteEmpty());
            // The pairs become attributes of a TRF_CON element and each string becomes a child
            // Data element holding it as text, which is the layout the reader loop below expects.
            XmlDB.Instance.InsertNodeWithChildren(new List<(string, string)> { ("ID", "4"), ("NAME", "CV_4") }, "TRF_CON", new List<string> { "1.5", "2.25" });
            XmlDB.Instance.InsertNodeAttribute("OHT_NETWORK", new List<Tuple<string, string>> { Tuple.Create("ID", "9") });
            XmlDB.Instance.Save(_path);

            var tables = new List<string>();
            var data = new List<string>();
            using (XmlReader xr = XmlReader.Create(_path))
            {
                xr.MoveToContent();
                // Elements two or more levels below the root that carry attributes count as
                // tables, listed as name:ID; for a Data element the reader steps once more onto
                // its text and records that value.
                while (xr.Read())
                {
                    if (xr.IsStartElement() && xr.Depth >= 2 && xr.AttributeCount > 0)
                        tables.Add(xr.Name + ":" + xr.GetAttribute("ID"));
                    else if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                    {
                        xr.Read();
                        data.Add(xr.Value);
                    }
                }
            }

            // Both nodes appear in insertion order, and the Data children are not taken for
            // tables.
            Assert.Equal(new[] { "TRF_CON:4", "OHT_NETWORK:9" }, tables);
            Assert.Equal(new[] { "1.5", "2.25" }, data);
        }

        private string WriteEmpty()
        {
            File.WriteAllText(_path, "<XmlDB />");
            return _path;
        }
    }
}
