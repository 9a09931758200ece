/*
 * Static helpers that adjust how model objects appear in DevExpress property grids and grid views,
 * driven by the length and time settings read from SettingList.Instance. Several methods change
 * attribute instances obtained through TypeDescriptor by reflection: display names get a unit
 * suffix, ReadOnly flags follow the conveyor or diverter type, and an editor type is replaced.
 * Because TypeDescriptor keeps these attribute objects per type, a change made here is seen by
 * every grid that reads the descriptors of that type afterwards. The other methods attach button
 * editors whose caption shows the length unit, show or hide rows by name, and reveal only the
 * parameter rows that fit a chosen distribution.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Simulation.UI
{
    public static class UIFunction
    {
        /// <summary>
        /// Rewrites, for each public property whose DisplayName contains '|', the DisplayName that
        /// TypeDescriptor hands to grids. It becomes the text before the first '|' plus a unit
        /// suffix built from the text after the last '|'. The raw text is read with
        /// GetCustomAttribute, which builds a fresh attribute from metadata, so the unchanged
        /// original stays available and the method can run again after the settings change.
        /// </summary>
        public static void SetPropertiesUnitSetting(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                Attribute attr = property.GetCustomAttribute(typeof(DisplayNameAttribute));
                if (attr != null)
                {
                    var DisplayNameValues = (attr as DisplayNameAttribute).DisplayName.Split('|');
                    if (DisplayNameValues.Length > 1)
                    {
                        // DisplayName has no setter, so the descriptor's attribute is changed
                        // through the DisplayNameValue property that DisplayNameAttribute exposes
                        // to subclasses.
                        DisplayNameAttribute DisplayNameCustomAttr = (DisplayNameAttribute)TypeDescriptor.GetProperties(type)[property.Name].Attributes[typeof(DisplayNameAttribute)];
                        PropertyInfo propertyInfo = DisplayNameCustomAttr.GetType().GetProperty("DisplayNameValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                        string time = SettingList.Instance.Time.ToString().ToLower();
                        string unit = SettingList.Instance.Unit.ToString().ToLower();
                        // Example: "Speed|m/s" gives convList ["m","s"]. "m" has no '(' so it
                        // becomes the current length symbol, say "mm". The last entry is "s", so
                        // time is cut to its first letter, and the name becomes "Speed | mm/s".
                        // Remove("") drops only the first empty entry, such as the one a leading
                        // '/' produces.
                        var convList = DisplayNameValues.Last().Split('/').ToList();
                        convList.Remove("");
                        string convert = string.Empty;
                        // Spaces are removed only for the parenthesis test and the lookup, so "(
                        // second )" still matches "(second)".
                        var firstStr = convList.First().Replace(" ", "");
                        // An entry without '(' is treated as a length unit and replaced by the
                        // current length symbol, whatever it said. An entry with '(' goes to
                        // SingleUnitChange, which returns empty text for names it does not know.
                        if (!firstStr.Contains('('))
                        {
                            convert += UnitChange(SettingList.Instance.Unit);
                        }
                        else
                        {
                            convert += SingleUnitChange(firstStr);
                        }
                        // Only the first and last entries are used, so any middle entry of a
                        // three-part unit is dropped.
                        if (convList.Count > 1)
                        {
                            // "s^2" is kept as written whatever the time setting, so "Accel|m/s^2"
                            // becomes "Accel | mm/s^2".
                            if (convList.Last() == "s^2")
                            {
                                time = "s^2";
                            }
                            else
                            {
                                // Other denominators are replaced by the first letter of the
                                // lowercased time setting name.
                                time = time.Substring(0, 1);
                            }
                            convert = "| " + convert + "/" + time;
                        }
                        else
                        {
                            convert = "| " + convert;
                        }

                        propertyInfo.SetValue(DisplayNameCustomAttr, DisplayNameValues.First() + " " + convert);
                    }

                }

            }


        }

        /// <summary>
        /// Maps a length setting to its short symbol. None stands for metres, and any value not
        /// listed returns an empty string.
        /// </summary>
        public static string UnitChange(UNIT_TYPE TYPE)
        {
            string write = string.Empty;
            switch (TYPE)
            {
                case UNIT_TYPE.MILLI:
                    write = "mm";
                    break;
                case UNIT_TYPE.INCH:
                    write = "inch";
                    break;
                case UNIT_TYPE.FOOT:
                    write = "ft";
                    break;
                case UNIT_TYPE.MILE:
                    write = "mi";
                    break;
                case UNIT_TYPE.KILO:
                    write = "km";
                    break;
                case UNIT_TYPE.None:
                    write = "m";
                    break;
                case UNIT_TYPE.MICRO:
                    write = "μm";
                    break;
                case UNIT_TYPE.CENTI:
                    write = "cm";
                    break;
                default:
                    break;
            }
            return write;
        }

        /// <summary>
        /// Replaces a parenthesised unit word with the current setting name in parentheses, padded
        /// with spaces. Time words get the lowercased time setting and length words the lowercased
        /// unit enum name, such as "milli" for MILLI, not its symbol. The input word only chooses
        /// which setting is used and never appears in the output. Unknown words, including
        /// different casing, return an empty string.
        /// </summary>
        public static string SingleUnitChange(string str)
        {
            string write = string.Empty;
            string time = SettingList.Instance.Time.ToString().ToLower();
            string unit = SettingList.Instance.Unit.ToString().ToLower();
            switch (str)
            {

                case "(second)":
                    write = " ( " + time + " ) ";
                    break;
                case "(minute)":
                    write = " ( " + time + " ) ";
                    break;
                case "(hour)":
                    write = " ( " + time + " ) ";
                    break;
                case "(day)":
                    write = " ( " + time + " ) ";
                    break;

                case "(millimeter)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(inch)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(foot)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(mile)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(meter)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(micrometer)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(centimeter)":
                    write = " ( " + unit + " ) ";
                    break;
                case "(kilometer)":
                    write = " ( " + unit + " ) ";
                    break;
                default:
                    break;
            }
            return write;
        }


        /// <summary>
        /// Gives one row a button editor that shows the length symbol, but only when its property
        /// carries UnitVariable with isUnit set. A row whose property lacks the attribute, or has
        /// isUnit false, keeps its current editor.
        /// </summary>
        public static void PropertyGridRowUnitSetting(PropertyGridControl grid, DevExpress.XtraVerticalGrid.Rows.BaseRow row)
        {
            Type type = grid.SelectedObject.GetType();
            var propertyList = type.GetProperties().ToList();
            // The property name is the row name with every "row" removed, so "rowLength" maps to
            // "Length". Find returns null when no property matches, and the row is then left
            // alone.
            PropertyInfo info = propertyList.Find(x => x.Name == row.Name.Replace("row", ""));

            if (info != null)
            {
                Attribute attr = info.GetCustomAttribute(typeof(UnitVariable));
                if (attr == null)
                {
                    return;
                }
                if ((attr as UnitVariable).isUnit)
                {
                    RepositoryItemButtonEdit ridm = new RepositoryItemButtonEdit();
                    EditorButton button = new EditorButton();
                    // A new RepositoryItemButtonEdit already holds one default button. Glyph kind
                    // lets its caption text be shown as the unit label.
                    ridm.Buttons[0].Kind = ButtonPredefines.Glyph;
                    ridm.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
                    button.Kind = ButtonPredefines.Glyph;

                    row.Properties.RowEdit = ridm;
                }
            }
        }

        /// <summary>
        /// Applies the same rule as the single-row overload to each row in grid.Rows, and skips
        /// rows whose property has no UnitVariable attribute.
        /// </summary>
        public static void PropertyGridRowUnitSetting(PropertyGridControl grid)
        {
            Type type = grid.SelectedObject.GetType();
            foreach (var row in grid.Rows)
            {
                // The property list is built again for each row, and matching uses the same
                // "row"-stripping rule as the single-row overload.
                var propertyList = type.GetProperties().ToList();
                PropertyInfo info = propertyList.Find(x => x.Name == row.Name.Replace("row", ""));

                if (info != null)
                {
                    Attribute attr = info.GetCustomAttribute(typeof(UnitVariable));
                    if (attr == null)
                    {
                        continue;
                    }
                    if ((attr as UnitVariable).isUnit)
                    {
                        RepositoryItemButtonEdit ridm = new RepositoryItemButtonEdit();
                        EditorButton button = new EditorButton();
                        ridm.Buttons[0].Kind = ButtonPredefines.Glyph;
                        // MILLI is handled here directly. It gives the same "mm" that UnitChange
                        // returns for it.
                        if(SettingList.Instance.Unit == UNIT_TYPE.MILLI)
                        {
                            ridm.Buttons[0].Caption = "mm";
                        }
                        else
                        {
                            ridm.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
                        }
                       
                        button.Kind = ButtonPredefines.Glyph;
                        
                        row.Properties.RowEdit = ridm;
                    }
                }
            }
        }
        /// <summary>
        /// Puts one shared button editor on the whole "Value" column, so every cell in that column
        /// shows the current length symbol as its button caption.
        /// </summary>
        public static void GridViewValueCellUnitSetting(GridView grid)
        {
            RepositoryItemButtonEdit ridm = new RepositoryItemButtonEdit();
            EditorButton button = new EditorButton();
            ridm.Buttons[0].Kind = ButtonPredefines.Glyph;
            if(SettingList.Instance.Unit == UNIT_TYPE.MILLI)
            {
                ridm.Buttons[0].Caption = "mm";
            }
            else
            {
                ridm.Buttons[0].Caption = UnitChange(SettingList.Instance.Unit);
            }
           
            grid.Columns["Value"].ColumnEdit = ridm;
            button.Kind = ButtonPredefines.Glyph;
        }
        /// <summary>
        /// Makes ProcessingTime editable only for Ramp and Basic conveyors and read-only for any
        /// other type. The flag sits on the type's shared descriptor attribute, so it applies to
        /// every object of that type, not to one selected object.
        /// </summary>
        public static void PropertyGridConveyorSetting(CONVEYOR_TYPE Conveyortype, Type type)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(type)["ProcessingTime"];

            if (descriptor != null)
            {
                ReadOnlyAttribute attribute = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];

                // IsReadOnly has no public setter, so its backing field is found by name and
                // written directly.
                FieldInfo fieldInfo = attribute.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                if (Conveyortype == CONVEYOR_TYPE.Ramp || Conveyortype == CONVEYOR_TYPE.Basic)
                {
                    fieldInfo.SetValue(attribute, false);
                }
                else
                {
                    fieldInfo.SetValue(attribute, true);
                }
            }
        }
        /// <summary>
        /// Makes ErrorNodeID and GoodNodeID editable together for Basic, InLine2 and MultiToOne
        /// diverters, and read-only for any other type. If either property has no descriptor,
        /// neither flag is changed.
        /// </summary>
        public static void PropertyGridDiverterSetting(DIVERTER_TYPE divertertype, Type type)
        {
            PropertyDescriptor ErrorDescriptor = TypeDescriptor.GetProperties(type)["ErrorNodeID"];
            PropertyDescriptor GoodDescriptor = TypeDescriptor.GetProperties(type)["GoodNodeID"];

            if (ErrorDescriptor != null && GoodDescriptor != null)
            {
                ReadOnlyAttribute Errorattribute = (ReadOnlyAttribute)ErrorDescriptor.Attributes[typeof(ReadOnlyAttribute)];
                ReadOnlyAttribute Goodattribute = (ReadOnlyAttribute)GoodDescriptor.Attributes[typeof(ReadOnlyAttribute)];

                // As with ProcessingTime, both flags are set through the backing field of
                // IsReadOnly, the same way for both properties.
                FieldInfo ErrorfieldInfo = Errorattribute.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                FieldInfo GoodfieldInfo = Goodattribute.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                if (divertertype == DIVERTER_TYPE.Basic || divertertype == DIVERTER_TYPE.InLine2 || divertertype == DIVERTER_TYPE.MultiToOne)
                {
                    ErrorfieldInfo.SetValue(Errorattribute, false);
                    GoodfieldInfo.SetValue(Goodattribute, false);
                }
                else
                {
                    ErrorfieldInfo.SetValue(Errorattribute, true);
                    GoodfieldInfo.SetValue(Goodattribute, true);
                }
            }
        }
        /// <summary>
        /// Shows the row bound to propertyName when on is true and hides it otherwise. A name with
        /// no matching row is ignored.
        /// </summary>
        public static void RowVisible(string propertyName, PropertyGridControl grid, bool on)
        {
            var row = grid.GetRowByFieldName(propertyName);
            if (row == null)
            {
                return;
            }


            if (!on)
            {
                row.Visible = false;
            }
            else
            {
                row.Visible = true;
            }
        }

        /// <summary>
        /// Points the property's EditorAttribute at PartIntervalEditor, so a grid that asks the
        /// descriptor for an editor gets that type. It uses the assembly-qualified name because
        /// EditorAttribute stores the type as a string that is resolved later. The property must
        /// already carry an EditorAttribute.
        /// </summary>
        public static void PartIntervalReflection(Type targetObject, string propertyName)
        {
            var descriptor = TypeDescriptor.GetProperties(targetObject)[propertyName];

            if (descriptor != null)
            {
                EditorAttribute attribute = (EditorAttribute)descriptor.Attributes[typeof(EditorAttribute)];

                FieldInfo fieldInfo = attribute.GetType().GetField("<EditorTypeName>k__BackingField", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                fieldInfo.SetValue(attribute, typeof(PartIntervalEditor).AssemblyQualifiedName);
            }
        }
        /// <summary>
        /// Treats the first child row as the distribution selector and compares its value's text
        /// with DistributionType names. Each other child row stays visible only if its name, with
        /// "row" removed or cut after the last '_', names a parameter of that distribution. The
        /// selector row itself is never hidden. A null selector value, or a name that matches no
        /// distribution, leaves visibility as it was.
        /// </summary>
        public static void PropertyGridDistStructSetting(DevExpress.XtraVerticalGrid.Rows.BaseRow row)
        {
            var type = row.ChildRows.First();
            if(type.Properties.Value==null)
            {
                return;
            }
            var typename = type.Properties.Value.ToString();


            if (typename == DistributionType.NORMAL.ToString())
            {
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        // Normal shows Value and Stddev. Both name forms match, so "rowStddev" and
                        // a prefixed name such as "rowArrival_Stddev" both count.
                        if (childrow.Name.Replace("row", "") == "Value" || childrow.Name.Split('_').Last() == "Value" ||
                            childrow.Name.Replace("row", "") == "Stddev" || childrow.Name.Split('_').Last() == "Stddev")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.CONSTANT.ToString())))
            {
                // Constant shows only Value.
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        if (childrow.Name.Replace("row", "") == "Value" || childrow.Name.Split('_').Last() == "Value")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.EXPONENTIAL.ToString())))
            {
                // Exponential shows only Rate.
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        if (childrow.Name.Replace("row", "") == "Rate" || childrow.Name.Split('_').Last() == "Rate")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.UNIFORM.ToString())))
            {
                // Uniform shows Lower and Upper.
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        if (childrow.Name.Replace("row", "") == "Lower" || childrow.Name.Split('_').Last() == "Lower" ||
                            childrow.Name.Replace("row", "") == "Upper" || childrow.Name.Split('_').Last() == "Upper")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.ERLANG.ToString())))
            {
                // Erlang shows Shape and Rate.
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        if (childrow.Name.Replace("row", "") == "Shape" || childrow.Name.Split('_').Last() == "Shape" ||
                            childrow.Name.Replace("row", "") == "Rate" || childrow.Name.Split('_').Last() == "Rate")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.LOGNORM.ToString())))
            {
                // Lognormal shows MU and Sigma, matched with the same case as written here.
                foreach (var childrow in row.ChildRows)
                {
                    if (type != childrow)
                    {
                        if (childrow.Name.Replace("row", "") == "MU" || childrow.Name.Split('_').Last() == "MU" ||
                            childrow.Name.Replace("row", "") == "Sigma" || childrow.Name.Split('_').Last() == "Sigma")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.TRIANGLE.ToString())))
            {
                // Triangle shows Lower, Upper and Mode, so the Lower and Upper rows stay visible
                // when switching from Uniform, and Mode is added.
                foreach (var childrow in row.ChildRows)
                {
                    if ((type != childrow))
                    {
                        if (childrow.Name.Replace("row", "") == "Lower" || childrow.Name.Split('_').Last() == "Lower" ||
                            childrow.Name.Replace("row", "") == "Upper" || childrow.Name.Split('_').Last() == "Upper" ||
                            childrow.Name.Replace("row", "") == "Mode" || childrow.Name.Split('_').Last() == "Mode")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
            else if (((typename == DistributionType.WEIBULL.ToString())))
            {
                // Weibull shows Shape and Scale. Rate and the other parameter rows are hidden.
                foreach (var childrow in row.ChildRows)
                {
                    if ((type != childrow))
                    {
                        if (childrow.Name.Replace("row", "") == "Shape" || childrow.Name.Split('_').Last() == "Shape" ||
                            childrow.Name.Replace("row", "") == "Scale" || childrow.Name.Split('_').Last() == "Scale")
                        {
                            childrow.Visible = true;
                        }
                        else
                        {
                            childrow.Visible = false;
                        }
                    }
                }
            }
        }
    }
}
