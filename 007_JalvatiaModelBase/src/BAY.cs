/*
 * Keeps each bay's set of congestion-avoid vehicles and finds the least loaded bay among it and
 * its neighbours. AddBumpingVehicle first removes a vehicle name from every bay in
 * FactoryManager.Instance.Bays that holds it, so a name sits in at most one bay, and
 * GetMinOhtNeighborBay compares the resulting counts. IdleVehicleMaxCount is the threshold the two
 * bumping checks test a caller's count against.
 */
using Logger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Json.NET writes the fields, protected ones included, rather than the properties, so renaming
    /// a field changes the JSON shape.
    /// </summary>
    [JsonObjectAttribute(MemberSerialization.Fields)]
    public class BAY
    {
        protected string _bayName = string.Empty;

        protected int _layer = 0;

        protected VEHICLE_BAYTYPE _bayType = VEHICLE_BAYTYPE.SIMPLE;


        /// <summary>
        /// Congest Avoid Vehicle List
        /// </summary>
        protected Dictionary<string, bool> bumpingVehicles;

        protected List<BAY> neighborBay;
        protected List<BAY> preBays;
        protected List<Station> bumpingStations;
        protected int idleVehicleMaxCount;

        public int Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
            }
        }

        public string Name
        {
            get
            {
                return _bayName;
            }
        }

        public VEHICLE_BAYTYPE BayType
        {
            get
            {
                return _bayType;
            }
            set
            {
                _bayType = value;
            }
        }

        public Dictionary<string, bool> BumpingVehicles { get { return bumpingVehicles; } set { bumpingVehicles = value; } }

        public List<BAY> NeighborBay { get { return neighborBay; } set { neighborBay = value; } }

        public List<Station> BumpingStations { get { return bumpingStations; } set { bumpingStations = value; } }


        #region 생성자
        /// <summary>
        /// 기본 이름 설정 생성자
        /// </summary>
        /// <param name="name"></param>
        public BAY(string name)
        {
            Initialize(name);
        }

        protected void Initialize(string name)
        {
            _bayName = name;
            bumpingVehicles = new Dictionary<string, bool>();
            bumpingStations = new List<Station>();
            neighborBay = new List<BAY>();
            // Default threshold; callers can change it through IdleVehicleMaxCount.
            idleVehicleMaxCount = 13;
        }
        #endregion

        public void AddBumpingVehicle(string vehicleName, string ohtState)
        {
            try
            {
                // Only a vehicle not yet listed here and whose state string equals
                // VEHICLE_STATE.GetStateName(0) is taken; any other call changes nothing. The
                // value is only ever written as true, so the keys carry the meaning.
                if (!bumpingVehicles.ContainsKey(vehicleName) && ohtState == VEHICLE_STATE.GetStateName(0))
                {
                    // ToList takes the matches first, so removing keys afterwards doesn't disturb
                    // the Where query over those dictionaries.
                    var sameList = FactoryManager.Instance.Bays.Values.Where(x => x.BumpingVehicles.ContainsKey(vehicleName)).ToList();
                    foreach (var bay in sameList)
                    {
                        bay.bumpingVehicles.Remove(vehicleName);
                    }
                    bumpingVehicles.Add(vehicleName, true);
                }
            }
            catch (Exception es)
            {
                // Failures such as a null name are logged and swallowed, so the caller gets no
                // signal.
                ErrorLogger.SaveLog(es);
            }
        }

        public BAY GetMinOhtNeighborBay()
        {
            // Starts from this bay's own count, and the strict less-than keeps the earlier bay on
            // ties: with 3 here and neighbours at 2, 2 and 5 the first neighbour wins; if no
            // neighbour is below 3, this bay is returned.
            var minBay = BumpingVehicles.Count;
            var bay = this;
            for (int i = 0; i < neighborBay.Count; i++)//interbay 통해서 가야될 때 
            {
                BAY curBay = neighborBay[i];
                if (curBay.BumpingVehicles.Count < minBay)
                {
                    minBay = curBay.BumpingVehicles.Count;
                    bay = curBay;
                }
            }
            return bay;
        }

        public void RemoveBumpingVehicle(string vehicleName)
        {
            try
            {
                if (bumpingVehicles.ContainsKey(vehicleName))
                {
                    bumpingVehicles.Remove(vehicleName);
                }
            }
            catch (Exception es)
            {
                ErrorLogger.SaveLog(es);
            }
        }

        public int IdleVehicleMaxCount { get { return idleVehicleMaxCount; } set { idleVehicleMaxCount = value; } }
        /// <summary>
        /// True only above the threshold: with the default 13, a count of 14 is over and 13 is not.
        /// </summary>
        public bool IsOverBumping(int bumpingCount)
        {
            if (bumpingCount > idleVehicleMaxCount)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// True for every count up to and including the threshold, so for any count it returns the
        /// opposite of IsOverBumping.
        /// </summary>
        public bool IsMaxBumping(int bumpingCount)
        {
            if (bumpingCount <= idleVehicleMaxCount)
            {
                return true;
            }
            else
                return false;
        }
    }
}
