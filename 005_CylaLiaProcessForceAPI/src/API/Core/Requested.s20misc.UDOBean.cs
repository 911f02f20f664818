using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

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
