/*
 * Defines a document-lines user table that pairs a complaint number with a batch code. The table
 * is registered as its own UDO with change logging turned on. CreateUDOTable builds the definition
 * from the two fields returned by GetChildFields and the one index returned by GetIndexes.
 * SetChildTables adds nothing, so the table has no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    [TableInstall]
    public partial class ComplaintBatchesTable : UDOManager
    {
        public ComplaintBatchesTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            var table = new UDOTable(this.GetChildFields(),
                                    this.TableName,
                                    "Complaint: Batches",
                                    BoUTBTableType.bott_DocumentLines,
                                    this.GetIndexes())
            {
                RegisteredUDOCode = this.UdoCode,
                RegisteredUDOName = this.TableName,
                ArchiveTableName = this.ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };

            return table;
        }

        protected override void SetChildTables()
        {
            // none
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>(); 

            IUDOField column = new UDOTableField();
            column.SetName("ComplaintNo");
            column.SetDescription("Complaint Number");
            // A numeric field with edit size 11 holds a whole number, so complaint numbers are
            // stored as integers rather than text.
            column.SetType(BoFieldTypes.db_Numeric);
            column.SetEditSize(11);
            result.Add(column);

            column = new UDOTableField();
            column.SetName("Batch");
            column.SetDescription("Batch");
            column.SetType(BoFieldTypes.db_Alpha);
            column.SetEditSize(36);
            result.Add(column);
            return result;
        }
        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();
            // The unique key covers both columns together. One complaint can list many batches and
            // one batch can appear under many complaints, but the same complaint and batch pair
            // cannot be stored twice.
            var index = new UDOTableKey("Index", TableName, new string[] { "ComplaintNo","Batch" }) { Unique = BoYesNoEnum.tYES };
            result.Add(index);
            return result;
        }
    }
}
