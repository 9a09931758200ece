/*
 * Lets the user browse and edit bay settings kept in four dictionaries on the ModelDesigner, one
 * each for AGV, dual-arm AGV, OHT and person bays. The list box shows one "key,VehicleType" entry
 * per bay. Picking an entry loads its BayInformation into the property grid. The grid's change
 * events write edits back: they move a bay between dictionaries when its vehicle type changes,
 * re-key it and update node bay lists on rename, and clamp Default_Cnt. Add and remove buttons
 * change the dictionaries and rebuild the list, and closing the form tells the BaySettingForm to
 * reload its own list.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using DevExpress.XtraEditors;
using Jalvatia.Animation.User;
using Jalvatia.Animation;
using System.Windows.Forms;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer.UI
{
	public partial class BayListForm : XtraForm
	{
        /// <summary>
        /// The BaySettingForm that opened this form; its list is reloaded when this form closes.
        /// </summary>
        public BaySettingForm _parentForm;
        /// <summary>
        /// The last NeighborBaySettingForm opened by double-clicking the NeighborBay row; a new one
        /// is created on each such double-click.
        /// </summary>
        NeighborBaySettingForm _neighborBayForm;

        private List<NodeReference> nodes = new List<NodeReference>();

		/// <summary>
		/// The parent must be stored before InitializeListBox runs, because the list is filled from
		/// the parent's dictionaries.
		/// </summary>
		public BayListForm(ModelDesigner parent, BaySettingForm parentForm)
		{
            _parent = parent;
            _parentForm = parentForm;
            InitializeComponent();
            // Attached after InitializeComponent, because the grid control only exists once that
            // call has created it.
            this.propertyGridControl1.CustomDrawRowHeaderCell += new DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventHandler(propertyGridControl1_CustomDrawRowHeaderCell);
            


            InitializeListBox();
        }

        /// <summary>
        /// Rebuilds the list from scratch: it clears it and appends every bay from the AGV,
        /// dual-arm AGV, OHT and person dictionaries, in that order, so indexes follow that
        /// grouping.
        /// </summary>
        public void InitializeListBox()
        {
            LB_AGVType.Items.Clear();
            foreach (KeyValuePair<string, BayInformation> item in _parent.BayToMaxAgvCount)
            {
                // Entry text is the dictionary key, a comma, then the VehicleType of the stored
                // object, e.g. key "B1" with VehicleType AGV gives "B1,AGV". The handlers split
                // this text back on the comma, so the key is read as the part before the first
                // comma and the type as the part after it.
                LB_AGVType.Items.Add(item.Key.ToString() + "," + item.Value.VehicleType.ToString());
            }

            foreach (KeyValuePair<string, BayInformation> item in _parent.BayToMaxDualArmAgvCount)
            {
                LB_AGVType.Items.Add(item.Key.ToString() + "," + item.Value.VehicleType.ToString());
            }

            foreach (KeyValuePair<string, BayInformation> item in _parent.BayToMaxOhtCount)
            {
                LB_AGVType.Items.Add(item.Key.ToString() + "," + item.Value.VehicleType.ToString());
            }

            foreach (KeyValuePair<string, BayInformation> item in _parent.BayToMaxPersonCount)
            {
                LB_AGVType.Items.Add(item.Key.ToString() + "," + item.Value.VehicleType.ToString());
            }
        }

        /// <summary>
        /// Loads the bay behind the chosen list entry into the property grid; with no selection the
        /// grid keeps its current object and is only refreshed.
        /// </summary>
        private void LB_AGVType_SelectedValueChanged(object sender, EventArgs e)
        {
            if (LB_AGVType.SelectedItem != null)
            {
                // Recovers the key and the type from the "key,VehicleType" text written by
                // InitializeListBox.
                string StringCombo = LB_AGVType.SelectedItem.ToString();
                var sub = StringCombo.Split(',');
                string info = Convert.ToString(sub[0]);
                string set = sub[1];
                // The type text chooses which dictionary is searched for the key, e.g. "B1,OHT"
                // loads BayToMaxOhtCount["B1"].
                if (set == VEHICLETYPE.AGV.ToString())
                {
                    propertyGridControl1.SelectedObject = _parent.BayToMaxAgvCount[info];

                }
                else if (set == VEHICLETYPE.DUAL_ARM_AGV.ToString())
                {
                    propertyGridControl1.SelectedObject = _parent.BayToMaxDualArmAgvCount[info];
                }

                else if (set == VEHICLETYPE.OHT.ToString())
                {
                    propertyGridControl1.SelectedObject = _parent.BayToMaxOhtCount[info];
                }
                else if (set == VEHICLETYPE.PERSON.ToString())
                {
                    propertyGridControl1.SelectedObject = _parent.BayToMaxPersonCount[info];
                }
            }
            propertyGridControl1.Refresh();
        }

        /// <summary>
        /// Opens BayAddForm modally and rebuilds the list only if it returned OK, so a cancelled
        /// add leaves the list unchanged.
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            Form a = new BayAddForm(_parent);
            a.ShowDialog();
            if (a.DialogResult == DialogResult.OK)
            {
                InitializeListBox();
            }
        }

        /// <summary>
        /// Deletes the selected bay after a Yes/No confirmation. It removes the bay from its type's
        /// dictionary and strips its name from the bay list of every node that refers to it.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            if (LB_AGVType.SelectedItem == null)
            {
                return;
            }

            if (XtraMessageBox.Show("All applied Bays will be deleted.", "Remove",MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return ;
            }

            // Key and type come from the selected entry's text, not from the grid object.
            string StringCombo = LB_AGVType.SelectedItem.ToString();
            var sub = StringCombo.Split(',');
            string itemName = Convert.ToString(sub[0]);
            string VehicleType = sub[1];
            if (VehicleType == VEHICLETYPE.AGV.ToString())
            {
                // The dictionary entry goes first. The node scan below works on a ToList snapshot
                // of NodeReferenceByID.Values and keeps only AGV rail stations and points whose
                // BayList contains the name.
                _parent.BayToMaxAgvCount.Remove(itemName);
                foreach (var item in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(itemName)) || (x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(itemName))))
                {
                    if (item is RefAgvRailPoint)
                    {
                        (item as RefAgvRailPoint).removeBayList(itemName);
                    }
                    else if (item is RefAgvRailLineStation)
                    {
                        (item as RefAgvRailLineStation).removeBayList(itemName);
                    }
                }
            }
            else if (VehicleType == VEHICLETYPE.DUAL_ARM_AGV.ToString())
            {
                // Dual-arm AGV bays are kept on the same AGV rail station and point node types as
                // plain AGV bays, so the same node filter is used.
                _parent.BayToMaxDualArmAgvCount.Remove(itemName);
                foreach (var item in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(itemName)) || (x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(itemName))))
                {
                    if (item is RefAgvRailPoint)
                    {
                        (item as RefAgvRailPoint).removeBayList(itemName);
                    }
                    else if (item is RefAgvRailLineStation)
                    {
                        (item as RefAgvRailLineStation).removeBayList(itemName);
                    }
                }
            }

            else if (VehicleType == VEHICLETYPE.OHT.ToString())
            {
                // OHT bays are removed from OHT rail stations and points.
                _parent.BayToMaxOhtCount.Remove(itemName);
                foreach (var item in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefOhtRailLineStation && (x as RefOhtRailLineStation).BayList.Contains(itemName)) || (x is RefOhtRailPoint && (x as RefOhtRailPoint).BayList.Contains(itemName))))
                {
                    if (item is RefOhtRailPoint)
                    {
                        (item as RefOhtRailPoint).removeBayList(itemName);
                    }
                    else if (item is RefOhtRailLineStation)
                    {
                        (item as RefOhtRailLineStation).removeBayList(itemName);
                    }
                }
            }
            else if (VehicleType == VEHICLETYPE.PERSON.ToString())
            {
                // Person bays are removed from person stations and points.
                _parent.BayToMaxPersonCount.Remove(itemName);
                foreach (var item in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefPersonStation && (x as RefPersonStation).BayList.Contains(itemName)) || (x is RefPersonPoint && (x as RefPersonPoint).BayList.Contains(itemName))))
                {
                    if (item is RefPersonPoint)
                    {
                        (item as RefPersonPoint).removeBayList(itemName);
                    }
                    else if (item is RefPersonStation)
                    {
                        (item as RefPersonStation).removeBayList(itemName);
                    }
                }
            }

            // The grid is cleared so it no longer shows the deleted object, then the list is
            // rebuilt without the removed entry.
            propertyGridControl1.SelectedObject = null;
            InitializeListBox();
        }

        /// <summary>
        /// Closing raises FormClosed, which makes the parent BaySettingForm reload its list.
        /// </summary>
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs after a grid edit has been written to the BayInformation. The property name is
        /// taken from the row's field name, and the new value is read back from the object by
        /// reflection. The old key and type are read from the still-selected list entry. A
        /// VehicleType edit moves the bay to another dictionary. Otherwise the old type chooses how
        /// a BayName or Default_Cnt change is applied, and the list is rebuilt and reselected at
        /// the end.
        /// </summary>
        private void propertyGridControl1_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            
            if (propertyGridControl1.SelectedObject is BayInformation)
            {
                string selectedBayinfo;
                var s = propertyGridControl1.SelectedObject as BayInformation;
                string fieldname = e.Row.Properties.FieldName;
                // Nested rows have dotted field names, so only the first segment is kept and the
                // edit is mapped to the top-level property, e.g. "NeighborBay.X" becomes
                // "NeighborBay".
                var a = fieldname.Split('.');
                fieldname = a[0];

                var propertyInfo = propertyGridControl1.SelectedObject.GetType().GetRuntimeProperty(fieldname);
                // Stops quietly when the top-level name is not a property on the object, or when
                // the new value is null.
                if (propertyInfo == null)
                {
                    return;
                }

                if (s == null)
                {
                    return;
                }

                object propertyValue = propertyInfo.GetValue(propertyGridControl1.SelectedObject);

                if (propertyValue == null)
                {
                    return;
                }
                

                // The list entry still holds the key and type from before the edit, so
                // selectedBayinfo is the old bay name and VehicleType is the old type.
                string StringCombo = LB_AGVType.SelectedItem.ToString();
                var info = StringCombo.Split(',');
                selectedBayinfo = Convert.ToString(info[0]);
                string VehicleType = info[1];

                // Row names carry a "row" prefix, so stripping it lets the row be matched by
                // property name.
                if (e.Row.Name.Replace("row", "") == "VehicleType")
                {                    
                    // UNKNOWN is not accepted: the cell is set back to the old type parsed from
                    // the list text, and nothing else is done.
                    if (propertyValue.ToString() == VEHICLETYPE.UNKNOWN.ToString())
                    {
                        propertyGridControl1.SetCellValue(e.Row, e.RecordIndex, (VEHICLETYPE)Enum.Parse(typeof(VEHICLETYPE), VehicleType) );
                        return;
                    }


                    // CellValueChanging has already removed the bay from the old type's
                    // dictionary, so here it is added to the dictionary of its new type unless
                    // that key is already taken there. The matching type-name list is fetched for
                    // the TypeName check below.
                    var selected = propertyGridControl1.SelectedObject as BayInformation;
                    List<string> typeList = new List<string>();

                    if (selected.VehicleType == VEHICLETYPE.AGV && !this._parent.BayToMaxAgvCount.ContainsKey(selected.BayName))
                    {
                        this._parent.BayToMaxAgvCount.Add(selected.BayName, selected);
                        typeList = this._parent.AGV_TypeList.Keys.ToList();

                    }
                    else if (selected.VehicleType == VEHICLETYPE.DUAL_ARM_AGV && !this._parent.BayToMaxDualArmAgvCount.ContainsKey(selected.BayName))
                    {
                        this._parent.BayToMaxDualArmAgvCount.Add(selected.BayName, selected);
                        typeList = this._parent.DualArmAgv_TypeList.Keys.ToList();
                    }
                    else if (selected.VehicleType == VEHICLETYPE.OHT && !this._parent.BayToMaxOhtCount.ContainsKey(selected.BayName))
                    {
                        this._parent.BayToMaxOhtCount.Add(selected.BayName, selected);
                        typeList = this._parent.Oht_TypeList.Keys.ToList();
                    }
                    else if (selected.VehicleType == VEHICLETYPE.PERSON && !this._parent.BayToMaxPersonCount.ContainsKey(selected.BayName))
                    { 
                        this._parent.BayToMaxPersonCount.Add(selected.BayName, selected);
                        typeList = this._parent.Person_TypeList.Keys.ToList();
                    }

                    // When the bay's TypeName is not a known name for the new vehicle type, the
                    // user is asked to change it. typeList stays empty if no branch above added
                    // the bay, so the message is shown in that case too.
                    if (!typeList.Contains(s.TypeName))
                    {
                        XtraMessageBox.Show("Please modify TypeName.");
                    }

                    InitializeListBox();

                    LB_AGVType.Refresh();
                    propertyGridControl1.Refresh();

                    // Reselects the moved bay by building the same "key,type" text that
                    // InitializeListBox writes, using the new type. IndexOf gives -1 when no entry
                    // matches, and a SelectedIndex of -1 leaves nothing selected.
                    var indexStr = Convert.ToString(info[0]) + "," + propertyValue.ToString();
                    int index = LB_AGVType.Items.IndexOf(indexStr);
                    LB_AGVType.SelectedIndex = index;

                    return;

                }
                
                // The branch follows the old type from the list entry. Each type handles a BayName
                // change, and all but OHT also clamp Default_Cnt.
                if (VehicleType == VEHICLETYPE.AGV.ToString())
                {
                    if (fieldname == "BayName")
                    {
                        // A rename to a key that already exists in this type's dictionary is
                        // refused, and BayName is set back to the old key so the object and its
                        // key stay equal.
                        if (_parent.BayToMaxAgvCount.Keys.Contains(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Bay "+ fieldname + " already exists.");
                            s.BayName = selectedBayinfo;
                        }
                        else
                        {
                            // Re-keys the same object under its new name, then replaces the old
                            // name with the new one in the bay list of every AGV rail station or
                            // point that carried it.
                            var newBayInfo = s;
                            _parent.BayToMaxAgvCount.Remove(selectedBayinfo);
                            _parent.BayToMaxAgvCount.Add(newBayInfo.BayName, newBayInfo);

                            var nodes = _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(selectedBayinfo)) || (x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(selectedBayinfo)));

                            foreach (var item in nodes)
                            {

                                if (item is RefAgvRailPoint)
                                {
                                    (item as RefAgvRailPoint).removeBayList(selectedBayinfo);
                                    (item as RefAgvRailPoint).AddBay(newBayInfo.BayName);
                                }
                                else if (item is RefAgvRailLineStation)
                                {
                                    (item as RefAgvRailLineStation).removeBayList(selectedBayinfo);
                                    (item as RefAgvRailLineStation).AddBay(newBayInfo.BayName);
                                }
                            }
                        }
                    }
                    else if (fieldname == "Default_Cnt")
                    {
                        // Default_Cnt may not exceed MaxCount. For example, with MaxCount 3 and an
                        // entered 5, the message is shown and Default_Cnt is set to 3. int.Parse
                        // reads the value from its string form.
                        if (s.MaxCount < int.Parse(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Cannot assign more than MaxCount.");
                            s.Default_Cnt = (uint)s.MaxCount;
                        }
                    }
                }
                else if (VehicleType == VEHICLETYPE.PERSON.ToString())
                {
                    // Person bays follow the same rename rule against BayToMaxPersonCount, and
                    // rename person stations and points.
                    if (fieldname == "BayName")
                    {
                        if (_parent.BayToMaxPersonCount.Keys.Contains(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Bay " + fieldname + " already exists.");
                            s.BayName = selectedBayinfo;
                        }
                        else
                        {
                            var newBayInfo = s;
                            _parent.BayToMaxPersonCount.Remove(selectedBayinfo);
                            _parent.BayToMaxPersonCount.Add(newBayInfo.BayName, newBayInfo);

                            var nodes = _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefPersonStation && (x as RefPersonStation).BayList.Contains(selectedBayinfo)) || (x is RefPersonPoint && (x as RefPersonPoint).BayList.Contains(selectedBayinfo)));

                            foreach (var item in nodes)
                            {

                                if (item is RefPersonPoint)
                                {
                                    (item as RefPersonPoint).removeBayList(selectedBayinfo);
                                    (item as RefPersonPoint).AddBay(newBayInfo.BayName);
                                }
                                else if (item is RefPersonStation)
                                {
                                    (item as RefPersonStation).removeBayList(selectedBayinfo);
                                    (item as RefPersonStation).AddBay(newBayInfo.BayName);
                                }
                            }
                        }
                    }
                    else if (fieldname == "Default_Cnt")
                    {
                        if (s.MaxCount < int.Parse(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Cannot assign more than MaxCount.");
                            s.Default_Cnt = (uint)s.MaxCount;
                        }
                    }
                }
                else if (VehicleType == VEHICLETYPE.DUAL_ARM_AGV.ToString())
                {
                    // Dual-arm AGV bays are checked against BayToMaxDualArmAgvCount, but their
                    // node references are AGV rail stations and points.
                    if (fieldname == "BayName")
                    {
                        if (_parent.BayToMaxDualArmAgvCount.Keys.Contains(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Bay " + fieldname + " already exists.");
                            s.BayName = selectedBayinfo;
                        }
                        else
                        {
                            var newBayInfo = s;
                            _parent.BayToMaxDualArmAgvCount.Remove(selectedBayinfo);
                            _parent.BayToMaxDualArmAgvCount.Add(newBayInfo.BayName, newBayInfo);

                            var nodes = _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(selectedBayinfo)) || (x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(selectedBayinfo)));

                            foreach (var item in nodes)
                            {

                                if (item is RefAgvRailPoint)
                                {
                                    (item as RefAgvRailPoint).removeBayList(selectedBayinfo);
                                    (item as RefAgvRailPoint).AddBay(newBayInfo.BayName);
                                }
                                else if (item is RefAgvRailLineStation)
                                {
                                    (item as RefAgvRailLineStation).removeBayList(selectedBayinfo);
                                    (item as RefAgvRailLineStation).AddBay(newBayInfo.BayName);
                                }
                            }
                        }
                    }
                    else if (fieldname == "Default_Cnt")
                    {
                        if (s.MaxCount < int.Parse(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Cannot assign more than MaxCount.");
                            s.Default_Cnt = (uint)s.MaxCount;
                        }
                    }
                }
                else if (VehicleType == VEHICLETYPE.OHT.ToString())
                {
                    // For OHT bays only BayName is handled. The rename updates OHT rail stations
                    // and points, and a Default_Cnt edit gets no MaxCount check.
                    if (fieldname == "BayName")
                    {
                        if (_parent.BayToMaxOhtCount.Keys.Contains(propertyValue.ToString()))
                        {
                            XtraMessageBox.Show("Bay " + fieldname + " already exists.");
                            s.BayName = selectedBayinfo;                            
                        }
                        else
                        {
                            var newBayInfo = s;
                            _parent.BayToMaxOhtCount.Remove(selectedBayinfo);
                            _parent.BayToMaxOhtCount.Add(newBayInfo.BayName, newBayInfo);

                            var nodes = _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefOhtRailLineStation && (x as RefOhtRailLineStation).BayList.Contains(selectedBayinfo)) || (x is RefOhtRailPoint && (x as RefOhtRailPoint).BayList.Contains(selectedBayinfo)));

                            foreach (var item in nodes)
                            {

                                if (item is RefOhtRailPoint)
                                {
                                    (item as RefOhtRailPoint).removeBayList(selectedBayinfo);
                                    (item as RefOhtRailPoint).AddBay(newBayInfo.BayName);
                                }
                                else if (item is RefOhtRailLineStation)
                                {
                                    (item as RefOhtRailLineStation).removeBayList(selectedBayinfo);
                                    (item as RefOhtRailLineStation).AddBay(newBayInfo.BayName);
                                }
                            }
                        }
                    }
                }

                // Rebuilds the list so renamed keys show up, then reselects the edited bay by its
                // current name and type. Reselecting triggers SelectedValueChanged, which loads
                // the bay back into the grid.
                InitializeListBox();
                LB_AGVType.SelectedIndex = LB_AGVType.Items.IndexOf(s.BayName + "," + s.VehicleType.ToString());

                LB_AGVType.Refresh();
                propertyGridControl1.Refresh();
            }
        }

        /// <summary>
        /// Keeps the opening BaySettingForm's list in step with any adds, removes or renames made
        /// here.
        /// </summary>
        private void BayListForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _parentForm.InitializeListBox();
        }

        /// <summary>
        /// Grid CellValueChanging is raised before the edited value is written to the object, so
        /// selected.VehicleType still holds the old type here. The bay is removed from that old
        /// type's dictionary by its current name, and CellValueChanged later adds it to the new
        /// type's dictionary. The two handlers depend on this order.
        /// </summary>
        private void propertyGridControl1_CellValueChanging(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            if (e.Row.Name.Replace("row", "") == "VehicleType")
            {
                var selected = propertyGridControl1.SelectedObject as BayInformation;
                if (selected.VehicleType == VEHICLETYPE.AGV)
                {
                    this._parent.BayToMaxAgvCount.Remove(selected.BayName);
                }
                else if (selected.VehicleType == VEHICLETYPE.DUAL_ARM_AGV)
                {
                    this._parent.BayToMaxDualArmAgvCount.Remove(selected.BayName);
                }
                else if (selected.VehicleType == VEHICLETYPE.OHT)
                {
                    this._parent.BayToMaxOhtCount.Remove(selected.BayName);
                }
                else if (selected.VehicleType == VEHICLETYPE.PERSON)
                {
                    this._parent.BayToMaxPersonCount.Remove(selected.BayName);
                }
            }


        }

        private void propertyGridControl1_RowChanged(object sender, DevExpress.XtraVerticalGrid.Events.RowChangedEventArgs e)
        {
        }

        /// <summary>
        /// Double-clicking the NeighborBay row opens NeighborBaySettingForm modally for the bay in
        /// the grid. A new form is built each time, and any form stored from an earlier
        /// double-click is closed first.
        /// </summary>
        private void propertyGridControl1_DoubleClick(object sender, EventArgs e)
        {
            var s = this.propertyGridControl1.FocusedRow;
            if (s != null && s.Properties.FieldName == "NeighborBay")
            {
                if (_neighborBayForm == null)
                {
                    _neighborBayForm = new NeighborBaySettingForm(propertyGridControl1.SelectedObject as BayInformation, _parent);
                    _neighborBayForm.ShowDialog();
                }
                else
                {
                    _neighborBayForm.Close();
                    _neighborBayForm = new NeighborBaySettingForm(propertyGridControl1.SelectedObject as BayInformation, _parent);
                    _neighborBayForm.ShowDialog();
                }           
                
                
            }
        }

        /// <summary>
        /// Only the NeighborBay row header gets the custom look; other rows are drawn with the
        /// grid's default appearance.
        /// </summary>
        private void propertyGridControl1_CustomDrawRowHeaderCell(object sender, DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventArgs e)
        {
            if (e.Row.Properties.FieldName == "NeighborBay")
            {
                ApplyNeighborBayStyle(e);
            }
        }

        
        /// <summary>
        /// Makes the header text yellow and bold. A new Font is built from the current appearance
        /// font with the Bold style, and the Use flags are set so the grid applies these appearance
        /// values instead of its defaults.
        /// </summary>
        private void ApplyNeighborBayStyle(DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventArgs e)
        {
            e.Appearance.ForeColor = System.Drawing.Color.Yellow;


            // 폰트를 굵게 설정
            System.Drawing.Font appearanceFont = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Bold);
            e.Appearance.Font = appearanceFont;

           
            e.Appearance.Options.UseBackColor = true;
            e.Appearance.Options.UseForeColor = true;
            e.Appearance.Options.UseFont = true;
        }
    }
}
