using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.ComponentModel;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.Fields)]
    public class Link : SimNode
    {
        [Browsable(false)]
        [Storable(true)]
        public uint FromID;

        [Browsable(false)]
        [Storable(true)]
        public uint ToID;

        [Browsable(false)]
        [Storable(true)]
        private bool _twoWay;

        [Browsable(true)]
        [Storable(false)]
        [Category("3. Link Info")]
        [DisplayName("2. FromNode Name")]
        public string FromName
        {
            get
            {
                return ModelManager.Instance.SimNodes[FromID].Name;
            }
        }

        [Browsable(true)]
        [Storable(true)]
        [Category("3. Link Info")]
        [DisplayName("4. ToNode Name")]
        public string ToName
        {
            get
            {
                return ModelManager.Instance.SimNodes[ToID].Name;
            }
        }

        [Browsable(true)]
        [Storable(false)]
        [Category("3. Link Info")]
        [DisplayName("5. Two Way")]
        public bool TwoWay
        {
            get
            {
                return _twoWay;
            }

            set
            {
                _twoWay = value;

                // Each change to TwoWay reapplies the connections between the two endpoint nodes
                // at once.
                InitializeAfterLoad();
            }
        }


        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
            // Set again after the base call and kept equal to LoadLevel.
            _loadLevel = 99999;
        }

        public Link() : base(ModelManager.Instance.GetNodeAbleID)
        {
            _loadLevel = 99999;
        }

        public Link(uint id, string name) : base(id, name)
        {
            _loadLevel = 99999;
        }

        public static int LoadLevel = 99999;

        /// <summary>
        /// 편집기 배치의 링크 (Link 의 UTC 행) : 노드들을 읽은 뒤에
        /// </summary>
        public static void LoadNode_xml()
        {
            foreach (System.Data.DataRow row in Jalvatia.Database.XmlDB.Instance.GetDataTablebyNodeName("Link").Rows)
            {
                var link = new Link(Convert.ToUInt32(row["_id"]), row["_name"].ToString()) { FromID = Convert.ToUInt32(row["FromID"]), ToID = Convert.ToUInt32(row["ToID"]) };
                // Assigned to the field rather than through TwoWay so the setter does not connect
                // nodes while the link is still being built.
                link._twoWay = Convert.ToBoolean(row["_twoWay"]);
                if (ModelManager.Instance.SimNodes.ContainsKey(link.FromID) && ModelManager.Instance.SimNodes.ContainsKey(link.ToID)) // 시뮬레이터가 읽는 노드 사이의 링크만 (ConnectLinks 는 하나라도 없으면 멈춤)
                    ModelManager.Instance.AddNode(link);
            }
        }

        public override void InitializeAfterLoad()
        {
            try
            {
                var leftok = ModelManager.Instance.SimNodes.ContainsKey(FromID);
                var rightok = ModelManager.Instance.SimNodes.ContainsKey(ToID);
                // If either endpoint is missing, nothing is connected and nothing is logged.
                if (leftok && rightok)
                {
                    var nodeFrom = ModelManager.Instance.SimNodes[FromID];
                    var nodeTo = ModelManager.Instance.SimNodes[ToID];

                    nodeFrom.ConnectNode(nodeTo);

                    // The forward direction is always connected. A one-way link explicitly removes
                    // the reverse connection, so switching TwoWay from true to false takes it
                    // away.
                    if (_twoWay)
                        nodeTo.ConnectNode(nodeFrom);
                    else
                        nodeTo.UnconnectNode(nodeFrom);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the caller carries on.
                Logger.ErrorLogger.SaveLog(e);
            }
        }
    }
}
