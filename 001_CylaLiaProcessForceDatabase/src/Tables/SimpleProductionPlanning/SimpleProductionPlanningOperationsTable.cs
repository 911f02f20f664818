/*
 * Defines the line table of the simple production planning object. Each line ties a plan code to a
 * manufacturing order's DocEntry and an operation code, and carries a start time and free remarks.
 * CreateUDOTable collects the five field definitions and one index from the two private builders.
 * It wraps them, with the inherited TableName, TableDescription and ObjectCode, in a UDOTable of
 * type bott_MasterDataLines and then sets the capability flags. SetChildTables adds nothing, and
 * SimpleProductionPlanningTable names this class in its own child list.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using BoFieldTypes = SAPbobsCOM.BoFieldTypes;
using BoFldSubTypes = SAPbobsCOM.BoFldSubTypes;
using BoUTBTableType = SAPbobsCOM.BoUTBTableType;
using BoYesNoEnum = SAPbobsCOM.BoYesNoEnum;

namespace CylaLia.ProcessForce.Database.Tables.SimpleProductionPlanning
{
	public class SimpleProductionPlanningOperationsTable : UDOManager
	{
		#region Constructors

		public SimpleProductionPlanningOperationsTable(IUIDIConnection connection)
			: base(connection)
		{

		}

		#endregion


		#region UDOManager Members

		protected override IUDOTable CreateUDOTable()
		{
			var fields = CreateFieldsForTable();
			// The lines type makes this table hold rows that belong to a header record, whereas
			// the header table uses bott_MasterData.
			var result = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
			result.RegisteredUDOName = TableName;
			result.RegisteredUDOCode = ObjectCode;
			result.CanLog = BoYesNoEnum.tYES;
			// Find is switched off for the lines; the header sets CanFind to tYES and defines its
			// own find columns.
			result.CanFind = BoYesNoEnum.tNO;
			result.CanArchive = BoYesNoEnum.tYES;
			result.CanCancel = BoYesNoEnum.tNO;
			result.CanDelete = BoYesNoEnum.tYES;
			result.CanClose = BoYesNoEnum.tYES;
			result.CanCreateDefaultForm = BoYesNoEnum.tNO;
			result.CanYearTransfer = BoYesNoEnum.tNO;
			// The lines table gets its own archive table name, distinct from the one the header
			// sets.
			result.ArchiveTableName = ("DORBEFEN_ASPP1");
			return result;
		}

		protected override void SetChildTables()
		{
		}

		#endregion

		#region Private Methods

		private List<IUDOField> CreateFieldsForTable()
		{
			var result = new List<IUDOField>();
			IUDOField field;

			field = new UDOTableField();
			// SppCode repeats the header's plan code on each line; it is also part of the key.
			field.SetName("SppCode");
			field.SetDescription("Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("MorDocEntry");
			field.SetDescription("Manufacturing Order DocEntry");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(10);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("OprCode");
			field.SetDescription("Operation Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("StartTime");
			field.SetDescription("Start Time");
			// SAP Business One stores a time in a date-typed field, and the st_Time subtype makes
			// the field hold only a time of day.
			field.SetType(BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_Time);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("Remarks");
			field.SetDescription("Remarks");
			// No edit size is set for the memo field, unlike the alpha and numeric fields above.
			field.SetType(BoFieldTypes.db_Memo);
			result.Add(field);

			return result;
		}

		private List<IUDOTableKey> CreateKeysCollection()
		{
			var result = new List<IUDOTableKey>();
			// Not unique: plans may share a plan code (the header's key also takes resource and
			// date), so the same operation of an order may be listed by several plans.
			var uniqueKey = new UDOTableKey("Index", TableName, "SppCode", "MorDocEntry", "OprCode");
			uniqueKey.Unique = SAPbobsCOM.BoYesNoEnum.tNO;
			result.Add(uniqueKey);
			return result;
		}

		#endregion
	}
}
