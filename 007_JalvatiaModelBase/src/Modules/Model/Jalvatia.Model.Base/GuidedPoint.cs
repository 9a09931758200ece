/*
 * Models a point on a guided track that can belong to a named zone (ZCU) of its parent VCS, where
 * it acts as the zone's TO or FROM point and decides whether arriving vehicles may pass. Zone
 * membership is held both as a reference and as a stored name. Setting the name or the type
 * registers the point in the zone's point maps, and SetParentNode reapplies both once the parent
 * VCS is known. During simulation, CheckEnter either passes a vehicle through PassVehicle, which
 * updates the zone's vehicle lists and forwards an enterEx port to the arriving line, or holds it
 * through WaitVehicle, which records a stop port and reserves the zone. CheckIntegrity validates
 * zone setup on branching points, and the serialization hooks swap object references for names and
 * IDs and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Simulation.Engine;
using Newtonsoft.Json;
using Logger;

namespace Jalvatia.Model.Base
{
	[JsonObject(MemberSerialization.OptIn)]
	public class GuidedPoint : TransportPoint
	{
		#region Get & Set

		/// <summary>
		/// Null whenever the parent node is not a VCS, so every zone lookup through VCS below
		/// depends on the point already being placed inside one.
		/// </summary>
		public VCS VCS { get => ParentNode as VCS; }

		[JsonIgnore]
		private ZCU _zcu;

		private ZCU_TYPE _zcuType;

		private bool _zcuDone;
		public bool ZCUDONE
		{
			get => _zcuDone;
			set
			{
				_zcuDone = value;
			}
		}

		/// <summary>
		/// Integer mirror of ZcuType used for storage; assigning it goes through the ZcuType
		/// setter, so loading a value also re-registers the point in its zone.
		/// </summary>
		[Browsable(false)]
		[Storable(true)]
		public int ZcuTypeInt
		{
			get => Convert.ToInt32(ZcuType);
			set => ZcuType = (ZCU_TYPE)value;
		}

		[Browsable(true)]
		public ZCU_TYPE ZcuType
		{
			get { return _zcuType; }
			set { SetZcuType(value); }
		}

		/// <summary>
		/// A TO point is moved into the zone's FromPoints map and a FROM point into ToPoints,
		/// removing it from the opposite map first so it never sits in both. With no zone yet, only
		/// the field changes, and the maps are filled later by the ZcuName setter.
		/// </summary>
		protected void SetZcuType(ZCU_TYPE value)
		{
			_zcuType = value;

			if (_zcu != null)
			{
				if (_zcuType == ZCU_TYPE.TO)
				{
					if (_zcu.ToPoints.ContainsKey(Name))
						_zcu.ToPoints.Remove(Name);

					if (!_zcu.FromPoints.ContainsKey(Name))
						_zcu.FromPoints.Add(Name, this);
				}
				else if (_zcuType == ZCU_TYPE.FROM)
				{
					if (_zcu.FromPoints.ContainsKey(Name))
						_zcu.FromPoints.Remove(Name);

					if (!_zcu.ToPoints.ContainsKey(Name))
						_zcu.ToPoints.Add(Name, this);
				}
			}
		}

		[Browsable(false)]
		public ZCU Zcu
		{
			get { return _zcu; }
			// Clearing with null detaches the point from both maps, resets name and type, and
			// deletes the zone from the parent VCS once no points remain in it. For example,
			// clearing the last TO point after its FROM point was cleared leaves both maps at zero
			// and removes the zone.
			set
			{
				if (value != null)
				{
					_zcu = value;
					_zcuName = _zcu.Name;
				}
				else
				{
					if (_zcu.ToPoints.ContainsKey(Name))
						_zcu.ToPoints.Remove(Name);
					if (_zcu.FromPoints.ContainsKey(Name))
						_zcu.FromPoints.Remove(Name);

					_zcuName = string.Empty;
					_zcuType = ZCU_TYPE.NONE;

					if (VCS.Zcus[_zcu.Name].FromPoints.Count == 0 && VCS.Zcus[_zcu.Name].ToPoints.Count == 0)
					{
						VCS.Zcus.Remove(_zcu.Name);
					}
					_zcu = null;
				}
			}
		}

		private string _zcuName = string.Empty;

		[Browsable(true)]
		[Storable(true)]
		public string ZcuName
		{
			get
			{
				return _zcuName;
			}
			// An empty name is ignored rather than clearing the zone. Otherwise the point leaves
			// its old zone's maps, then joins the named zone, which VCS.AddZcu creates if the VCS
			// does not have it yet. Without a parent VCS only the name is kept, and SetParentNode
			// resolves it later.
			set
			{
				if (value == "")
					return;
				if (VCS != null && _zcu != null && VCS.Zcus.ContainsKey(_zcu.Name))
				{
					if (_zcu.ToPoints.ContainsKey(Name))
						_zcu.ToPoints.Remove(Name);
					if (_zcu.FromPoints.ContainsKey(Name))
						_zcu.FromPoints.Remove(Name);
				}
				_zcuName = value;

				if (VCS != null)
				{
					if (!VCS.Zcus.ContainsKey(value))
					{
						_zcu = VCS.AddZcu(value);
						if (_zcuType == ZCU_TYPE.TO)
						{
							if (_zcu.ToPoints.ContainsKey(Name))
								_zcu.ToPoints.Remove(Name);
							_zcu.FromPoints.Add(Name, this);
						}
						else if (_zcuType == ZCU_TYPE.FROM)
						{
							if (_zcu.FromPoints.ContainsKey(Name))
								_zcu.FromPoints.Remove(Name);
							_zcu.ToPoints.Add(Name, this);
						}
					}
					else
					{
						_zcu = VCS.Zcus[value];
						if (_zcuType == ZCU_TYPE.TO)
						{
							if (_zcu.ToPoints.ContainsKey(Name))
								_zcu.ToPoints.Remove(Name);
							_zcu.FromPoints.Add(Name, this);
						}
						else if (_zcuType == ZCU_TYPE.FROM)
						{
							if (_zcu.FromPoints.ContainsKey(Name))
								_zcu.FromPoints.Remove(Name);
							_zcu.ToPoints.Add(Name, this);
						}
					}
				}
			}
		}

		/// <summary>
		/// Exposes the live list of pending stop ports, not a copy.
		/// </summary>
		[Browsable(true)]
		public List<SimPort> StopPorts => _lstStopEvent;

		#endregion


		public GuidedPoint()
		{
			Initialize();
		}
		public GuidedPoint(string name) : base(name)
		{
			Initialize();
		}

		public GuidedPoint(uint id, string name) : base(id, name)
		{
			Initialize();
		}

		public GuidedPoint(string name, int width, int depth, int height) : base(name)
		{
			Size = new Geometry.PVector3(width, depth, height);
			Initialize();
		}

		public GuidedPoint(string name, double x, double y, double z) : base(name)
		{
			this.PosVec3 = new Geometry.PVector3(x, y, z);
			Initialize();
		}

		/// <summary>
		/// Shared by every constructor so both lists exist before the point is first used.
		/// </summary>
		private void Initialize()
		{
			_lstStopEvent = new List<SimPort>();
			zcuStopNResetLines = new List<GuidedLine>();
		}

		[JsonIgnore]
		private GuidedLine _inLine;

		[JsonIgnore]
		private List<GuidedLine> zcuStopNResetLines;

		private List<SimPort> _lstStopEvent;

		/// <summary>
		/// Clears stop ports and stop/reset lines left from a previous run. Only the point that is
		/// the first entry in its zone's FromPoints calls SetLines, so that call is made once per
		/// zone rather than once per point.
		/// </summary>
		public override void InitializeNode(EventCalendar evtCal)
		{
			_lstStopEvent = new List<SimPort>();
			zcuStopNResetLines = new List<GuidedLine>();
			base.InitializeNode(evtCal);
			if (this.Zcu != null)
			{
				if (this.Zcu.FromPoints.First().Value == this)
				{
					this.Zcu.SetLines();
				}
			}
		}

		protected override void SetParentNode(CoupledModel coupledModel)
		{
			base.SetParentNode(coupledModel);

			// Reassigning the stored name resolves the zone reference now that the parent VCS is
			// available, and reassigning the type afterwards registers the point in the correct
			// map.
			if (ZcuName != string.Empty && Zcu == null)
			{
				ZcuName = ZcuName;
			}
			ZcuType = ZcuType;
		}

		public bool CheckEnter(Time simTime, Vehicle vhl)
		{
			try
			{
				// 들어오려는 차량이 zcu정지선,리셋선 route목록에 존재하는지 확인
				bool check = vhl.Route.Count > 1 && zcuStopNResetLines.Contains<TransportLine>(vhl.Route[1]);
				// The vehicle passes if its next line is a zone stop/reset line, if there is no
				// zone, if the type is NONE or FROM, or if this is a TO point and the zone accepts
				// it. Only a TO point whose zone refuses the vehicle makes it wait.
				if (check || Zcu != null && (this.ZcuType == ZCU_TYPE.TO && Zcu.IsAvailableToEnter(vhl)) || Zcu == null || ZcuType == ZCU_TYPE.NONE || Zcu != null && this.ZcuType == ZCU_TYPE.FROM)
				{
					PassVehicle(simTime, vhl);
					return true;
				}
				else
				{
					WaitVehicle(simTime, vhl);
					return false;
				}
			}
			catch (Exception ex) { ErrorLogger.SaveLog(ex); return false; }
		}

		/// <summary>
		/// Route[0] is the line the vehicle arrives on and Route[1] is the line it leaves on.
		/// Nothing happens unless the arriving line ends at this point.
		/// </summary>
		private void PassVehicle(Time simTime, Vehicle vhl)
		{
			try
			{
				//통과하려는 곳과 목적지가 다른 경우 pass
				GuidedLine inLine = (GuidedLine)vhl.Route[0];
				if (inLine.EndPoint.Name != this.Name)
					return;

				GuidedLine outLine = null;
				if (vhl.Route.Count > 1)
					outLine = (GuidedLine)vhl.Route[1];

				//해당 차량에 대한 StopPoint의 Stop Port 삭제.
				foreach (SimPort ptTemp in _lstStopEvent.ToList())
				{
					if (ptTemp.FromNode.Name == vhl.Name)
						this._lstStopEvent.Remove(ptTemp);
				}

				//inLine이 GuidedPoint의 inline일 경우에만 유효
				this._inLine = inLine;
				if (Zcu != null && ZcuType == ZCU_TYPE.TO && !zcuStopNResetLines.Contains(outLine))
				{
					//진입점(D1) 차량 리스트에 포함 여부
					if (!Zcu.Vehicles.Contains(vhl))
						Zcu.Vehicles.Add(vhl);
					//정지점(E1) 차량 리스트에 포함 여부
					if (Zcu.StopVehicles.Contains(vhl))
						Zcu.StopVehicles.Remove(vhl);

					Zcu.AddVehicle(vhl);
				}
				else if (Zcu != null && ZcuType == ZCU_TYPE.FROM)
				{
					Zcu.Vehicles.Remove(vhl);
					Zcu.RemoveVehicle(vhl);
				}
				//출발지가 ZCU STOP, RESET 라인일 경우
				else if (zcuStopNResetLines.Contains(outLine))
				{
					Zcu.RemoveReservation(vhl);
				}

				// The zone's vehicle lists are updated before the pass event is sent, and
				// reservations are processed only after it. This lets a vehicle leaving through a
				// FROM point or a stop/reset line free the zone before waiting vehicles are
				// reconsidered.
				SimPort passEvent = new SimPort((int)EPort.enterEx, this, vhl);
				_inLine.ExternalFunction(simTime, passEvent);

				if (Zcu != null && ZcuType == ZCU_TYPE.FROM)
				{
					Zcu.ProcessReservation(simTime, this);
				}
				//출발지가 ZCU STOP, RESET 라인일 경우
				else if (zcuStopNResetLines.Contains(outLine))
				{
					Zcu.ProcessReservation(simTime, this);
				}
			}
			catch (Exception ex) { ErrorLogger.SaveLog(ex); }
		}

		/// <summary>
		/// CheckEnter calls this only when a zone exists. A vehicle already in the zone's
		/// StopVehicles is ignored. Otherwise it is added there, at most one stop port per vehicle
		/// name is queued, and a reservation is made unless the vehicle already holds one.
		/// </summary>
		private void WaitVehicle(Time simTime, Vehicle vhl)
		{
			SimPort stopEvent = new SimPort((int)EPort.stop, this, vhl);
			stopEvent.Time = SimEngine.Instance.TimeNow;
			if (Zcu != null && !Zcu.StopVehicles.Contains(vhl))
			{
				Zcu.StopVehicles.Add(vhl);
				bool check = false;
				foreach (SimPort ptTemp in this._lstStopEvent.ToList())
				{
					if (ptTemp.Object.Name == vhl.Name)
						check = true;
				}
				if (!check)
					this._lstStopEvent.Add(stopEvent);
				if (vhl.FirstReservationZCU == null)
					Zcu.AddReservation(simTime, vhl, this);
			}
		}

		public override List<SimNodeIntegrityLog> CheckIntegrity()
		{
			List<SimNodeIntegrityLog> integrityLogs = new List<SimNodeIntegrityLog>();

			//1. ZCU 존재 여부
			if (this.OutLines.Count > 1 || this.InLines.Count > 1)
			{
				if (this._zcu == null)
				{
					SimNodeIntegrityLog integrityLog = new SimNodeIntegrityLog
					{
						NodeType = this.GetType().Name,
						ID = this.ID,
						Name = this.Name,
						ParentNodeName = this.ParentNode != null ? this.ParentNode.Name : string.Empty,
						FloorName = this.Floor != null ? this.Floor.Name : string.Empty,
						ErrorType = IntegrityErrors.Type.NO_ZCU.ToString(),
						LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.NO_ZCU.ToString()]
					};
					integrityLogs.Add(integrityLog);

					return integrityLogs;
				}
			}

			//2. ZCU 타입이 TO or FROM이 아닌 경우
			if (this.OutLines.Count > 1 && this._zcu != null && this._zcuType != ZCU_TYPE.TO)
			{
				SimNodeIntegrityLog integrityLog = new SimNodeIntegrityLog
				{
					NodeType = this.GetType().Name,
					ID = this.ID,
					Name = this.Name,
					ParentNodeName = this.ParentNode != null ? this.ParentNode.Name : string.Empty,
					FloorName = this.Floor != null ? this.Floor.Name : string.Empty,
					ErrorType = IntegrityErrors.Type.INVALID_ZCU_TYPE.ToString(),
					LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.INVALID_ZCU_TYPE.ToString()],
				};
				integrityLogs.Add(integrityLog);
			}
			else if (this.InLines.Count > 1 && this._zcu != null && this._zcuType != ZCU_TYPE.FROM)
			{
				SimNodeIntegrityLog integrityLog = new SimNodeIntegrityLog
				{
					NodeType = this.GetType().Name,
					ID = this.ID,
					Name = this.Name,
					ParentNodeName = this.ParentNode != null ? this.ParentNode.Name : string.Empty,
					FloorName = this.Floor != null ? this.Floor.Name : string.Empty,
					ErrorType = IntegrityErrors.Type.INVALID_ZCU_TYPE.ToString(),
					LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.INVALID_ZCU_TYPE.ToString()],
				};
				integrityLogs.Add(integrityLog);
			}

			return integrityLogs;
		}

		private string _zcu4Serial;
		private uint _subcs4Serial;
		private uint _inLine4Serial;
		private List<uint> _zcuStopNResetLines4Serial;

		/// <summary>
		/// Replaces object references with names and IDs. The zone is stored as its name plus the
		/// ID of its Subcs, and the live _zcu reference is set to null.
		/// </summary>
		public override void PreprocessForSerialization()
		{
			base.PreprocessForSerialization();

			if (this._zcu != null)
			{
				this._zcu4Serial = this._zcu.Name;
				this._subcs4Serial = this._zcu.Subcs.ID;
				this._zcu = null;
			}

			if (this._lstStopEvent != null)
			{
				foreach (SimPort port in this._lstStopEvent)
				{
					port.PreprocessForSerialization();
				}
			}

			if (this._inLine != null)
			{
				this._inLine4Serial = this._inLine.ID;
			}

			if (this.zcuStopNResetLines != null)
			{
				this._zcuStopNResetLines4Serial = new List<uint>();

				foreach (GuidedLine line in this.zcuStopNResetLines)
				{
					this._zcuStopNResetLines4Serial.Add(line.ID);
				}
			}
		}

		public override void PreprocessForDeserialization()
		{
			base.PreprocessForDeserialization();

			if (this._zcu4Serial != null)
			{
				// Looks up the parent VCS by the stored ID in ModelManager, then finds the zone by
				// name in that VCS.
				this._zcu = ((VCS)ModelManager.Instance.SimNodes[_subcs4Serial]).Zcus[this._zcu4Serial];
				this._zcu4Serial = null;
			}

			if (this._lstStopEvent != null)
			{
				foreach (SimPort port in this._lstStopEvent)
				{
					port.PreprocessForDeserialization();
					if (port.Obj4Serial != null)
					{
						// The stored type tag decides whether the port's object is looked up in
						// the Parts table or in the SimNodes table.
						if (port.Obj4Serial.Item2 == "Part")
						{
							port.Object = ModelManager.Instance.Parts[port.Obj4Serial.Item1];
						}
						else
						{
							port.Object = ModelManager.Instance.SimNodes[port.Obj4Serial.Item1];
						}
					}
					port.Obj4Serial = null;
				}
			}

			// An ID of zero is treated as having no stored in-line.
			if (this._inLine4Serial != 0)
			{
				this._inLine = (GuidedLine)ModelManager.Instance.SimNodes[this._inLine4Serial];
			}

			if (this._zcuStopNResetLines4Serial != null)
			{
				this.zcuStopNResetLines = new List<GuidedLine>();

				foreach (uint id in this._zcuStopNResetLines4Serial)
				{
					this.zcuStopNResetLines.Add((GuidedLine)ModelManager.Instance.SimNodes[id]);
				}
			}
		}
	}
}
