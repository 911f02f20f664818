/*
 * Defines the specification line table of the per item ingredient data under the fixed code
 * DORBEFEN_IID6, as master data lines with change logging. Each row records a business partner
 * code, a specification number and date, a two-character status with its status date, a linked
 * attachment and remarks. The fields match the certificates table DORBEFEN_IID5 one for one,
 * except that this table has no classification code.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Specification lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID6.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataSpecificationsTable : UDOManager
{
    public ItemMasterIngredientDataSpecificationsTable(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID6", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID6";
        udoTable.RegisteredUDOName = "DORBEFEN_IID6";
        udoTable.ArchiveTableName = ArchiveTableName;
        udoTable.CanLog = BoYesNoEnum.tYES;
        return udoTable;
    }
    protected override void SetChildTables()
    {
    }
    private List<IUDOField> GetChildFields()
    {
        List<IUDOField> fields = new List<IUDOField>();
        IUDOField field1 = new UDOTableField();
        field1.SetName("BPCode");
        field1.SetDescription("BP Code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        field1.SetEditSize(20);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("SpecNum");
        field2.SetDescription("Specification Number");
        field2.SetType(BoFieldTypes.db_Alpha);
        field2.SetSubType(BoFldSubTypes.st_None);
        // Specification numbers allow 254 characters, the same width as certificate numbers and
        // the template's SpecRef field, so a number from either of those fits here.
        field2.SetEditSize(254);
        fields.Add(field2);
        IUDOField field3 = new UDOTableField();
        field3.SetName("SpecDate");
        field3.SetDescription("Specification Date");
        field3.SetType(BoFieldTypes.db_Date);
        field3.SetSubType(BoFldSubTypes.st_None);
        fields.Add(field3);
        IUDOField field4 = new UDOTableField();
        field4.SetName("Status");
        field4.SetDescription("Status");
        field4.SetType(BoFieldTypes.db_Alpha);
        field4.SetSubType(BoFldSubTypes.st_None);
        field4.SetEditSize(2);
        fields.Add(field4);
        IUDOField field5 = new UDOTableField();
        field5.SetName("StatDate");
        field5.SetDescription("Status Date");
        field5.SetType(BoFieldTypes.db_Date);
        field5.SetSubType(BoFldSubTypes.st_None);
        fields.Add(field5);
        IUDOField field6 = new UDOTableField();
        field6.SetName("Attachment");
        field6.SetDescription("Attachment");
        field6.SetType(BoFieldTypes.db_Memo);
        // The link subtype on this memo field makes the attachment a stored link, not the file
        // contents.
        field6.SetSubType(BoFldSubTypes.st_Link);
        fields.Add(field6);
        IUDOField field7 = new UDOTableField();
        field7.SetName("Remarks");
        field7.SetDescription("Remarks");
        field7.SetType(BoFieldTypes.db_Memo);
        // Remarks is a memo field with no subtype or size, so its free text is not held to the
        // 254-character limit of the widest alpha fields here.
        fields.Add(field7);
        return fields;
    }
}
