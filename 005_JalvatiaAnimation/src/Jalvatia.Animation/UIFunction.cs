/*
 * Adjusts DevExpress property grids and grid views at runtime to follow the length-unit and time
 * settings in SettingList.Instance and the state of the selected object. Reflection rewrites the
 * DisplayNameAttribute text and the ReadOnlyAttribute flag held by TypeDescriptor for a type, so
 * the change reaches every later reader of that type's descriptors, not just one grid. Row helpers
 * tie a grid row to a property by removing "row" from the row name. They attach unit-captioned
 * button editors, color chosen header names, and hide or show rows by vehicle type or by the
 * selected distribution type. A weak table records which grids already got the header-drawing
 * handler.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using static Jalvatia.Animation.UIFunction;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Jalvatia.Model.Base;
using Jalvatia.Geometry;

namespace Jalvatia.Animation
{
    /// <summary>
    /// Static helpers with one piece of shared state, colorChangedGrids. Every other method works
    /// only on the grid, row or type passed in and on SettingList.Instance.
    /// </summary>
    public static class UIFunction
    {
        /// <summary>
        /// Marks grids whose header-draw handler was already attached by the per-row
        /// PropertyGridRowUnitSetting. Keys are held weakly, so an entry does not keep a closed
        /// grid alive. The stored object is only a marker.
        /// </summary>
        private static readonly ConditionalWeakTable<PropertyGridControl, object> colorChangedGrids = new ConditionalWeakTable<PropertyGridControl, object>();

        /// <summary>
        /// For each property of type whose DisplayName has a '|', it keeps the text before the
        /// first '|' and rebuilds the unit part from the current settings. Example: "Speed|mm/s"
        /// with Unit Meter and a Time value named Second gives result ["Speed","mm/s"] and tt
        /// ["mm","s"]. "mm" has no '(' so it becomes "m", and the second piece "s" becomes the
        /// first letter "s". The final name is "Speed | m/s".
        /// </summary>
        public static void SetPropertiesUnitSetting(Type type)
        {
            PropertyInfo[] info = type.GetProperties();
            foreach(PropertyInfo item in info)
            {
                Attribute attr = item.GetCustomAttribute(typeof(DisplayNameAttribute));
                if(attr != null)
                {
                    string[] result = (attr as DisplayNameAttribute).DisplayName.Split('|');
                    if(result.Length >1)
                    {
                        DisplayNameAttribute custom = (DisplayNameAttribute)TypeDescriptor.GetProperties(type)[item.Name].Attributes[typeof(DisplayNameAttribute)];
                        // DisplayNameValue is the protected settable property behind
                        // DisplayNameAttribute.DisplayName; it has no public setter, so reflection
                        // is used to change it.
                        System.Reflection.PropertyInfo  displayNameAttribute = custom.GetType().GetProperty("DisplayNameValue", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                        string suffixChange = SettingList.Instance.Time.ToString().ToLower();
                         string eneString = SettingList.Instance.Unit.ToString().ToLower();
                        // Only the last '|' piece is parsed. It is split on '/', and Remove drops
                        // the first empty piece, so "mm/" yields just ["mm"].
                        List<string> tt = result.Last().Split('/').ToList();
                        tt.Remove("");
                        string unitSetValue = string.Empty;
                        // Spaces are stripped so "( second )" still matches the "(second)" cases
                        // in SingleUnitChange.
                        string unitCheck = tt.First().Replace(" ", "");
                        // A first piece without '(' stands for any length unit and is replaced by
                        // the current unit abbreviation. A parenthesized name goes to
                        // SingleUnitChange, which may return an empty string if the name is not
                        // one of its cases.
                        if (!unitCheck.Contains('('))
                        {
                            unitSetValue += UnitChange(SettingList.Instance.Unit);
                        }
                        else
                        {
                            unitSetValue += SingleUnitChange(unitCheck);
                        }

                        // Two or more pieces mean a rate. "s^2" is kept as written. Any other
                        // denominator becomes the first letter of the lowercased Time name, e.g.
                        // "m" for a value named Minute.
                        if (tt.Count > 1)
                        {
                            if (tt.Last() == "s^2")
                            {
                                suffixChange = "s^2";
                            }
                            else
                            {
                                suffixChange = suffixChange.Substring(0, 1);
                            }
                            
                            unitSetValue = "| " + unitSetValue + "/" + suffixChange;
                        }
                        else
                        {
                            unitSetValue = "| " + unitSetValue;
                        }

                        
                        // The rewritten name still has one '|' and a '/', so running this again
                        // rebuilds the unit from the same structure rather than failing.
                        displayNameAttribute.SetValue(custom, result.First() + " " + unitSetValue);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Maps a UNIT_TYPE to the abbreviation shown in names and button captions, e.g. Kilometer
        /// -&gt; "km". Any value not listed returns an empty string.
        /// </summary>
        public static string UnitChange(UNIT_TYPE TYPE)
        {
            string result = string.Empty;
            switch (TYPE)
            {
                
                case UNIT_TYPE.Millimeter:
                    result = "mm";
                    break;
                case UNIT_TYPE.Inch:
                    result = "inch";
                    break;
                
                case UNIT_TYPE.Foot:
                    result = "ft";
                    break;
                case UNIT_TYPE.Mile:
                    result = "mi";
                    break;
                case UNIT_TYPE.Kilometer:
                    result = "km";
                    break;
                case UNIT_TYPE.Meter:
                    result = "m";
                    break;
                case UNIT_TYPE.Micrometer:
                    result = "μm";
                    break;
                case UNIT_TYPE.Centimeter:
                    result = "cm";
                    break;
              
            }
            return result;
        }
        /// <summary>
        /// Maps a parenthesized unit name to the current setting's name rather than to the named
        /// unit. Every time name ("(second)" through "(day)") becomes the Time value lowercased,
        /// and every length name becomes the Unit value lowercased, each wrapped as " ( x ) ".
        /// Example: "(hour)" with a Time value named Second gives " ( second ) ". Unknown text
        /// gives an empty string.
        /// </summary>
        public static string SingleUnitChange(string str)
        {
            string result = string.Empty;

            string suffixChange = SettingList.Instance.Time.ToString().ToLower();
            string eneString = SettingList.Instance.Unit.ToString().ToLower();
            switch (str)
            {
                case "(second)":
                    result = " ( " + suffixChange + " ) ";
                    break;
                case "(minute)":
                    result = " ( " + suffixChange + " ) ";
                    break;
                case "(hour)":
                    result = " ( " + suffixChange + " ) ";
                    break;
                case "(day)":
                    result = " ( " + suffixChange + " ) ";
                    break;
                case "(millimeter)":
                    result = " ( " + eneString + " ) ";
                    break;
                case "(inch)":
                    result = " ( " + eneString + " ) ";
                    break;
                case "(foot)":
                    result = " ( " + eneString + " ) ";
                    break;
                case "(mile)":
                    result = " ( " + eneString + " ) ";
                    break;
                case "(meter)":
                    result = " ( " + eneString + " ) ";
                    break;
                case "(micrometer)":
                    result = " ( " + eneString + " ) ";
                    break;
                
                    case "(centimeter)":
                    result = " ( " + eneString + " ) ";
                    break;
                
                    case "(kilometer)":
                    result = " ( " + eneString + " ) ";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Per-row form, intended for calls as rows are built or shown. It does nothing without a
        /// selected object. The row name minus every "row" substring must equal a property name of
        /// the selected object, e.g. "rowSpeed" -&gt; "Speed".
        /// </summary>
        public static void PropertyGridRowUnitSetting(PropertyGridControl grid, BaseRow row)
        {
            if (grid.SelectedObject == null) return;

            List<PropertyInfo> infos = grid.SelectedObject.GetType().GetProperties().ToList();

            PropertyInfo list = infos.Find(x => x.Name == row.Name.Replace("row", ""));
            object colorChanged;
            // The first time a grid arrives here with a selected object that has any public
            // properties, it is recorded and the header coloring handler is attached with
            // sourcePin false. Later calls for the same grid skip this, so the handler is not
            // stacked.
            if(infos.Count != 0 && !colorChangedGrids.TryGetValue(grid, out colorChanged))
            {
                colorChangedGrids.Add(grid, new object());
                PropertyGridRowNameColorChange(grid, false);
            }
            if (list != null)
            {

                // Only properties marked with UnitVariable whose isUnit is true get a unit editor;
                // unmarked properties and isUnit false leave the row's editor unchanged.
                Attribute defaultvalue = list.GetCustomAttribute(typeof(UnitVariable));
                if (defaultvalue == null)
                {
                    return;
                }
                else
                {
                    if ((defaultvalue as UnitVariable).isUnit)
                    {
                        // A new RepositoryItemButtonEdit starts with one default button. That
                        // button is turned into a glyph button whose caption is the unit
                        // abbreviation, so the unit shows beside the value.
                        RepositoryItemButtonEdit rp = new RepositoryItemButtonEdit();
                        EditorButton buttonEdit = new EditorButton();
                        rp.Buttons[0].Kind = ButtonPredefines.Glyph;
                        rp.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
                        buttonEdit.Kind = ButtonPredefines.Glyph;
                        row.Properties.RowEdit = rp;
                    }
                }
            }          
        }

        /// <summary>
        /// Adds a new CustomDrawRowHeaderCell handler on every call, capturing sourcePin. Because
        /// '|' binds tighter than '&amp;&amp;', a header is styled only if the row has a parent and
        /// either the parent's name lacks "categoryMisc" or sourcePin is true. Top-level rows are
        /// never styled.
        /// </summary>
        public static void PropertyGridRowNameColorChange(PropertyGridControl grid, bool sourcePin)
        {

            grid.CustomDrawRowHeaderCell += (sender, e) =>
            {
                if (e.Row.ParentRow != null && !e.Row.ParentRow.Name.Contains("categoryMisc") | sourcePin)
                {
                    // Only headers whose row name is in FieldNameCheck's list become bold yellow;
                    // other headers keep the appearance the grid gave them.
                    bool fieldNameCheck = FieldNameCheck(e.Row.Name);
                    try
                    {
                        if (fieldNameCheck)
                        {
                            // A new Font is built from the current one with only Bold set. Any
                            // failure while changing the appearance is written to the console and
                            // drawing continues.
                            e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Bold);
                            e.Appearance.ForeColor = System.Drawing.Color.Yellow;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                }
            };
        }
        /// <summary>
        /// Exact, case-sensitive match of a row name against the fixed set of row names whose
        /// headers are highlighted; any other name, including a different casing, returns false.
        /// </summary>
        private static bool FieldNameCheck(string fieldName)
        {
            string[] arr1 = {"rowModelFilePath" ,"rowPortSetting", "rowZCUSetting", "rowGoodErrorSetting", "rowStopResetSetting", "rowSharedZone"
                    ,"rowEqpPort" ,"rowRackSize" , "rowLstPartInterval", "rowTelePortSetting","rowName", "rowMachingPartList","rowPartDegree"
                    , "rowLinkSetting" , "rowCntByModel", "rowInterval_Property", "rowRatioGenPartLst", "rowDistMttf", "rowDistMttr"
                    , "rowDiverterType", "rowOCUList", "rowAnodeCellCntByModel", "rowCathodeCellCntByModel", "rowPlanList", "rowAnimationFilePath"
                    , "rowLstPlate", "rowGenPartSetting", "rowPartSetting", "rowAssembleSetting", "rowUnPackerSetting" };
            if (arr1.Any(field => fieldName.Equals(field)))
            {
                return true;
            }
            return false;
            

            
        }

        

        /// <summary>
        /// Whole-grid form of the unit editor setup. It visits only the rows in grid.Rows, not
        /// their ChildRows, and does not attach the header coloring handler. Rows with no matching
        /// property or without UnitVariable are skipped. The Millimeter branch gives the same "mm"
        /// caption UnitChange would.
        /// </summary>
        public static void PropertyGridRowUnitSetting(PropertyGridControl grid)
        {
            if (grid.SelectedObject == null) return;

            Type type = grid.SelectedObject.GetType();
            foreach (BaseRow row in grid.Rows)
            {
                
                PropertyInfo list = type.GetProperties().ToList().Find(x => x.Name == row.Name.Replace("row", ""));
                if (list != null)
                {

                    Attribute defaultvalue = list.GetCustomAttribute(typeof(UnitVariable));
                    if (defaultvalue == null)
                    {
                        continue;
                    }
                    else
                    {
                        if ((defaultvalue as UnitVariable).isUnit)
                        {
                            RepositoryItemButtonEdit rp = new RepositoryItemButtonEdit();
                            EditorButton buttonEdit = new EditorButton();
                            rp.Buttons[0].Kind = ButtonPredefines.Glyph;
                            if (SettingList.Instance.Unit == UNIT_TYPE.Millimeter)
                            {
                                rp.Buttons[0].Caption = "mm";
                            }
                            else
                            {
                                rp.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
                            }
                            
                            buttonEdit.Kind = ButtonPredefines.Glyph;
                            row.Properties.RowEdit = rp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts a glyph button with the current unit abbreviation on the column returned by
        /// Columns["Value"], so every cell in that column shows the unit next to its value.
        /// </summary>
        public static void GridViewValueCellUnitSetting(GridView grid)
        {
            RepositoryItemButtonEdit rp = new RepositoryItemButtonEdit();
            EditorButton buttonEdit = new EditorButton();
            rp.Buttons[0].Kind = ButtonPredefines.Glyph;
            if (SettingList.Instance.Unit == UNIT_TYPE.Millimeter)
            {
                rp.Buttons[0].Caption = "mm";
            }
            else
            {
                rp.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
            }
            grid.Columns["Value"].ColumnEdit = rp;
            buttonEdit.Kind = ButtonPredefines.Glyph;
        }

        /// <summary>
        /// Toggles whether ProcessingTime on the given type is editable. The IsReadOnly backing
        /// field of the ReadOnlyAttribute that TypeDescriptor holds is set by name. Conveyor types
        /// normal and S4M2Merge make it editable; any other type makes it read-only. The change is
        /// per type, so all objects of that type share it.
        /// </summary>
        public static void PropertyGridConveyorSetting(CONVEYOR_TYPE Conveyortype, Type type)
        {
            var pd = TypeDescriptor.GetProperties(type)["ProcessingTime"];
            

            if (pd != null)
            {
                ReadOnlyAttribute ro = (ReadOnlyAttribute)pd.Attributes[typeof(ReadOnlyAttribute)];

                // make internal field accessable
                FieldInfo isReadOnly = ro.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                // set the property to be read-only
                if (Conveyortype == CONVEYOR_TYPE.normal || Conveyortype == CONVEYOR_TYPE.S4M2Merge)
                {
                    isReadOnly.SetValue(ro, false);
                }
                else
                {
                    isReadOnly.SetValue(ro, true);
                }

            }
        }
        
        /// <summary>
        /// Same read-only toggle for ErrorNodeID and GoodNodeID together. GoodOnly, ErrorOnly and
        /// normal make both editable; any other diverter type makes both read-only. If the type
        /// lacks either property, nothing changes.
        /// </summary>
        public static void PropertyGridDiverterSetting(DIVERTER_TYPE divertertype, Type type)
        {
            var pd = TypeDescriptor.GetProperties(type)["ErrorNodeID"];
            var pd2 = TypeDescriptor.GetProperties(type)["GoodNodeID"];

            if (pd != null && pd2 != null)
            {
                ReadOnlyAttribute ro = (ReadOnlyAttribute)pd.Attributes[typeof(ReadOnlyAttribute)];
                ReadOnlyAttribute ro2 = (ReadOnlyAttribute)pd2.Attributes[typeof(ReadOnlyAttribute)];

                // make internal field accessable
                FieldInfo isReadOnly = ro.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                FieldInfo isReadOnly2 = ro2.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                // set the property to be read-only
                if (divertertype == DIVERTER_TYPE.GoodOnly || divertertype == DIVERTER_TYPE.ErrorOnly || divertertype == DIVERTER_TYPE.normal)
                {
                    isReadOnly.SetValue(ro, false);
                    isReadOnly2.SetValue(ro2, false);
                }
                else
                {
                    isReadOnly.SetValue(ro, true);
                    isReadOnly2.SetValue(ro2, true);
                }
            }
        }

        /// <summary>
        /// Hides or shows the row bound to propertyName; a missing row is ignored.
        /// </summary>
        public static void RowVisible(string propertyName, PropertyGridControl grid, bool on)
        {
            BaseRow findRow = grid.GetRowByFieldName(propertyName);

            if (findRow != null)
            {
                if (!on)
                {
                    findRow.Visible = false;
                }
                else
                {
                    // A row with children is treated as a distribution struct, and its child
                    // visibility is set before it is shown. Otherwise every parameter row would
                    // appear at once.
                    if(findRow.ChildRows.Count > 0)
                        PropertyGridDistStructSetting(findRow);
                    findRow.Visible = true;
                }

            }
        }

        /// <summary>
        /// Only hides rows and never makes one visible again. The row name minus "row" and
        /// "_Property" must be a member name of the enum for the vehicle type, e.g.
        /// "rowSpeed_Property" -&gt; "Speed". For Shuttle, Tug and OHT only rows directly under
        /// "category3_Vehicle_Spec" are checked. For Person every non-category row is checked.
        /// Other vehicle types leave rows untouched.
        /// </summary>
        public static void PropertyGridVehicleTypeSetting(VEHICLETYPE vehicle, BaseRow row)
        {
            if (vehicle == VEHICLETYPE.Shuttle || vehicle == VEHICLETYPE.Tug)
            {
                if (row.ParentRow is CategoryRow)
                {
                    if (row.ParentRow .Name == "category3_Vehicle_Spec") 
                    {
                        if(!Enum.IsDefined(typeof(ShuttleValue), row.Name.Replace("row" ,"").Replace("_Property", "")))
                        {
                            row.Visible = false;
                        }
                    }
                }
                
            }
            else if (vehicle == VEHICLETYPE.OHT)
            {
                if (row.ParentRow is CategoryRow)
                {
                    if (row.ParentRow.Name == "category3_Vehicle_Spec")
                    {
                        if (!Enum.IsDefined(typeof(OHTValue), row.Name.Replace("row", "").Replace("_Property", "")))
                        {
                            row.Visible = false;
                        }
                    }
                }
            }
            else if (vehicle == VEHICLETYPE.Person)
            {
                if (!(row is CategoryRow))
                {
                    if (!Enum.IsDefined(typeof(PersonValue), row.Name.Replace("row", "").Replace("_Property", "")))
                    {
                        row.Visible = false;
                    }
                }
            }


        }

        /// <summary>
        /// The first child row holds the chosen distribution type, and its value's text is compared
        /// with DistributionType member names. Each other child stays visible only if its name
        /// minus "row", or its last '_' segment, is a parameter of that type. Constant keeps Value
        /// and Stddev; Deterministic keeps Value; Exponetial keeps Rate; UnifiedReal keeps Lower
        /// and Upper; LogNormal keeps Shape and Rate; Normal keeps MU and Sigma; Triangular keeps
        /// Lower, Upper and Mode; Weibull keeps Shape and Scale.
        /// </summary>
        public static void PropertyGridDistStructSetting(BaseRow row)
        {
            BaseRow overallRow = row.ChildRows.First();
            // Example: with a selector value of Exponetial, a child named
            // "rowInterval_Property_Rate" has last segment "Rate" and stays visible, while
            // "rowInterval_Property_Value" is hidden. If the text matches no branch, visibility is
            // left as it was.
            if (row.ChildRows.First().Properties.Value.ToString() == DistributionType.Constant.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    // The selector row itself is skipped so the user can always change the
                    // distribution type.
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Value" || childRows.Name.Split('_').Last() == "Value" || 
                            childRows.Name.Replace("row", "") == "Stddev" || childRows.Name.Split('_').Last() == "Stddev" )
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.Deterministic.ToString()) 
            {
                
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Value" || childRows.Name.Split('_').Last() == "Value")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.Exponetial.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Rate" || childRows.Name.Split('_').Last() == "Rate")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.UnifiedReal.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Lower" || childRows.Name.Split('_').Last() == "Lower" || childRows.Name.Replace("row", "") == "Upper" || childRows.Name.Split('_').Last() == "Upper")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.LogNormal.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Shape" || childRows.Name.Split('_').Last() == "Shape" || childRows.Name.Replace("row", "") == "Rate" || childRows.Name.Split('_').Last() == "Rate")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.Normal.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "MU" || childRows.Name.Split('_').Last() == "MU" || childRows.Name.Replace("row", "") == "Sigma" || childRows.Name.Split('_').Last() == "Sigma")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.Triangular.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Lower" || childRows.Name.Split('_').Last() == "Lower" || childRows.Name.Replace("row", "") == "Upper" || childRows.Name.Split('_').Last() == "Upper" || childRows.Name.Replace("row", "") == "Mode" || childRows.Name.Split('_').Last() == "Mode")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
            else if (overallRow.Properties.Value.ToString() == DistributionType.Weibull.ToString())
            {
                foreach (BaseRow childRows in row.ChildRows)
                {
                    if (overallRow != childRows)
                    {
                        if (childRows.Name.Replace("row", "") == "Shape" || childRows.Name.Split('_').Last() == "Shape" || childRows.Name.Replace("row", "") == "Scale" || childRows.Name.Split('_').Last() == "Scale")
                        {
                            childRows.Visible = true;
                        }
                        else
                        {
                            childRows.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Minimal ITypeDescriptorContext that only carries an instance and its property
        /// descriptor. It has no container and supplies no services. The change notification is a
        /// no-op, and OnComponentChanging always returns true, so a pending change is never vetoed.
        /// </summary>
        public class CustomTypeDescriptorContext : ITypeDescriptorContext
        {
            public CustomTypeDescriptorContext(object instance, PropertyDescriptor propertyDescriptor)
            {
                Instance = instance;
                PropertyDescriptor = propertyDescriptor;
            }

            public IContainer Container { get { return null; } }

            public object Instance { get; private set; }

            public PropertyDescriptor PropertyDescriptor { get; private set; }

            public void OnComponentChanged()
            {

            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public object GetService(Type serviceType)
            {
                return null;
            }
        }

        /// <summary>
        /// Single-row form of the distribution visibility rule. It is driven by the fixed row
        /// "rowInterval_Property_DistriType" rather than by the row's own first child. Nothing
        /// happens if that row is absent or is the row passed in.
        /// </summary>
        public static void PropertyGridDistStructChildrowSetting(BaseRow row, PropertyGridControl grid)
        {
            BaseRow overallRow = grid.GetRowByName("rowInterval_Property_DistriType");
            if(overallRow == row || overallRow == null)
            {
                return;
            }
            else
            {
                // Same name mapping as PropertyGridDistStructSetting. Example: with Triangular
                // selected, "rowInterval_Property_Mode" has last segment "Mode" and is shown,
                // while "rowInterval_Property_Rate" is hidden. A selector text matching no branch
                // leaves the row as it was.
                if (overallRow.Properties.Value.ToString() == DistributionType.Constant.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Value" || row.Name.Split('_').Last() == "Value" ||
                            row.Name.Replace("row", "") == "Stddev" || row.Name.Split('_').Last() == "Stddev")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.Deterministic.ToString())
                {

                    if (row.Name.Replace("row", "") == "Value" || row.Name.Split('_').Last() == "Value")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.Exponetial.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Rate" || row.Name.Split('_').Last() == "Rate")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.UnifiedReal.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Lower" || row.Name.Split('_').Last() == "Lower" || row.Name.Replace("row", "") == "Upper" || row.Name.Split('_').Last() == "Upper")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.LogNormal.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Shape" || row.Name.Split('_').Last() == "Shape" || row.Name.Replace("row", "") == "Rate" || row.Name.Split('_').Last() == "Rate")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.Normal.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "MU" || row.Name.Split('_').Last() == "MU" || row.Name.Replace("row", "") == "Sigma" || row.Name.Split('_').Last() == "Sigma")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.Triangular.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Lower" || row.Name.Split('_').Last() == "Lower" || row.Name.Replace("row", "") == "Upper" || row.Name.Split('_').Last() == "Upper" || row.Name.Replace("row", "") == "Mode" || row.Name.Split('_').Last() == "Mode")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
                else if (overallRow.Properties.Value.ToString() == DistributionType.Weibull.ToString())
                {
                    
                    if (row.Name.Replace("row", "") == "Shape" || row.Name.Split('_').Last() == "Shape" || row.Name.Replace("row", "") == "Scale" || row.Name.Split('_').Last() == "Scale")
                    {
                        row.Visible = true;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                    
                }
            }
        }
    }
    
    /// <summary>
    /// Wraps the provider already registered for the given type, so lookups it does not override
    /// fall through to that provider. It stores the supplied string list by reference and exposes
    /// it through StringList.
    /// </summary>
    public class ListProviderTypeDescriptionProvider : TypeDescriptionProvider
    {
        readonly List<string> _list;
        public List<string> StringList { get { return _list; } }
        public ListProviderTypeDescriptionProvider(Type type, List<string> list)
        : base(TypeDescriptor.GetProvider(type))
        {
            _list = list;
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // The base descriptor for the type and instance is wrapped in MyCustomDescriptor
            // before it is returned.
            return new MyCustomDescriptor(base.GetTypeDescriptor(objectType, instance));
        }

        /// <summary>
        /// Adds no overrides, so every member answers from the wrapped parent descriptor as
        /// CustomTypeDescriptor does by default.
        /// </summary>
        private class MyCustomDescriptor : CustomTypeDescriptor
        {
            public MyCustomDescriptor(ICustomTypeDescriptor parent) : base(parent)
            {

            }


        }
    }
}
