/*
 * Defines the counter table as a UDO of type no-object-auto-increment, with fifteen user fields,
 * no find columns and no child tables. CreateUDOTable takes the fields from GetFields and the
 * empty list from GetFindColumns, passes no key list, and then sets the object's capabilities. The
 * fields hold a scheme code, business partner, transaction, item and revision as text. They also
 * hold creation and update dates and times, whole-number value and penalty counters,
 * last-transaction details and a single-character status.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Counter
{
    [TableInstall]
    internal partial class CounterTable : UDOManager
    {
        public CounterTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetFields();
            var columns = this.GetFindColumns();
            // The auto-increment type means records are numbered by the platform instead of
            // carrying a user-entered Code. Unlike the scheme table, this constructor call passes
            // no key collection.
            var table = new UDOTable(fields, columns, this.TableName, this.TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);
            table.RegisteredUDOCode = this.ObjectCode;
            table.RegisteredUDOName = this.TableName;
            table.ArchiveTableName = this.ArchiveTableName;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            // Close is off here, while the scheme table allows it. Cancel, the default form and
            // year transfer are off as well.
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            return table;
        }

        protected override void SetChildTables()
        {
            // No childs
        }

        private List<IUDOField> GetFields()
        {
            var result = new List<IUDOField>();

            // Counter scheme
            var field = new UDOTableField();
            // The five code fields at the top are text of up to 50 characters, except Transaction,
            // which allows 30.
            field.SetName("CounterSchemeCode");
            field.SetDescription("Counter Scheme Code");
            result.Add(field);
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50); 

            // Business partner
			field = new UDOTableField();
            field.SetName("BPCode");
			field.SetDescription("Business Partner Code");
            result.Add(field);
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);

            // Transaction type
			field = new UDOTableField();
            field.SetName("Transaction");
			field.SetDescription("Transaction");
            result.Add(field);
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(30);

            // Item
			field = new UDOTableField();
            field.SetName("ItemCode");
			field.SetDescription("Item Code");
            result.Add(field);
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);

            // Revision
			field = new UDOTableField();
            field.SetName("RevisionCode");
			field.SetDescription("Revision Code");
            result.Add(field);
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
            
            // Create date
            field = new UDOTableField();
            field.SetName("CreateDate");
            field.SetDescription("Create Date");
            // Dates and times are kept in separate columns. The date fields use the plain date
            // subtype, while the time fields are date-typed with st_Time, which stores a time of
            // day.
            field.SetType(BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_None);
            result.Add(field);

            // Create time
            field = new UDOTableField();
            field.SetName("CreateTime");
			field.SetDescription("Create Time");
            field.SetType(BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_Time);
            result.Add(field);

            // Update date
			field = new UDOTableField();
			field.SetName("UpdateDate");
			field.SetDescription("Update Date");
			field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_None);
			result.Add(field);

            // Update time
			field = new UDOTableField();
			field.SetName("UpdateTime");
			field.SetDescription("Update Time");
			field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
			result.Add(field);
            
            // Value
            field = new UDOTableField();
            field.SetName("Value");
            field.SetDescription("Value");
            // Numeric with edit size 11 stores a whole number, unlike the float quantity Value of
            // the scheme table. PenaltyCounter and LastTransactionId use the same integer format.
            field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
            result.Add(field);

            // Penalty
            field = new UDOTableField();
            field.SetName("Penalty");
            field.SetDescription("Penalty");
			// Penalty and Status below are single-character flags.
			field.SetEditSize(1);
            field.SetType(BoFieldTypes.db_Alpha);
            result.Add(field);

            // Penalty counter
            field = new UDOTableField();
            field.SetName("PenaltyCounter");
            field.SetDescription("Penalty Counter");
			field.SetEditSize(11);
            field.SetType(BoFieldTypes.db_Numeric);
            result.Add(field);

            // Last transaction
            field = new UDOTableField();
            field.SetName("LastTransaction");
            field.SetDescription("Last Transaction");
			// LastTransaction has the same 30-character size as Transaction, so it can hold any
			// value that field holds.
			field.SetEditSize(30);
            field.SetType(BoFieldTypes.db_Alpha);
            result.Add(field);

            // Last transaction id
            field = new UDOTableField();
            field.SetName("LastTransactionId");
            field.SetDescription("Last Transaction ID");
			field.SetEditSize(11);
            field.SetType(BoFieldTypes.db_Numeric);
            result.Add(field);

            // Status
            field = new UDOTableField();
            field.SetName("Status");
            field.SetDescription("Status");
			field.SetEditSize(1);
            field.SetType(BoFieldTypes.db_Alpha);
            result.Add(field);

            return result;
        }

        /// <summary>
        /// Returns an empty list, so no find columns are registered for this object.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();

            return columns;
        }
    }
}
