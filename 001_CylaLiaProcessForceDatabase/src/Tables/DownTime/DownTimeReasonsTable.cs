/*
 * Describes the lines of the down time document as a SAP Business One document-lines UDO table
 * with three user fields: a 30-character reason code, memo remarks and a one-character type.
 * CreateUDOTable builds the table from GetChildFields and turns on change logging, and this table
 * has no child tables of its own.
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
     public partial class DownTimeReasonsTable : UDOManager
     {
         public DownTimeReasonsTable(IUIDIConnection connection) : base(connection) { }

         protected override IUDOTable CreateUDOTable() {
            // bott_DocumentLines is the line type that fits under a bott_Document header, and
            // DownTimeTable lists this class as its child.
            IUDOTable udot= new UDOTable(this.GetChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
			udot.RegisteredUDOCode = UdoCode;
			udot.RegisteredUDOName = TableName;
			udot.ArchiveTableName = ArchiveTableName;
			udot.CanLog = BoYesNoEnum.tYES;
			return udot;
		}
		
		protected override void SetChildTables() {
		}

		#region fields creation

		private List<IUDOField> GetChildFields() {
			var fields = new List<IUDOField>();
			IUDOField field;
			field = new UDOTableField();
			field.SetName("ReasonCode");
			field.SetDescription("Reason Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(30);
			fields.Add(field);

			field = new UDOTableField();
			field.SetName("Remarks");
			field.SetDescription("Remarks");
			field.SetType(BoFieldTypes.db_Memo);
			fields.Add(field);
			
			field = new UDOTableField();
			field.SetName("Type");
			field.SetDescription("Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            ((UDOTableField) field).DefaultValue = "S";
			fields.Add(field);

			return fields;
		}

		#endregion
	}
}
