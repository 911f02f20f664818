/*
 * Defines the nutrient line table of the per item ingredient data under the fixed code
 * DORBEFEN_IID2, as master data lines with change logging. Its nutrient code and quantity value
 * have the same names, types and sizes as the nutrient lines of the ingredient template, so a
 * value from one table fits the other.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Nutrient lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID2.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataNutrientsTable : UDOManager
{
    public ItemMasterIngredientDataNutrientsTable(IUIDIConnection connection) : base(connection)
    {
    }

    protected override IUDOTable CreateUDOTable()
    {
        // The table name, UDO code and UDO name below use the same literal, and all three must
        // stay equal.
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID2", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID2";
        udoTable.RegisteredUDOName = "DORBEFEN_IID2";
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
        field1.SetName("NutCode");
        field1.SetDescription("Nutrient Code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        field1.SetEditSize(20);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("Value");
        field2.SetDescription("Value");
        field2.SetType(BoFieldTypes.db_Float);
        field2.SetSubType(BoFldSubTypes.st_Quantity);
        fields.Add(field2);
        return fields;
    }

}
