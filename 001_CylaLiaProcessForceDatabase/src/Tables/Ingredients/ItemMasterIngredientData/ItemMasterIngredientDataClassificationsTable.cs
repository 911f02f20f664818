/*
 * Defines the classification line table of the per item ingredient data under the fixed code
 * DORBEFEN_IID4, with change logging on. Its only field is ClassCode, so each row names one
 * classification for the item.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Classification lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID4.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataClassificationsTable : UDOManager
{
    public ItemMasterIngredientDataClassificationsTable(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID4", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID4";
        udoTable.RegisteredUDOName = "DORBEFEN_IID4";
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
        field1.SetName("ClassCode");
        field1.SetDescription("Classification Code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        // The 20-character ClassCode matches the ClassCode field of the certificates table
        // DORBEFEN_IID5. If the size changes in only one table, a value could fit one table and
        // not the other.
        field1.SetEditSize(20);
        fields.Add(field1);
        return fields;
    }
}
