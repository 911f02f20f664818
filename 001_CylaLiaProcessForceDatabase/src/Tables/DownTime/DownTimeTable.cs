/*
 * Registers the down time header as a SAP Business One document UDO, with its user fields, a
 * DocNum find column, one authorization entry and the reasons lines table as its child.
 * CreateUDOTable gathers the pieces from CreateFieldsForHeaderTable, CreateFindColumnsList and
 * CreateKeys, then sets the object flags. SetChildTables names DownTimeReasonsTable, which ties
 * its lines to this header. Documents can be found, logged and numbered by series, but they cannot
 * be archived, cancelled, closed, deleted or year-transferred, and no default form is generated.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.DownTime
{
     [TableInstall]
     public partial class DownTimeTable : UDOManager
     {
		public DownTimeTable(IUIDIConnection connection) : base(connection) { }    
		
		protected override IUDOTable CreateUDOTable()
		{
			var layouts = new List<DocumentLayoutInfo>();
			var authorizations = new List<DocumentAuthorizationInfo>();
			// One authorization entry covers this object code under the form UID "DORBEFEN_MORSS".
			// It is later grouped under the "CT_ProcessForce" authorization, which uses the same
			// full/read/none option.
			authorizations.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, "DORBEFEN_MORSS", BoUPTOptions.bou_FullReadNone, 4, new []{OBJECT_CODE}));
			var fields = CreateFieldsForHeaderTable();			
			var findColumns = CreateFindColumnsList();
			// Because this is a document table, each record gets system DocEntry and DocNum
			// columns, and the DocNum find column relies on that. The key list passed here is
			// empty.
			IUDOTable udot= new UDOTable(fields,findColumns,HEADER_TABLE_NAME,HEADER_TABLE_DESCRIPTION,BoUTBTableType.bott_Document,this.CreateKeys());
			udot.RegisteredUDOName = OBJECT_NAME;
			udot.RegisteredUDOCode = OBJECT_CODE;			
			udot.CanArchive = BoYesNoEnum.tNO;
			udot.CanCancel = BoYesNoEnum.tNO;
			udot.CanClose = BoYesNoEnum.tNO;
			udot.CanCreateDefaultForm = BoYesNoEnum.tNO;
			udot.CanDelete = BoYesNoEnum.tNO;
			udot.CanFind = BoYesNoEnum.tYES;
			udot.CanLog = BoYesNoEnum.tYES;
			udot.CanYearTransfer = BoYesNoEnum.tNO;
			// With series managed, DocNum is drawn from the company's numbering series instead of
			// being entered by hand.
			udot.ManageSeries = BoYesNoEnum.tYES;
			udot.ArchiveTableName = ARCHIVE_TABLE_NAME;
			udot.Authorizations=new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);
			return udot;
		}
		
		
		private List<IUDOFindColumn> CreateFindColumnsList()
		{
			var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn;
            findColumn = new UDOFindColumn();
            // DocNum is a system column of document UDOs, so it has no U_ prefix, unlike the user
            // fields.
            findColumn.SetColumnAlias("DocNum");
            findColumn.SetColumnDescription("Document Number");
            findColumns.Add(findColumn);
			return findColumns;
		}

		
        private List<IUDOTableKey> CreateKeys()
        {
            // The list is empty, so the table gets no extra unique keys.
            return new List<IUDOTableKey>();
        }

        
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field;
			
			
			field = new UDOTableField();
			field.SetName("DocDate");
			field.SetDescription("Document Date");
			field.SetType(BoFieldTypes.db_Date);
			field.SetEditSize(10);
            fields.Add(field);
            
            field = new UDOTableField();
			field.SetName("Remarks");
			field.SetDescription("Remarks");
			field.SetType(BoFieldTypes.db_Memo);
			fields.Add(field);
			
			field = new UDOTableField();
			field.SetName("Status");
			field.SetDescription("Down Time Status");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			// Status holds one letter. New documents start as "R", and only R, I, W and F are
			// offered. Each label is looked up through Translation when the field list is built.
			field.DefaultValue = "R";
			field.ValidValuesMD.Add("R", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_REPORTED"));
			field.ValidValuesMD.Add("I", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_INPROGRESS"));
			field.ValidValuesMD.Add("W", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_WAITING"));
			field.ValidValuesMD.Add("F", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_Fixed"));
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("TechnicID");
			field.SetDescription("Technician ID");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("ReporterID");
			field.SetDescription("Reporter ID");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);
			
			field = new UDOTableField();
			field.SetName("ClosedBy");
			field.SetDescription("Closed By");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);

			field = new UDOTableField();
			// The manufacturing order is kept as two numeric references of size 11 each, MorDE and
			// MorDN.
			field.SetName("MorDE");
			field.SetDescription("Manufacturing Order");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("MorDN");
			field.SetDescription("Manufacturing Order Number");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("RscCode");
			field.SetDescription("Resource Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("OprCode");
			field.SetDescription("Operation Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("RscLine");
			field.SetDescription("Resource Line Reference");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("StartDate");
			field.SetDescription("Start Date");
			field.SetType (BoFieldTypes.db_Date);
			field.SetEditSize(11);
			fields.Add(field);

			// A date-type field with the st_Time subtype stores a time of day. So each moment is
			// split into a date field and a time field, such as StartDate plus StartTime.
			field = new UDOTableField();
			field.SetName("StartTime");
			field.SetDescription("Start Time");
			field.SetType (BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_Time);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("EndDate");
			field.SetDescription("End Date");
			field.SetType (BoFieldTypes.db_Date);
			field.SetEditSize(11);
			fields.Add(field);


			field = new UDOTableField();
			field.SetName("EndTime");
			field.SetDescription("End Time");
			field.SetType(BoFieldTypes.db_Date);
			field.SetSubType(BoFldSubTypes.st_Time);
			fields.Add(field);

            field = new UDOTableField();
            field.SetName("BaseCode");
            field.SetDescription("BaseCode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

			return fields;
        }

		
	
		protected override void SetChildTables()
		{
			// The child is named by its class name as a string, so this entry has to stay in step
			// with the DownTimeReasonsTable class name.
			this.ChildTablesClasses.AddRange(new[] { "DownTimeReasonsTable" });
		}
	}
}
