/*
 * Defines the line table of the team object: each line links a team code to an employee ID and
 * carries free remarks. CreateUDOTable wraps the three fields and one unique index, with the
 * inherited names and object code, in a UDOTable of type bott_MasterDataLines and sets its flags.
 * TeamTable lists this class as its child, and SetChildTables here adds none.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Teams
{
	[TableInstall]
	public partial class TeamMembersTable : UDOManager
	{
		public TeamMembersTable(IUIDIConnection connection) : base(connection)
		{
		}

		protected override IUDOTable CreateUDOTable()
		{
			var fields = CreateFieldsForTable();
			var result = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
			result.RegisteredUDOName = TableName;
			result.RegisteredUDOCode = ObjectCode;
			result.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
			// Find is off for member lines; the header TeamTable turns it on and supplies the find
			// columns.
			result.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
			result.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
			result.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
			result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
			result.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
			result.ArchiveTableName = ("DORBEFEN_ATEM1");
			return result;
		}

		protected override void SetChildTables()
		{
		}

		private List<IUDOField> CreateFieldsForTable()
		{
			var result = new List<IUDOField>();
			IUDOField field;

			field = new UDOTableField();
			// TeamCode repeats the header's team code on each line so that it can take part in the
			// unique index below.
			field.SetName("TeamCode");
			field.SetDescription("Team Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("EmpId");
			field.SetDescription("Employee ID");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(10);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("Remarks");
			field.SetDescription("Remarks");
			field.SetType(BoFieldTypes.db_Memo);
			result.Add(field);

			return result;
		}

		private List<IUDOTableKey> CreateKeysCollection()
		{
			var result = new List<IUDOTableKey>();
			// The index is unique over team code and employee ID together. Employee 7 may belong
			// to teams A and B, but a second line for employee 7 in team A is rejected.
			var uniqueKey = new UDOTableKey("Index", TableName, "TeamCode", "EmpId");
			uniqueKey.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
			result.Add(uniqueKey);
			return result;
		}
	}
}
