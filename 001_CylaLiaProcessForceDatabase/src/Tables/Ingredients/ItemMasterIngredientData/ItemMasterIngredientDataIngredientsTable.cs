/*
 * Defines the ingredient line table of the per item ingredient data as master data lines with
 * change logging. Each row stores an ingredient code of up to 20 characters, a two-character
 * condition and a decimal quantity value. The table has no children, so SetChildTables stays
 * empty.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Ingredient lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID1.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataIngredientsTable : UDOManager
{
    public ItemMasterIngredientDataIngredientsTable(IUIDIConnection connection) : base(connection)
    {
    }

    protected override IUDOTable CreateUDOTable()
    {
        // Name, UDO code and UDO name all use the literal DORBEFEN_IID1 and must be changed together.
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID1", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID1";
        udoTable.RegisteredUDOName = "DORBEFEN_IID1";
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
        field1.SetName("IgdCode");
        field1.SetDescription("Ingredient Code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        // This code allows 20 characters, twice the 10 allowed by the ingredient template line
        // table, so a code from here may be too long for a template row.
        field1.SetEditSize(20);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("Condition");
        field2.SetDescription("Condition");
        field2.SetType(BoFieldTypes.db_Alpha);
        field2.SetSubType(BoFldSubTypes.st_None);
        // Condition holds at most two characters, and this class does not list the codes it may
        // contain.
        field2.SetEditSize(2);
        fields.Add(field2);
        IUDOField field3 = new UDOTableField();
        field3.SetName("Value");
        field3.SetDescription("Value");
        field3.SetType(BoFieldTypes.db_Float);
        field3.SetSubType(BoFldSubTypes.st_Quantity);
        fields.Add(field3);
        return fields;
    }

}
