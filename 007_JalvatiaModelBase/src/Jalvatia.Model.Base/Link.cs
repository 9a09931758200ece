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

                InitializeAfterLoad();
            }
        }


        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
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

        public override void InitializeAfterLoad()
        {
            try
            {
                var leftok = ModelManager.Instance.SimNodes.ContainsKey(FromID);
                var rightok = ModelManager.Instance.SimNodes.ContainsKey(ToID);
                if (leftok && rightok)
                {
                    var nodeFrom = ModelManager.Instance.SimNodes[FromID];
                    var nodeTo = ModelManager.Instance.SimNodes[ToID];

                    nodeFrom.ConnectNode(nodeTo);

                    if (_twoWay)
                        nodeTo.ConnectNode(nodeFrom);
                    else
                        nodeTo.UnconnectNode(nodeFrom);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
    }
}
