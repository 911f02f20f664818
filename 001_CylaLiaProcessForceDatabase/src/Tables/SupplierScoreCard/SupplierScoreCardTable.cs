/*
 * Describes the supplier score card object. It is a master-data header holding a business partner
 * code, early and late day tolerances, over and under quantity percentages and notes, with one
 * child table named by class. CreateUDOTable takes the table name, code, description and archive
 * name from base-class properties. It also adds two find columns and one authorization entry, and
 * turns on numbering series. Unlike the substitute tables, it passes no key collection to
 * UDOTable.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.SupplierScoreCard {
	[TableInstall]
    public partial class SupplierScoreCardTable : UDOManager {
	    public SupplierScoreCardTable(IUIDIConnection connection) : base(connection) { }

	    protected override IUDOTable CreateUDOTable() {
            var auth = new List<DocumentAuthorizationInfo>();
            // The authorization entry uses UdoDescription and UdoCode, while the table itself is
            // created with TableDescription.
            auth.Add(new DocumentAuthorizationInfo(this.TableName, this.UdoDescription, "DORBEFEN_BPH", BoUPTOptions.bou_FullReadNone, 2,new string[] { this.UdoCode }));
            IUDOTable table = new UDOTable(this.GetHeaderFields(), this.GetFindColumns(), this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData);
            table.RegisteredUDOCode = this.UdoCode;
            table.RegisteredUDOName = this.UdoDescription;
            table.ArchiveTableName = this.ArchiveTableName;
            // Series management is enabled, so records are numbered through numbering series.
            table.ManageSeries = BoYesNoEnum.tYES;
            // Archiving is switched off here, although an archive table name is still assigned
            // above.
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel  = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, auth);
            return table;
        }
	    
		protected override void SetChildTables() {
			// The child table is named by class name as a string, so renaming that class requires
			// changing this literal too.
			this.ChildTablesClasses.AddRange(new[] { "SupplierScoreCardAttachmentsTable" });
		}
		private List<IUDOField> GetHeaderFields() {
			List<IUDOField> list = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            // The code is stored as text of up to 50 characters, and the find column U_BpCode
            // below refers to this field through the user-field prefix.
            field.SetName("BpCode");
            field.SetDescription("Business Partner Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            list.Add(field);

            field = new UDOTableField();
            // The four tolerance fields share the same setup: numeric type, default 0 and edit
            // size 2. A new card therefore starts at zero for each of them.
            field.SetName("NoOfDaysEarly");
            field.SetDescription("No Of Days Early");
            field.SetType(BoFieldTypes.db_Numeric);
            field.DefaultValue = "0";
            field.SetEditSize(2);
            list.Add(field);

            field = new UDOTableField();
            field.SetName("NoOfDaysLate");
            field.SetDescription("No Of Days Late");
            field.SetType(BoFieldTypes.db_Numeric);
	        field.DefaultValue = "0";
            field.SetEditSize(2);
            list.Add(field);
			
            field = new UDOTableField();
            field.SetName("QuantityOver");
			// These are percentages by description but are stored as whole numbers, so a value
			// such as 2.5 cannot be held.
			field.SetDescription("Quantity Over %");
			field.SetType(BoFieldTypes.db_Numeric);
			field.DefaultValue = "0";
			field.SetEditSize(2);
			list.Add(field);
			
            field = new UDOTableField();
			field.SetName("QuantityUnder");
			field.SetDescription("Quantity Under %");
			field.SetType(BoFieldTypes.db_Numeric);
			field.DefaultValue = "0";
			field.SetEditSize(2);
			list.Add(field);

            #region Notes
            field = new UDOTableField();
            field.SetName("Notes");
            field.SetDescription("Notes");
            field.SetType(BoFieldTypes.db_Memo);
            // The subtype is set explicitly to none here, while the other memo fields in these
            // tables leave it unset.
            field.SetSubType(BoFldSubTypes.st_None);
            list.Add(field);
            #endregion

            return list;
		}

		private List<IUDOFindColumn> GetFindColumns() {
            List<IUDOFindColumn> list = new List<IUDOFindColumn>();
            IUDOFindColumn column = new UDOFindColumn();
            // DocEntry is the record's system number and takes no prefix, whereas the business
            // partner field is searched under its user-field name U_BpCode.
            column.SetColumnAlias("DocEntry");
            column.SetColumnDescription("Document No.");
            list.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_BpCode");
            column.SetColumnDescription("Business Partner Code");
            list.Add(column);

            return list;
        }
	}
}
