/*
 * Defines the certificate line table of the per item ingredient data as a master data lines table
 * with change logging. Each row records a business partner code, a certificate number and a
 * certificate date. It also holds a two-character status with its own status date, a linked
 * attachment, free remarks and a classification code. CreateUDOTable passes the list from
 * GetChildFields to the UDOTable constructor, and SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Certificate lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID5.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataCertificatesTable : UDOManager
{
    public ItemMasterIngredientDataCertificatesTable(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
        // The table name, UDO code and UDO name all repeat the literal DORBEFEN_IID5, so a change
        // to one has to be made to all three.
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID5", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID5";
        udoTable.RegisteredUDOName = "DORBEFEN_IID5";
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
        // Business partner codes here allow 20 characters, while the BPCode field of the
        // ingredient template line table allows 15.
        field1.SetEditSize(20);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("CertNum");
        field2.SetDescription("Certificate Number");
        field2.SetType(BoFieldTypes.db_Alpha);
        field2.SetSubType(BoFldSubTypes.st_None);
        field2.SetEditSize(254);
        fields.Add(field2);
        IUDOField field3 = new UDOTableField();
        field3.SetName("CertDate");
        field3.SetDescription("Certificate Date");
        field3.SetType(BoFieldTypes.db_Date);
        field3.SetSubType(BoFldSubTypes.st_None);
        fields.Add(field3);
        IUDOField field4 = new UDOTableField();
        field4.SetName("Status");
        field4.SetDescription("Status");
        field4.SetType(BoFieldTypes.db_Alpha);
        field4.SetSubType(BoFldSubTypes.st_None);
        // Status holds at most two characters, and StatDate records the date that goes with it.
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
        // A memo field with the link subtype stores the attachment as a link, not as the file
        // contents.
        field6.SetSubType(BoFldSubTypes.st_Link);
        fields.Add(field6);
        IUDOField field7 = new UDOTableField();
        field7.SetName("Remarks");
        field7.SetDescription("Remarks");
        field7.SetType(BoFieldTypes.db_Memo);
        fields.Add(field7);
        IUDOField field8 = new UDOTableField();
        // Same name, type and size as the classification code in DORBEFEN_IID4, so values can be
        // matched between the two tables.
        field8.SetName("ClassCode");
        field8.SetDescription("Classification Code");
        field8.SetType(BoFieldTypes.db_Alpha);
        field8.SetSubType(BoFldSubTypes.st_None);
        field8.SetEditSize(20);
        fields.Add(field8);
        return fields;
    }
}
