// Stands in for DevExpress WinForms: namespaces DevExpress.XtraEditors.Repository, DevExpress.XtraEditors.Controls
// and DevExpress.XtraEditors.Mask. A repository item is an editor's settings object (an editor's Properties, or
// a grid/tree column's or bar item's editor); the editor that owns it applies its settings when they change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Mask
{
    /// <summary>
    /// Repository items raise the internal SettingsChanged event from EndInit and from the setters
    /// of ReadOnly, TextEditStyle and some type-specific limits and texts, so the editor that owns
    /// them can reapply those settings. Their other properties are only stored. The checked-list
    /// and radio item collections raise an internal Changed event when they are edited, and the
    /// checked list holds that event back between BeginUpdate and EndUpdate. Combo items start in
    /// their own list, and once Attach is called they are copied into the target list, which then
    /// stands in for the item store.
    /// </summary>
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, TimeSpan }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
        public bool ShowPlaceHolders { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, Plus, Minus, Delete, OK, Undo, Redo, Search, Clear }
    public enum PaintStyles { Default, Light }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>Buttons of an editor; a button edit starts with one default button, replaced by the first AddRange.</summary>
    public class EditorButtonCollection : List<EditorButton>
    {
        internal bool HasDefault;
        public void AddRange(EditorButton[] buttons)
        {
            if (HasDefault) Clear();
            HasDefault = false;
            base.AddRange(buttons);
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState { get; set; }
        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class CheckedListBoxItemCollection : List<CheckedListBoxItem>
    {
        internal event EventHandler Changed;
        private int updating;

        public void Add(object value) => Add(value as CheckedListBoxItem ?? new CheckedListBoxItem { Value = value });
        public new void Add(CheckedListBoxItem item) { base.Add(item); Notify(); }
        public void AddRange(CheckedListBoxItem[] items) { base.AddRange(items); Notify(); }
        public new void Clear() { base.Clear(); Notify(); }
        public void BeginUpdate() => updating++;
        public void EndUpdate() { updating--; Notify(); }
        public List<object> GetCheckedValues() => this.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value).ToList();
        internal void Notify() { if (updating == 0) Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class RadioGroupItem
    {
        public RadioGroupItem() { }
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
    }

    public class RadioGroupItemCollection : List<RadioGroupItem>
    {
        internal event EventHandler Changed;
        public new void Add(RadioGroupItem item) { base.Add(item); Changed?.Invoke(this, EventArgs.Empty); }
        public void AddRange(RadioGroupItem[] items) { base.AddRange(items); Changed?.Invoke(this, EventArgs.Empty); }
        public new void Clear() { base.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Items of a combo box: its own list, or the list of the ComboBox it is bound to.</summary>
    public class ComboBoxItemCollection : IEnumerable
    {
        private IList list = new ArrayList();

        internal void Attach(IList target)
        {
            foreach (var o in list) target.Add(o);
            list = target;
        }

        public int Count => list.Count;
        public object this[int index] { get => list[index]; set => list[index] = value; }
        public int Add(object item) => list.Add(item);
        public void AddRange(IEnumerable items) { foreach (var i in items.Cast<object>().ToList()) list.Add(i); }
        public void Clear() => list.Clear();
        public bool Contains(object item) => list.Contains(item);
        public int IndexOf(object item) => list.IndexOf(item);
        public void Remove(object item) => list.Remove(item);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value, DisplayText }
    public enum TimeEditStyle { SpinButtons, TouchUI }

    public class ClearButton : EditorButton
    {
        public ClearButton() : base(ButtonPredefines.Clear) { }
    }

    public class SearchButton : EditorButton
    {
        public SearchButton() : base(ButtonPredefines.Search) { }
    }

    /// <summary>Settings of one editor (name, read-only, masks, formats, buttons, appearance).</summary>
    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        private TextEditStyles textEditStyle;

        /// <summary>Raised when a setting the owning editor applies has changed.</summary>
        internal event EventHandler SettingsChanged;
        protected void OnSettingsChanged() => SettingsChanged?.Invoke(this, EventArgs.Empty);

        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnSettingsChanged(); } }
        public string NullText { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnSettingsChanged(); } }
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettingsCollection MaskSettings { get; } = new MaskSettingsCollection();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public bool UseMaskAsDisplayFormat { get; set; }
        public ExportMode ExportMode { get; set; }

        public event EventHandler EditValueChanged;
        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);

        public void BeginInit() { }
        public void EndInit() => OnSettingsChanged();

        public class MaskSettingsCollection : Dictionary<string, object>
        {
            public void Set(string name, object value) => this[name] = value;
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
            Buttons.HasDefault = true;
        }

        public event ButtonPressedEventHandler ButtonClick;
        public event EventHandler Click;
        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
        internal void RaiseClick(object sender) => Click?.Invoke(sender, EventArgs.Empty);
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal minValue, maxValue, increment = 1;
        private bool isFloatValue = true;
        public decimal MinValue { get => minValue; set { minValue = value; OnSettingsChanged(); } }
        public decimal MaxValue { get => maxValue; set { maxValue = value; OnSettingsChanged(); } }
        public decimal Increment { get => increment; set { increment = value; OnSettingsChanged(); } }
        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnSettingsChanged(); } }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public DefaultBoolean AllowNullInput { get; set; }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        public TimeEditStyle TimeEditStyle { get; set; }
    }

    public class RepositoryItemColorEdit : RepositoryItemButtonEdit
    {
        public bool ShowCustomColors { get; set; } = true;
        public bool ShowSystemColors { get; set; } = true;
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemButtonEdit
    {
        public bool AllowMultiSelect { get; set; }
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
    }

    public class RepositoryItemToggleSwitch : RepositoryItem
    {
        private string onText = "On", offText = "Off";
        public string OnText { get => onText; set { onText = value; OnSettingsChanged(); } }
        public string OffText { get => offText; set { offText = value; OnSettingsChanged(); } }
        public HorzAlignment GlyphAlignment { get; set; }
    }

    public class RepositoryItemZoomTrackBar : RepositoryItem
    {
        private int minimum, maximum = 10;
        public int Minimum { get => minimum; set { minimum = value; OnSettingsChanged(); } }
        public int Maximum { get => maximum; set { maximum = value; OnSettingsChanged(); } }
        public int LargeChange { get; set; } = 5;
        public int EditValueChangedDelay { get; set; }
    }

    public class RepositoryItemCollection : List<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) => base.AddRange(items);
    }
}

namespace DevExpress.XtraEditors.Filtering.Templates { internal static class NamespaceAnchor { } }
