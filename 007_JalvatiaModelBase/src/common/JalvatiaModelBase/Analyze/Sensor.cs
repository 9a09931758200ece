/*
 * Models a sensor fixed at distance Length along a TransportLine. Update takes the newest MES scan
 * filed under this sensor's name, and Detect and Scan hand it to the line node named in that scan
 * through ScanUpdate. Separately, SaveSensorData checks whether a vehicle's movement segment
 * crosses the sensor position; if so, it writes a record with the expected crossing time to the
 * MES database or to CSV. The graphic position and rotation come from the line's start point and
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Simulation.Engine;
using Jalvatia.Geometry;
using Jalvatia.Database;
using Newtonsoft.Json;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Sensor : SimNode, ILineComponent
    {
        private Dictionary<uint, List<PosData>> _dicPosDatas;

        private HashSet<MESData> _lstMESData;

        public TransportLine Line { get; set; }

        /// <summary>
        /// Distance from Line.StartPoint along Line.Direction; used both for the graphic position
        /// and for the crossing test in IsPassOnThisSensor.
        /// </summary>
        [Storable(true)]
        public double Length { get; set; }

        #region Settor
        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
            _loadLevel = _loadLevel + 2;
        }
        #endregion


        /// <summary>
        /// Without a given name the sensor is named from its type and ID, e.g. Sensor_42. Line
        /// stays null until assigned, and UpdateAnimationPos and GetPosition dereference it.
        /// </summary>
        public Sensor() : base(ModelManager.Instance.GetNodeAbleID)
        {
            Name = this.GetType().Name + "_" + ID.ToString();

            _dicPosDatas = new Dictionary<uint, List<PosData>>();
            _lstMESData = new HashSet<MESData>();
        }

        public Sensor(string name, TransportLine connectedNode, double distance, PVector3 pos) : base(ModelManager.Instance.GetNodeAbleID)
        {
            Name = name;
            Line = connectedNode;
            Length = distance;

            _dicPosDatas = new Dictionary<uint, List<PosData>>();
            _lstMESData = new HashSet<MESData>();
        }

        /// <summary>
        /// Detaches from the line and the parent node before base.Clear, so neither keeps a
        /// reference to the cleared sensor.
        /// </summary>
        public override void Clear()
        {
            // 라인에서 삭제
            if (Line != null)
            {
                Line.RemoveSensor(this);
            }

            if (ParentNode != null)
            {
                ParentNode.RemoveChildNode(this);
            }

            base.Clear();
        }

        /// <summary>
        /// Example: scans at 10:00:01 and 10:00:05 under this sensor's name pass only the 10:00:05
        /// one to Detect. When several scans share the latest ScanDate, First takes whichever the
        /// HashSet enumerates first. A missing key or an empty set does nothing.
        /// </summary>
        public void Update(Dictionary<string, HashSet<MESData>> updatedMESData)
        {
            HashSet<MESData> myList;

            if (updatedMESData.TryGetValue(this.Name, out myList))
            {
                if (myList.Any())
                {
                    DateTime latestDT = myList.Max(mes => mes.ScanDate);
                    MESData data = myList.Where(mes => mes.ScanDate == latestDT).First();
                    Detect(data);
                }
            }
        }

        /// <summary>
        /// mesData를 담당하는 센서가 감지했음을 알립니다.
        /// </summary>
        /// <param name="data"></param>
        public void Detect(MESData data)
        {
            Part part;
            ModelManager.Instance.Parts.TryGetValue(data.EntityId, out part);

            bool isPassed = Scan(data);
        }

        /// <summary>
        /// Detect에서 호출됩니다.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>스캔 가능하니? / 불가능하니?</returns>
        private bool Scan(MESData data)
        {
            PutEntityOnSensor(data);
            // Always reports the scan as possible once the entity has been placed.
            return true;
        }

        /// <summary>
        /// The target node comes from data.NodeName, not from this sensor's Line. A GuidedLine is
        /// checked first; any other node is cast with as to TransportLine, so a node of neither
        /// type yields null and the ScanUpdate call throws NullReferenceException.
        /// </summary>
        private void PutEntityOnSensor(MESData data)
        {
            if (ModelManager.Instance.GetNode(data.NodeName) is GuidedLine)
            {
                (ModelManager.Instance.GetNode(data.NodeName) as GuidedLine).ScanUpdate(data);
                return;
            }
            else
            {
                (ModelManager.Instance.GetNode(data.NodeName) as TransportLine).ScanUpdate(data);
            }
        }

        #region SaveSensorData
        public void SaveSensorData(Time simTime, Part entity, string vehicleName, PosData newPosData, bool IsRightDirection)
        {
            // Nothing is recorded unless ModelManager.Instance.OnExtractSensor is set.
            if (!ModelManager.Instance.OnExtractSensor) return;

            double printDistance = 0;
            if (IsPassOnThisSensor(ref printDistance, newPosData, IsRightDirection))
            {
                // The expected crossing time is the distance from the segment start to the sensor
                // divided by the segment start speed, added to the current simulated date; a zero
                // start speed puts it at the current time. Example: _startPos 10, Length 16,
                // _startSpeed 2 gives 3 s later.
                double caculatedTime = newPosData._startSpeed != 0 ? printDistance / newPosData._startSpeed : 0;
                DateTime expectedTime = SimEngine.Instance.SimDateTime.AddSeconds(caculatedTime);
                // Without an entity the record carries uint.MaxValue and an empty name; the type
                // passed is always 0.
                uint partID = uint.MaxValue;
                string partName = string.Empty;
                ENTITY_TYPE partType = 0;
                if (entity != null)
                {
                    partID = entity.ID;
                    partName = entity.Name;
                }

                // The same fields go to the MES database when OnConnectMES is set, and otherwise
                // to CSV together with the simulation start date.
                if (ModelManager.Instance.OnConnectMES)
                    DBUtils.GenerateNSaveSensorData(ModelManager.Instance.MES_DB_Type, expectedTime.ToString("yyyy-MM-dd HH:mm:ss"), this.Name, Line.Name, vehicleName, IsRightDirection, partID, partName, partType);
                else
                    CsvUtils.GenerateNSaveSensorData(expectedTime.ToString("yyyy-MM-dd HH:mm:ss"), this.Name, Line.Name, vehicleName, IsRightDirection, partID, partName, partType, SimEngine.Instance.StartDateTime);
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so a sensor exactly at a segment boundary is hit by both
        /// adjacent segments. A rightward segment runs from a lower to a higher position, a
        /// leftward one from higher to lower. len gets the distance from _startPos to the sensor
        /// and is left unchanged on a miss. Leftward example: _startPos 20, _endPos 5, Length 12
        /// gives true and len 8.
        /// </summary>
        private bool IsPassOnThisSensor(ref double len, PosData newPosData, bool IsRightDirection)
        {
            bool retVal = false;
            //차량이 오른쪽으로 이동중일 때
            if (IsRightDirection)
            {
                //센서 힛!!!
                if (newPosData._startPos <= Length && Length <= newPosData._endPos)
                {
                    len = (Length - newPosData._startPos);
                    retVal = true;
                }
            }
            //차량이 왼쪽으로 이동중일 떄
            else
            {
                //센서 힛!!!
                if (Length <= newPosData._startPos && newPosData._endPos <= Length)
                {
                    len = (newPosData._startPos - Length);
                    retVal = true;
                }
            }
            return retVal;
        }
        #endregion


        #region 그래픽 관련
        /// <summary>
        /// 센서 Graphic 위치에 영향을 주는 요소 변경 시 호출.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            // The rotation is the angle about Z from the +Y axis to the line direction, so the
            // graphic turns with the line.
            PosVec3 = GetPosition();
            PVector3 dir = new PVector3(Line.Direction.X, Line.Direction.Y, Line.Direction.Z);
            double x = PVector3.AngleRadian(new PVector3(0, 1, 0), dir, PVector3.Coordinate.Z);
            SetRotate(x, PVector3.UnitZ);
        }

        public virtual PVector3 GetPosition()
        {
            // Example: start (0,0,0), direction (1,0,0) and Length 5 give (5,0,0).
            return Line.StartPoint.PosVec3 + Line.Direction * Length;
        }
        #endregion
    }
}
