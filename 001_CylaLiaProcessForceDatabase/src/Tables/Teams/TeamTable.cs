/*
 * Defines the header table of the team object: team code and name, a chargehand ID, a date, a
 * shift code and remarks. CreateUDOTable builds the fields, six find columns and a unique index,
 * and passes them with the inherited TableName, TableDescription and ObjectCode to a UDOTable of
 * type bott_MasterData. It is the only table here that also attaches an authorization set, so
 * access to the object can be given as full, read-only or none. SetChildTables names
 * TeamMembersTable, whose lines are keyed by the same team code plus the employee ID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Teams
{
	[TableInstall]
	public partial class TeamTable : UDOManager
	{
		#region Constructors

		public TeamTable(IUIDIConnection connection)
			: base(connection)
		{

		}

		#endregion


		#region UDOManager Members

		protected override IUDOTable CreateUDOTable()
		{
			var fields = CreateFieldsForHeaderTable();
			// The list is filled before the UDOTable is created because the AuthorizationUDO built
			// at the end takes it as its last argument.
			var authorizationInfos = new List<DocumentAuthorizationInfo>();
			// Adds one authorization entry for this object under the "DORBEFEN_TECHN" node, with
			// full, read-only and none as the options.
			authorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Teams", ("DORBEFEN_TECHN"), BoUPTOptions.bou_FullReadNone, 4, ObjectCode));


			var result = new UDOTable(fields, CreateFindColumnsCollection(), TableName, TableDescription
									  , BoUTBTableType.bott_MasterData, CreateKeysCollection());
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
			result.ArchiveTableName = (("DORBEFEN_ATEM"));
			// Wraps the entry list from above in a parent AuthorizationUDO that uses the same
			// full, read-only and none options.
			result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos);
			return result;
		}

		protected override void SetChildTables()
		{
			ChildTablesClasses.AddRange(new string[]
			{
				"TeamMembersTable",
			});

		}

		#endregion

		#region Private Methods

		private List<IUDOField> CreateFieldsForHeaderTable()
		{
			var result = new List<IUDOField>();
			IUDOField field;

			field = new UDOTableField();
			field.SetName("TeamCode");
			field.SetDescription("Team Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("TeamName");
			field.SetDescription("Team Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(100);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("TeamChargehandId");
			field.SetDescription("Chargehand ID");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(10);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("TeamDate");
			field.SetDescription("Team Date");
			field.SetType(BoFieldTypes.db_Date);
			result.Add(field);

			field = new UDOTableField();
			// ShfCode is the only header field that is not offered as a find column.
			field.SetName("ShfCode");
			field.SetDescription("Shift Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			result.Add(field);

			field = new UDOTableField();
			field.SetName("Remarks");
			field.SetDescription("Remarks");
			field.SetType(BoFieldTypes.db_Memo);
			result.Add(field);

			return result;
		}

		private List<IUDOFindColumn> CreateFindColumnsCollection()
		{
			var result = new List<IUDOFindColumn>();
			IUDOFindColumn findColumn;

			findColumn = new UDOFindColumn();
			// Code is the system key column; every other alias carries the U_ prefix of the user
			// field it refers to.
			findColumn.SetColumnAlias("Code");
			findColumn.SetColumnDescription("Code");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_TeamCode");
			findColumn.SetColumnDescription("Team Code");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_TeamName");
			findColumn.SetColumnDescription("Team Name");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_TeamChargehandId");
			findColumn.SetColumnDescription("Chargehand ID");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_TeamDate");
			findColumn.SetColumnDescription("Team Date");
			result.Add(findColumn);

			findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("U_Remarks");
			findColumn.SetColumnDescription("Remarks");
			result.Add(findColumn);

			return result;
		}



		private List<IUDOTableKey> CreateKeysCollection()
		{
			var result = new List<IUDOTableKey>();
			// The key is the team code alone, so each code can exist only once whatever its date
			// or shift. TeamDate does not widen the key the way resource and date do for the
			// planning headers.
			var uniqueKey = new UDOTableKey("Index", TableName, "TeamCode");
			uniqueKey.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
			result.Add(uniqueKey);
			return result;
		}

		#endregion
	}
}
