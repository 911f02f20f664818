using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// Base of the API's UDO objects: the header row as a field dictionary, the child tables as
    /// ChildBeans, read and written through the UDO's general service. Properties of derived
    /// classes named like their columns (U_xxx, Code, DocEntry ...) read and write the dictionary
    /// through Get/Set.
    /// </summary>
    public abstract partial class UDOBean : IUDOBean
    {
        private FieldDictionary fieldDictionary;
        private UDFItems udfItems;
        private readonly Dictionary<string, ChildBeans> childs = new Dictionary<string, ChildBeans>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ChildBeans> childOrder = new List<ChildBeans>();

        protected UDOBean(string token)
        {
            Token = token ?? string.Empty;
        }

        public string Token { get; private set; }

        /// <summary>The code under which the UDO is registered.</summary>
        public abstract string UDOCode { get; }

        /// <summary>The header table, without the leading @.</summary>
        public abstract string TableName { get; }

        /// <summary>The key of the UDO: Code for master data, DocEntry for documents.</summary>
        public virtual string KeyName
        {
            get { return "Code"; }
        }

        public string ErrorDescription { get; protected set; }

        public FieldDictionary FieldDictionary
        {
            get
            {
                if (fieldDictionary == null)
                {
                    fieldDictionary = BeanFields.Create(BeanFields.Definitions(GetType(), TableName, Token), FieldChanged);
                    fieldDictionary.Ensure(KeyName, KeyName, KeyName == "DocEntry" ? typeof(int) : typeof(string));
                }
                return fieldDictionary;
            }
        }

        public UDFItems UDFItems
        {
            get
            {
                if (udfItems == null)
                {
                    udfItems = new UDFItems(() => FieldDictionary, new HashSet<string>(BeanFields.Declared(GetType()).Select(p => p.Name)));
                    BeanFields.MarkTimeUserFields(FieldDictionary, TableName, Token);
                }
                return udfItems;
            }
        }

        /// <summary>The child tables by name (their table name, or the names given at registration).</summary>
        public IDictionary<string, ChildBeans> Childs
        {
            get { return childs; }
        }

        protected T RegisterChild<T>(T child, params string[] names) where T : ChildBeans
        {
            childs[child.TableName] = child;
            foreach (string name in names)
            {
                childs[name] = child;
            }
            childOrder.Add(child);
            return child;
        }

        protected T Get<T>([CallerMemberName] string field = null)
        {
            object value = FieldDictionary[field].Value;
            return value == null ? default(T) : (T)value;
        }

        protected void Set(object value, [CallerMemberName] string field = null)
        {
            FieldDictionary[field].Value = value;
        }

        /// <summary>Called whenever a field of the header or of a child row is set.</summary>
        protected virtual void FieldChanged()
        {
        }

        internal void NotifyFieldChanged()
        {
            FieldChanged();
        }

        /// <summary>
        /// Fills the fields the object works out from its others, before its screen saves it or the API adds it (an update through
        /// the API keeps what its caller wrote, e.g. the scheduling board's times); none by default.
        /// </summary>
        protected virtual void BeforeSave()
        {
        }

        private object KeyValue
        {
            get { return FieldDictionary[KeyName].Value; }
        }

        public int GetByKey(string key)
        {
            if (KeyName == "DocEntry")
            {
                int docEntry;
                if (!int.TryParse(key, out docEntry))
                {
                    ErrorDescription = string.Format("{0} is no document entry.", key);
                    return -1;
                }
                return Load(docEntry);
            }
            return Load(key);
        }

        public int GetByKey(int docEntry)
        {
            return KeyName == "DocEntry" ? Load(docEntry) : Load(docEntry.ToString());
        }

        private int Load(object key)
        {
            return Run(() =>
            {
                var service = new UDOService(Token, UDOCode);
                Read(service.GetByParams(service.NewParams(KeyName, key)));
            });
        }

        public virtual int Add()
        {
            return Run(() =>
            {
                var service = new UDOService(Token, UDOCode);
                // A master data object added without a Code gets the table's next free Code, as on
                // its screen (LoadToFormBeforeAdd): the add-on's own callers set none.
                if (KeyName == "Code" && string.IsNullOrEmpty(FieldDictionary["Code"].Value as string))
                {
                    FieldDictionary["Code"].Value = new CylaLia.Core.DI.Tools.CodeGenerator(TableName).GenerateCode(Token);
                }
                BeforeSave();
                GeneralData data = service.NewData();
                Write(FieldDictionary, data, true);
                foreach (ChildBeans child in childOrder)
                {
                    GeneralDataCollection rows = data.Child(child.TableName);
                    child.NumberLines();
                    foreach (ChildBeans row in child.Rows.Where(p => p.IsRowFilled()))
                    {
                        Write(row.FieldDictionary, rows.Add(), false);
                    }
                }
                GeneralDataParams added = service.Add(data);
                Read(service.GetByParams(service.NewParams(KeyName, (object)added.GetProperty(KeyName))));
            });
        }

        public virtual int Update()
        {
            return Run(() =>
            {
                var service = new UDOService(Token, UDOCode);
                GeneralData data = service.GetByParams(service.NewParams(KeyName, KeyValue));
                Write(FieldDictionary, data, false);
                foreach (ChildBeans child in childOrder)
                {
                    GeneralDataCollection rows = data.Child(child.TableName);
                    List<int> deleted = child.DeletedOriginalPositions.OrderByDescending(p => p).ToList();
                    child.NumberLines();
                    foreach (int position in deleted)
                    {
                        rows.Remove(position);
                    }
                    foreach (ChildBeans row in child.Rows)
                    {
                        if (row.OriginalPosition >= 0)
                        {
                            int position = row.OriginalPosition - deleted.Count(p => p < row.OriginalPosition);
                            Write(row.FieldDictionary, rows.Item(position), false);
                        }
                        else if (row.IsRowFilled())
                        {
                            Write(row.FieldDictionary, rows.Add(), false);
                        }
                    }
                }
                service.Update(data);
                Read(service.GetByParams(service.NewParams(KeyName, KeyValue)));
            });
        }

        public virtual int Delete()
        {
            return Run(() =>
            {
                var service = new UDOService(Token, UDOCode);
                service.Delete(service.NewParams(KeyName, KeyValue));
                Clean();
            });
        }

        /// <summary>The DocEntry the object's next add gets (one more than the highest of its table).</summary>
        protected int NextDocEntry()
        {
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery("SELECT COALESCE(MAX(\"DocEntry\"), 0) + 1 FROM \"@" + TableName + "\"");
                return Convert.ToInt32(rs.Fields.Item(0).Value);
            }
        }

        /// <summary>An object can be deleted once it has been read from or saved to the database.</summary>
        public virtual bool CanDelete()
        {
            object key = KeyValue;
            return key != null && key.ToString().Length > 0;
        }

        public void Clean()
        {
            FieldDictionary.ClearValues();
            foreach (ChildBeans child in childOrder)
            {
                child.Clear();
            }
            ErrorDescription = null;
        }

        private int Run(Action action)
        {
            try
            {
                ErrorDescription = null;
                action();
                return 0;
            }
            catch (Exception exception)
            {
                ErrorDescription = exception.Message;
                return -1;
            }
        }

        private void Read(GeneralData data)
        {
            ReadFields(FieldDictionary, data);
            foreach (ChildBeans child in childOrder)
            {
                child.Clear();
                GeneralDataCollection rows = data.Child(child.TableName);
                for (int i = 0; i < rows.Count; i++)
                {
                    ChildBeans row = child.AppendRow(i);
                    ReadFields(row.FieldDictionary, rows.Item(i));
                }
                child.ResetCurrentLine();
            }
        }

        internal static void ReadFields(FieldDictionary fields, GeneralData data)
        {
            foreach (FieldInformation field in fields.GetFieldInformations)
            {
                object raw;
                try
                {
                    raw = data.GetProperty(field.DatabasePropertyName);
                }
                catch (Exception)
                {
                    // A field the object does not carry (e.g. LineId of a header) stays empty.
                    raw = null;
                }
                field.Load(raw);
            }
        }

        private static void Write(FieldDictionary fields, GeneralData data, bool adding)
        {
            foreach (FieldInformation field in fields.Changed)
            {
                // The object's own numbering (DocEntry, DocNum, LineId) is given by the service; a
                // display field is in no table.
                if (field.DatabasePropertyName == "DocEntry" || field.DatabasePropertyName == "LineId" || (adding && field.DatabasePropertyName == "DocNum") || field.IsDisplay)
                {
                    continue;
                }
                data.SetProperty(field.DatabasePropertyName, FieldValueConverter.ToDatabase(field.Value));
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Whether the bean keeps its fields in field dictionaries (set by field name) rather than in
        /// properties of its own: every bean here does.
        /// </summary>
        public bool NewMechanism
        {
            get { return true; }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Writes to the form only the parts named: "header" (the header record) and child tables
        /// by their names or by the matrices that show them (as LoadFromForm reads them); the other data
        /// sources of the form stay as they are.</summary>
        public void LoadToForm(Form form, params string[] parts)
        {
            foreach (string part in parts)
            {
                if (string.Equals(part, "header", StringComparison.OrdinalIgnoreCase))
                {
                    DBDataSource header = Source(form, TableName);
                    if (header == null)
                    {
                        continue;
                    }
                    if (header.Size == 0)
                    {
                        header.InsertRecord(0);
                    }
                    WriteRecord(header, header.Offset, FieldDictionary);
                }
                else
                {
                    WriteChild(form, Child(childs.ContainsKey(part) ? part : MatrixTable(form, part)));
                }
            }
        }
    }

    /// <summary>A formula of a line could not be worked out: names the matrix (FieldName) and the 0-based
    /// line (Row) so that the screen can put the cursor on it.</summary>
    public class UDOFormulaException : UDOException
    {
        public UDOFormulaException(string message, string fieldName, int row) : base(message)
        {
            FieldName = fieldName;
            Row = row;
        }

        public string FieldName { get; private set; }

        public int Row { get; private set; }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Fills each user data source of the form that is named after one of the object's header
        /// fields (as U_BtchTmpl) with that field's value.
        /// </summary>
        public void FillAllUserDataSource(Form form)
        {
            foreach (UserDataSource source in form.DataSources.UserDataSources)
            {
                if (FieldDictionary.ContainsKey(source.UID))
                {
                    source.ValueEx = ToText(FieldDictionary[source.UID].Value);
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>The child table whose line was made current last (SetCurrentLine); null before any.</summary>
        public ChildBeans CurrentChild { get; internal set; }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>Master data (keyed by Code) or a document (keyed by DocEntry).</summary>
    public enum UDOTypes
    {
        MasterData,
        Document
    }

    public abstract partial class UDOBean
    {
        /// <summary>Document when the object is keyed by DocEntry, else master data.</summary>
        public UDOTypes DocumentType
        {
            get { return KeyName == "DocEntry" ? UDOTypes.Document : UDOTypes.MasterData; }
        }

        /// <summary>
        /// The record as one instance of its change log holds it (the change log screen's history view):
        /// the header as the UDO's log table stored it at that change, the lines as they stand (the log
        /// keeps the header only).
        /// </summary>
        public int GetByKey(string key, int instance)
        {
            int result = GetByKey(key);
            if (result != 0)
            {
                return result;
            }
            string logTable = QueryManager.ExecuteSimpleQuery<string>(Token, "OUDO", "LogTable", "Code", UDOCode);
            var fields = FieldDictionary.GetFieldInformations.Where(f => !f.IsDisplay).ToList();
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + logTable;
            qm.SetSimpleResultFields(fields.Select(f => f.DatabasePropertyName).ToArray());
            qm.SetSimpleWhereFields(KeyName, "LogInst");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, KeyName == "DocEntry" ? (object)int.Parse(key) : key, instance))
            {
                if (rs.RecordCount == 0)
                {
                    ErrorDescription = string.Format("{0} {1} has no log instance {2}.", UDOCode, key, instance);
                    return -1;
                }
                foreach (FieldInformation field in fields)
                {
                    field.Load(rs.Fields.Item(field.DatabasePropertyName).Value);
                }
            }
            return 0;
        }

        /// <summary>Ties the object to the form it is shown on (its matrices name its child tables) without reading the form's values.</summary>
        public void InjectUIMode(Form form)
        {
            NameChildsByMatrix(form);
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// The form refresh after a document was saved and read back (the pick receipt screen runs it
        /// for a closed receipt): the object is shown on the form again, as after a load.
        /// </summary>
        public void AfterLoadToFormAltefDataLoad(Form form)
        {
            LoadToFormAfterLoad(form);
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// Makes the object read from the database a new one holding the same data, as a duplicated
        /// screen does (LoadToFormWithDuplicate): its key and numbering are cleared and every value of
        /// it and of its lines is to be written, so Add saves a copy.
        /// </summary>
        public void Clone()
        {
            foreach (ChildBeans child in childOrder)
            {
                foreach (ChildBeans row in child.Rows)
                {
                    MarkAllChanged(row.FieldDictionary);
                }
            }
            MarkAllChanged(FieldDictionary);
            foreach (string numbering in new[] { KeyName, "DocEntry", "DocNum" })
            {
                if (FieldDictionary.ContainsKey(numbering))
                {
                    FieldDictionary[numbering].Load(null);
                }
            }
        }

        private static void MarkAllChanged(FieldDictionary fields)
        {
            foreach (FieldInformation field in fields.GetFieldInformations)
            {
                field.IsChanged = true;
            }
        }
    }
}
