/*
 * Defines a base command with empty virtual Execute, Undo and RemoveCommand hooks, and a static
 * history that records stackable commands up to a cap and undoes the newest one. It also has
 * static helpers that build ObjectReference instances through reflection. CreateMatchRefObj finds
 * a type by the node type with a "Ref" prefix, tries its public constructors from most to fewest
 * parameters, and invokes the first one whose signature fits a known shape. GetNodeByCreatedModel
 * invokes a given constructor with the leading items of an argument list and stores the
 * constructor and arguments on the new object. Both helpers log exceptions and return null, and
 * CommandHistory keeps its list and cap in static fields, so all callers share one history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Newtonsoft.Json;
using Jalvatia.Animation;

namespace Jalvatia.Designer.DataClass.Command
{
    public class Command
    {
        /// <summary>
        /// When false, CommandHistory.Execute runs the command without recording it, so Undo can
        /// never reach it.
        /// </summary>
        public bool isStack = true;
        public virtual void Execute()
        {
        }
        /// <summary>
        /// CommandHistory.Undo passes a new empty list on each call and drops it afterwards.
        /// </summary>
        public virtual void Undo(List<uint> ids)
        {
        }

        /// <summary>
        /// CommandHistory calls this on the oldest entry just before evicting it at the cap.
        /// </summary>
        public virtual void RemoveCommand()
        {

        }

        /// <summary>
        /// Returns null in four cases: the "Ref" key is missing, the first registered type is null,
        /// no constructor matches, or an exception escapes. The name argument joins nodeType and
        /// ownId, so nodeType "X" with ownId 3 gives "X3".
        /// </summary>
        public static ObjectReference CreateMatchRefObj(
            string nodeType, uint ownId, Dictionary<String,List< Type>> refObjTypes, uint id, Object jsonMessage, Dictionary<UInt32, UInt32> matchSimIDByEditorID,
            Dictionary<uint, NodeReference> nodeReferenceByID,ref Dictionary<UInt32, NodeReference> insertingNodeByEditorId)
        {
            try
            {
                string type = "Ref" + nodeType;   
                if (refObjTypes.ContainsKey(type) == false) 
                { 
                    return null;
                }
                // Only the first type registered under the key is used.
                var t = refObjTypes[type][0];
                if (t == null)
                {
                    return null;
                }
                var constructorInfos = t.GetConstructors(
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).ToList();
                // Sorts by parameter count, highest first, so the richest matching constructor
                // wins. For example, counts 1, 6 and 2 are tried in the order 6, 2, 1.
                constructorInfos.Sort((x, y) =>
                {
                    int param = x.GetParameters().Length;
                    return y.GetParameters().Length.CompareTo(param);
                });
                ObjectReference simulNode = null;
                // When no message is given, a plain object is passed to constructors instead of
                // null.
                object jsonMessage_ = new object() ;
                if (jsonMessage != null)
                {
                    // Re-parses the message from its ToString text, so the value must render as
                    // JSON. The untyped Json.NET result is what constructors receive.
                    jsonMessage_ = JsonConvert.DeserializeObject(jsonMessage.ToString());
                }
                foreach (var constructorInfo in constructorInfos)
                {
                    // If a constructor throws, the error is logged and the loop moves on to the
                    // next candidate.
                    try
                    {
                        var paramInfos = constructorInfo.GetParameters();
                        // Writes each candidate's parameter count and types to the console.
                        Console.WriteLine($"생성자 파라미터 수: {paramInfos.Length}");
                        foreach (var paramInfo in paramInfos)
                        {
                            Console.WriteLine($"파라미터 타입: {paramInfo.ParameterType}");
                        }
                        // This six-parameter shape gets insertingNodeByEditorId as its last
                        // argument. The constructor receives the caller's dictionary object, so
                        // entries it adds are visible to the caller.
                        if (constructorInfo.GetParameters().Length == 6 &&
                            paramInfos[0].ParameterType == typeof(uint) &&
                            paramInfos[1].ParameterType == typeof(string) &&
                            paramInfos[2].ParameterType == typeof(object) &&
                            paramInfos[3].ParameterType == typeof(Dictionary<UInt32, UInt32>) &&
                            paramInfos[4].ParameterType == typeof(Dictionary<uint, NodeReference>) &&
                            paramInfos[5].ParameterType == typeof(Dictionary<uint, NodeReference>)) 
                        {
                            dynamic o = constructorInfo.Invoke(new object[]
                            {
                                id, nodeType + ownId, jsonMessage_, matchSimIDByEditorID, nodeReferenceByID,insertingNodeByEditorId
                            });
                            simulNode = o;
                            break;
                        }
                        
                        else if (constructorInfo.GetParameters().Length == 5 &&
                                 paramInfos[0].ParameterType == typeof(uint) &&
                                 paramInfos[1].ParameterType == typeof(string) &&
                                 paramInfos[2].ParameterType == typeof(object) &&
                                 paramInfos[3].ParameterType == typeof(Dictionary<UInt32, UInt32>) &&
                                 paramInfos[4].ParameterType == typeof(Dictionary<uint, NodeReference>))
                        {
                            dynamic o = constructorInfo.Invoke(new object[]
                            {
                                id, nodeType + ownId, jsonMessage_, matchSimIDByEditorID, nodeReferenceByID
                            });
                            simulNode = o;
                            break;
                        }
                        else if (constructorInfo.GetParameters().Length == 4 &&
                                 paramInfos[0].ParameterType == typeof(uint) &&
                                 paramInfos[1].ParameterType == typeof(string) &&
                                 paramInfos[2].ParameterType == typeof(object) &&
                                 paramInfos[3].ParameterType == typeof(Dictionary<UInt32, UInt32>))
                        {
                            dynamic o = constructorInfo.Invoke(new object[]
                            {
                                id, nodeType + ownId, jsonMessage_, matchSimIDByEditorID
                            });
                            simulNode = o;
                            break;
                        }
                        else if (paramInfos.Length==1 && paramInfos[0].ParameterType==typeof(uint))
                        {
                            dynamic o = constructorInfo.Invoke(new object[]
                            {
                                id
                            });
                            simulNode = o;
                            break;
                        }
                        else if (constructorInfo.GetParameters().Length == 2 &&
                                 paramInfos[0].ParameterType == typeof(uint) &&
                                 paramInfos[1].ParameterType == typeof(string))
                        {
                            dynamic o = constructorInfo.Invoke(new object[]
                            {
                                id, nodeType + ownId
                            });
                            simulNode = o;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorLogger.SaveLog(e);
                    }
                }

                // Stays null when the loop ends without any branch matching.
                if (simulNode == null)
                {
                    return null;
                }
                else
                {
                    return simulNode;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }

            return null;

        }

        public void RemoveProcess(NodeReference node)
        {
            // Only RefLink nodes are examined. The "as" casts give null for any endpoint that is
            // not a RefDiverter.
            if (node is RefLink)
            {
                var refdiverterFrom = (((node as RefLink)).FromNode) as Jalvatia.Animation.User.RefDiverter;
                var refdiverterTo = (((node as RefLink)).ToNode) as Jalvatia.Animation.User.RefDiverter;
            }
        }

        /// <summary>
        /// Chooses how many arguments to pass from the constructor's parameter count, which must be
        /// 5, 4, 2 or 1, and takes them from the front of the list. Any other count, a list that is
        /// too short, or a failing invoke returns null.
        /// </summary>
        public static ObjectReference GetNodeByCreatedModel(System.Reflection.ConstructorInfo c,
            List< Object> parameters)
        {
            try
            {
                if(c.GetParameters().Length ==5)
                {
                    dynamic tempInstance = c.Invoke(
                        new object[]
                        {
                            parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]
                        });
                    // Assigned through dynamic, so the new object must expose construct and
                    // createParameters. Otherwise the runtime binder throws, which is logged, and
                    // null is returned.
                    tempInstance.construct = c;
                    tempInstance.createParameters = new List<object>
                        {parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]};
                    return tempInstance;
                }
                else if (c.GetParameters().Length == 4)
                {
                    dynamic tempInstance = c.Invoke(new object[] { parameters[0], parameters[1], parameters[2], parameters[3] });
                    tempInstance.construct = c;
                    tempInstance.createParameters = new List<object> { parameters[0], parameters[1], parameters[2], parameters[3] };
                    return tempInstance;
                }
                else if (c.GetParameters().Length == 1)
                {
                    dynamic tempInstance = c.Invoke(new object[] { parameters[0] });
                    tempInstance.construct = c;
                    tempInstance.createParameters = new List<object> { parameters[0]};
                    return tempInstance;
                }
                else if (c.GetParameters().Length == 2)
                {
                    dynamic tempInstance = c.Invoke(new object[] { parameters[0], parameters[1] });
                    tempInstance.construct = c;
                    tempInstance.createParameters = new List<object> { parameters[0], parameters[1] };
                    return tempInstance;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }

            return null;
        }
    }

    public class CommandHistory
    {
        /// <summary>
        /// Maximum number of recorded commands. With 10 stored, an 11th stackable Execute evicts
        /// the first one and then adds, which leaves 10.
        /// </summary>
        public static int CommandCount = 10;

        public static List<Command> Commands = new List<Command>();

        /// <summary>
        /// The command is recorded before it runs, so it stays in the history even if its Execute
        /// throws.
        /// </summary>
        public static void Execute(Command c)
        {
            if (c.isStack)
            {
                if (CommandCount == Commands.Count)
                {
                    // RemoveCommand is called before RemoveAt so the evicted command can act while
                    // it is still held.
                    Commands.First().RemoveCommand();
                    Commands.RemoveAt(0);
                }

                Commands.Add(c);
            }

            c.Execute();
        }

        /// <summary>
        /// Pops and undoes only the newest recorded command. An empty history makes this a no-op.
        /// </summary>
        public static void Undo()
        {
            if (Commands.Count > 0)
            {
                List<uint> ids = new List<uint>();
                var c = Commands[Commands.Count - 1];
                // The undo runs before removal, so an exception here leaves the command in the
                // history.
                Commands[Commands.Count - 1].Undo(ids);
                Commands.RemoveAt(Commands.Count - 1);
            }
        }
    }
}
