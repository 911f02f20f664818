/*
 * Defines the header table of the simple production planning object: a plan code, a name, a
 * resource code and a date. CreateUDOTable builds the four fields, four find columns and one
 * unique index. It passes them, with the inherited TableName, TableDescription and ObjectCode, to
 * a UDOTable of type bott_MasterData, then sets the capability flags and the archive table name.
 * SetChildTables registers the lines table by its class name, so the two classes together describe
 * one header-and-lines object.
 */
using System;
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
	
	public class SimpleProductionPlanningTable : UDOManager
	{
		#region Constructors

		public SimpleProductionPlanningTable(IUIDIConnection connection)
			: base(connection)
		{

		}

		#endregion


		#region UDOManager Members

		protected override IUDOTable CreateUDOTable()
		{
			var fields = CreateFieldsForHeaderTable();

			// Unlike the lines table, this constructor overload also takes the find columns, which
			// work together with CanFind set to tYES below.
			var result = new UDOTable(fields, CreateFindColumnsCollection(), TableName, TableDescription
									  , BoUTBTableType.bott_MasterData, CreateKeysCollection());
			result.RegisteredUDOName = TableName;
			result.RegisteredUDOCode = ObjectCode;
			result.CanLog = BoYesNoEnum.tYES;
			result.CanFind = BoYesNoEnum.tYES;
			result.CanArchive = BoYesNoEnum.tYES;
			result.CanCancel = BoYesNoEnum.tNO;
			result.CanDelete = BoYesNoEnum.tYES;
			result.CanClose = BoYesNoEnum.tYES;
			result.CanCreateDefaultForm = BoYesNoEnum.tNO;
			result.CanYearTransfer = BoYesNoEnum.tNO;
			result.ArchiveTableName = ("DORBEFEN_ASPP");
			return result;
		}

		protected override void SetChildTables()
		{
			// The entry is a plain string that matches the lines class name, so it does not follow
			// a rename of that class.
			ChildTablesClasses.AddRange(new string[]
			{
				"SimpleProductionPlanningOperationsTable",
			});
			
		}

		#endregion

		#region Private Methods

		private List<IUDOField> CreateFieldsForHeaderTable()
		{
			var result = new List<IUDOField>();
			IUDOField field;

			field = new UDOTableField();
			field.SetName("SppCode");
			field.SetDescription("Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("SppName");
			field.SetDescription("Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(100);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("SppRscCode");
			field.SetDescription("Resource Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("SppDate");
			field.SetDescription("Date");
			field.SetType(BoFieldTypes.db_Date);
			result.Add(field);

			return result;
		}


		private List<IUDOFindColumn> CreateFindColumnsCollection()
		{
			var result = new List<IUDOFindColumn>();
			IUDOFindColumn findColumn;

			findColumn = new UDOFindColumn();
			// Code is the record's system key column. The U_ aliases below refer to the user
			// fields defined above, which are declared without that prefix.
			findColumn.SetColumnAlias("Code");
			findColumn.SetColumnDescription("Code");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_SppCode");
			findColumn.SetColumnDescription("Code");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_SppName");
			findColumn.SetColumnDescription("Name");
			result.Add(findColumn);

			// The resource code is part of the key but is not offered as a find column; only code,
			// name and date are.
			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_SppDate");
			findColumn.SetColumnDescription("Date");
			result.Add(findColumn);

			return result;
		}



		private List<IUDOTableKey> CreateKeysCollection()
		{
			var result = new List<IUDOTableKey>();
			// The index is unique over the three columns together. Plan P1 may exist for resource
			// R1 on two dates, or for resources R1 and R2 on one date, but a second header for P1,
			// R1 and the same date is rejected.
			var uniqueKey = new UDOTableKey("Index", TableName, "SppCode", "SppRscCode", "SppDate");
			uniqueKey.Unique = BoYesNoEnum.tYES;
			result.Add(uniqueKey);
			return result;
		}


	#endregion
	}
}
