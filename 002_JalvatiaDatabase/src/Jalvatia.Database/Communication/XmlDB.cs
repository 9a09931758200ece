/*
 * Holds an XML document in memory as model or result data and turns parts of it into DataTables.
 * The root's children are node-type elements indexed in SimClassNames by decoded name. Writes
 * append row elements under a node created on first use, and reads flatten a node's child elements
 * into string columns. Instance is the document being read, which LoadInstance(path) replaces, and
 * SaveInstance is a separate document built for saving. Write methods and Save lock the document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Jalvatia.Database
{
    /// <summary>
    /// XML 모델 / 결과 파일.
    /// 모델: &lt;XmlDB&gt;&lt;노드 타입&gt;&lt;PARAM|RECORD|UTC|DefineElement 열="값" .../&gt;...&lt;/노드 타입&gt;...&lt;/XmlDB&gt;
    /// 결과: &lt;XmlDB&gt;&lt;RECORD&gt;&lt;결과 테이블 헤더="값" ...&gt;&lt;Data&gt;값^값&lt;/Data&gt;...&lt;/결과 테이블&gt;&lt;/RECORD&gt;&lt;/XmlDB&gt;
    /// </summary>
    public class XmlDB
    {
        private const string ROOT = "XmlDB";
        private const string DATA = "Data";

        /// <summary>
        /// Two independent documents, each created on first access with an empty XmlDB root.
        /// </summary>
        private static XmlDB _instance;
        private static XmlDB _saveInstance;

        // 현재 XML (불러온 모델, 시뮬레이션 결과)
        public static XmlDB Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new XmlDB(new XDocument(new XElement(ROOT)));
                return _instance;
            }
        }

        // 저장할 모델
        public static XmlDB SaveInstance
        {
            get
            {
                if (_saveInstance == null)
                    _saveInstance = new XmlDB(new XDocument(new XElement(ROOT)));
                return _saveInstance;
            }
        }

        public static XmlDB LoadInstance()
        {
            return Instance;
        }

        /// <summary>
        /// path 의 XML 을 불러와 현재 XML 로 한다 (path 가 비면 현재 XML)
        /// </summary>
        public static XmlDB LoadInstance(string path)
        {
            if (!string.IsNullOrEmpty(path))
                _instance = new XmlDB(XDocument.Load(path));
            return Instance;
        }

        private readonly XDocument _doc;

        // 노드 타입 이름 → 그 요소
        public Dictionary<string, XElement> SimClassNames { get; } = new Dictionary<string, XElement>();

        private XmlDB(XDocument doc)
        {
            _doc = doc;
            // Only the root's direct children are indexed, and when a node name repeats, the last
            // element wins.
            foreach (XElement node in _doc.Root.Elements())
                SimClassNames[XmlConvert.DecodeName(node.Name.LocalName)] = node;
        }

        public void Save(string path)
        {
            lock (_doc)
                _doc.Save(path);
        }

        private XElement GetNode(string nodeName)
        {
            XElement node;
            if (!SimClassNames.TryGetValue(nodeName, out node))
            {
                // Names are encoded so any string becomes a valid XML name, e.g. "My Node" becomes
                // My_x0020_Node; the readers decode it back.
                node = new XElement(XmlConvert.EncodeLocalName(nodeName));
                _doc.Root.Add(node);
                SimClassNames[nodeName] = node;
            }
            return node;
        }

        private static XElement NewElement(string name, IEnumerable<Tuple<string, string>> values)
        {
            // A null value is written as an empty attribute.
            return new XElement(XmlConvert.EncodeLocalName(name),
                values.Select(v => new XAttribute(XmlConvert.EncodeLocalName(v.Item1), v.Item2 ?? string.Empty)));
        }

        public void InsertData(XML_ELEMENT element, string nodeName, List<Tuple<string, string>> values)
        {
            lock (_doc)
                GetNode(nodeName).Add(NewElement(element.ToString(), values));
        }

        public void InsertNodeAttribute(string tableName, List<Tuple<string, string>> values)
        {
            lock (_doc)
                GetNode(XML_ELEMENT.RECORD.ToString()).Add(NewElement(tableName, values));
        }

        public void InsertNodeWithChildren(List<(string, string)> headers, string tableName, List<string> children)
        {
            XElement table = NewElement(tableName, headers.Select(h => new Tuple<string, string>(h.Item1, h.Item2)));
            // Each child string becomes one Data element, in list order. The table is built before
            // taking the lock, and only the append is locked.
            table.Add(children.Select(c => new XElement(DATA, c)));
            lock (_doc)
                GetNode(XML_ELEMENT.RECORD.ToString()).Add(table);
        }

        /// <summary>
        /// nodeName 아래 element 행들 (nodeName 이 없으면 null)
        /// </summary>
        public DataTable SelectTable(XML_ELEMENT element, string nodeName)
        {
            XElement node;
            if (!SimClassNames.TryGetValue(nodeName, out node))
                return null;
            return ToDataTable(nodeName, node.Elements(element.ToString()));
        }

        /// <summary>
        /// nodeName 아래 모든 행 (nodeName 이 없으면 빈 표)
        /// </summary>
        public DataTable GetDataTablebyNodeName(string nodeName)
        {
            XElement node;
            SimClassNames.TryGetValue(nodeName, out node);
            // Unlike SelectTable, a missing node gives an empty table rather than null, and every
            // child element is returned whatever its name.
            return ToDataTable(nodeName, node == null ? Enumerable.Empty<XElement>() : node.Elements());
        }

        private static DataTable ToDataTable(string name, IEnumerable<XElement> rows)
        {
            DataTable table = new DataTable(name);
            List<XElement> lstRow = rows.ToList();
            // Columns are the union of attribute names over all rows, typed string. Rows <PARAM
            // a="1"/> and <PARAM b="2"/> give columns a and b, and a row without an attribute
            // leaves that cell DBNull. Element names and text content are not copied.
            foreach (XAttribute attr in lstRow.SelectMany(r => r.Attributes()))
            {
                string col = XmlConvert.DecodeName(attr.Name.LocalName);
                if (!table.Columns.Contains(col))
                    table.Columns.Add(col, typeof(string));
            }
            foreach (XElement row in lstRow)
            {
                DataRow dataRow = table.NewRow();
                foreach (XAttribute attr in row.Attributes())
                    dataRow[XmlConvert.DecodeName(attr.Name.LocalName)] = attr.Value;
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }
}
