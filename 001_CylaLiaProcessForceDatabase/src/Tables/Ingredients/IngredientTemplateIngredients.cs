/*
 * Defines the line table of the ingredient template object for the SAP Business One DI API. Each
 * row pairs an ingredient code with a quantity value, a unit of measure, a validity date range, a
 * business partner code and a specification reference. CreateUDOTable builds the table description
 * from the list that GetChildFields returns and turns on change logging. SetChildTables adds
 * nothing, because a lines table has no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients;

[TableInstall]
public partial class IngredientTemplateIngredients : UDOManager
{
    public IngredientTemplateIngredients(IUIDIConnection connection) : base(connection)
    {
        
    }
    protected override IUDOTable CreateUDOTable()
    {
        // bott_MasterDataLines makes this a child table of a master data object, so each row
        // belongs to one template header and does not stand alone.
        IUDOTable udoTable = new UDOTable(GetChildFields(),TableName,"Igd. Template: Ingredients",BoUTBTableType.bott_MasterDataLines);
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
        field1.SetName("IgdCode");
        field1.SetDescription("Ingredient code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        // Each alpha field sets an edit size, which is its maximum number of characters, so an
        // ingredient code longer than 10 characters cannot be stored here.
        field1.SetEditSize(10);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("Value");
        field2.SetDescription("Value");
        field2.SetType(BoFieldTypes.db_Float);
        // The float field gets the quantity subtype and no edit size, so it holds a decimal
        // amount, not text.
        field2.SetSubType(BoFldSubTypes.st_Quantity);
        fields.Add(field2);
        IUDOField field3 = new UDOTableField();
        field3.SetName("Uom");
        field3.SetDescription("Unit of Measure");
        field3.SetType(BoFieldTypes.db_Alpha);
        field3.SetSubType(BoFldSubTypes.st_None);
        field3.SetEditSize(20);
        fields.Add(field3);
        IUDOField field4 = new UDOTableField();
        field4.SetName("ValidFrom");
        field4.SetDescription("Valid form");
        field4.SetType(BoFieldTypes.db_Date);
        // The two date fields set no subtype or size, and nothing in this class relates ValidFrom
        // to ValidTo.
        fields.Add(field4);
        IUDOField field5 = new UDOTableField();
        field5.SetName("ValidTo");
        field5.SetDescription("Valid TO");
        field5.SetType(BoFieldTypes.db_Date);
        fields.Add(field5);
        IUDOField field6 = new UDOTableField();
        field6.SetName("BPCode");
        field6.SetDescription("Business Partner");
        field6.SetType(BoFieldTypes.db_Alpha);
        field6.SetSubType(BoFldSubTypes.st_None);
        field6.SetEditSize(15);
        fields.Add(field6);
        IUDOField field7 = new UDOTableField();
        field7.SetName("SpecRef");
        field7.SetDescription("Secification ref.");
        field7.SetType(BoFieldTypes.db_Alpha);
        field7.SetSubType(BoFldSubTypes.st_None);
        field7.SetEditSize(254);
        fields.Add(field7);
        return fields;
    }
}
