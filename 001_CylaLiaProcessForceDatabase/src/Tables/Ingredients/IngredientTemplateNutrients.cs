/*
 * Defines the nutrient line table of the ingredient template object, where each row holds a
 * nutrient code of up to 20 characters and a decimal quantity value. CreateUDOTable registers it
 * as a master data lines table with change logging. SetChildTables stays empty because lines
 * tables nest no further children.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients;

[TableInstall]
public partial class IngredientTemplateNutrients: UDOManager
{
    public IngredientTemplateNutrients(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
        IUDOTable udoTable = new UDOTable(GetChildFields(),TableName,"Igd. Template: Nutrients",BoUTBTableType.bott_MasterDataLines);
        udoTable.RegisteredUDOCode = UdoCode;
        udoTable.RegisteredUDOName = TableName;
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
        // This width is twice the 10 characters allowed for ingredient codes in the ingredient
        // line table of the same template.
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
