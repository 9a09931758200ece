// Stands in for DevExpress WinForms: namespace DevExpress.XtraEditors (forms, message box, buttons, labels,
// list and combo boxes, edit boxes, spin/time/colour/toggle editors, radio group, group and split containers).
// Each control derives from the nearest Windows Forms control; EditValue and EditValueChanged follow its value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Every Show overload opens the standard Windows Forms message box and passes its buttons,
    /// icon and DialogResult through unchanged, whereas the DevExpress XtraMessageBox draws its own
    /// skinned dialog.
    /// </summary>
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum SplitFixedPanel { None, Panel1, Panel2 }
    public enum TileItemContentAlignment { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, Manual }
    public enum TileItemSize { Default, Small, Medium, Wide, Large }

    public class XtraForm : Form
    {
        /// <summary>
        /// LookAndFeel and IconOptions are stored but never applied, so the form looks like a plain
        /// Windows Forms form, unlike DevExpress, which skins an XtraForm by its LookAndFeel.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public ImageCollectionOptions IconOptions { get; } = new ImageCollectionOptions();
    }

    /// <summary>Message box; hands on to MessageBox and returns the user's answer.</summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public class SimpleButton : Button
    {
        /// <summary>
        /// Appearance, ImageOptions and PaintStyle are stored but never drawn, so the button paints
        /// as a plain Windows Forms button, unlike the DevExpress SimpleButton, which renders them.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public ImageCollectionOptions ImageOptions { get; } = new ImageCollectionOptions();
        public PaintStyles PaintStyle { get; set; }
    }

    public class LabelControl : Label
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get; set; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        public GroupStyle GroupStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>List box; unbound, SelectedValue means the selected item.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public int ItemCount => Items.Count;

        public new object SelectedValue
        {
            get => DataSource == null ? SelectedItem : base.SelectedValue;
            set { if (DataSource == null) SelectedItem = value; else base.SelectedValue = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private SelectionMode selectionMode = SelectionMode.One;

        public int ItemCount => Items.Count;

        /// <summary>Kept as set; the check list itself selects one item at a time.</summary>
        public new SelectionMode SelectionMode
        {
            get => selectionMode;
            set { selectionMode = value; base.SelectionMode = value == SelectionMode.None ? SelectionMode.None : SelectionMode.One; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Text box; EditValue is its text.</summary>
    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties.SettingsChanged += (s, e) => { ReadOnly = Properties.ReadOnly; ShowNonNull(); };
        }

        public virtual RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();

        /// <summary>A numeric mask with allowNull=False never leaves the box empty: it shows 0.</summary>
        private void ShowNonNull()
        {
            var settings = Properties.MaskSettings;
            if (Text.Length == 0 && settings.TryGetValue("MaskManagerType", out var type) && (Type)type == typeof(DevExpress.Data.Mask.NumericMaskManager)
                && settings.TryGetValue("MaskManagerSignature", out var signature) && signature.ToString().Contains("allowNull=False"))
                Text = "0";
        }

        protected override void OnLeave(EventArgs e)
        {
            ShowNonNull();
            base.OnLeave(e);
        }

        /// <summary>
        /// EditValue is always the text as a string, and null becomes an empty string, so it is
        /// never null and never a number, even under a numeric mask; DevExpress keeps null and
        /// gives a number under a numeric mask.
        /// </summary>
        public object EditValue { get => Text; set => Text = value?.ToString() ?? string.Empty; }

        public event EventHandler EditValueChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }

    /// <summary>
    /// This is a plain text box that filters nothing, unlike the DevExpress search control, which
    /// applies its text to a bound client control.
    /// </summary>
    public class SearchControl : TextEdit
    {
    }

    /// <summary>Drop-down list; Properties.Items is the list shown, EditValue the selected item (or the typed text).</summary>
    public class ComboBoxEdit : ComboBox
    {
        private object lastValue;

        public ComboBoxEdit()
        {
            Properties.Items.Attach(Items);
            Properties.SettingsChanged += (s, e) =>
                DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();

        public object EditValue
        {
            get => SelectedItem ?? (DropDownStyle == ComboBoxStyle.DropDownList ? null : Text);
            set
            {
                if (value != null && Items.Contains(value)) SelectedItem = value;
                else
                {
                    SelectedIndex = -1;
                    if (DropDownStyle != ComboBoxStyle.DropDownList) Text = value?.ToString() ?? string.Empty;
                }
                CheckChanged();
            }
        }

        public event EventHandler EditValueChanged;

        private void CheckChanged()
        {
            var v = EditValue;
            if (Equals(v, lastValue)) return;
            lastValue = v;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); CheckChanged(); }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); CheckChanged(); }
    }

    /// <summary>Read-only box listing the checked items; clicking it drops down the items with check marks.</summary>
    public class CheckedComboBoxEdit : TextBox
    {
        public CheckedComboBoxEdit()
        {
            ReadOnly = true;
            Properties.Items.Changed += (s, e) => ShowChecked();
        }

        public RepositoryItemCheckedComboBoxEdit Properties { get; } = new RepositoryItemCheckedComboBoxEdit();

        /// <summary>
        /// EditValue has no setter, so items can be checked only through Properties.Items or the
        /// drop-down; in DevExpress, assigning EditValue checks the listed values.
        /// </summary>
        public object EditValue => string.Join(", ", Properties.Items.GetCheckedValues());

        public event EventHandler EditValueChanged;

        private void ShowChecked() => Text = EditValue.ToString();

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); ShowChecked(); }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            var menu = new ContextMenuStrip();
            foreach (var item in Properties.Items)
            {
                var mi = new ToolStripMenuItem(item.ToString()) { CheckOnClick = true, Checked = item.CheckState == CheckState.Checked };
                var it = item;
                mi.CheckedChanged += (s, a) =>
                {
                    it.CheckState = mi.Checked ? CheckState.Checked : CheckState.Unchecked;
                    ShowChecked();
                    EditValueChanged?.Invoke(this, EventArgs.Empty);
                    Properties.RaiseEditValueChanged(this);
                };
                menu.Items.Add(mi);
            }
            menu.Closing += (s, a) => { if (a.CloseReason == ToolStripDropDownCloseReason.ItemClicked) a.Cancel = true; };
            menu.Show(this, new Point(0, Height));
        }
    }

    /// <summary>Number box; limits, increment and decimals come from Properties (0/0 limits mean none).</summary>
    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            DecimalPlaces = 2;
            Properties.SettingsChanged += (s, e) => ApplySettings();
        }

        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();

        private void ApplySettings()
        {
            bool limited = Properties.MinValue != 0 || Properties.MaxValue != 0;
            decimal min = limited ? Properties.MinValue : decimal.MinValue;
            decimal max = limited && Properties.MaxValue >= min ? Properties.MaxValue : decimal.MaxValue;
            Maximum = decimal.MaxValue;
            Minimum = min;
            Maximum = max;
            Increment = Properties.Increment;
            var mask = Properties.Mask.EditMask;
            DecimalPlaces = !Properties.IsFloatValue ? 0
                : mask != null && mask.Length > 1 && "nNfF".IndexOf(mask[0]) >= 0 && int.TryParse(mask.Substring(1), out var digits) ? digits : 2;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ApplySettings();
        }

        /// <summary>The value, kept within the limits (a value outside them is clamped, not refused).</summary>
        public new decimal Value
        {
            get => base.Value;
            set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }

        public object EditValue
        {
            get => Value;
            set => Value = Convert.ToDecimal(value ?? 0m);
        }

        public event EventHandler EditValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }
    }

    /// <summary>Time box; Time and EditValue are its DateTime, shown with its date (the callers' masks all have one).</summary>
    public class TimeEdit : DateTimePicker
    {
        public TimeEdit()
        {
            Format = DateTimePickerFormat.Custom;
            CustomFormat = "yyyy-MM-dd HH:mm:ss";
            ShowUpDown = true;
        }

        public RepositoryItemTimeEdit Properties { get; } = new RepositoryItemTimeEdit();

        public DateTime Time
        {
            get => Value;
            set => Value = value < MinDate ? MinDate : value > MaxDate ? MaxDate : value;
        }

        /// <summary>
        /// Null becomes today's date at midnight, so the editor is never empty; the DevExpress
        /// TimeEdit accepts null as its EditValue.
        /// </summary>
        public object EditValue { get => Value; set => Time = value == null ? DateTime.Today : Convert.ToDateTime(value); }

        public event EventHandler EditValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }
    }

    /// <summary>Colour box: shows its colour, clicking opens the colour dialog; EditValue is the Color.</summary>
    public class ColorEdit : Button
    {
        private Color color = Color.Empty;

        public RepositoryItemColorEdit Properties { get; } = new RepositoryItemColorEdit();

        public object EditValue
        {
            get => color;
            set
            {
                var c = value is Color v ? v : value == null ? Color.Empty : Color.FromName(value.ToString());
                if (c == color) return;
                color = c;
                BackColor = c.IsEmpty ? SystemColors.Control : c;
                Text = c.IsEmpty ? string.Empty : c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}";
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                Properties.RaiseEditValueChanged(this);
            }
        }

        public event EventHandler EditValueChanged;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (var dlg = new ColorDialog { Color = color, FullOpen = Properties.ShowCustomColors })
                if (dlg.ShowDialog(this) == DialogResult.OK) EditValue = dlg.Color;
        }
    }

    public class CheckEdit : CheckBox
    {
        /// <summary>
        /// Properties is a text-edit item here, where the DevExpress CheckEdit gives a
        /// RepositoryItemCheckEdit. There is also no EditValueChanged event, which the DevExpress
        /// control raises.
        /// </summary>
        public RepositoryItem Properties { get; } = new RepositoryItemTextEdit();
        public object EditValue { get => Checked; set => Checked = Convert.ToBoolean(value); }
    }

    /// <summary>On/off switch; IsOn and EditValue are its checked state, shown with OnText/OffText.</summary>
    public class ToggleSwitch : CheckBox
    {
        public ToggleSwitch()
        {
            // The switch is drawn as a push button rather than as the sliding switch that
            // DevExpress paints.
            Appearance = System.Windows.Forms.Appearance.Button;
            Properties.SettingsChanged += (s, e) => ShowState();
            ShowState();
        }

        public RepositoryItemToggleSwitch Properties { get; } = new RepositoryItemToggleSwitch();

        public bool IsOn { get => Checked; set => Checked = value; }

        public object EditValue { get => Checked; set => Checked = Convert.ToBoolean(value); }

        public event EventHandler Toggled;
        public event EventHandler EditValueChanged;

        private void ShowState() => Text = Checked ? Properties.OnText : Properties.OffText;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            ShowState();
            Toggled?.Invoke(this, EventArgs.Empty);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }
    }

    public class ZoomTrackBarControl : TrackBar, ISupportInitialize
    {
        public ZoomTrackBarControl()
        {
            Properties.SettingsChanged += (s, e) => { Minimum = Properties.Minimum; Maximum = Math.Max(Properties.Minimum, Properties.Maximum); };
            // Mono's TrackBar raises ValueChanged without calling OnValueChanged, so listen to the event itself.
            ValueChanged += (s, e) => { EditValueChanged?.Invoke(this, EventArgs.Empty); Properties.RaiseEditValueChanged(this); };
        }

        public RepositoryItemZoomTrackBar Properties { get; } = new RepositoryItemZoomTrackBar();

        /// <summary>Like EditValue, a value out of the range is taken to its nearer end.</summary>
        public new int Value { get => base.Value; set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }

        public object EditValue { get => Value; set => Value = Convert.ToInt32(value); }

        public event EventHandler EditValueChanged;

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Radio buttons, one per item of Properties.Items; SelectedIndex and EditValue follow the checked one.</summary>
    public class RadioGroup : Panel
    {
        private readonly List<RadioButton> buttons = new List<RadioButton>();
        private int selectedIndex = -1;

        public RadioGroup()
        {
            Properties.Items.Changed += (s, e) => Rebuild();
        }

        public RepositoryItemRadioGroup Properties { get; } = new RepositoryItemRadioGroup();

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                for (int i = 0; i < buttons.Count; i++) buttons[i].Checked = i == value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                Properties.RaiseEditValueChanged(this);
            }
        }

        public object EditValue
        {
            get => selectedIndex >= 0 && selectedIndex < Properties.Items.Count ? Properties.Items[selectedIndex].Value : null;
            set => SelectedIndex = Properties.Items.FindIndex(i => Equals(i.Value, value));
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler EditValueChanged;

        private void Rebuild()
        {
            foreach (var b in buttons) { Controls.Remove(b); b.Dispose(); }
            buttons.Clear();
            var flow = Controls.OfType<FlowLayoutPanel>().FirstOrDefault();
            if (flow == null) Controls.Add(flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true });
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int index = i;
                var b = new RadioButton { Text = Properties.Items[i].Description, AutoSize = true, Checked = i == selectedIndex };
                b.CheckedChanged += (s, e) => { if (b.Checked) SelectedIndex = index; };
                buttons.Add(b);
                flow.Controls.Add(b);
            }
        }
    }

    /// <summary>Panel of a SplitContainerControl.</summary>
    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Two panels with a movable splitter; SplitterPosition is the size of the fixed panel.</summary>
    public class SplitContainerControl : Panel, ISupportInitialize
    {
        private readonly Splitter splitter = new Splitter();
        private bool horizontal = true;
        private SplitFixedPanel fixedPanel = SplitFixedPanel.Panel1;
        private int splitterPosition = 100;
        private double share; // with FixedPanel None: Panel1's part of the width (height), kept when the control resizes

        public SplitContainerControl()
        {
            Controls.Add(Panel2);
            Controls.Add(splitter);
            Controls.Add(Panel1);
            splitter.SplitterMoved += (s, e) => { splitterPosition = horizontal ? FixedOne.Width : FixedOne.Height; share = splitterPosition / (double)Math.Max(1, Extent); };
            Relayout();
        }

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();

        private SplitGroupPanel FixedOne => fixedPanel == SplitFixedPanel.Panel2 ? Panel2 : Panel1;

        public bool Horizontal { get => horizontal; set { horizontal = value; Relayout(); } }
        public SplitFixedPanel FixedPanel { get => fixedPanel; set { fixedPanel = value; Relayout(); } }
        public int SplitterPosition { get => splitterPosition; set { splitterPosition = value; share = value / (double)Math.Max(1, Extent); Relayout(); } }
        public bool IsSplitterFixed { get => !splitter.Enabled; set => splitter.Enabled = !value; }

        private int Extent => horizontal ? Width : Height;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (fixedPanel != SplitFixedPanel.None || Extent <= 0) return;
            splitterPosition = (int)(share * Extent);
            Relayout();
        }

        private void Relayout()
        {
            SuspendLayout();
            var fixedOne = FixedOne;
            var other = fixedOne == Panel1 ? Panel2 : Panel1;
            bool second = fixedOne == Panel2;
            var side = horizontal ? (second ? DockStyle.Right : DockStyle.Left) : (second ? DockStyle.Bottom : DockStyle.Top);
            other.Dock = DockStyle.Fill;
            fixedOne.Dock = side;
            splitter.Dock = side;
            if (horizontal) fixedOne.Width = splitterPosition; else fixedOne.Height = splitterPosition;
            Controls.SetChildIndex(other, 0);
            Controls.SetChildIndex(splitter, 1);
            Controls.SetChildIndex(fixedOne, 2);
            ResumeLayout();
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraFolderBrowserDialog : Component
    {
        public XtraFolderBrowserDialog() { }
        public XtraFolderBrowserDialog(IContainer container) { container?.Add(this); }
        public string SelectedPath { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The standard Windows Forms folder dialog stands in for the skinned DevExpress dialog,
        /// and the open-file dialog below does the same; their results are copied back only on OK.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner = null)
        {
            using (var dlg = new FolderBrowserDialog { SelectedPath = SelectedPath ?? string.Empty, Description = Description ?? string.Empty })
            {
                var r = dlg.ShowDialog(owner);
                if (r == DialogResult.OK) SelectedPath = dlg.SelectedPath;
                return r;
            }
        }
    }

    public class XtraOpenFileDialog : Component
    {
        public XtraOpenFileDialog() { }
        public XtraOpenFileDialog(IContainer container) { container?.Add(this); }
        public string FileName { get; set; }
        public string[] FileNames { get; private set; } = new string[0];
        public string Filter { get; set; }
        public string Title { get; set; }
        public bool RestoreDirectory { get; set; }
        public bool Multiselect { get; set; }

        public DialogResult ShowDialog(IWin32Window owner = null)
        {
            using (var dlg = new OpenFileDialog { FileName = FileName ?? string.Empty, Filter = Filter ?? string.Empty, Title = Title ?? string.Empty, RestoreDirectory = RestoreDirectory, Multiselect = Multiselect })
            {
                var r = dlg.ShowDialog(owner);
                if (r == DialogResult.OK) { FileName = dlg.FileName; FileNames = dlg.FileNames; }
                return r;
            }
        }
    }

    public class TileItemElement
    {
        public string Text { get; set; }
        public TileItemContentAlignment TextAlignment { get; set; }
        public Point TextLocation { get; set; }
        public AppearanceStates Appearance { get; } = new AppearanceStates();
    }

    public class AppearanceStates
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class TileItem
    {
        private bool isChecked;
        internal Button View;

        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public TileItemSize ItemSize { get; set; }
        public List<TileItemElement> Elements { get; } = new List<TileItemElement>();
        public AppearanceStates AppearanceItem { get; } = new AppearanceStates();

        /// <summary>A checked tile shows a thick border.</summary>
        public bool Checked
        {
            get => isChecked;
            set { isChecked = value; if (View != null) View.FlatAppearance.BorderSize = value ? 3 : 1; }
        }
    }

    public class TileGroup
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public ObservableCollection<TileItem> Items { get; } = new ObservableCollection<TileItem>();
    }

    public class TileItemEventArgs : EventArgs
    {
        public TileItemEventArgs(TileItem item) { Item = item; }
        public TileItem Item { get; }
    }

    public delegate void TileItemClickEventHandler(object sender, TileItemEventArgs e);

    /// <summary>Shows its groups' tiles as boxes (the elements' texts on the item's back colour); a click on an enabled tile raises ItemClick.</summary>
    public class TileControl : FlowLayoutPanel
    {
        public TileControl()
        {
            AutoScroll = true;
            Groups.CollectionChanged += (s, e) =>
            {
                foreach (TileGroup g in e.NewItems ?? new TileGroup[0]) g.Items.CollectionChanged += (gs, ge) => ShowTiles();
                ShowTiles();
            };
        }

        public ObservableCollection<TileGroup> Groups { get; } = new ObservableCollection<TileGroup>();

        public event TileItemClickEventHandler ItemClick;

        /// <summary>
        /// The tiles of all groups flow together in one list, with no caption or break between
        /// groups, unlike the DevExpress TileControl, which lays out each group apart.
        /// </summary>
        private void ShowTiles()
        {
            SuspendLayout();
            foreach (var old in Controls.Cast<Control>().ToList()) old.Dispose();
            foreach (var item in Groups.SelectMany(g => g.Items))
            {
                var tile = new Button
                {
                    Text = string.Join("\n", item.Elements.Select(el => el.Text).Where(t => !string.IsNullOrEmpty(t))),
                    TextAlign = ContentAlignment.TopLeft,
                    FlatStyle = FlatStyle.Flat,
                    Size = new Size(item.ItemSize == TileItemSize.Wide ? 248 : 120, 120),
                    Enabled = item.Enabled,
                };
                var c = item.AppearanceItem.Normal.BackColor;
                int Mix(int fore, int back) => (fore * c.A + back * (255 - c.A)) / 255; // a see-through colour laid over the control's own
                if (item.AppearanceItem.Normal.Options.UseBackColor) tile.BackColor = Color.FromArgb(Mix(c.R, BackColor.R), Mix(c.G, BackColor.G), Mix(c.B, BackColor.B));
                tile.Click += (s, e) => ItemClick?.Invoke(this, new TileItemEventArgs(item));
                item.View = tile;
                item.Checked = item.Checked;
                Controls.Add(tile);
            }
            ResumeLayout();
        }
    }
}
