/*
 * Finds the simulation types in the Base, User and Element model assemblies by reflection and
 * caches them in static lists. These are node types, the subset offered for insertion, transport
 * node types, simulation object types and coupled model types. Each list is built the first time
 * it is read and then returned as the same instance for the rest of the process. Nothing here
 * clears a cache, so types from assemblies loaded later are not picked up. GetCategoryType maps a
 * node type to a category name by walking up its base classes.
 */
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Model.Base;
using Logger;
using System.Windows;
using System.Reflection;

namespace Jalvatia.Model.Base
{
    public class TypeDefine
    {
        /// <summary>
        /// The SimNodeTypes getter fills this together with _insertableSimNodeTypes. The two must
        /// stay in step, because InsertableSimNodeTypes relies on that getter to fill its list.
        /// </summary>
        static List<Type> _simNodeTypes = null;
        static List<Type> _insertableSimNodeTypes = null;
        static List<Type> _txNodeTypes = null;
        static List<Type> _simObjTypes = null;
        static List<Type> _coupledModelTypes = null;

        public static List<Type> SimNodeTypes
        {            
            get
            {
                // The returned list is the cached instance itself, so a caller that adds or
                // removes items changes what every later reader sees.
                if (_simNodeTypes == null)
                {
                    List<Type> simNodeTypes = new List<Type>();

                    try
                    {
                        // An assembly that cannot be found gives null and is skipped, so a missing
                        // User or Element assembly only makes the list shorter.
                        Assembly baseAs = Assembly.LoadWithPartialName("Jalvatia.Model.Base"); // Assembly from Base dll
                        if (baseAs != null)
                            simNodeTypes.AddRange(baseAs.GetTypes().ToList());

                        Assembly userAs = Assembly.LoadWithPartialName("Jalvatia.Model.User");  // Assembly from User dll
                        if (userAs != null)
                            simNodeTypes.AddRange(userAs.GetTypes().ToList());

                        Assembly elementAs = Assembly.LoadWithPartialName("Jalvatia.Model.Element"); // Assembly from Element dll
                        if (elementAs != null)
                            simNodeTypes.AddRange(elementAs.GetTypes().ToList());

                        // After RemoveAt, the index steps back so that the item which moved into
                        // slot i is checked as well. Without this, every type right after a
                        // removed one would be skipped. Trace for [A, B, C] where A and B fail the
                        // test: at i=0, A is removed and i goes to -1, then back to 0. B is now at
                        // 0 and is removed the same way. C ends up at 0 and is kept.
                        for (int i = 0; i < simNodeTypes.Count; i++)
                        {
                            if (!simNodeTypes[i].IsSameBaseType(typeof(SimNode)))
                            {
                                simNodeTypes.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // If anything above throws, the error is logged and whatever was gathered
                        // before the failure is filtered the same way. Types from assemblies read
                        // earlier still reach the cache. The cache is set even then and is never
                        // retried.
                        ErrorLogger.SaveLog(e);
                        simNodeTypes.RemoveAll(t => t == null || !t.IsSameBaseType(typeof(SimNode)));
                    }

                    _simNodeTypes = simNodeTypes;
                    // Starts from a copy, so removals here do not touch _simNodeTypes.
                    _insertableSimNodeTypes = _simNodeTypes.ToList();
                    // Loops over a snapshot array, because removing from a List while a foreach is
                    // enumerating it would throw.
                    foreach (Type item in _insertableSimNodeTypes.ToArray())
                    {
                        // Types are matched by simple name, not by identity. A type in another
                        // assembly that shares one of these names, or whose direct base has one of
                        // these names, is also removed. The BaseType branches check only the
                        // direct base, so a grandchild of SettingNode, UpdateNode or
                        // TransportPoint stays insertable unless another rule catches it.
                        if (item.GetInterface(typeof(IFactorySystem).Name) != null)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.Name == typeof(TXNode).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.Name == typeof(Floor).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if(item.Name == typeof(SettingNode).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.BaseType.Name == typeof(SettingNode).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if(item.Name == typeof(UpdateNode).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.BaseType.Name == typeof(UpdateNode).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.Name == typeof(Station).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.BaseType.Name == typeof(TransportPoint).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if(item.Name == typeof(TransportLine).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.Name == typeof(TransportPoint).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);
                        }
                        else if (item.Name == typeof(GuidedLine).Name)
                        {
                            _insertableSimNodeTypes.Remove(item);   //툴바에서 Insert시 Curved형태는 GuidedLine을 상속받지않기에 툴바에는 직선만 남기기위해서 추가
                        }
                        else if (item.Name.Contains("Curved")) //Vehicle이나 BinGeneration같은 원본 노드에는 없는데 CurvedTransportLine같은 Curved 속성에 해당하는 모델들을 위해 추가
                        {
                            // The Contains test is case-sensitive and matches "Curved" at any
                            // position in the type name.
                            _insertableSimNodeTypes.Remove(item);
                        }

                    }

                }
                return _simNodeTypes;
            }
        }

        public static List<Type> InsertableSimNodeTypes
        {
            get
            {
                // Reading SimNodeTypes fills both lists, so this returns the filtered list built
                // there.
                if (_insertableSimNodeTypes == null)
                {
                    List<Type> simNodeTypes = SimNodeTypes;
                }
                return _insertableSimNodeTypes;
            }
        }
        public static List<Type> TXNodeTypes
        {
            get
            {
                // Uses the same gather-and-filter steps as SimNodeTypes, but keeps the types for
                // which IsSameBaseType with TXNode is true. This list has no insertable subset.
                if(_txNodeTypes == null)
                {
                    List<Type> TxNodeTypes = new List<Type>();

                    try
                    {
                        Assembly baseAs = Assembly.LoadWithPartialName("Jalvatia.Model.Base");
                        if (baseAs != null)
                            TxNodeTypes.AddRange(baseAs.GetTypes().ToList());

                        Assembly userAs = Assembly.LoadWithPartialName("Jalvatia.Model.User");
                        if (userAs != null)
                            TxNodeTypes.AddRange(userAs.GetTypes().ToList());

                        Assembly elementAs = Assembly.LoadWithPartialName("Jalvatia.Model.Element");
                        if (elementAs != null)
                            TxNodeTypes.AddRange(elementAs.GetTypes().ToList());

                        for (int i = 0; i < TxNodeTypes.Count; i++)
                        {
                            if (!TxNodeTypes[i].IsSameBaseType(typeof(TXNode)))
                            {
                                TxNodeTypes.RemoveAt(i);
                                i--;
                            }
                        }

                    }
                    catch(Exception e)
                    {
                        ErrorLogger.SaveLog(e);
                        TxNodeTypes.RemoveAll(t => t == null || !t.IsSameBaseType(typeof(TXNode)));
                    }
                    _txNodeTypes = TxNodeTypes;
                }
                return _txNodeTypes;
            }
        }

        public static List<Type> SimObjTypes
        {
            get
            {
                // Uses the same steps again, and the list kept here is filtered against SimObj.
                if (_simObjTypes == null)
                {
                    List<Type> simNodeTypes = new List<Type>();

                    try
                    {
                        Assembly baseAs = Assembly.LoadWithPartialName("Jalvatia.Model.Base"); // Assembly from Base dll
                        if (baseAs != null)
                            simNodeTypes.AddRange(baseAs.GetTypes().ToList());

                        Assembly userAs = Assembly.LoadWithPartialName("Jalvatia.Model.User");  // Assembly from User dll
                        if (userAs != null)
                            simNodeTypes.AddRange(userAs.GetTypes().ToList());

                        Assembly elementAs = Assembly.LoadWithPartialName("Jalvatia.Model.Element"); // Assembly from Element dll
                        if (elementAs != null)
                            simNodeTypes.AddRange(elementAs.GetTypes().ToList());

                        for (int i = 0; i < simNodeTypes.Count; i++)
                        {
                            if (!simNodeTypes[i].IsSameBaseType(typeof(SimObj)))
                            {
                                simNodeTypes.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.SaveLog(e);
                        simNodeTypes.RemoveAll(t => t == null || !t.IsSameBaseType(typeof(SimObj)));
                    }
                    _simObjTypes = simNodeTypes;
                }
                return _simObjTypes;
            }
        }

        public static List<Type> CoupledModelTypes
        {
            get
            {
                // Uses the same steps, filtered against CoupledModel.
                if (_coupledModelTypes == null)
                {
                    List<Type> coupledModelTypes = new List<Type>();

                    try
                    {
                        Assembly baseAs = Assembly.LoadWithPartialName("Jalvatia.Model.Base"); // Assembly from Base dll
                        if (baseAs != null)
                            coupledModelTypes.AddRange(baseAs.GetTypes().ToList());

                        Assembly userAs = Assembly.LoadWithPartialName("Jalvatia.Model.User");  // Assembly from User dll
                        if (userAs != null)
                            coupledModelTypes.AddRange(userAs.GetTypes().ToList());

                        Assembly elementAs = Assembly.LoadWithPartialName("Jalvatia.Model.Element"); // Assembly from Element dll
                        if (elementAs != null)
                            coupledModelTypes.AddRange(elementAs.GetTypes().ToList());

                        for (int i = 0; i < coupledModelTypes.Count; i++)
                        {
                            if (!coupledModelTypes[i].IsSameBaseType(typeof(CoupledModel)))
                            {
                                coupledModelTypes.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.SaveLog(e);
                        coupledModelTypes.RemoveAll(t => t == null || !t.IsSameBaseType(typeof(CoupledModel)));
                    }
                    _coupledModelTypes = coupledModelTypes;
                }
                return _coupledModelTypes;
            }
        }

        /// <summary>
        /// Returns a category name by checking the type itself and then each base class up to
        /// SimNode. The first level that matches a rule decides the answer. Any exception, a null
        /// argument included, is logged and answered with "SimNode".
        /// </summary>
        public static String GetCategoryType(Type objectType)
        {
            try
            {
                while (objectType.Name != typeof(SimNode).Name)
                {
                    bool isTrackBufferType = false;
                    // GetInterfaces also returns interfaces implemented by base classes. A type
                    // below one that implements ILineStationComponent is therefore flagged at its
                    // own level.
                    foreach(Type interFace in objectType.GetInterfaces())
                    {
                        if (interFace.Name == typeof(ILineComponent).Name)
                            continue;
                        else if(interFace.Name == typeof(ILineStationComponent).Name)
                        {
                            isTrackBufferType = true;
                        }
                    }

                    // The order of checks matters. TransportLine, Link and LineStation win over
                    // the TrackBuffer flag, and the flag wins over the named classes after it. A
                    // type whose direct base is SimNode and that matches nothing else gives
                    // "SimNode". Trace: MyEquipment derives from Equipment and has no
                    // ILineStationComponent in its hierarchy. Its own level matches nothing, so
                    // the walk moves to Equipment and returns "Equipment".
                    if (objectType.Name == typeof(TransportLine).Name)
                        return "Line";
                    else if (objectType.Name == typeof(Link).Name)
                        return typeof(Link).Name;
                    else if (objectType.Name == typeof(LineStation).Name)
                        return typeof(LineStation).Name;
                    else if (isTrackBufferType == true)
                        return "TrackBuffer";
                    else if (objectType.Name == typeof(Equipment).Name)
                        return typeof(Equipment).Name;
                    else if (objectType.Name == typeof(Vehicle).Name)
                        return typeof(Vehicle).Name;
                    else if (objectType.Name == typeof(Buffer).Name)
                        return typeof(Buffer).Name;
                    else if (objectType.Name == typeof(Sensor).Name)
                        return typeof(Sensor).Name;
                    else if (objectType.Name == typeof(TransportPoint).Name)
                        return typeof(TransportPoint).Name;
                    else if (objectType.BaseType.Name == typeof(SimNode).Name)
                        return typeof(SimNode).Name;

                    // Moves up to the base class. For a type outside the SimNode hierarchy, the
                    // walk reaches System.Object, whose BaseType is null. The BaseType.Name check
                    // then throws, and the catch returns "SimNode".
                    objectType = objectType.BaseType;
                }
                // Reached only when the argument's own name is SimNode, because a level whose base
                // is SimNode returns before the walk can get here.
                return typeof(SimNode).Name;          
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
                return typeof(SimNode).Name;
            }
        }
    }
}
