using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SAPbobsCOM;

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
