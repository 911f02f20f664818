/*
 * Registers the draft document authorization record as a SAP Business One master data UDO. Each
 * record stores a draft's DocEntry and type plus an authorized flag. CreateUDOTable takes the
 * fields from CreateFieldsForHeaderTable and the find columns from CreateFindColumnsCollection. It
 * allows find, logging, archiving and deletion, and turns off cancel, close, default form and year
 * transfer. SetChildTables adds the item code lines table as the only child.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.DraftDocumentAuthorization
{
     [TableInstall]
     public partial class DraftDocumentAuthorizationTable : UDOManager
     {
		public DraftDocumentAuthorizationTable(IUIDIConnection connection) : base(connection) { }    
		
		protected override IUDOTable CreateUDOTable()
		{

            var fields = this.CreateFieldsForHeaderTable();
			// This constructor overload takes no key list. The master data type gives each record
			// a Code, which the first find column uses.
			IUDOTable udot= new UDOTable(fields,this.CreateFindColumnsCollection(),TableName,TableDescription,BoUTBTableType.bott_MasterData);
            udot.RegisteredUDOName = TableName;
            udot.RegisteredUDOCode = ObjectCode;
            udot.CanLog = BoYesNoEnum.tYES;
            udot.CanFind = BoYesNoEnum.tYES;
            udot.CanArchive = BoYesNoEnum.tYES;
            udot.CanCancel = BoYesNoEnum.tNO;
            udot.CanDelete = BoYesNoEnum.tYES;
            udot.CanClose = BoYesNoEnum.tNO;
            udot.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udot.CanYearTransfer = BoYesNoEnum.tNO;
            udot.ArchiveTableName = "DORBEFEN_ADDA";
            return udot;
		}

   
		protected override void SetChildTables()
		{
			this.ChildTablesClasses.AddRange(new[] { "DraftDocumentAuthorizationItemCodesTable" });
		}

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
			IUDOField field;
            field = new UDOTableField();
            // DocEntry and DocType are numeric user fields of size 10 that refer to a draft
            // document. Nothing here checks that such a draft exists.
            field.SetName("DocEntry");
            field.SetDescription("Draft Document DocEntry");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
			fields.Add(field);
            field = new UDOTableField();
            field.SetName("DocType");
            field.SetDescription("Draft Document Type");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
			fields.Add(field);
            field = new UDOTableField();
            // IsAuthorized is a single character, and the code sets no default or list of allowed
            // letters for it.
            field.SetName("IsAuthorized");
            field.SetDescription("Is Authorized");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
			fields.Add(field);

            return fields;
        }
		
		
		private List<IUDOFindColumn> CreateFindColumnsCollection()
		{
			var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn;
            findColumn = new UDOFindColumn();
            // Code is the master data key column and keeps its plain name, while the user fields
            // below are found under their U_ prefixed names.
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code"); 
            findColumns.Add(findColumn);			
            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_DocEntry");
            findColumn.SetColumnDescription("Draft Document DocEntry");			
            findColumns.Add(findColumn);
            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_DocType");
            findColumn.SetColumnDescription("Draft Document Type");	
            findColumns.Add(findColumn);
            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_IsAuthorized");
            findColumn.SetColumnDescription("Is Authorized"); 	
            findColumns.Add(findColumn);
			return findColumns;
		}
		
	}
}
