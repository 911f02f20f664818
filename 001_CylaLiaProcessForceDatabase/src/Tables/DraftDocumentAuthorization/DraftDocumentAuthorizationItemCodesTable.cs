/*
 * Describes the item code lines under a draft document authorization record as a SAP Business One
 * master-data-lines UDO table holding one 50-character ItemCode field. CreateUDOTable turns
 * logging, archiving and deletion on and turns find, cancel, close, default form and year transfer
 * off. The table has no children.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.DraftDocumentAuthorization
{
     [TableInstall]
     public partial class DraftDocumentAuthorizationItemCodesTable : UDOManager
     {
		public DraftDocumentAuthorizationItemCodesTable(IUIDIConnection connection) : base(connection) { }    
		
		protected override IUDOTable CreateUDOTable()
		{

            var fields = this.CreateFieldsForTable();
            // bott_MasterDataLines is the line type that matches the bott_MasterData header in
            // DraftDocumentAuthorizationTable, which lists this class as its child.
            IUDOTable udot = new UDOTable(fields,TableName,TableDescription,BoUTBTableType.bott_MasterDataLines);
            udot.RegisteredUDOName = TableName;
            udot.RegisteredUDOCode = ObjectCode;
		    udot.CanLog = BoYesNoEnum.tYES;
		    udot.CanFind = BoYesNoEnum.tNO;
		    udot.CanArchive = BoYesNoEnum.tYES;
		    udot.CanCancel = BoYesNoEnum.tNO;
		    udot.CanDelete = BoYesNoEnum.tYES;
		    udot.CanClose = BoYesNoEnum.tNO;
		    udot.CanCreateDefaultForm = BoYesNoEnum.tNO;
    		udot.CanYearTransfer = BoYesNoEnum.tNO;	
            // This archive name pairs with the header's "DORBEFEN_ADDA", with a 1 added for the
            // lines.
            udot.ArchiveTableName = "DORBEFEN_ADDA1";
            return udot;
		}

   
		protected override void SetChildTables()
		{
		}

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
			IUDOField field;
            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
			fields.Add(field);
            return fields;
        }
	}
}
