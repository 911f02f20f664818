/*
 * Describes a master-data lines table, DORBEFEN_SIT2, whose rows hold per-BOM substitute settings:
 * a parent revision line and code, a BOM item and revision, a disable flag, a validity window, a
 * ratio and two memo remark fields. CreateUDOTable takes the column list from GetFields and an
 * empty key list from CreateKeysCollection. It then sets the registration code, name, archive
 * table name and permitted operations. The class adds no child tables of its own, and
 * SubstituteTable names it as its second child in SetChildTables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Substitute {
	[TableInstall]
    internal class SubstituteBomConfigurationTable : UDOManager {
	    /// <summary>
	    /// The connection goes straight to the base class, and this class keeps no state of its
	    /// own.
	    /// </summary>
	    public SubstituteBomConfigurationTable(IUIDIConnection connection) : base(connection) { }

	    protected override IUDOTable CreateUDOTable()
		    {
			    List<IUDOField> fields = this.GetFields();
			    // Table name and UDO code are fixed literals rather than coming from the base
			    // class, so they must match the archive name DORBEFEN_ASIT2 and the parent's child
			    // list.
			    IUDOTable table = new UDOTable(fields,
				    "DORBEFEN_SIT2",
				    this.TableDescription,
				    BoUTBTableType.bott_MasterDataLines,
				    this.CreateKeysCollection());
			    table.RegisteredUDOCode = "DORBEFEN_SIT2";
			    table.RegisteredUDOName = "DORBEFEN_SIT2";
			    table.ArchiveTableName = "DORBEFEN_ASIT2";
			    // This table allows logging, archiving, deleting and closing, and blocks find,
			    // cancel, default form creation and year transfer, which is the same set that
			    // DORBEFEN_SIT1 uses.
			    table.CanLog = BoYesNoEnum.tYES;
			    table.CanFind = BoYesNoEnum.tNO;
			    table.CanArchive = BoYesNoEnum.tYES;
			    table.CanCancel = BoYesNoEnum.tNO;
			    table.CanDelete = BoYesNoEnum.tYES;
			    table.CanClose = BoYesNoEnum.tYES;
			    table.CanCreateDefaultForm = BoYesNoEnum.tNO;
			    table.CanYearTransfer = BoYesNoEnum.tNO;
			    return table;
		    }
		    
		    /// <summary>
		    /// Empty, because this lines table adds no child tables.
		    /// </summary>
		    protected override void SetChildTables() {
    }
    
    /// <summary>
    /// Builds ten user fields in a fixed order. A new UDOTableField is assigned to the reused
    /// variable before each field is set up, so no list entry is shared with another.
    /// </summary>
    private List<IUDOField> GetFields() {
        List<IUDOField> list = new List<IUDOField>();
        IUDOField field = new UDOTableField();
        // The parent line number is held as text of up to 11 characters rather than as a numeric
        // type.
        field.SetName("ParentLineNo");
        field.SetDescription("Parent Item Revision Line No.");
        field.SetType(BoFieldTypes.db_Alpha);
        field.SetEditSize(11);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("ParentRevCode");
        field.SetDescription("Parent Item Revision Code");
        field.SetType(BoFieldTypes.db_Alpha);
        field.SetEditSize(50);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("BomCode");
        field.SetDescription("BOM Item Code");
        field.SetType(BoFieldTypes.db_Alpha);
        field.SetEditSize(50);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("BomRevCode");
        field.SetDescription("BOM Revision Code");
        field.SetType(BoFieldTypes.db_Alpha);
        field.SetEditSize(20);
        list.Add(field);
        field = new UDOTableField();
        // This one-character flag has no default value set here, unlike the Replace flags in
        // DORBEFEN_SIT1, which default to Y or N.
        field.SetName("DisableSubs");
        field.SetDescription("Disable Substitutes");
        field.SetType(BoFieldTypes.db_Alpha);
        field.SetEditSize(1);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("ValidFrom");
        field.SetDescription("Valid From");
        field.SetType(BoFieldTypes.db_Date);
        field.SetEditSize(1);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("ValidTo");
        field.SetDescription("Valid To");
        field.SetType(BoFieldTypes.db_Date);
        field.SetEditSize(1);
        list.Add(field);
        field = new UDOTableField();
        // The quantity float subtype makes the ratio follow the company's quantity precision
        // setting.
        field.SetName("Ratio");
        field.SetDescription("Ratio");
        field.SetType(BoFieldTypes.db_Float);
        field.SetSubType(BoFldSubTypes.st_Quantity);
        field.SetEditSize(11);
        list.Add(field);
        field = new UDOTableField();
        // Both memo fields are added without an edit size.
        field.SetName("BomRemarks");
        field.SetDescription("BOM Remarks");
        field.SetType(BoFieldTypes.db_Memo);
        list.Add(field);
        field = new UDOTableField();
        field.SetName("Remarks");
        field.SetDescription("Remarks");
        field.SetType(BoFieldTypes.db_Memo);
        list.Add(field);
        return list;
    }
    
    /// <summary>
    /// Returns an empty list, so the table is created without user-defined keys.
    /// </summary>
    private List<IUDOTableKey> CreateKeysCollection() {
        return new List<IUDOTableKey>();
    }
		}
}
