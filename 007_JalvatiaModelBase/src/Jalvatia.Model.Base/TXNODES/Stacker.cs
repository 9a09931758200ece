/*
 * Four settings classes, for unpacking, assembling, bundling and unbundling parts, edited through
 * a property grid. Each time property stores its value multiplied by SettingList's TimeMatching
 * factor and divides by it on read. For example, with a factor of 10, setting 3 stores 30 and
 * reads back 3. The private time fields therefore always hold scaled numbers and begin at zero.
 * Browsable(false) hides routing details such as exit index and output node names from the grid,
 * and ReadOnly(true) stops grid edits of fixed identifiers.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class UnPackerSetting
    {
        /// <summary>
        /// Backs UnpackTime. The field and the property have different names but hold the same
        /// value, the field in scaled units.
        /// </summary>
        private double splitTime = 0;

        private double exitTime = 0;
        private double readyTime = 0;

        [System.ComponentModel.ReadOnly(true)]
        public string PartName { get; set; }

        public double UnpackTime
        {
            get { return splitTime / SettingList.Instance.TimeMatching; }
            set
            {
                splitTime = value * SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// Hidden from the grid, so it can only be set from code.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public uint ExitIdx { get; set; }

        public double ExitTime
        {
            get { return exitTime / SettingList.Instance.TimeMatching; }
            set
            {
                exitTime = value * SettingList.Instance.TimeMatching;
            }
        }


        public double ReadyTime
        {
            get { return readyTime / SettingList.Instance.TimeMatching; }
            set
            {
                readyTime = value * SettingList.Instance.TimeMatching;
            }
        }

        public uint Capa { get; set; }
        public bool Release { get; set; }


        /// <summary>
        /// Output node names are kept as text and hidden from the grid. EmptyOutNode is a second,
        /// separate output name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string OutNode { get; set; }
        [System.ComponentModel.Browsable(false)]
        public string EmptyOutNode { get; set; }

        public UnPackerSetting() { }
    }
    public class AssemblerSetting
    {
        private double assembleTime = 0;
        private double exitTime = 0;
        private double readyTime = 0;


        [System.ComponentModel.ReadOnly(true)]
        public string PartName { get; set; }


        /// <summary>
        /// ChildPartName and ChildPartCnt name which part is combined into PartName and how many of
        /// it.
        /// </summary>
        public string ChildPartName { get; set; }

        public uint ChildPartCnt { get; set; }

        public double AssembleTime
        {
            get { return assembleTime / SettingList.Instance.TimeMatching; }
            set
            {
                assembleTime = value * SettingList.Instance.TimeMatching;
            }
        }


        [System.ComponentModel.Browsable(false)]
        public uint ExitIdx { get; set; }


        public double ExitTime
        {
            get { return exitTime / SettingList.Instance.TimeMatching; }
            set
            {
                exitTime = value * SettingList.Instance.TimeMatching;
            }
        }


        public double ReadyTime
        {
            get { return readyTime / SettingList.Instance.TimeMatching; }
            set
            {
                readyTime = value * SettingList.Instance.TimeMatching;
            }
        }


        public uint Capa { get; set; }
        public bool Release { get; set; }


        [System.ComponentModel.Browsable(false)]
        public string OutNode { get; set; }

        public AssemblerSetting() { }
    }
    public class BundlerSetting
    {
        private double assembleTime = 0;
        private double exitTime = 0;
        private double readyTime = 0;

        public string PartName { get; set; }
        /// <summary>
        /// PartCnt sits beside PartName. Capa here is read-only in the grid, unlike in the
        /// unbundler settings.
        /// </summary>
        public uint PartCnt { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        public uint Capa { get; set; }




        public double AssembleTime
        {
            get { return assembleTime / SettingList.Instance.TimeMatching; }
            set
            {
                assembleTime = value * SettingList.Instance.TimeMatching;
            }
        }



        public double ExitTime
        {
            get { return exitTime / SettingList.Instance.TimeMatching; }
            set
            {
                exitTime = value * SettingList.Instance.TimeMatching;
            }
        }



        public double ReadyTime
        {
            get { return readyTime / SettingList.Instance.TimeMatching; }
            set
            {
                readyTime = value * SettingList.Instance.TimeMatching;
            }
        }

        public BundlerSetting() { }
    }
    public class UnBundlerSetting
    {
        /// <summary>
        /// Backs SplitTime in scaled units. The unbundler has no exit index or output node fields.
        /// </summary>
        private double splitTime = 0;

        private double exitTime = 0;
        private double readyTime = 0;

        public string PartName { get; set; }
        public uint PartCnt { get; set; }

        public uint Capa { get; set; }


        public double SplitTime
        {
            get { return splitTime / SettingList.Instance.TimeMatching; }
            set
            {
                splitTime = value * SettingList.Instance.TimeMatching;
            }
        }



        public double ExitTime
        {
            get { return exitTime / SettingList.Instance.TimeMatching; }
            set
            {
                exitTime = value * SettingList.Instance.TimeMatching;
            }
        }



        public double ReadyTime
        {
            get { return readyTime / SettingList.Instance.TimeMatching; }
            set
            {
                readyTime = value * SettingList.Instance.TimeMatching;
            }
        }

        public UnBundlerSetting() { }
    }
}
