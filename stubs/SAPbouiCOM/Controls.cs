// Stand-in for the ERP client's UI API (SAPbouiCOM): the controls of form items (edit text, combo box,
// check box, button, button combo, folder, static text, linked button, picture, option button, ActiveX).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class Controls
    {
        internal static object Create(Item item)
        {
            switch (item.Type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT: return new EditText(item);
                case BoFormItemTypes.it_COMBO_BOX:
                case BoFormItemTypes.it_PANE_COMBO_BOX: return new ComboBox(item);
                case BoFormItemTypes.it_CHECK_BOX: return new CheckBox(item);
                case BoFormItemTypes.it_BUTTON: return new Button(item);
                case BoFormItemTypes.it_BUTTON_COMBO: return new ButtonCombo(item);
                case BoFormItemTypes.it_FOLDER: return new Folder(item);
                case BoFormItemTypes.it_STATIC: return new StaticText(item);
                case BoFormItemTypes.it_LINKED_BUTTON: return new LinkedButton(item);
                case BoFormItemTypes.it_PICTURE: return new PictureBox(item);
                case BoFormItemTypes.it_OPTION_BUTTON: return new OptionBtn(item);
                case BoFormItemTypes.it_MATRIX: return new Matrix(item);
                case BoFormItemTypes.it_GRID: return new Grid(item);
                case BoFormItemTypes.it_ACTIVE_X: return new ActiveX(item);
                case BoFormItemTypes.it_WEB_BROWSER: return new WebBrowser(item);
            }
            return new StaticText(item);
        }
    }

    /// <summary>The binding of a control (or matrix column) to a data source: a user data source (no table),
    /// a DB data source field, or a data table column.</summary>
    public partial class DataBind
    {
        private readonly Form form;

        internal DataBind(Form form)
        {
            this.form = form;
        }

        public bool DataBound { get; private set; }
        public string TableName { get; private set; }
        public string Alias { get; private set; }

        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            DataBound = Bound;
            this.TableName = TableName ?? string.Empty;
            this.Alias = Alias ?? string.Empty;
        }

        /// <summary>Binds to a column of a data table of the form.</summary>
        public void Bind(string UID, string columnUid)
        {
            SetBound(true, UID, columnUid);
            ToDataTable = true;
        }

        public void UnBind()
        {
            SetBound(false);
            ToDataTable = false;
        }

        internal bool ToDataTable { get; private set; }

        /// <summary>The bound value at a row (-1 = the data source's current offset).</summary>
        internal string Read(int row = -1)
        {
            if (!DataBound) return null;
            if (ToDataTable)
            {
                var dt = form.DataSources.DataTables.Find(TableName);
                if (dt == null || row < 0 || row >= dt.Rows.Count) return string.Empty;
                return Values.ToText((object)dt.GetValue(Alias, row));
            }
            if (string.IsNullOrEmpty(TableName))
            {
                var uds = form.DataSources.UserDataSources.Find(Alias);
                return uds == null ? string.Empty : uds.ValueEx;
            }
            var db = form.DataSources.DBDataSources.Find(TableName);
            if (db == null || db.Size == 0) return string.Empty;
            int at = row < 0 ? db.Offset : row;
            return at < db.Size ? db.GetValue(Alias, at).TrimEnd() : string.Empty;
        }

        internal void Write(string value, int row = -1)
        {
            if (!DataBound) return;
            if (ToDataTable)
            {
                var dt = form.DataSources.DataTables.Find(TableName);
                if (dt != null && row >= 0 && row < dt.Rows.Count) dt.SetValue(Alias, row, value);
                return;
            }
            if (string.IsNullOrEmpty(TableName))
            {
                var uds = form.DataSources.UserDataSources.Find(Alias);
                if (uds != null) uds.ValueEx = value;
                return;
            }
            var db = form.DataSources.DBDataSources.Find(TableName);
            if (db == null) return;
            if (db.Size == 0) db.InsertRecord(0);
            db.SetValue(Alias, row < 0 ? db.Offset : row, value);
        }
    }

    /// <summary>A control whose value is its own or the bound data source's.</summary>
    public abstract partial class ValueControl
    {
        private string own = string.Empty;

        internal ValueControl(Item item)
        {
            Item = item;
            DataBind = new DataBind(item.Form);
        }

        public Item Item { get; }
        public DataBind DataBind { get; private set; }

        private Func<string> cellGet;
        private Action<string> cellSet;

        /// <summary>Makes this control the view of a matrix or grid cell: its value is the cell's, its binding the column's.</summary>
        internal void ShowCell(Func<string> get, Action<string> set, DataBind bind = null)
        {
            cellGet = get;
            cellSet = set;
            if (bind != null) DataBind = bind;
        }

        internal string RawValue
        {
            get => cellGet != null ? cellGet() : DataBind.DataBound ? DataBind.Read() : own;
            set
            {
                if (cellSet != null) cellSet(value ?? string.Empty);
                else if (DataBind.DataBound) DataBind.Write(value ?? string.Empty);
                else own = value ?? string.Empty;
            }
        }
    }

    public partial class EditText : ValueControl
    {
        internal EditText(Item item) : base(item)
        {
        }

        public string Value
        {
            get => RawValue;
            set => RawValue = value;
        }

        /// <summary>
        /// In this stub String reads and writes the same raw value as Value, unlike the SAP
        /// Business One UI API, where String holds the text as the client formats and displays it
        /// and Value holds the unformatted value.
        /// </summary>
        public string String
        {
            get => RawValue;
            set => RawValue = value;
        }

        public string ChooseFromListUID { get; set; } = string.Empty;
        public string ChooseFromListAlias { get; set; } = string.Empty;
        public bool IsPassword { get; set; }
        public int BackColor { get; set; } = -1;
        public BoPickerType PickerType => !string.IsNullOrEmpty(ChooseFromListUID) ? BoPickerType.pt_Search : BoPickerType.pt_None;
        public int ForeColor { get; set; } = -1;

        /// <summary>Opens the edit text's choose-from-list as the picker button does: choose-from-list before and after, nothing chosen.</summary>
        public void ClickPicker()
        {
            Choosing.Open(Item.Form, Item);
        }
        public bool SuppressZeros { get; set; }
        public int TabOrder { get; set; }

        /// <summary>The click of a matrix cell's edit text (its cell's click), else of its item.</summary>
        internal Action<BoCellClickType> CellClick;

        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            if (CellClick != null) CellClick(ClickType);
            else Item.Click(ClickType);
        }

        /// <summary>Whether the edit text has the focus; setting it true moves the focus there.</summary>
        public bool Active
        {
            get => Item.Form.ActiveItem == Item.UniqueID;
            set { if (value) Item.Form.ActiveItem = Item.UniqueID; }
        }
    }

    /// <summary>The valid values of a combo box, button combo or column.</summary>
    public partial class ValidValues : IEnumerable
    {
        private readonly List<ValidValue> values = new List<ValidValue>();

        public int Count => values.Count;

        public ValidValue Add(string Value, string Description)
        {
            if (values.Any(v => v.Value == Value)) throw new ComException("Valid value - Already exists: " + Value);
            var vv = new ValidValue(Value, Description);
            values.Add(vv);
            return vv;
        }

        /// <summary>A value and description of another type (a record set field read through dynamic), turned into text as the client does.</summary>
        public ValidValue Add(object Value, object Description)
        {
            return Add(Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture),
                Convert.ToString(Description, System.Globalization.CultureInfo.InvariantCulture));
        }

        public ValidValue Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= values.Count) throw new ComException("Valid value - Invalid index: " + i);
                return values[i];
            }
            var vv = Find(Convert.ToString(Index), BoSearchKey.psk_ByValue);
            if (vv == null) throw new ComException("Valid value - Not found: " + Index);
            return vv;
        }

        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var vv = SearchKey == BoSearchKey.psk_Index && Index is int ? Item(Index) : Find(Convert.ToString(Index), SearchKey);
            if (vv == null) throw new ComException("Valid value - Not found: " + Index);
            values.Remove(vv);
        }

        public IEnumerator GetEnumerator() => values.ToList().GetEnumerator();

        internal ValidValue Find(string key, BoSearchKey by)
        {
            if (by == BoSearchKey.psk_Index)
                return int.TryParse(key, out var i) && i >= 0 && i < values.Count ? values[i] : null;
            if (by == BoSearchKey.psk_ByDescription)
                return values.FirstOrDefault(v => v.Description == key);
            return values.FirstOrDefault(v => v.Value == key)
                ?? values.FirstOrDefault(v => v.Value.Trim() == (key ?? string.Empty).Trim());
        }

        internal void Clear() => values.Clear();

        /// <summary>Replaces the values by the numbering series of a business object (series number, series name).</summary>
        public void LoadSeries(string ObjectCode, BoSeriesMode Mode)
        {
            var result = Db.Query("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 ORDER BY \"Series\"", ObjectCode ?? string.Empty);
            values.Clear();
            foreach (var row in result.Rows)
                values.Add(new ValidValue(Values.ToText(row[0]), Values.ToText(row[1])));
        }
    }

    public partial class ValidValue
    {
        internal ValidValue(string value, string description)
        {
            Value = value ?? string.Empty;
            Description = description ?? string.Empty;
        }

        public string Value { get; }
        public string Description { get; }
    }

    /// <summary>The combo box's own interface, through which callers select a value.</summary>
    public partial interface IComboBox
    {
        void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
    }

    public partial class ComboBox : ValueControl, IComboBox
    {
        internal ComboBox(Item item) : base(item)
        {
        }

        public ValidValues ValidValues { get; internal set; } = new ValidValues();
        public BoExpandType ExpandType { get; set; } = BoExpandType.et_ValueOnly;

        public string Value => RawValue;

        /// <summary>The chosen valid value, or null when none is chosen.</summary>
        public ValidValue Selected
        {
            get
            {
                var v = RawValue;
                return string.IsNullOrEmpty(v) && ValidValues.Find(v, BoSearchKey.psk_ByValue) == null ? null : ValidValues.Find(v, BoSearchKey.psk_ByValue);
            }
        }

        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var vv = ValidValues.Find(Convert.ToString(Index), SearchKey);
            if (vv == null) throw new ComException("Combo box - Value not found: " + Index);
            // The client's "Define New" entry opens the setup screen of the combo's values; the combo keeps its value.
            if (vv.Value == "-9" && ClientScreens.DefineNewChosen(Item.Form, Item.UniqueID)) return;
            RawValue = vv.Value;
        }

        /// <summary>Selects the value without the combo-select events.</summary>
        public void SelectExclusive(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index) => Select(Index, SearchKey);

        public bool Active
        {
            get => Item.Form.ActiveItem == Item.UniqueID;
            set { if (value) Item.Form.ActiveItem = Item.UniqueID; }
        }
    }

    public partial class CheckBox : ValueControl
    {
        internal CheckBox(Item item) : base(item)
        {
        }

        public string ValOn { get; set; } = "Y";
        public string ValOff { get; set; } = "N";
        public string Caption { get; set; } = string.Empty;

        public bool Checked
        {
            get => RawValue == ValOn;
            set => RawValue = value ? ValOn : ValOff;
        }
    }

    public partial class OptionBtn : ValueControl
    {
        internal OptionBtn(Item item) : base(item)
        {
        }

        public string ValOn { get; set; } = "1";
        public string ValOff { get; set; } = "0";
        public string Caption { get; set; } = string.Empty;

        public bool Selected
        {
            get => RawValue == ValOn;
            set { if (value) Select(); }
        }

        public void GroupWith(string ItemUID)
        {
            GroupedWith = ItemUID;
        }

        internal string GroupedWith { get; private set; }

        public void Select()
        {
            RawValue = ValOn;
        }
    }

    public partial class Button
    {
        internal Button(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
        public string Caption { get; set; } = string.Empty;
        public BoButtonTypes Type { get; set; }
        public string Image { get; set; }
        public string ChooseFromListUID { get; set; } = string.Empty;
    }

    public partial class ButtonCombo : ValueControl
    {
        internal ButtonCombo(Item item) : base(item)
        {
        }

        public string Caption { get; set; } = string.Empty;
        public ValidValues ValidValues { get; } = new ValidValues();
        public BoExpandType ExpandType { get; set; }

        public ValidValue Selected => ValidValues.Find(RawValue, BoSearchKey.psk_ByValue);

        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var vv = ValidValues.Find(Convert.ToString(Index), SearchKey);
            if (vv == null) throw new ComException("Button combo - Value not found: " + Index);
            RawValue = vv.Value;
        }
    }

    public partial class Folder : ValueControl
    {
        internal Folder(Item item) : base(item)
        {
        }

        public string Caption { get; set; } = string.Empty;
        public int Pane { get; set; }
        public bool AutoPaneSelection { get; set; }
        public string ValOn { get; set; } = "Y";
        public string ValOff { get; set; } = "N";

        public bool Selected => Item.Form.SelectedFolder == Item.UniqueID;

        /// <summary>
        /// The body is empty in this stub, unlike the SAP Business One UI API, where grouping links
        /// folders into one set so that selecting one deselects the others; here a folder counts as
        /// selected only while it is the form's selected folder.
        /// </summary>
        public void GroupWith(string ItemUID)
        {
        }

        /// <summary>Selects the folder: the form shows the folder's pane.</summary>
        public void Select()
        {
            Item.Form.SelectedFolder = Item.UniqueID;
            if (Pane != 0) Item.Form.PaneLevel = Pane;
        }
    }

    public partial class StaticText
    {
        internal StaticText(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
        public string Caption { get; set; } = string.Empty;
    }

    public partial class LinkedButton
    {
        internal LinkedButton(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
        public BoLinkedObject LinkedObject { get; set; } = BoLinkedObject.lf_None;
        public string LinkedObjectType { get; set; } = string.Empty;
        public string LinkedFormXmlPath { get; set; }
    }

    public partial class PictureBox
    {
        internal PictureBox(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
        public string Picture { get; set; } = string.Empty;
    }

    public partial class ActiveX
    {
        internal ActiveX(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
    }

    public partial class WebBrowser
    {
        internal WebBrowser(Item item)
        {
            Item = item;
        }

        public Item Item { get; }
        public string Url { get; set; }
    }

    public partial class Form
    {
        internal string SelectedFolder { get; set; }
    }
}
