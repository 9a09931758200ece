/*
 * Plain data holders for part process steps, part plan rows, per-equipment step durations and a
 * part's display details; they hold defaults but no logic. PartPlanRow marks waferCnt and
 * equipment with ReadOnlyAttribute, which component-model consumers such as property grids honour,
 * while startDate stays editable.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Jalvatia.Designer
{
    public class PartProcRow
    {
        public string StepName { get; set; }
        public int Time { get; set; }
    }

    public class PartPlanRow
    {
        [ReadOnly(true)]
        public int waferCnt { get; set; } = 1;
        /// <summary>
        /// A row that is never given a date keeps DateTime.MinValue rather than null.
        /// </summary>
        public DateTime startDate { get; set; } = DateTime.MinValue;
        [ReadOnly(true)]
        public string equipment { get; set; } = "";
    }

    class EqpStepInfo
    {
        public string StepName { get; set; }
        /// <summary>
        /// Nullable, so an equipment with no duration of its own is told apart from one whose
        /// duration is zero.
        /// </summary>
        public int? EqpDuration { get; set; }
        public Dictionary<string, int> PartDurations { get; set; } = new Dictionary<string, int>();
    }

    public class PartDetailInfo
    {
        public string FilePath3D { get; set; } = string.Empty;
        public Color Color { get; set; } = Color.White;
        public Color EmptyColor { get; set; } = Color.LightGray;
        public Jalvatia.Model.Base.NodeSize Size { get; set; } = new Jalvatia.Model.Base.NodeSize(1440, 1440, 230);
    }    
}
