/*
 * Lets the user browse, add and remove the vehicle type specs held by the ModelDesigner, and edit
 * the selected one in a DevExpress property grid. The list box holds one "KIND,name" text per key
 * across six keyed lists on the parent, and selecting an item splits that text to look up the spec
 * and bind it to the grid. Removing a type deletes the spec; for AGV, OHT, PERSON and DUAL_ARM_AGV
 * it also drops that type's bays and strips those bay names from node references. It then rebuilds
 * the parent's bay information and refreshes the optional BaySettingForm. Grid handlers show or
 * hide the MTBF distribution rows and the load-logic row, and a double-click opens a distribution
 * editor whose Cancel restores saved copies.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer.UI
{
	public partial class VehicleTypeForm : XtraForm
	{
		/// <summary>
		/// Source of every type list, bay map and node reference this form reads or changes.
		/// </summary>
		private ModelDesigner _parent;
		/// <summary>
		/// May be null; each use checks before refreshing its list.
		/// </summary>
		private BaySettingForm _parentForm;

		public ModelDesigner MainForm
		{
			get { return this._parent; }
		}
		/// <summary>
		/// InitializeComponent must run first because it creates the list box that
		/// InitializeListBox fills.
		/// </summary>
		public VehicleTypeForm(ModelDesigner parent, BaySettingForm parentForm)
		{
			InitializeComponent();
			_parent = parent;
			_parentForm = parentForm;
			InitializeListBox();
		}

		/// <summary>
		/// Clears the list and rebuilds it so it matches the parent's current lists, in the order
		/// AGV, OHT, DUAL_ARM_AGV, SHUTTLE, PERSON, CRANE; each item reads like "AGV,T1".
		/// </summary>
		public void InitializeListBox()
		{
			LB_AGVType.Items.Clear();
			//AGV
			foreach (string name in _parent.AGV_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.AGV.ToString() + "," +name);
			}

			//OHT
			foreach (string name in _parent.Oht_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.OHT.ToString() + "," + name);
			}

			//DUAL_ARM_AGV
			foreach (string name in _parent.DualArmAgv_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.DUAL_ARM_AGV.ToString() + "," + name);
			}

			//SHUTTLE
			foreach (string name in _parent.Shuttle_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.SHUTTLE.ToString() + "," + name);
			}

			//PERSON
			foreach (string name in _parent.Person_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.PERSON.ToString() + "," + name);
			}

			//CRANE
			foreach (string name in _parent.Crane_TypeList.Keys)
			{
				LB_AGVType.Items.Add(VEHICLETYPE.CRANE.ToString() + "," + name);
			}
		}

		/// <summary>
		/// Part 0 of the split item picks the list and part 1 is the key, so "OHT,T1" loads
		/// Oht_TypeList["T1"]. If no kind matches, type stays null and the grid is emptied.
		/// </summary>
		private void LB_AGVType_SelectedValueChanged(object sender, EventArgs e)
		{
			if (LB_AGVType.SelectedItem == null)
				return;
			string[] selectedVehicleType = LB_AGVType.SelectedItem.ToString().Split(',');

			VehicleTypeSpec type = null;
			if (selectedVehicleType[0] == VEHICLETYPE.AGV.ToString())
			{
                type = _parent.AGV_TypeList[selectedVehicleType[1]];
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.OHT.ToString())
			{
				type = _parent.Oht_TypeList[selectedVehicleType[1]];
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.DUAL_ARM_AGV.ToString())
			{
				type = _parent.DualArmAgv_TypeList[selectedVehicleType[1]];
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.SHUTTLE.ToString())
			{
				type = _parent.Shuttle_TypeList[selectedVehicleType[1]];
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.PERSON.ToString())
			{
				type = _parent.Person_TypeList[selectedVehicleType[1]];
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.CRANE.ToString())
			{
				type = _parent.Crane_TypeList[selectedVehicleType[1]];
			}

			propertyGridControl1.SelectedObject = type;

			// Unsubscribing before subscribing keeps a single handler attached even though this
			// code runs on every selection.
			propertyGridControl1.CustomDrawRowHeaderCell -= PropertyGridControl1_CustomDrawRowHeaderCell;
			propertyGridControl1.CustomDrawRowHeaderCell += PropertyGridControl1_CustomDrawRowHeaderCell;
			propertyGridControl1.Refresh();

			// The row name without "row" gives the property to read. Its bool value sets whether
			// Dist_Mttf and Dist_Mttr show, so the rows match the spec as soon as it loads.
			BaseRow availableMTBFRow = propertyGridControl1.GetRowByFieldName("AvailableMTBF");			
			if (availableMTBFRow != null)
			{
				PropertyDescriptor availableMTBFDesc = TypeDescriptor.GetProperties(propertyGridControl1.SelectedObject).Find(availableMTBFRow.Name.Replace("row", ""), false);
				UIFunction.RowVisible("Dist_Mttf", propertyGridControl1, bool.Parse(availableMTBFDesc.GetValue(propertyGridControl1.SelectedObject).ToString()));
				UIFunction.RowVisible("Dist_Mttr", propertyGridControl1, bool.Parse(availableMTBFDesc.GetValue(propertyGridControl1.SelectedObject).ToString()));
			}
		}

		/// <summary>
		/// The add form gets the parent so it can register the new type; the list is reloaded only
		/// when that dialog returns OK.
		/// </summary>
		private void simpleButton1_Click(object sender, EventArgs e)
		{
			Animation.User.VehicleTypeAddForm typeAddForm = new Animation.User.VehicleTypeAddForm(MainForm);
			typeAddForm.ShowDialog();
			if (typeAddForm.DialogResult == DialogResult.OK)
			{
				InitializeListBox();
			}
		}

		/// <summary>
		/// Asks for confirmation first; answering No leaves every list unchanged.
		/// </summary>
		private void simpleButton2_Click(object sender, EventArgs e)
		{
			if (LB_AGVType.SelectedItem == null)
				return;
			string[] selectedVehicleType = LB_AGVType.SelectedItem.ToString().Split(',');
			if (DevExpress.XtraEditors.XtraMessageBox.Show("All Bays assigned to Vehicle will be deleted.",
				"Remove", MessageBoxButtons.YesNo) == DialogResult.No)
				return;

			string VtypName = selectedVehicleType[1];
			if (selectedVehicleType[0] == VEHICLETYPE.AGV.ToString())
			{
				// ToList copies the bay map, so entries can be removed from BayToMaxAgvCount while
				// the loop runs over the copy.
				_parent.AGV_TypeList.Remove(VtypName);
				//AGV
				//해당 타입인 Bay 목록 전부 제거
				foreach (var bayInfo in _parent.BayToMaxAgvCount.ToList().FindAll(x => x.Value.TypeName == VtypName))
				{
					string removeBayName = bayInfo.Value.BayName;
					_parent.BayToMaxAgvCount.Remove(removeBayName);
					
					// Node references are copied too; each AGV station or point whose BayList
					// contains the removed bay has that bay taken out.
					foreach (var nr in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(removeBayName))
																				   || x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(removeBayName)))
					{
						if (nr is RefAgvRailPoint)
						{
							(nr as RefAgvRailPoint).removeBayList(removeBayName); ;
						}
						else if (nr is RefAgvRailLineStation)
						{
							(nr as RefAgvRailLineStation).removeBayList(removeBayName);
						}
					}
				}
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.OHT.ToString())
			{
				// Same steps as the AGV case, but using the OHT bay map and the OHT rail stations
				// and points.
				_parent.Oht_TypeList.Remove(selectedVehicleType[1]);
				//Oht
				//해당 타입인 Bay 목록 전부 제거
				foreach (var bayInfo in _parent.BayToMaxOhtCount.ToList().FindAll(x => x.Value.TypeName == VtypName))
				{
					string removeBayName = bayInfo.Value.BayName;
					_parent.BayToMaxOhtCount.Remove(removeBayName);

					foreach (var nr in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefOhtRailLineStation && (x as RefOhtRailLineStation).BayList.Contains(removeBayName))
																				   || x is RefOhtRailPoint && (x as RefOhtRailPoint).BayList.Contains(removeBayName)))
					{
						if (nr is RefOhtRailPoint)
						{
							(nr as RefOhtRailPoint).removeBayList(removeBayName); ;
						}
						else if (nr is RefOhtRailLineStation)
						{
							(nr as RefOhtRailLineStation).removeBayList(removeBayName);
						}
					}
				}
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.PERSON.ToString())
			{
				// Same steps for PERSON, using its own bay map and the person stations and points.
				_parent.Person_TypeList.Remove(selectedVehicleType[1]);
				//Person
				//해당 타입인 Bay 목록 전부 제거
				foreach (var bayInfo in _parent.BayToMaxPersonCount.ToList().FindAll(x => x.Value.TypeName == VtypName))
				{
					string removeBayName = bayInfo.Value.BayName;
					_parent.BayToMaxPersonCount.Remove(removeBayName);

					foreach (var nr in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefPersonStation && (x as RefPersonStation).BayList.Contains(removeBayName))
																				   || x is RefPersonPoint && (x as RefPersonPoint).BayList.Contains(removeBayName)))
					{
						if (nr is RefPersonPoint)
						{
							(nr as RefPersonPoint).removeBayList(removeBayName); ;
						}
						else if (nr is RefPersonStation)
						{
							(nr as RefPersonStation).removeBayList(removeBayName);
						}
					}
				}
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.DUAL_ARM_AGV.ToString())
			{
				// Dual-arm bays have their own map, but their names are removed from the same AGV
				// rail stations and points as in the AGV case.
				_parent.DualArmAgv_TypeList.Remove(selectedVehicleType[1]);
				//AGV
				//해당 타입인 Bay 목록 전부 제거
				foreach (var bayInfo in _parent.BayToMaxDualArmAgvCount.ToList().FindAll(x => x.Value.TypeName == VtypName))
				{
					string removeBayName = bayInfo.Value.BayName;
					_parent.BayToMaxDualArmAgvCount.Remove(removeBayName);
					
					foreach (var nr in _parent.NodeReferenceByID.Values.ToList().FindAll(x => (x is RefAgvRailLineStation && (x as RefAgvRailLineStation).BayList.Contains(removeBayName))
																				   || x is RefAgvRailPoint && (x as RefAgvRailPoint).BayList.Contains(removeBayName)))
					{
						if (nr is RefAgvRailPoint)
						{
							(nr as RefAgvRailPoint).removeBayList(removeBayName); ;
						}
						else if (nr is RefAgvRailLineStation)
						{
							(nr as RefAgvRailLineStation).removeBayList(removeBayName);
						}
					}
				}
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.SHUTTLE.ToString())
			{
				// SHUTTLE and CRANE removal deletes only the spec; no bay map or node reference is
				// changed here.
				_parent.Shuttle_TypeList.Remove(selectedVehicleType[1]);
			}
			else if (selectedVehicleType[0] == VEHICLETYPE.CRANE.ToString())
			{
				_parent.Crane_TypeList.Remove(selectedVehicleType[1]);
			}
			// Clearing the grid stops it from editing the removed spec. Rebuilding the parent's
			// bay information afterwards makes it reflect the deleted bays.
			LB_AGVType.Items.Remove(LB_AGVType.SelectedItem);
			propertyGridControl1.SelectedObject = null;
			_parent.InitializeBayInformation();
			//BaySetting Form instance Bay용 ListBox 초기화
			if (_parentForm != null)
				_parentForm.InitializeListBox();
		}

		/// <summary>
		/// The grid edits the spec object bound to it, so closing needs no save step; FormClosed
		/// then refreshes the bay setting list.
		/// </summary>
		private void simpleButton3_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Does nothing when no row has focus; otherwise UIFunction adjusts the unit setup of the
		/// focused row.
		/// </summary>
		private void propertyGridControl1_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
		{
			if (e.Row == null)
			{
				return;
			}
			UIFunction.PropertyGridRowUnitSetting(propertyGridControl1, e.Row);
		}

		/// <summary>
		/// Acts only when the spec has AvailableMTBF set and the focused row, with its "row" prefix
		/// removed, names a property of type DistStruct.
		/// </summary>
		private void propertyGridControl1_DoubleClick(object sender, EventArgs e)
		{
			if (propertyGridControl1.FocusedRow == null)
				return;
			Type objectType = propertyGridControl1.SelectedObject.GetType();
			BaseRow target = propertyGridControl1.FocusedRow;

			if (!(propertyGridControl1.SelectedObject as VehicleTypeSpec).AvailableMTBF)
			{
				return;
			}

			PropertyInfo prop = objectType.GetProperties().ToList().Find(x => x.Name == target.Name.Replace("row", ""));

			if (prop == null || prop.PropertyType.Name != "DistStruct")
				return;

			// Holds copies, made with the DistStruct copy constructor, of each target's current
			// value so that Cancel can put them back.
			Dictionary<object, object> distStruct = new Dictionary<object, object>();

			object pObject = prop.GetValue(propertyGridControl1.SelectedObject);

			// With several targets, each value is backed up and a new blank DistStruct is edited.
			// With one target whose value is null, a blank is edited and nothing is backed up.
			// Otherwise the single value is backed up and edited directly.
			if (propertyGridControl1.SelectedObjects.Length > 1)
			{
				foreach (object obj in propertyGridControl1.SelectedObjects)
				{
					distStruct.Add(obj, new DistStruct(prop.GetValue(obj) as DistStruct));
				}
				pObject = new DistStruct();
			}
			else if (pObject == null)
			{
				pObject = new DistStruct();
			}
			else
			{
				distStruct.Add(propertyGridControl1.SelectedObject, new DistStruct(prop.GetValue(propertyGridControl1.SelectedObject) as DistStruct));
			}

			// The dialog edits pObject directly, so its changes are already in that instance when
			// the dialog closes.
			Animation.User.DistStructSettingForm dsForm = new Animation.User.DistStructSettingForm(true);
			dsForm.DistStructGrid.SelectedObject = pObject;
			dsForm.ShowDialog();
			// OK assigns the same pObject instance to every selected object. Cancel restores
			// backups only if any were taken, so a value that was null stays null.
			if (dsForm.DialogResult == DialogResult.OK)
			{
				foreach (object newTarget in propertyGridControl1.SelectedObjects)
				{
					prop.SetValue(newTarget, pObject);
				}
			}
			else if (dsForm.DialogResult == DialogResult.Cancel)
			{
				if (distStruct.Count > 0)
				{
					foreach (object newTarget in propertyGridControl1.SelectedObjects)
					{
						prop.SetValue(newTarget, distStruct[newTarget]);
					}
				}
			}
			propertyGridControl1.Refresh();
		}

		/// <summary>
		/// Skips rows whose value is null. SHUTTLE, CRANE, OHT and PERSON rows get kind-specific
		/// setup; AGV and DUAL_ARM_AGV rows get none here.
		/// </summary>
		private void propertyGridControl1_RowChanged(object sender, DevExpress.XtraVerticalGrid.Events.RowChangedEventArgs e)
		{
			if (e.Row.Properties.Value == null)
				return;
			if (LB_AGVType.SelectedItem != null)
			{
				string[] selectedVehicleType = LB_AGVType.SelectedItem.ToString().Split(',');
				if (selectedVehicleType[0] == VEHICLETYPE.SHUTTLE.ToString())
				{
					UIFunction.PropertyGridVehicleTypeSetting(VEHICLETYPE.SHUTTLE, e.Row);
				}
				else if (selectedVehicleType[0] == VEHICLETYPE.CRANE.ToString())
				{
					UIFunction.PropertyGridVehicleTypeSetting(VEHICLETYPE.CRANE, e.Row);
				}
				else if (selectedVehicleType[0] == VEHICLETYPE.OHT.ToString())
				{
					UIFunction.PropertyGridVehicleTypeSetting(VEHICLETYPE.OHT, e.Row);
				}
				else if (selectedVehicleType[0] == VEHICLETYPE.PERSON.ToString())
				{
					UIFunction.PropertyGridVehicleTypeSetting(VEHICLETYPE.PERSON, e.Row);
				}
				// The Turn row is hidden for every kind except AGV. VehicleLoadLogic shows only
				// for AGV with Capa_Property equal to 2; a value of 1 or 3 hides it.
				if (e.Row.Name.Replace("row", "").Replace("_Property", "") == "Turn")
				{
					if (selectedVehicleType[0] != VEHICLETYPE.AGV.ToString())
					{
						e.Row.Visible = false;
					}
				}
				else if (e.Row.Name.Replace("row", "").Replace("_Property", "") == "VehicleLoadLogic")
				{
					if (selectedVehicleType[0] != VEHICLETYPE.AGV.ToString())
					{
						e.Row.Visible = false;
					}
					else if (Convert.ToUInt32(propertyGridControl1.GetRowByFieldName("Capa_Property").Properties.Value) == 2)
					{
						e.Row.Visible = true;
					}
					else
					{
						e.Row.Visible = false;
					}

				}
			}
			// Only Dist_Mttf and Dist_Mttr go on from here, and they get distribution setup once
			// expanded with child rows.
			if (e.Row.Name.Replace("row", "") != "Dist_Mttf" && e.Row.Name.Replace("row", "") != "Dist_Mttr")
				return;
			if (e.Row.Expanded && e.Row.ChildRows.Count > 0)
			{
				UIFunction.PropertyGridDistStructSetting(e.Row);
			}
		}

		/// <summary>
		/// Editing AvailableMTBF shows or hides both distribution rows according to its new bool
		/// value. Editing a child of Dist_Mttf or Dist_Mttr reapplies setup to the parent row and
		/// returns.
		/// </summary>
		private void propertyGridControl1_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
		{
			if (e.Row.Name.Replace("row", "") == "AvailableMTBF" || e.Row.Name.Replace("row", "") == "AvailableMTBF")
			{
				UIFunction.RowVisible("Dist_Mttf", propertyGridControl1, bool.Parse(e.Value.ToString()));	
				UIFunction.RowVisible("Dist_Mttr", propertyGridControl1, bool.Parse(e.Value.ToString()));
			}
			else
			{
				if (e.Row.ParentRow != null && (e.Row.ParentRow.Name.Replace("row", "") == "Dist_Mttf" || e.Row.ParentRow.Name.Replace("row", "") == "Dist_Mttr"))
				{
					//변경된 Row가 DistStruct의 하위 목록일 경우 DistStruct 기본 설정 부여
					UIFunction.PropertyGridDistStructSetting(e.Row.ParentRow);
					return;
				}
			}

			//Row 값 변경시 변경한 Row에 따라 다른 Row 표출 여부
			if (e.Row.Name.Replace("row", "") == "Capa_Property")
			{
				BaseRow target = propertyGridControl1.GetRowByFieldName("VehicleLoadLogic_Property");
				
				if (Convert.ToUInt32(e.Row.Properties.Value) == 2)
				{
					target.Visible = true;
				}
				else
				{
					target.Visible = false;
				}
			}
		}

		/// <summary>
		/// AGV 기본 속성 색 바꿔주기 - AGV 기본 속성이면 TRUE
		/// </summary>
		private bool VehicleNameCheck(string vehicleName)
		{
			// Returns true only for an exact match with one of these two field names.
			string[] AGVNameCheck = { "Dist_Mttf", "Dist_Mttr" };
			if (AGVNameCheck.Any(field => vehicleName.Equals(field)))
				return true;
			return false;
		}

		/// <summary>
		/// Draws the Dist_Mttf and Dist_Mttr row headers in bold yellow.
		/// </summary>
		private void PropertyGridControl1_CustomDrawRowHeaderCell(object g, CustomDrawRowHeaderCellEventArgs h)
		{
			if (h.Row != null && VehicleNameCheck(h.Row.Properties.FieldName))
			{
				h.Appearance.ForeColor = System.Drawing.Color.Yellow;
				h.Appearance.Font = new Font(h.Appearance.Font, FontStyle.Bold);
			}
		}

		/// <summary>
		/// Runs however the form closes, so the bay setting list is refreshed after any add or
		/// remove.
		/// </summary>
		private void VehicleTypeForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if(_parentForm != null)
				_parentForm.InitializeListBox();
		}
	}
}
