using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// One child table of a UDO. The instance a bean exposes (e.g. itemDetails.Revisions) is the
    /// collection: its row properties read and write the current line (SetCurrentLine, Add). Each
    /// line is an instance of the same class (Childs[i]) with fields of its own.
    /// Derived classes need a constructor taking the master bean.
    /// </summary>
    public abstract partial class ChildBeans : IUDOChildBean
    {
        private readonly List<ChildBeans> rows;
        private readonly List<int> deletedOriginalPositions;
        private FieldDictionary rowFields;
        private FieldDictionary emptyRow;
        private List<Tuple<string, string, Type>> definitions;
        private Dictionary<string, string> fieldDefaults;
        private UDFItems udfItems;
        private int current;

        protected ChildBeans(UDOBean masterBean)
        {
            MasterBean = masterBean;
            rows = new List<ChildBeans>();
            deletedOriginalPositions = new List<int>();
            OriginalPosition = -1;
        }

        /// <summary>The child table, without the leading @.</summary>
        public abstract string TableName { get; }

        public UDOBean MasterBean { get; private set; }

        /// <summary>Set on a line: the collection it belongs to.</summary>
        private ChildBeans rowOwner;

        private bool IsRow
        {
            get { return rowOwner != null; }
        }

        internal int OriginalPosition { get; private set; }

        internal IEnumerable<ChildBeans> Rows
        {
            get { return rows; }
        }

        internal IEnumerable<int> DeletedOriginalPositions
        {
            get { return deletedOriginalPositions; }
        }

        /// <summary>The lines of the table.</summary>
        public IList<ChildBeans> Childs
        {
            get { return (IsRow ? rowOwner : this).rows.AsReadOnly(); }
        }

        public int Count
        {
            get { return (IsRow ? rowOwner : this).rows.Count; }
        }

        /// <summary>The position of this line, or for the collection the current line.</summary>
        public int CurrentPos
        {
            get { return IsRow ? rowOwner.rows.IndexOf(this) : current; }
        }

        /// <summary>The fields of this line, or for the collection those of the current line.</summary>
        public FieldDictionary FieldDictionary
        {
            get
            {
                if (IsRow)
                {
                    return rowFields;
                }
                if (current >= 0 && current < rows.Count)
                {
                    return rows[current].rowFields;
                }
                if (emptyRow == null)
                {
                    emptyRow = NewFields();
                }
                return emptyRow;
            }
        }

        public UDFItems UDFItems
        {
            get
            {
                if (udfItems == null)
                {
                    udfItems = new UDFItems(() => FieldDictionary, new HashSet<string>(BeanFields.Declared(GetType()).Select(p => p.Name)));
                }
                return udfItems;
            }
        }

        public void SetCurrentLine(int line)
        {
            MasterBean.CurrentChild = IsRow ? rowOwner : this;
            if (IsRow)
            {
                rowOwner.SetCurrentLine(line);
                return;
            }
            // An empty table has one line to come (the first, and the last, Count - 1): setting a field adds it.
            if (rows.Count == 0 && (line == 0 || line == -1))
            {
                current = 0;
                return;
            }
            if (line < 0 || line >= rows.Count)
            {
                throw new ArgumentOutOfRangeException("line", line, string.Format("{0} has {1} lines.", TableName, rows.Count));
            }
            current = line;
        }

        /// <summary>Adds an empty line and makes it the current one; returns 1, the lines added.</summary>
        public int Add()
        {
            if (IsRow)
            {
                return rowOwner.Add();
            }
            AppendRow(-1);
            current = rows.Count - 1;
            return 1;
        }

        /// <summary>Inserts an empty line at the position (at the end when past it) and makes it the current one.</summary>
        public void AddRowAtPos(int position)
        {
            if (IsRow)
            {
                rowOwner.AddRowAtPos(position);
                return;
            }
            ChildBeans row = AppendRow(-1);
            rows.RemoveAt(rows.Count - 1);
            position = Math.Max(0, Math.Min(position, rows.Count));
            rows.Insert(position, row);
            current = position;
        }

        /// <summary>Deletes the line at the position; returns 1, the lines deleted.</summary>
        public virtual int DelRowAtPos(int position)
        {
            if (IsRow)
            {
                return rowOwner.DelRowAtPos(position);
            }
            ChildBeans row = rows[position];
            if (row.OriginalPosition >= 0)
            {
                deletedOriginalPositions.Add(row.OriginalPosition);
            }
            rows.RemoveAt(position);
            if (current >= rows.Count)
            {
                current = Math.Max(0, rows.Count - 1);
            }
            return 1;
        }

        /// <summary>
        /// Adds a line that takes the given line's user fields of the same name, in their stored form (the line number
        /// aside: the save numbers the lines); where a filter is given, only the fields it lets through.
        /// </summary>
        protected internal void AddCopyOf(ChildBeans line, Func<string, bool> takes = null)
        {
            Add();
            foreach (FieldInformation field in FieldDictionary.GetFieldInformations.ToList())
            {
                string name = field.DatabasePropertyName;
                if (name.StartsWith("U_") && name != "U_LineNum" && line.FieldDictionary.ContainsKey(name) && (takes == null || takes(name)))
                {
                    field.Value = FieldValueConverter.ToDatabase(line.FieldDictionary[name].Value);
                }
            }
        }

        /// <summary>
        /// The current line given a resource (a screen's pick) takes the resource's (@DORBEFEN_ORSC) times, rates,
        /// type, cycles and cycle capacity, the fields of the same name, and its issue method as its issue type, where
        /// the line has those fields.
        /// </summary>
        protected internal void TakeResource(string rscCode)
        {
            if (string.IsNullOrEmpty(rscCode)) return;
            string[] fields = { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_QueueRate", "U_SetupRate", "U_RunRate", "U_StockRate", "U_RscType", "U_HasCycles", "U_CycleCap", "U_IssueMthd" };
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields(fields);
            qm.SetSimpleWhereFields("U_RscCode");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(MasterBean.Token, rscCode))
            {
                if (rs.RecordCount == 0) return;
                foreach (string field in fields)
                {
                    string name = field == "U_IssueMthd" ? "U_IssueType" : field;
                    if (FieldDictionary.ContainsKey(name))
                        FieldDictionary[name].Value = rs.Fields.Item(field).Value;
                }
            }
        }

        /// <summary>Whether the current line is filled (see IsRowFilled).</summary>
        public bool DS_IsRowFilled => IsRowFilled();

        /// <summary>A line is filled when one of its U_ fields holds a value.</summary>
        public bool IsRowFilled()
        {
            return FieldDictionary.GetFieldInformations.Any(p => p.DatabasePropertyName.StartsWith("U_") && p.Value != null && !(p.Value is string && ((string)p.Value).Length == 0));
        }

        /// <summary>A field of the current line; an unset yes/no reads as its table's default, where the table gives one.</summary>
        protected T Get<T>([CallerMemberName] string field = null)
        {
            object value = FieldDictionary[field].Value ?? (typeof(T) == typeof(YesNoType) ? FieldValueConverter.ToFieldType((IsRow ? rowOwner : this).TableDefault(field), typeof(T)) : null);
            return value == null ? default(T) : (T)value;
        }

        /// <summary>The default the table gives a user field (CUFD, read once per table); null where it gives none.</summary>
        private string TableDefault(string field)
        {
            if (fieldDefaults == null)
            {
                fieldDefaults = BeanFields.UserFields(TableName, MasterBean.Token, "Dflt").ToDictionary(p => p.Key, p => p.Value);
            }
            string value;
            return fieldDefaults.TryGetValue(field, out value) ? value : null;
        }

        /// <summary>Sets a field of the current line; on the line to come (after the last) that line is added.</summary>
        protected void Set(object value, [CallerMemberName] string field = null)
        {
            if (!IsRow && current >= rows.Count)
            {
                Add();
            }
            FieldDictionary[field].Value = value;
        }

        internal ChildBeans AppendRow(int originalPosition)
        {
            var row = (ChildBeans)Activator.CreateInstance(GetType(), MasterBean);
            row.rowOwner = this;
            row.OriginalPosition = originalPosition;
            row.rowFields = NewFields();
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// The lines, each the collection's current line while it is the loop's (the callers read the collection in
        /// their loops); afterwards the current line is the one before, unless the loop moved it.
        /// </summary>
        protected IEnumerable<ChildBeans> EachAsCurrentLine()
        {
            ChildBeans owner = IsRow ? rowOwner : this;
            int before = owner.current, set = before;
            try
            {
                foreach (ChildBeans row in owner.rows.ToList())
                {
                    if (owner.rows.Contains(row))
                    {
                        owner.current = set = owner.rows.IndexOf(row);
                    }
                    yield return row;
                }
            }
            finally
            {
                if (owner.current == set)
                {
                    owner.current = before;
                }
            }
        }

        internal void Clear()
        {
            rows.Clear();
            deletedOriginalPositions.Clear();
            current = 0;
        }

        /// <summary>
        /// After a load the current line is the line to come, as on a new object: the last line when it is an empty
        /// one (a screen's entry row), else a new one after it. Values set and then Add() make a new line; the
        /// loaded lines stay as they are until SetCurrentLine selects one.
        /// </summary>
        internal void ResetCurrentLine()
        {
            current = rows.Count > 0 && !rows[rows.Count - 1].IsRowFilled() ? rows.Count - 1 : rows.Count;
        }

        /// <summary>
        /// Gives each filled line that has no line number (U_LineNum, which the setup gives every
        /// lines table) the next one of its table, so that a line keeps its number as others come and go;
        /// an empty line (a form's entry row) stays empty. Each filled line also takes its object's number
        /// (ObjectNumberField).
        /// </summary>
        protected internal virtual void NumberLines()
        {
            foreach (ChildBeans row in rows.Where(r => ObjectNumberField != null && r.IsRowFilled()))
            {
                row.rowFields[ObjectNumberField].Value = MasterBean.FieldDictionary[ObjectNumberField].Value;
            }
            if (BeanFields.HasUserField(TableName, MasterBean.Token, "U_LineNum"))
            {
                NumberLines("U_LineNum");
            }
        }

        /// <summary>Gives each filled line that has no number in the field the next one of the table's lines (their highest plus one).</summary>
        public void NumberLines(string field)
        {
            List<ChildBeans> saved = rows.Where(r => r.OriginalPosition >= 0 || r.IsRowFilled()).ToList();
            // a number read from a form as empty text is none
            Func<ChildBeans, int> number = r => r.rowFields[field].Value as string == string.Empty ? 0 : Convert.ToInt32((object)r.rowFields[field].Value ?? 0);
            int last = saved.Select(number).DefaultIfEmpty(0).Max();
            foreach (ChildBeans row in saved.Where(r => number(r) == 0 && r.IsRowFilled()))
            {
                row.rowFields[field].Value = ++last;
            }
        }

        /// <summary>
        /// The current line's number (LineId). A line not numbered yet (not saved) takes the next one of its table now,
        /// which the save keeps, so the lines tied to it (a grid's entry line, the lines of a task) keep pointing to it.
        /// </summary>
        protected int NumberedLineId()
        {
            Func<ChildBeans, int> number = r => int.TryParse(Convert.ToString(r.rowFields["LineId"].Value), out int n) ? n : 0;
            if (CurrentChild != null && number(CurrentChild) == 0)
                CurrentChild.rowFields["LineId"].Value = Childs.Max(number) + 1;
            return Get<int>("LineId");
        }

        /// <summary>
        /// The lines' field that holds their object's own number or code (the header's field of the same name), on
        /// which 001's unique keys of the lines are built; none by default.
        /// </summary>
        protected virtual string ObjectNumberField
        {
            get { return null; }
        }

        private FieldDictionary NewFields()
        {
            if (definitions == null)
            {
                definitions = BeanFields.Definitions(GetType(), TableName, MasterBean.Token);
            }
            var fields = BeanFields.Create(definitions, MasterBean.NotifyFieldChanged);
            MarkTimeFields(fields);
            fields.Ensure("LineId", "LineId", typeof(int));
            foreach (string name in DisplayFields)
            {
                fields.Ensure(name, name, typeof(string)).IsDisplay = true;
            }
            return fields;
        }
    }

    /// <summary>A child table whose lines are seen through the row interface T.</summary>
    public abstract class ChildBeans<T> : ChildBeans, IEnumerable<T> where T : class
    {
        protected ChildBeans(UDOBean masterBean) : base(masterBean)
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return EachAsCurrentLine().Cast<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        /// <summary>The current line as a bean of its own (a line is its own current line); null on an empty table.</summary>
        public ChildBeans CurrentChild
        {
            get { return IsRow ? this : (current >= 0 && current < rows.Count ? rows[current] : null); }
        }

        /// <summary>
        /// Whether a filled line written to the form keeps the client's number (0) in a number field it has no value
        /// for, as a screen reading the lines as numbers needs; no by default (such a field is written empty).
        /// </summary>
        protected internal virtual bool KeepsNewRecordNumbers
        {
            get { return false; }
        }

        /// <summary>Fields each line shows besides its table's columns (text, not saved).</summary>
        protected virtual IEnumerable<string> DisplayFields
        {
            get { return new string[0]; }
        }

        /// <summary>Shows what the table's lines show besides its columns in the form's cells that no column binds (after the lines are written to the form).</summary>
        protected internal virtual void ShowNames(SAPbouiCOM.Form form)
        {
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDOChildBean
    {
        /// <summary>The current row's line number (its LineId, where the row's table has no U_LineNum of its own; a U_LineNum the table's definition leaves untyped reads as text from a form).</summary>
        int U_LineNum { get; set; }
    }

    public abstract partial class ChildBeans
    {
        int IUDOChildBean.U_LineNum
        {
            get { return Convert.ToInt32(Get<object>(FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId") ?? 0); }
            set { Set(value, FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId"); }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        private Dictionary<string, string> lineValues;

        /// <summary>A value of the current line that is not stored (a DS_ property), by the property's name; empty when not set.</summary>
        protected string GetLineValue([CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            string value;
            return line >= 0 && line < Count && Childs[line].lineValues != null && Childs[line].lineValues.TryGetValue(property, out value) ? value : string.Empty;
        }

        /// <summary>Sets a value of the current line that is not stored (a DS_ property).</summary>
        protected void SetLineValue(string value, [CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            if (line >= 0 && line < Count)
            {
                ChildBeans row = Childs[line];
                if (row.lineValues == null)
                    row.lineValues = new Dictionary<string, string>();
                row.lineValues[property] = value ?? string.Empty;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        private List<string> timeFieldNames;

        /// <summary>Marks the line's time fields (read once per table, as the definitions are).</summary>
        private void MarkTimeFields(FieldDictionary fields)
        {
            if (timeFieldNames == null)
            {
                var all = BeanFields.Create(definitions, null);
                BeanFields.MarkTimeUserFields(all, TableName, MasterBean.Token);
                timeFieldNames = all.GetFieldInformations.Where(p => p.IsTime).Select(p => p.DatabasePropertyName).ToList();
            }
            foreach (string name in timeFieldNames)
            {
                fields[name].IsTime = true;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class ChildBeans
    {
        /// <summary>
        /// Puts the filled lines of another object's table in place of this table's lines, each field of a line taking
        /// the source line's field of the same name (the line number aside: the save numbers the lines).
        /// </summary>
        internal void CopyLinesFrom(ChildBeans source)
        {
            while (Count > 0)
            {
                DelRowAtPos(Count - 1);
            }
            foreach (ChildBeans line in source.Childs.Where(p => p.IsRowFilled()))
            {
                Add();
                foreach (FieldInformation field in FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_") && p.DatabasePropertyName != "U_LineNum").ToList())
                {
                    if (line.FieldDictionary.ContainsKey(field.DatabasePropertyName))
                    {
                        field.Value = line.FieldDictionary[field.DatabasePropertyName].Value;
                    }
                }
            }
        }
    }
}
