using System;
using System.Globalization;
using System.Linq;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>The object's binding to its form (see UIUDOBean).</summary>
    public abstract partial class UDOBean : UIUDOBean
    {
        public void LoadFromForm(Form form)
        {
            var userFields = UDFItems; // marks the time fields, whose form text is 800 for 8:00
            DBDataSource header = Source(form, TableName);
            if (header != null && header.Size > 0)
            {
                ReadRecord(header, header.Offset, FieldDictionary);
            }
            foreach (ChildBeans child in childOrder)
            {
                ReadChild(form, child);
            }
            NameChildsByMatrix(form);
        }

        public void LoadFromForm(Form form, bool flushMatrices)
        {
            if (flushMatrices)
            {
                for (int i = 0; i < form.Items.Count; i++)
                {
                    Item item = form.Items.Item(i);
                    if (item.Type == BoFormItemTypes.it_MATRIX)
                    {
                        ((Matrix)item.Specific).FlushToDataSource();
                    }
                }
            }
            LoadFromForm(form);
        }

        public void LoadFromForm(Form form, string childName)
        {
            LoadFromForm(form, new[] { childName });
        }

        public void LoadToForm(Form form)
        {
            var userFields = UDFItems; // marks the time fields, whose form text is 800 for 8:00
            DBDataSource header = Source(form, TableName);
            if (header != null)
            {
                if (header.Size == 0)
                {
                    header.InsertRecord(0);
                }
                WriteRecord(header, header.Offset, FieldDictionary);
            }
            foreach (ChildBeans child in childOrder)
            {
                WriteChild(form, child);
            }
        }

        public void LoadToForm(Form form, string childName)
        {
            LoadToForm(form, new[] { childName });
        }

        public virtual bool LoadToFormBeforeAdd(Form form)
        {
            // A master data object's screen binds its own code field, not the key: a new object
            // gets the table's next free Code (as the add-on's own rows keyed by Code get theirs).
            if (KeyName == "Code" && string.IsNullOrEmpty(FieldDictionary["Code"].Value as string))
            {
                FieldDictionary["Code"].Value = new CylaLia.Core.DI.Tools.CodeGenerator(TableName).GenerateCode(Token);
            }
            return CheckAndShow(form);
        }

        public bool LoadToFormBeforeUpdate(Form form)
        {
            return CheckAndShow(form);
        }

        /// <summary>Shows the object on the form (after a load, or a new object that a screen opens with).</summary>
        public virtual void LoadToFormAfterLoad(Form form)
        {
            LoadToForm(form);
        }

        public void LoadToFormWithDuplicate(Form form)
        {
            foreach (string numbering in new[] { KeyName, "DocEntry", "DocNum" })
            {
                if (FieldDictionary.ContainsKey(numbering))
                {
                    FieldDictionary[numbering].Load(null);
                }
            }
            LoadToForm(form);
        }

        public virtual void AfterAdd(bool actionSuccess)
        {
        }

        public virtual void AfterUpdate(bool actionSuccess)
        {
        }

        public virtual void AfterDelete(bool actionSuccess)
        {
        }

        /// <summary>
        /// The object's rules for a save; true when it may be saved. On false, ErrorDescription
        /// says why. An object without rules of its own is always valid.
        /// </summary>
        protected virtual bool Validate()
        {
            return true;
        }

        private bool CheckAndShow(Form form)
        {
            ErrorDescription = null;
            if (!Validate())
            {
                return false;
            }
            // The lines the screen saves get their line numbers, as the API's own saves give them.
            foreach (ChildBeans child in childOrder)
            {
                child.NumberLines();
            }
            BeforeSave();
            LoadToForm(form);
            return true;
        }

        private ChildBeans Child(string childName)
        {
            ChildBeans child;
            if (!childs.TryGetValue(childName, out child))
            {
                throw new ArgumentException(string.Format("{0} has no child table {1}.", UDOCode, childName), "childName");
            }
            return child;
        }

        private static DBDataSource Source(Form form, string tableName)
        {
            foreach (DBDataSource source in form.DataSources.DBDataSources)
            {
                if (string.Equals(source.TableName, "@" + tableName, StringComparison.OrdinalIgnoreCase))
                {
                    return source;
                }
            }
            return null;
        }

        private static void ReadChild(Form form, ChildBeans child)
        {
            DBDataSource source = Source(form, child.TableName);
            if (source == null)
            {
                return;
            }
            child.Clear();
            for (int record = 0; record < source.Size; record++)
            {
                ChildBeans row = child.AppendRow(record);
                ReadRecord(source, record, row.FieldDictionary);
            }
            child.ResetCurrentLine();
        }

        private static void WriteChild(Form form, ChildBeans child)
        {
            DBDataSource source = Source(form, child.TableName);
            if (source == null)
            {
                return;
            }
            source.Clear();
            int record = 0;
            foreach (ChildBeans row in child.Rows)
            {
                source.InsertRecord(record);
                WriteRecord(source, record, row.FieldDictionary, child.KeepsNewRecordNumbers && row.IsRowFilled());
                record++;
            }
            ShowInMatrices(form, source);
            child.ShowNames(form);
        }

        private static void ReadRecord(DBDataSource source, int record, FieldDictionary fields)
        {
            var columns = Columns(source);
            foreach (FieldInformation field in fields.GetFieldInformations.Where(p => columns.Contains(p.DatabasePropertyName)))
            {
                string text = source.GetValue(field.DatabasePropertyName, record);
                int hhmm;
                // A time field's text is hours and minutes in one number (800 for 8:00).
                field.Value = field.IsTime && int.TryParse(text, out hhmm) ? FieldValueConverter.ToFieldType(hhmm, field.FieldType) : FromText(text, field.FieldType);
            }
        }

        /// <summary>
        /// Writes the fields into the record. A filled line of a table that keeps the client's numbers
        /// (ChildBeans.KeepsNewRecordNumbers) keeps, in a number field it has no value for, the number the client gives
        /// a new record (0), as a line read back from the database holds it.
        /// </summary>
        private static void WriteRecord(DBDataSource source, int record, FieldDictionary fields, bool filledLine = false)
        {
            var columns = Columns(source);
            foreach (FieldInformation field in fields.GetFieldInformations.Where(p => columns.Contains(p.DatabasePropertyName)))
            {
                object value = field.Value;
                double number;
                if (value == null && filledLine && double.TryParse(source.GetValue(field.DatabasePropertyName, record), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    continue;
                }
                source.SetValue(field.DatabasePropertyName, record, field.IsTime && value is DateTime ? (((DateTime)value).Hour * 100 + ((DateTime)value).Minute).ToString(CultureInfo.InvariantCulture) : ToText(value));
            }
        }

        private static System.Collections.Generic.HashSet<string> Columns(DBDataSource source)
        {
            var columns = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < source.Fields.Count; i++)
            {
                columns.Add(source.Fields.Item(i).Name);
            }
            return columns;
        }

        /// <summary>A data source value (dates as yyyyMMdd, numbers in invariant form) as the field's type.</summary>
        private static object FromText(string text, Type fieldType)
        {
            Type target = Nullable.GetUnderlyingType(fieldType) ?? fieldType;
            if (string.IsNullOrEmpty(text))
            {
                return target == typeof(string) || target == typeof(object) ? text : null;
            }
            if (target == typeof(DateTime))
            {
                return DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            return FieldValueConverter.ToFieldType(text, fieldType);
        }

        private static string ToText(object value)
        {
            value = FieldValueConverter.ToDatabase(value);
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        public void LoadFromForm(Form form, params string[] itemsToLoad)
        {
            foreach (string name in itemsToLoad)
            {
                if (string.Equals(name, "header", StringComparison.OrdinalIgnoreCase))
                {
                    DBDataSource header = Source(form, TableName);
                    if (header != null && header.Size > 0)
                    {
                        ReadRecord(header, header.Offset, FieldDictionary);
                    }
                }
                else
                {
                    ReadChild(form, Child(childs.ContainsKey(name) ? name : MatrixTable(form, name)));
                }
            }
        }

        /// <summary>The table (without its "@") that the columns of the form's matrix are bound to.</summary>
        private static string MatrixTable(Form form, string matrixUid)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            for (int i = 0; i < matrix.Columns.Count; i++)
            {
                DataBind bind = matrix.Columns.Item(i).DataBind;
                if (bind.DataBound && !string.IsNullOrEmpty(bind.TableName))
                {
                    return bind.TableName.TrimStart('@');
                }
            }
            throw new ArgumentException(string.Format("The matrix {0} shows no table.", matrixUid), "matrixUid");
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Shows a child table written to the form: each matrix with a column bound to its
        /// data source reads its rows from it again, keeping its selected row (the order screen reads the
        /// operation row pressed after its lines are written to the form).</summary>
        private static void ShowInMatrices(Form form, DBDataSource source)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                {
                    continue;
                }
                var matrix = (Matrix)item.Specific;
                for (int c = 0; c < matrix.Columns.Count; c++)
                {
                    if (string.Equals(matrix.Columns.Item(c).DataBind.TableName, source.TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        int selected = matrix.GetNextSelectedRow();
                        matrix.LoadFromDataSource();
                        if (selected > 0 && selected <= matrix.RowCount)
                        {
                            matrix.SelectRow(selected, true, false);
                        }
                        break;
                    }
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Names each child table also by the UID of the form's matrix that shows it, the name the
        /// matrix context menu's add and delete row entries look the child up by.</summary>
        private void NameChildsByMatrix(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX || childs.ContainsKey(item.UniqueID)) continue;
                try
                {
                    if (childs.TryGetValue(MatrixTable(form, item.UniqueID), out ChildBeans child)) childs[item.UniqueID] = child;
                }
                catch (ArgumentException)
                {
                }
            }
        }
    }
}
