/*
 * These are the row objects for the node lists chosen by VIEWTYPE. The base NodeStatus setter for
 * Name raises PropertyChanged so bound lists refresh, and subclasses add fields for OCU, part and
 * AGV rows. An OCUStatus row nests further OCUStatus rows for AGVs. Occupying and reserving AGVs
 * are kept in separate lists, beside an ObservableCollection that announces additions and removals
 * to bindings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// DetailForm 이 보여주는 목록
    /// </summary>
    public enum VIEWTYPE
    {
        OCU,
        PART,
        AGV,
        PART_RECIPE,
    }

    /// <summary>
    /// OCU 아래에 보이는 AGV 목록 : 점유(OCCAGV) / 예약(RESAGV)
    /// </summary>
    public enum WRITETYPE
    {
        DEFAULT,
        OCCAGV,
        RESAGV,
    }

    /// <summary>
    /// NodeView 목록의 한 줄
    /// </summary>
    public class NodeStatus : INotifyPropertyChanged
    {
        private string _name;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when nothing is subscribed. Only Name raises
            // change notices, so changes to Ptype, VType or Bay are not announced to bindings.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class OCUStatus : NodeStatus
    {
        /// <summary>
        /// Starts as DEFAULT and marks a nested row as an occupying or reserving AGV.
        /// </summary>
        public WRITETYPE writeType = WRITETYPE.DEFAULT;
        public List<OCUStatus> LstAGV = new List<OCUStatus>();
        public List<OCUStatus> ReserveLstAGV = new List<OCUStatus>();
        public ObservableCollection<OCUStatus> VisualAGV = new ObservableCollection<OCUStatus>();
    }

    public class PARTStatus : NodeStatus
    {
        public string Ptype { get; set; }
    }

    public class AGVStatus : NodeStatus
    {
        public string VType { get; set; }
        public string Bay { get; set; }
    }
}
