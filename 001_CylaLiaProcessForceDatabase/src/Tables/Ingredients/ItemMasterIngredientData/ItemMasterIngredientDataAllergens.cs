/*
 * Defines the allergen line table of the per item ingredient data, where each row holds an
 * allergen code of up to 20 characters and a one-character cross contamination value.
 * CreateUDOTable uses DORBEFEN_IID3 as the table name, UDO code and UDO name, takes the
 * TableDescription value as its description and turns on change logging.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData;

/// <summary>
/// Allergen lines of the per item ingredient data, stored under the fixed code DORBEFEN_IID3.
/// </summary>
[TableInstall]
public class ItemMasterIngredientDataAllergens : UDOManager
{
    public ItemMasterIngredientDataAllergens(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
        IUDOTable udoTable = new UDOTable(GetChildFields(), "DORBEFEN_IID3", TableDescription, BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = "DORBEFEN_IID3";
        udoTable.RegisteredUDOName = "DORBEFEN_IID3";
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
        field1.SetName("AlgCode");
        field1.SetDescription("Allergen Code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        field1.SetEditSize(20);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("CrossCtmn");
        field2.SetDescription("Cross Contamination");
        field2.SetType(BoFieldTypes.db_Alpha);
        field2.SetSubType(BoFldSubTypes.st_None);
        // A size of 1 allows exactly one character per row, and this class does not define which
        // characters are used.
        field2.SetEditSize(1);
        fields.Add(field2);
        return fields;
    }

}
