/*
 * Update-driven node that carries an event handler, a file name and a time string as public
 * fields. Its update step does no work.
 */
using Simulation.Engine;
using System;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    public class PlayBackSaveNode : UpdateNode
    {
        public System.EventHandler eventHandler;
        public string FileName;
        public string Time;
        public PlayBackSaveNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {

        }
        protected override void UpdatingFunc(Time simTime)
        {
            
        }
       
    }
}
