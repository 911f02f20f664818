/*
 * Defines a flat log table for weighing records. Each row holds an employee ID, a date and a time,
 * net and gross quantities, the scale's serial number and name, a PDC identifier, a computer name,
 * the whole message text, a source entry and line number, and two version strings. CreateUDOTable
 * passes the fields and find columns to a UDOTable of type bott_NoObjectAutoIncrement, so rows get
 * an auto-incremented code and have no header-and-lines structure. No index collection is passed
 * and no archive table name is set, and SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Weight
{
	[TableInstall]
	public partial class WeightLogTable : UDOManager
	{
		public WeightLogTable(IUIDIConnection connection) : base(connection)
		{
		}

		protected override IUDOTable CreateUDOTable()
		{
			var fields = CreateFieldsForHeaderTable();
			var findColumns = CreateFindColumnsCollection();
			// This overload gets no key collection, so no extra index is created and readings with
			// identical values are all stored as separate rows.
			var result = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);
			result.RegisteredUDOName = TableName;
			result.RegisteredUDOCode = ObjectCode;
			result.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
			result.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
			result.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
			return result;
		}

		protected override void SetChildTables()
		{
		}

		private List<IUDOField> CreateFieldsForHeaderTable()
		{
			var result = new List<IUDOField>();
			IUDOField field;

			field = new UDOTableField();
			field.SetName("EmpID");
			field.SetDescription("EmpID");
			field.SetType(BoFieldTypes.db_Numeric);
			// The numeric IDs here take an edit size of 11, where the team and planning tables use
			// 10.
			field.SetEditSize(11);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("Date");
			field.SetDescription("Date");
			field.SetType(BoFieldTypes.db_Date);
			result.Add(field);

			// Date and time are kept in separate columns, and Time uses the st_Time subtype on a
			// date-typed field, so both are needed to place a reading in time.
			field = new UDOTableField();
			field.SetName("Time");
			field.SetDescription("Time");
			field.SetType(BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_Time);
			result.Add(field);

			// Both quantities use db_Float with the st_Quantity subtype rather than a plain float.
			field = new UDOTableField();
			field.SetName("Nett");
			field.SetDescription("Net Quantity");
			field.SetType(BoFieldTypes.db_Float);
			field.SetSubType(BoFldSubTypes.st_Quantity);
			field.SetEditSize(11);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("Gross");
			field.SetDescription("Gross Quantity");
			field.SetType(BoFieldTypes.db_Float);
			field.SetSubType(BoFldSubTypes.st_Quantity);
			field.SetEditSize(11);
			result.Add(field);

			field = new UDOTableField();
			// The scale, PDC and computer fields are all free text of up to 200 characters, with
			// no link to other tables.
			field.SetName("WeightScaleSerialNumber");
			field.SetDescription("Weight Scale Serial Number");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(200);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("WeightScaleName");
			field.SetDescription("WeightScale Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(200);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("PDC_ID");
			field.SetDescription("PDC Identifier");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(200);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("ComputerName");
			field.SetDescription("Computer Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(200);
			result.Add(field);

			// The memo keeps the full message text next to the single values above, with no edit
			// size set.
			field = new UDOTableField();
			field.SetName("WholeMessage");
			field.SetDescription("Whole Message");
			field.SetType(BoFieldTypes.db_Memo);
			result.Add(field);

			field = new UDOTableField();
			// SourceEntry and SourceLineNum together identify a document line. They are plain
			// numeric fields, not indexed, because no key is defined for this table.
			field.SetName("SourceEntry");
			field.SetDescription("Weight Doc Entry");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("SourceLineNum");
			field.SetDescription("Weight Line Num");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			result.Add(field);

			field = new UDOTableField();
			// Each version string is limited to 15 characters.
			field.SetName("PFVersion");
			field.SetDescription("Pf Version");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(15);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("PFDBVersion");
			field.SetDescription("PF DB Version");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(15);
			result.Add(field);

			
			return result;
		}

		private List<IUDOFindColumn> CreateFindColumnsCollection()
		{
			// The list is empty, so the UDOTable receives no find columns even though CanFind is
			// set to tYES above.
			return new List<IUDOFindColumn>();
		}
	}
}
