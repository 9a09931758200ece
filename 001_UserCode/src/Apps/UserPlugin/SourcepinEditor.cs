/*
 * A DevExpress collection editor for PartInterval items, customised after its stock form is built.
 * CreateCollectionForm creates the form, and SourcepinEditorUI walks its nested layout to find the
 * property grid, the Add and Remove buttons and the tree view. It hooks grid and tree events as it
 * finds them, and those out values then fill the editor's fields. SourcepinEditorHandlers then
 * binds the buttons and reads editor state back through the internal accessors, so discovery must
 * finish before binding. Grid handlers show or hide rows according to the edited values, and a
 * double-click on a DistStruct row opens a separate setting dialog.
 */
using DevExpress.Utils.UI;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraReports.Design;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.Structure;
using Jalvatia.UI.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace Jalvatia.Animation.User
{
    public class SourcepinEditor : CollectionEditor
    {
        private PropertyGridControl _propertyGrid;
        private DevExpress.XtraTreeList.Native.XtraTreeView _treeView;
        private DevExpress.XtraTreeList.Native.XtraListNode _selectedNode;
        private SimpleButton _btnAdd;
        private SimpleButton _btnRemove;
        private LayoutControl _layoutControl;

        /// <summary>
        /// Once set it stays true for this editor instance, because nothing here resets it.
        /// </summary>
        private bool _isList = false;

        public SourcepinEditor(Type type) : base(type) { }

        /// <summary>
        /// With no edit style there is no dropdown or button for this editor, so the form is shown
        /// through OpenCollectionForm instead.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            => UITypeEditorEditStyle.None;

        protected override CollectionEditorFormBase CreateCollectionForm(IServiceProvider serviceProvider)
        {
            var form = new CollectionEditorFormBase(serviceProvider, this);

            if (this.Context.Instance is IList)
                _isList = true;

            // Runs after the base form is built, since it searches that form's child controls.
            _layoutControl = SourcepinEditorUI.ExtractLayoutControl(form);
            // The out arguments overwrite _propertyGrid and the other fields, and a control that
            // is not found leaves null. The extra add-list button is thrown away.
            SourcepinEditorUI.InitializeUIControls(_layoutControl, out _propertyGrid, out _treeView,
                                                  out _btnAdd, out _btnRemove, out _);
            SourcepinEditorHandlers.BindControlEvents(_propertyGrid, _treeView, _btnAdd, _btnRemove, this);

            return form;
        }

        public void OpenCollectionForm(IServiceProvider serviceProvider)
        {
            // Gives null if the provider is not a grid. InitializeUIControls replaces this value
            // during CreateCollectionForm anyway.
            _propertyGrid = serviceProvider as PropertyGridControl;
            CreateCollectionForm(serviceProvider).ShowDialog();
        }

        /// <summary>
        /// The static handler classes reach the editor's grid, tree, context and base Items only
        /// through these accessors. Items is handed out as object, so callers must cast it.
        /// </summary>
        internal PropertyGridControl PropertyGrid => _propertyGrid;
        internal DevExpress.XtraTreeList.Native.XtraTreeView TreeView => _treeView;
        internal bool IsList => _isList;
        internal object ContextInstance => Context.Instance;
        internal object ItemsList => Items;
    }

    public static class SourcepinEditorHandlers
    {
        public static void BindControlEvents(PropertyGridControl propertyGrid, DevExpress.XtraTreeList.Native.XtraTreeView treeView,
                                             SimpleButton btnAdd, SimpleButton btnRemove,
                                             SourcepinEditor editor)
        {
            // The lambda captures the editor, so OnAddClick reads the editor's current grid and
            // tree each time it runs.
            btnAdd.Click += (s, e) => OnAddClick(editor);
            btnRemove.Click += (s, e) => { };
        }

        public static void OnAddClick(SourcepinEditor editor)
        {
            // The Add click handler works only with a List<PartInterval> collection.
            var items = editor.ItemsList as List<PartInterval>;
            // The Count check keeps Last() from running on an empty list. Example: [A(Part "X"),
            // B(Part "")] removes B, while [A(Part "X")] leaves the list unchanged.
            if (items.Count > 0 && string.IsNullOrEmpty(items.Last().Part))
            {
                items.RemoveAt(items.Count - 1);
                // Clears the selection before the removal so the grid is not left showing the
                // discarded item.
                editor.PropertyGrid.SelectedObject = null;
                // Drops the last tree node to match the list, which assumes nodes and items line
                // up one-to-one in order.
                editor.TreeView.Nodes.RemoveAt(editor.TreeView.Nodes.Count - 1);
                editor.PropertyGrid.Refresh();
                editor.TreeView.Refresh();
            }
        }

        public static void PropertyGrid_DoubleClick(object sender, EventArgs e)
        {
            var grid = sender as PropertyGridControl;
            if (grid?.FocusedRow == null) return;

            var selObj = grid.SelectedObject;
            if (selObj == null) return;

            var row = grid.FocusedRow;
            // Turns the row name into a property name, e.g. "rowInterval_Property" becomes
            // "Interval_Property". Replace removes every "row" in the name, not only a leading
            // one.
            var prop = selObj.GetType().GetProperty(row.Name.Replace("row", ""));
            if (prop == null) return;

            // Matches on the simple type name only.
            if (prop.PropertyType.Name == "DistStruct")
            {
                var dist = (DistStruct)prop.GetValue(selObj);
                // Gives the dialog a fresh object when the property has no value yet.
                if (dist == null)
                    dist = new DistStruct();

                DistStructSettingForm form = new DistStructSettingForm(true);
                form.DistStructGrid.SelectedObject = dist;
                form.ShowDialog();

                // On OK the edited value is written to every selected object, not only the one
                // whose row was double-clicked. On cancel nothing is assigned.
                if (form.DialogResult == DialogResult.OK)
                {
                    foreach (var obj in (Object[])grid.SelectedObjects)
                        prop.SetValue(obj, dist);
                }
            }
        }

        public static void PropertyGrid_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var grid = sender as PropertyGridControl;
            // Uses the same "row" stripping as the double-click handler.
            var propName = e.Row.Name.Replace("row", "");

            // Only PartInterval selections are handled; other types are ignored.
            var selectedObj = grid.SelectedObject as PartInterval;
            if (selectedObj == null) return;

            if (propName == nameof(PartInterval.IsRatioGenPart))
            {
                // Returns at once, because the remaining branch applies only to ReserveType edits.
                ToggleRatioPartVisibility(grid, Convert.ToBoolean(e.Value));
                return;
            }

            if (propName == nameof(PartInterval.ReserveType))
            {
                // Also passes the interval so its current IsRatioGenPart flag can decide whether
                // the ratio list stays visible.
                ToggleReserveTypeFields(grid, (ReserveTypeList)e.Value, selectedObj);
            }
        }

        public static void PropertyGrid_RowChanged(object sender, RowChangedEventArgs e)
        {
            var grid = sender as PropertyGridControl;
            if (grid.FocusedRow == null) return; 

            // Fills in child rows only when an Interval_Property row is expanded and has none yet.
            // Collapsing and expanding it again does not repeat the setup.
            if (e.Row.Expanded && e.Row.ChildRows.Count == 0 && e.Row.Name.Replace("row", "").Contains("Interval_Property"))
            {
                UIFunction.PropertyGridDistStructChildrowSetting(e.Row, grid);
            }
        }

        public static void PropertyGrid_Refreshed(object sender, RefreshedEventArgs e)
        {
            var grid = sender as PropertyGridControl;
            var mainRow = grid.GetRowByFieldName("Interval_Property");

            // If the row is missing, mainRow?.ChildRows.Count is null, and null > 0 is false, so
            // nothing happens.
            if (mainRow?.ChildRows.Count > 0)
            {
                UIFunction.PropertyGridDistStructSetting(mainRow);
            }
        }

        private static void ToggleRatioPartVisibility(PropertyGridControl grid, bool isRatio)
        {
            // The two row sets are shown in turn. Example: isRatio true hides Part and DeviceType
            // and shows RatioGenPartLst.
            grid.GetRowByFieldName("Part").Visible = !isRatio;
            grid.GetRowByFieldName("DeviceType").Visible = !isRatio;
            grid.GetRowByFieldName("RatioGenPartLst").Visible = isRatio;
        }

        private static void ToggleReserveTypeFields(PropertyGridControl grid, ReserveTypeList type, PartInterval interval)
        {
            // Example: Normal hides the interval, start-time and ratio-flag rows, shows PlanList,
            // and shows RatioGenPartLst only if the interval's flag is set. Any other type does
            // the reverse and always shows RatioGenPartLst.
            bool isNormal = type == ReserveTypeList.Normal;

            grid.GetRowByFieldName("Interval_Property").Visible = !isNormal;
            grid.GetRowByFieldName("StartTime_Property").Visible = !isNormal;
            grid.GetRowByFieldName("IsRatioGenPart").Visible = !isNormal;
            grid.GetRowByFieldName("RatioGenPartLst").Visible = !isNormal || interval.IsRatioGenPart;
            grid.GetRowByFieldName("PlanList").Visible = isNormal;
        }
    }

    public static class SourcepinEditorUI
    {
        /// <summary>
        /// Looks only at direct children of the form and returns the first LayoutControl, or null.
        /// </summary>
        public static LayoutControl ExtractLayoutControl(CollectionEditorFormBase form)
            => form.Controls.OfType<LayoutControl>().FirstOrDefault();

        public static void InitializeUIControls(LayoutControl layoutControl, out PropertyGridControl propertyGrid,
                                               out DevExpress.XtraTreeList.Native.XtraTreeView treeView,
                                               out SimpleButton btnAdd, out SimpleButton btnRemove, out SimpleButton btnAddList)
        {
            // Out parameters must be assigned, so anything not found stays null. btnAddList is
            // never assigned anything else.
            propertyGrid = null;
            treeView = null;
            btnAdd = null;
            btnRemove = null;
            btnAddList = null;

            foreach (Control ctrl in layoutControl.Controls)
            {
                // Only the first child of each content control is checked for the inner layout.
                if (ctrl is CollectionEditorContentControl contentCtrl &&
                    contentCtrl.Controls[0] is LayoutControl innerLayout)
                {
                    for (int i = 0; i < innerLayout.Controls.Count; i++)
                    {
                        if (innerLayout.Controls[i] is PropertyGridUserControl propCtrl)
                        {
                            propertyGrid = propCtrl.PropertyGridControl;
                            // Grid events are hooked here as soon as the grid is found, before the
                            // editor binds the buttons.
                            RegisterPropertyGridEvents(propertyGrid);
                        }
                        else if (innerLayout.Controls[i] is SimpleButton btn)
                        {
                            // Buttons are told apart by their caption text. A caption containing
                            // "Add" wins even if it also contains "Remove".
                            if (btn.Text.Contains("Add")) btnAdd = btn;
                            else if (btn.Text.Contains("Remove")) btnRemove = btn;
                        }
                        else if (innerLayout.Controls[i] is DevExpress.XtraTreeList.Native.XtraTreeView tv)
                        {
                            treeView = tv;
                            BindTreeContextMenu(tv);
                        }
                    }
                }
            }
        }

        private static void RegisterPropertyGridEvents(PropertyGridControl grid)
        {
            grid.DoubleClick += SourcepinEditorHandlers.PropertyGrid_DoubleClick;
            grid.RowChanged += SourcepinEditorHandlers.PropertyGrid_RowChanged;
            grid.CellValueChanged += SourcepinEditorHandlers.PropertyGrid_CellValueChanged;
            // Refreshing after each data source change lets the Refreshed handler apply the
            // DistStruct row settings to the new data again.
            grid.DataSourceChanged += (s, e) => grid.Refresh();
            grid.Refreshed += SourcepinEditorHandlers.PropertyGrid_Refreshed;

            UIFunction.PropertyGridRowNameColorChange(grid, true);
        }

        /// <summary>
        /// These static fields are shared by every editor. Each BindTreeContextMenu call replaces
        /// them, and every tree's MouseUp handler reads whichever menu was created last.
        /// </summary>
        private static PopupMenu popupMenu;
        private static BarManager barManager;
        private static BarButtonItem btnAddListMenuItem;

        private static void BindTreeContextMenu(DevExpress.XtraTreeList.Native.XtraTreeView treeView)
        {
            barManager = new BarManager();
            btnAddListMenuItem = new BarButtonItem(barManager, "AddList");

            popupMenu = new PopupMenu { Manager = barManager };
            popupMenu.AddItem(btnAddListMenuItem);

            btnAddListMenuItem.ItemClick += (s, e) =>
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("AddList menu clicked");
            };

            treeView.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    // Focuses the node under the cursor before the menu opens. Over empty space
                    // the hit node is null, and null is what gets assigned.
                    treeView.FocusedNode = treeView.CalcHitInfo(e.Location).Node;
                    // Converts e.Location, which is in the tree's client coordinates, to screen
                    // coordinates for the popup.
                    popupMenu.ShowPopup(treeView.PointToScreen(e.Location));
                }
            };
        }
    }
}
