/*
 * Holds the settings of one vehicle type for editing in a property grid. Public fields keep raw
 * values in internal units, and each *_Property wrapper converts between those and the displayed
 * units using SettingList.Instance.UnitMaching and TimeMatching, so what the grid shows and what
 * the fields store stay in step. Enum-valued settings are stored as ints and exposed as enums. One
 * constructor fills defaults from a vehicle type; the two long ones copy every raw value as given,
 * one of them also taking the twin flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Simulation.Engine;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    public class VehicleTypeSpec
    {
        // 변수 정의
        [Category("4.Vehicle Shape")]
        [DisplayName("Color")]
        [StorableAttrubute(true)]
        public virtual Color Color_Property { get { return Color; } set { Color = (Color)value; } }

        /// <summary>
        /// Passes the NodeSize object through with no unit conversion; ExpandableObjectConverter
        /// lets the grid expand its members for editing in place.
        /// </summary>
        [Category("2.Vehicle 정보")]
        [DisplayName("Vehicle Size | ( millimeter )")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NodeSize VehicleSize_Property
        {
            get
            {
                return VehicleSize;
            }
            set
            {
                VehicleSize = value;
            }
        }

        /// <summary>
        /// Raw storage behind Turn_Property; the long constructors write it directly from an int.
        /// </summary>
        public int Turn;

        /// <summary>
        /// Speed-type wrappers divide by UnitMaching and multiply by TimeMatching on read, and
        /// invert both on write, so reading back a written value returns it up to rounding. Both
        /// factors must be nonzero, or the double arithmetic gives infinity or NaN.
        /// </summary>
        [Category("3.Vehicle Spec")]
        [DisplayName("Speed | mm/s")]
        [UnitVariable(true)]
        public double Speed_Property
        {
            get
            {
                // Example: with UnitMaching 2 and TimeMatching 10, a stored Speed of 667 reads as
                // 667 / 2 * 10 = 3335, and writing 3335 stores 3335 * 2 / 10 = 667.
                return (Speed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching;
            }
            set
            {
                Speed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// Browsable(false) hides this from the grid, but it converts the same way as
        /// Speed_Property.
        /// </summary>
        [Category("3.Vehicle Spec")]
        [DisplayName("DetailSpeed | mm/s")]
        [UnitVariable(true)]
        [Browsable(false)]
        public double DetailSpeed_Property
        {
            get
            {
                return (DetailSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching;
            }
            set
            {
                DetailSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// Acceleration wrappers scale by UnitMaching alone, with no TimeMatching factor: with
        /// UnitMaching 2, a stored 200 reads as 100.
        /// </summary>
        [Category("3.Vehicle Spec")]
        [DisplayName("AccSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double AccSpeed_Property
        {
            get
            {
                return AccSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                AccSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("DecSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double DecSpeed_Property
        {
            get
            {
                return DecSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                DecSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("CrabSpeed | mm/s")]
        [UnitVariable(true)]
        public double CrabSpeed_Property
        {
            get
            {
                return (CrabSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching;
            }
            set
            {
                CrabSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("CrabAccSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double CrabAccSpeed_Property
        {
            get
            {
                return CrabAccSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                CrabAccSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("CrabDecSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double CrabDecSpeed_Property
        {
            get
            {
                return CrabDecSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                CrabDecSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("Curve | mm/s")]
        [UnitVariable(true)]
        public double Curve_Property
        {
            get
            {
                return (Curve / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching;
            }
            set
            {
                Curve = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("AccCurveSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double AccCurveSpeed_Property
        {
            get
            {
                return AccCurveSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                AccCurveSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("DecCurveSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double DecCurveSpeed_Property
        {
            get
            {
                return DecCurveSpeed / SettingList.Instance.UnitMaching;
            }
            set
            {
                DecCurveSpeed = value * SettingList.Instance.UnitMaching;
            }
        }

        /// <summary>
        /// Rotation is only multiplied by TimeMatching on read, with no distance factor; with
        /// TimeMatching 10, a stored 15 reads as 150.
        /// </summary>
        [Category("3.Vehicle Spec")]
        [DisplayName("RotationSpeed_Degree | ( second )")]
        public double RotationSpeed_Property
        {
            get
            {
                return RotationSpeed * SettingList.Instance.TimeMatching;
            }
            set
            {
                RotationSpeed = value / SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// Times go the opposite way from speeds: reading divides by TimeMatching and writing
        /// multiplies, so with TimeMatching 10 a stored 30 reads as 3.
        /// </summary>
        [Category("2.Vehicle 정보")]
        [DisplayName("LoadingTime | ( second )")]
        public double LoadingTime_Property
        {
            get
            {
                return LoadingTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                LoadingTime = value * SettingList.Instance.TimeMatching;
            }
        }

        [Category("2.Vehicle 정보")]
        [DisplayName("UnLoadingTime | ( second )")]
        public double UnLoadingTime_Property
        {
            get
            {
                return UnLoadingTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                UnLoadingTime = value * SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// The two distributions below are read-only in the grid, but their members can still be
        /// expanded and edited there.
        /// </summary>
        [Category("1.분포 정보")]
        [DisplayName("Available")]
        public bool AvailableMTBF { get; set; }
        [Category("1.분포 정보")]
        [DisplayName("Distribution_MTTF")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct Dist_Mttf { get; set; }

        [Category("1.분포 정보")]
        [DisplayName("Distribution_MTTR")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct Dist_Mttr { get; set; }

        [Browsable(false)]
        [Category("2.Vehicle 정보")]
        [DisplayName("Turn")]
        [Description("Turn")]
        public TURN Turn_Property
        {
            get
            {
                // The int is cast straight to TURN, so a value with no named member still
                // round-trips as a number.
                return (TURN)Turn;
            }
            set
            {
                // Turning the enum into its name and parsing it back gives the same member, which
                // is then stored as an int.
                Turn = (int)(TURN)Enum.Parse(typeof(TURN), value.ToString());
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("ReverseSpeed | mm/s")]
        [Description("Reverse Speed")]
        public double ReverseSpeed_Property
        {
            get
            {
                return (ReverseSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching;
            }
            set
            {
                ReverseSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }

        [Category("3.Vehicle Spec")]
        [DisplayName("ReverseCrabSpeed | mm/s")]
        [Description("Reverse Crab Speed")]
        public double ReverseCrabSpeed_Property
        {
            get
            {
                return (ReverseCrabSpeed / SettingList.Instance.UnitMaching)* SettingList.Instance.TimeMatching;
            }
            set
            {
                ReverseCrabSpeed = (value* SettingList.Instance.UnitMaching)/ SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// A distance, so only UnitMaching applies: with UnitMaching 2, the default 800 reads as
        /// 400.
        /// </summary>
        [Category("3.Vehicle Spec")]
        [DisplayName("MinDistance | millimeter")]
        [Description("Min Distance , AGV간 최소 거리")]
        public double MinDistance_Property
        {
            get
            {
                return (double)MinDistance / SettingList.Instance.UnitMaching;
            }
            set
            {
                MinDistance = (double)value * SettingList.Instance.UnitMaching;
            }
        }

        [Category("2.Vehicle 정보")]
        [DisplayName("VehicleLoadLogic")]
        [Description("Vehicle Load Logic , 작업 로드 로직")]
        public VEHICLEL_LOADLOGIC VehicleLoadLogic_Property
        {
            get
            {
                // Stored as an int so the constructors can set it directly; the type-only
                // constructor sets 1 for DUALARMAGV.
                return (VEHICLEL_LOADLOGIC)VehicleLoadLogic;
            }
            set
            {
                VehicleLoadLogic = (int)(VEHICLEL_LOADLOGIC)Enum.Parse(typeof(VEHICLEL_LOADLOGIC), value.ToString());
            }
        }

        /// <summary>
        /// Hidden and read-only in the grid; it is set only by the long constructor that takes a
        /// twin flag, and is otherwise false.
        /// </summary>
        [Category("2.Vehicle 정보")]
        [DisplayName("Twin 여부")]
        [Description("Vehicle Load Logic , 작업 로드 로직")]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool isTwin { get; set; }

        [Category("2.Vehicle 정보")]
        [DisplayName("Capa")]
        [Description("Capa")]
        public uint Capa_Property
        {
            get
            {
                return Capa;
            }
            set
            {
                // The clamp reads VehicleType, so the type must be set before Capa for the right
                // rule to apply. The constructors write the Capa field directly, so this clamp
                // covers only writes through the property.
                if(VehicleType == VEHICLETYPE.OHT)
                {
                    // For OHT, values above 2 become 2 and 0 becomes 1: writing 5 stores 2,
                    // writing 0 stores 1, and writing 2 stores 2.
                    if (value > 2)
                    {
                        Capa = 2;
                    }
                    else if (value == 0)
                    {
                        Capa = 1;
                    }
                    else
                    {
                        Capa = value;
                    }
                }
                else
                {
                    // Every type other than OHT is forced to a capacity of 1, whatever value is
                    // written.
                    value = 1;
                    Capa = value;
                }
            }
        }

        /// <summary>
        /// Hidden from the grid; the constructors set it, and Capa_Property depends on it.
        /// </summary>
        [Category("2.Vehicle 정보")]
        [Description("Vehicle의 타입입니다.")]
        [Browsable(false)]
        public VEHICLETYPE VehicleType { get; set; }

        // 변수 정의
        public double Speed = 667;
        /// <summary>
        /// These initializers run before any constructor body, so fields a constructor leaves
        /// unassigned keep these raw internal-unit values.
        /// </summary>
        public double DetailSpeed = 10;
        public double AccSpeed = 200;
        public double DecSpeed = 200;
        public double CrabSpeed = 667;
        public double CrabAccSpeed = 200;
        public double CrabDecSpeed = 200;
        public double RotationSpeed = 15;
        public double Curve = 667;
        public double AccCurveSpeed = 667;
        public double DecCurveSpeed = 667;
        public double LoadingTime = 30;
        public double UnLoadingTime = 30;
        public Color Color = Color.Transparent;
        public NodeSize VehicleSize = new NodeSize(1600, 1850, 1850);
        public uint Capa = 1;
        public double ReverseSpeed = 667;
        public double ReverseCrabSpeed = 667;
        public double MinDistance = 800;
        public int VehicleLoadLogic;

        /// <summary>
        /// Sets defaults for a new spec of the given type. Curve is set to 30 here instead of its
        /// 667 initializer, while DecSpeed, CrabDecSpeed, the curve accelerations and the reverse
        /// speeds keep their initializer values.
        /// </summary>
        public VehicleTypeSpec(VEHICLETYPE type)
        {
            Speed = 667;
            CrabSpeed = 667;
            DetailSpeed = 10;
            AccSpeed = 200;
            CrabAccSpeed = 200;
            RotationSpeed = 15;
            Curve = 30;
            LoadingTime = 30;
            UnLoadingTime = 30;
            isTwin = false;
            VehicleType = type;
            AvailableMTBF = false;
            // Each spec gets its own pair of fresh distribution objects.
            Dist_Mttf = new DistStruct();
            Dist_Mttr = new DistStruct();
            // For any other type, VehicleLoadLogic stays at the int default of 0.
            if(type == VEHICLETYPE.DUALARMAGV)
            {
                VehicleLoadLogic = 1;
            }
        }


        /// <summary>
        /// Copies every value into the fields unchanged, so callers pass internal units, not the
        /// displayed units the property wrappers use. Capa is assigned without the OHT clamp.
        /// </summary>
        public VehicleTypeSpec(VEHICLETYPE type,
                               double speed, double crapSpeed, double detailSpeed, double Accspeed, double decspeed, double crapaccspeed, double crapdecspeed,
                               double rotationspeed,
                               double curve, double accCurve, double decCurve,
                               double loadingtime, double unloadingtime,
                               bool istwin, bool availablemtbf, DistStruct mttf, DistStruct mttr,
                               Color color, int turn, uint capa,
                               double reverseSpeed, double reverseCrabSpeed, double minDistance, int loadLogic)
        {
            Speed = speed;
            CrabSpeed = crapSpeed;
            DetailSpeed = detailSpeed;
            AccSpeed = Accspeed;
            DecSpeed = decspeed;
            CrabAccSpeed = crapaccspeed;
            CrabDecSpeed = crapdecspeed;
            RotationSpeed = rotationspeed;
            Curve = curve;
            AccCurveSpeed = accCurve;
            DecCurveSpeed = decCurve;
            LoadingTime = loadingtime;
            UnLoadingTime = unloadingtime;
            isTwin = istwin;
            VehicleType = type;
            AvailableMTBF = availablemtbf;
            Dist_Mttf = mttf;
            Dist_Mttr = mttr;
            Color = color;
            Turn = turn;
            Capa = capa;
            ReverseSpeed = reverseSpeed;
            ReverseCrabSpeed = reverseCrabSpeed;
            MinDistance = minDistance;
            VehicleLoadLogic = loadLogic;
        }

        /// <summary>
        /// Same as the full constructor but with no twin flag, so isTwin keeps its default of
        /// false.
        /// </summary>
        public VehicleTypeSpec(VEHICLETYPE type,
                               double speed, double crapSpeed, double detailSpeed, double Accspeed, double decspeed, double crapaccspeed, double crapdecspeed,
                               double rotationspeed,
                               double curve, double accCurve, double decCurve,
                               double loadingtime, double unloadingtime,
                               bool availablemtbf, DistStruct mttf, DistStruct mttr,
                               Color color, int turn, uint capa,
                               double reverseSpeed, double reverseCrabSpeed, double minDistance, int loadLogic)
        {
            Speed = speed;
            CrabSpeed = crapSpeed;
            DetailSpeed = detailSpeed;
            AccSpeed = Accspeed;
            DecSpeed = decspeed;
            CrabAccSpeed = crapaccspeed;
            CrabDecSpeed = crapdecspeed;
            RotationSpeed = rotationspeed;
            Curve = curve;
            AccCurveSpeed = accCurve;
            DecCurveSpeed = decCurve;
            LoadingTime = loadingtime;
            UnLoadingTime = unloadingtime;
            VehicleType = type;
            AvailableMTBF = availablemtbf;
            Dist_Mttf = mttf;
            Dist_Mttr = mttr;
            Color = color;
            Turn = turn;
            Capa = capa;
            ReverseSpeed = reverseSpeed;
            ReverseCrabSpeed = reverseCrabSpeed;
            MinDistance = minDistance;
            VehicleLoadLogic = loadLogic;
        }
    }
}
