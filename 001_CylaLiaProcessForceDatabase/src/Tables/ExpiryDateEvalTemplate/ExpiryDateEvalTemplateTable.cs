/*
 * Registers the expiry date evaluation template as a SAP Business One master data UDO. Its records
 * hold a template name, remarks and the template body in a memo field. CreateUDOTable combines the
 * fields, a find list over Code and U_TemplateName, an empty key list and one authorization entry.
 * Unlike the down time and draft authorization tables, which switch these off, it enables close, a
 * default form and year transfer. The table has no child tables and does nothing extra after a
 * version update.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ExpiryDateEvalTemplate
{
     [TableInstall]
     public partial class ExpiryDateEvalTemplateTable : UDOManager
     {
		public ExpiryDateEvalTemplateTable(IUIDIConnection connection) : base(connection) { }    
		
		protected override IUDOTable CreateUDOTable()
		{
			var authorization = new List<DocumentAuthorizationInfo>();
			// The named arguments show that this entry uses form UID "DORBEFEN_SETUP" and
			// permission index 3, and that it covers only this object's code.
			authorization.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, FORM_UID: "DORBEFEN_SETUP", BOUPT: BoUPTOptions.bou_FullReadNone, PermissionIndex: 3, ObjectCodes: new[] { OBJECT_CODE }));
			var layouts = new List<DocumentLayoutInfo>();
			var fields = CreateFieldsForHeaderTable();			
			var findColumns = CreateFindColumnsList();
            // The key list from CreateKeys is empty, so no table key forces template names to be
            // unique.
            IUDOTable udot= new UDOTable(fields,findColumns,HEADER_TABLE_NAME,HEADER_TABLE_DESCRIPTION,BoUTBTableType.bott_MasterData,this.CreateKeys());
			udot.RegisteredUDOName = HEADER_TABLE_NAME;
			udot.RegisteredUDOCode = OBJECT_CODE;
			udot.CanArchive = BoYesNoEnum.tYES;
			udot.CanCancel = BoYesNoEnum.tNO;
			udot.CanClose=BoYesNoEnum.tYES;
			udot.CanCreateDefaultForm=BoYesNoEnum.tYES;
			udot.CanDelete=BoYesNoEnum.tYES;
			udot.CanFind=BoYesNoEnum.tYES;
			udot.CanLog=BoYesNoEnum.tYES;
			udot.CanYearTransfer=BoYesNoEnum.tYES;
			udot.ArchiveTableName=ARCHIVE_TABLE_NAME;
			udot.Authorizations=new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorization);
			return udot;
		}

		
		private List<IUDOFindColumn> CreateFindColumnsList()
		{
			var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn;
            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            findColumns.Add(findColumn);
            findColumn = new UDOFindColumn();
            // Template names are searched through their U_ prefixed alias, which matches the
            // TemplateName field defined below.
            findColumn.SetColumnAlias("U_TemplateName");
            findColumn.SetColumnDescription("Template Name");
            findColumns.Add(findColumn);			
			return findColumns;
		}

		
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
            IUDOField field;

            field = new UDOTableField();
            field.SetName("TemplateName");
            field.SetDescription("Template Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Template");
            field.SetDescription("Tempate");
            field.SetType(BoFieldTypes.db_Memo);
            field.SetEditSize(1);
            fields.Add(field);

            return fields;
        }

		
		/// <summary>
		/// The body is empty, so nothing runs for this table after a version update.
		/// </summary>
		public override void AfterUpdateTable(double current_version, double Final_Version, object Obj)
		{
		}

	
		protected override void SetChildTables()
		{
			// Adding an empty array leaves ChildTablesClasses unchanged, so the template has no
			// lines table.
			this.ChildTablesClasses.AddRange(new string[0]);
		}

	}
}
