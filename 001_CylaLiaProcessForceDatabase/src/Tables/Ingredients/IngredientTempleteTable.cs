/*
 * Defines the header table of the ingredient template master data object and links it to its two
 * line tables. CreateUDOTable puts the header fields, find columns and a unique index on Code into
 * one table description. It turns off archiving, cancel, close, year transfer and the default
 * form, while it allows delete, find and logging. It also attaches an authorization entry under a
 * Process Force group. SetChildTables names the ingredient and nutrient line classes as strings.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients;
[TableInstall]
public partial class IngredientTempleteTable: UDOManager
{
    public IngredientTempleteTable(IUIDIConnection connection) : base(connection)
    {
    }

    protected override IUDOTable CreateUDOTable()
    {
        List<DocumentAuthorizationInfo> documentInfo = new List<DocumentAuthorizationInfo>();
        // The authorization list is built before the table because it is passed into the
        // AuthorizationUDO that is set near the end of this method.
        documentInfo.Add(new DocumentAuthorizationInfo(TableName, "Ingredient Template", "DORBEFEN_INGRDS", BoUPTOptions.bou_FullReadNone, 4, new string[] { "DORBEFEN_IgdTmpl"}));

        IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Ingredient Template", BoUTBTableType.bott_MasterData, GetIndexes());
        udoTable.RegisteredUDOCode = UdoCode;
        udoTable.RegisteredUDOName = TableName;
        udoTable.ArchiveTableName = ArchiveTableName;
        udoTable.CanArchive = BoYesNoEnum.tNO;
        udoTable.CanCancel = BoYesNoEnum.tNO;
        udoTable.CanClose = BoYesNoEnum.tNO;
        udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
        udoTable.CanDelete = BoYesNoEnum.tYES;
        udoTable.CanFind = BoYesNoEnum.tYES;
        udoTable.CanLog = BoYesNoEnum.tYES;
        udoTable.CanYearTransfer = BoYesNoEnum.tNO; 
        udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentInfo); 
        return udoTable;
    }
    protected override void SetChildTables()
    {
        // These strings equal the class names of the two template line tables, so if either class
        // is renamed its string must be changed to match.
        ChildTablesClasses.AddRange(new List<string>() { "IngredientTemplateIngredients", "IngredientTemplateNutrients"  });
    }
    private List<IUDOField> GetHeaderFields()
    {
        List<IUDOField> fields = new List<IUDOField>();
        IUDOField field1 = new UDOTableField();
        field1.SetName("Code");
        field1.SetDescription("Template code");
        field1.SetType(BoFieldTypes.db_Alpha);
        field1.SetSubType(BoFldSubTypes.st_None);
        // Code allows at most 10 characters, and the unique index in GetIndexes covers it, so two
        // templates cannot share a code.
        field1.SetEditSize(10);
        fields.Add(field1);
        IUDOField field2 = new UDOTableField();
        field2.SetName("Name");
        field2.SetDescription("Template name");
        field2.SetType(BoFieldTypes.db_Alpha);
        field2.SetSubType(BoFldSubTypes.st_None);
        field2.SetEditSize(254);
        fields.Add(field2);
        IUDOField field3 = new UDOTableField();
        field3.SetName("Remarks");
        field3.SetDescription("Template remarks");
        field3.SetType(BoFieldTypes.db_Memo);
        fields.Add(field3);
        return fields;
    }
    private List<IUDOFindColumn> GetFindColumns()
    {
        List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
        IUDOFindColumn findColumn1 = new UDOFindColumn();
        // The find columns use the U_ prefix that SAP Business One gives user-defined fields, so
        // U_Code and U_Name point to the Code and Name fields from GetHeaderFields.
        findColumn1.SetColumnAlias("U_Code");
        findColumn1.SetColumnDescription("Template Code");
        findColumns.Add(findColumn1);
        IUDOFindColumn findColumn2 = new UDOFindColumn();
        findColumn2.SetColumnAlias("U_Name");
        findColumn2.SetColumnDescription("Template Name");
        findColumns.Add(findColumn2);
        return findColumns;
    }
    private List<IUDOTableKey> GetIndexes()
    {
        List<IUDOTableKey> indexes = new List<IUDOTableKey>();
        // The key names the field without the U_ prefix that the find columns use, and setting
        // Unique to tYES rejects a second template with the same code.
        UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new []{"Code"});
        udoTableKey.Unique = BoYesNoEnum.tYES;
        indexes.Add(udoTableKey);
        return indexes;
    }
}
