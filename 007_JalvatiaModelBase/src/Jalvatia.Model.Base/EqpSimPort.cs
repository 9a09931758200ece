/*
 * A simulation port that also carries the equipment step it belongs to. Every constructor forwards
 * its arguments to the matching SimPort constructor and then sets the step. For serialization the
 * step reference is swapped for its EqpStepID, and on deserialization the step is looked up by
 * that ID in FactoryManager.Instance.MES.EqpSteps, so the MES steps must already be loaded.
 */
using Newtonsoft.Json;
using System;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EqpSimPort : Simulation.Engine.SimPort
    {
        [JsonIgnoreAttribute]
        private EqpStep _eqpStep;

        [Simulation.Engine.Storable(false)]
        private UInt32 _eqpStep4Serial;

        public EqpStep EqpStep
        {
            get { return _eqpStep; }
            set { _eqpStep = value; }
        }

        /// <summary>
        /// The constructors differ only in which entity and node arguments reach the SimPort base
        /// constructor.
        /// </summary>
        public EqpSimPort(int portType, EqpStep eqpStep) : base(portType)
        {
            EqpStep = eqpStep;
        }

        public EqpSimPort(int portType, Simulation.Engine.SimObj entity, EqpStep eqpStep) : base(portType, entity)
        {
            EqpStep = eqpStep;
        }

        public EqpSimPort(int portType, Simulation.Engine.SimNode fromNode, EqpStep eqpStep) : base(portType, fromNode)
        {
            EqpStep = eqpStep;
        }

        public EqpSimPort(int portType, Simulation.Engine.SimObj entity, Simulation.Engine.SimNode fromNode, EqpStep eqpStep) : base(portType, entity, fromNode)
        {
            EqpStep = eqpStep;
        }

        public EqpSimPort(int portType, Simulation.Engine.SimNode fromNode, Simulation.Engine.SimNode toNode, Simulation.Engine.SimObj entity, EqpStep eqpStep) : base(portType, fromNode, toNode, entity)
        {
            EqpStep = eqpStep;
        }

        public void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_eqpStep != null)
            {
                _eqpStep4Serial = _eqpStep.EqpStepID;
                _eqpStep = null;
            }
        }

        public void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            _eqpStep = FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == _eqpStep4Serial);
        }
    }
}
