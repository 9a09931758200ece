/*
 * Node whose control decisions can be supplied as C# source text. Each ScriptCode_ property holds
 * a script. At initialization, when the model manager is in script mode, each non-empty script is
 * compiled with CS-Script into a delegate and stored in the matching ScriptFunction_ property.
 * Scripts are paired with their properties by reflection on field names rather than by a fixed
 * list, so a subclass that adds another ScriptCode_/ScriptFunction_ pair with the same suffix is
 * picked up too.
 */
using CSScriptLib;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// 스크립트가 부착된 Node (크레인 제어기 같은, 기존 Node에서 로직만 수정해야할경우 ~ )
    /// </summary>
    public class ScriptNode : SimNode
    {
        /// <summary>
        /// 공통 (경로산출 스크립트까지)
        /// </summary>


        public string ScriptCode_RouteCost { get; set; }

        public string ScriptCode_OCUControl { get; set; }

        public string ScriptCode_ZCUControl { get; set; }

        public string ScriptCode_IdleAgvProcess { get; set; }

        public string ScriptCode_CmdScheduleCost { get; set; }

        public string ScriptCode_GetEmptyRack { get; set; }

        public string ScriptCode_DistributionLogic { get; set; }

        public string ScriptCode_DispatchCommands { get; set; }

        /// <summary>
        /// EvalFunction
        /// </summary>
        public dynamic ScriptFunction_RouteCost { get; set; }

        public dynamic ScriptFunction_OCUControl { get; set; }

        public object ScriptFunction_ZCUControl { get; set; }

        public dynamic ScriptFunction_IdleAgvProcess { get; set; }

        public dynamic ScriptFunction_CmdScheduleCost { get; set; }

        public dynamic ScriptFunction_GetEmptyRack { get; set; }

        public object ScriptFunction_DistributionLogic { get; set; }

        public dynamic ScriptFunction_DispatchCommands { get; set; }

        /// <summary>
        /// BScriptMode
        /// </summary>
        public bool BScriptMode_RouteCost { get; set; } = false;

        public bool BScriptMode_OCUControl { get; set; } = false;

        public bool BScriptMode_ZCUControl { get; set; } = false;

        public bool BScriptMode_IdleAgvProcess { get; set; } = false;

        public bool BScriptMode_CmdScheduleCost { get; set; } = false;

        public bool BScriptMode_GetEmptyRack { get; set; } = false;

        public bool BScriptMode_DistributionLogic { get; set; } = false;

        public bool BScriptMode_DispatchCommands { get; set; } = false;

        public ScriptNode() : base(ModelManager.Instance.GetNodeAbleID)
        {
        }

        public ScriptNode(uint id) : base(id)
        {
        }

        public ScriptNode(uint id, string name) : base(id, name)
        {

        }

        /// <summary>
        /// The base initialization runs first. Scripts are compiled only when
        /// ModelManager.Instance.IsScriptMode is set; otherwise every ScriptFunction_ property
        /// keeps its current value.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            if (ModelManager.Instance.IsScriptMode)
                InitializeScriptFunction();
        }

        public virtual void InitializeScriptFunction()
        {
            try
            {
                List<FieldInfo> fieldInfos = new List<FieldInfo>();

                TXNode.GetFieldInfo(this.GetType(), ref fieldInfos);

                // Fields declared on SimNode itself are left out by comparing declaring type
                // names, so only this class and its subclasses contribute scripts.
                var scriptCodes = fieldInfos.Where(x => x.Name.Contains("ScriptCode") && typeof(SimNode).Name != x.DeclaringType.Name).ToList();

                if (scriptCodes.Count > 0)
                {
                    foreach (var kv in scriptCodes)
                    {
                        // Takes the text after the first "ScriptCode", so the field name needs
                        // text before it. A name like "<ScriptCode_RouteCost>k__BackingField"
                        // splits into "<" and "_RouteCost>k__BackingField", and that second piece
                        // appears only in "<ScriptFunction_RouteCost>k__BackingField". A name that
                        // starts with "ScriptCode" leaves a single piece, and the index error ends
                        // the whole loop through the outer catch.
                        string backName = kv.Name.Split(new string[] { "ScriptCode" }, StringSplitOptions.RemoveEmptyEntries)[1];

                        var find = fieldInfos.Find(x => x.Name.Contains("ScriptFunction") && x.Name.Contains(backName));

                        if (find != null)
                        {
                            string script = kv.GetValue(this) as string;

                            if (!string.IsNullOrEmpty(script)) // 모델 파일은 비어 있는 스크립트를 "" 로 읽음
                            {
                                try
                                {
                                    // The evaluator is reset before each script, so each
                                    // CreateDelegate call starts from a freshly reset evaluator.
                                    CSScript.Evaluator.Reset(true);

                                    dynamic getFunc = CSScript.Evaluator.CreateDelegate(script);

                                    find.SetValue(this, getFunc);
                                }
                                catch (Exception e)
                                {
                                    // A script that fails to compile is only logged to the
                                    // console. Its ScriptFunction_ property keeps its old value,
                                    // and the loop goes on to the next script.
                                    Console.WriteLine(e);
                                }
                            }
                        }
                    }
                }

            }

            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }
    }
}
