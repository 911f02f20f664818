/*
 * Defines a master-data object for stock held per item and location, with a quantity and the
 * serial and batch identifiers that describe it. CreateUDOTable takes the header fields and find
 * columns from the two private builders and wraps them in a UDOTable. That table uses the table
 * name, description and object code from the UDOManager base. Logging, find and delete are
 * switched on and every other option is off. No child tables are declared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationInventoryData
{
  [TableInstall]
  public partial class LocationInventoryDataTable : UDOManager
  {
    /// <summary>
    /// Hands the connection to the base, which provides TableName, TableDescription, ObjectCode and
    /// ArchiveTableName.
    /// </summary>
    public LocationInventoryDataTable(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
      // The master-data type supplies the Code key column, which DefineFindColumns lists first.
      IUDOTable table = new UDOTable(DefineHeaderFields(), DefineFindColumns(), this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData);
      table.RegisteredUDOName = this.TableName;
      table.RegisteredUDOCode = this.ObjectCode;
      table.ArchiveTableName = ArchiveTableName;
      table.CanLog = BoYesNoEnum.tYES;
      table.CanFind = BoYesNoEnum.tYES;
      table.CanArchive = BoYesNoEnum.tNO;
      table.CanCancel = BoYesNoEnum.tNO;
      table.CanDelete = BoYesNoEnum.tYES;
      table.CanClose = BoYesNoEnum.tNO;
      table.CanCreateDefaultForm = BoYesNoEnum.tNO;
      table.CanYearTransfer = BoYesNoEnum.tNO;
      return table;
    }

    /// <summary>
    /// Empty because inventory data has no child rows.
    /// </summary>
    protected override void SetChildTables()
    {
    }
    /// <summary>
    /// Eight header fields; the text widths are item code 50, location code 8, the three serial
    /// text fields 32 each, and batch number 36.
    /// </summary>
    private List<IUDOField> DefineHeaderFields()
    {
      List<IUDOField> l = new List<IUDOField>();

      IUDOField itemCode = new UDOTableField();
      itemCode.SetName("ItemCode");
      itemCode.SetDescription("Item Code");
      itemCode.SetType(BoFieldTypes.db_Alpha);
      itemCode.SetEditSize(50);
      l.Add(itemCode);
      IUDOField locCode = new UDOTableField();
      locCode.SetName("LocCode");
      locCode.SetDescription("Location Code");
      locCode.SetType(BoFieldTypes.db_Alpha);
      locCode.SetEditSize(8);
      l.Add(locCode);
      IUDOField quantity = new UDOTableField();
      quantity.SetName("Quantity");
      quantity.SetDescription("Quantity");
      // Quantity is a float with the quantity subtype, so SAP Business One treats it as a quantity
      // value rather than a plain number.
      quantity.SetType(BoFieldTypes.db_Float);
      quantity.SetSubType(BoFldSubTypes.st_Quantity);
      l.Add(quantity);
      IUDOField snSysNumber = new UDOTableField();
      snSysNumber.SetName("SnSysNumber");
      snSysNumber.SetDescription("System Serial Number");
      // The system serial number is the only numeric identifier, with an edit size of 11; the
      // other serial and batch identifiers are stored as text.
      snSysNumber.SetType(BoFieldTypes.db_Numeric);
      snSysNumber.SetEditSize(11);
      l.Add(snSysNumber);
      // Internal, manufacturer and lot serial values are three separate 32-character fields; the
      // batch number takes a wider 36 characters.
      IUDOField snDistNumber = new UDOTableField();
      snDistNumber.SetName("SnDistNumber");
      snDistNumber.SetDescription("Internal Serial Number");
      snDistNumber.SetType(BoFieldTypes.db_Alpha);
      snDistNumber.SetEditSize(32);
      l.Add(snDistNumber);
      IUDOField snMnfNumber = new UDOTableField();
      snMnfNumber.SetName("SnMnfNumber");
      snMnfNumber.SetDescription("Manufacturer Serial Number");
      snMnfNumber.SetType(BoFieldTypes.db_Alpha);
      snMnfNumber.SetEditSize(32);
      l.Add(snMnfNumber);
      IUDOField snLotNumber = new UDOTableField();
      snLotNumber.SetName("SnLotNumber");
      snLotNumber.SetDescription("Batch ID");
      snLotNumber.SetType(BoFieldTypes.db_Alpha);
      snLotNumber.SetEditSize(32);
      l.Add(snLotNumber);
      IUDOField bnDistNumber = new UDOTableField();
      bnDistNumber.SetName("BnDistNumber");
      bnDistNumber.SetDescription("Batch Number");
      bnDistNumber.SetType(BoFieldTypes.db_Alpha);
      bnDistNumber.SetEditSize(36);
      l.Add(bnDistNumber);
      return l;
    }
    /// <summary>
    /// Every header field except SnSysNumber is offered for search, with Code first; each alias
    /// adds the U_ prefix to the field name.
    /// </summary>
    private List<IUDOFindColumn> DefineFindColumns()
    {
      List<IUDOFindColumn> l = new List<IUDOFindColumn>();

      IUDOFindColumn codeFind = new UDOFindColumn();
      codeFind.SetColumnAlias("Code");
      codeFind.SetColumnDescription("Code");
      l.Add(codeFind);

      IUDOFindColumn itemCode = new UDOFindColumn();
      itemCode.SetColumnAlias("U_ItemCode");
      itemCode.SetColumnDescription("Item Code");
      l.Add(itemCode);

      IUDOFindColumn locCode = new UDOFindColumn();
      locCode.SetColumnAlias("U_LocCode");
      locCode.SetColumnDescription("Location Code");
      l.Add(locCode);

      IUDOFindColumn quantity = new UDOFindColumn();
      quantity.SetColumnAlias("U_Quantity");
      quantity.SetColumnDescription("Quantity");
      l.Add(quantity);

      IUDOFindColumn snDistNumber = new UDOFindColumn();
      snDistNumber.SetColumnAlias("U_SnDistNumber");
      snDistNumber.SetColumnDescription("Internal Serial Number");
      l.Add(snDistNumber);

      IUDOFindColumn snMnfNumber = new UDOFindColumn();
      snMnfNumber.SetColumnAlias("U_SnMnfNumber");
      snMnfNumber.SetColumnDescription("Manufacturer Serial Number");
      l.Add(snMnfNumber);

      IUDOFindColumn snLotNumber = new UDOFindColumn();
      snLotNumber.SetColumnAlias("U_SnLotNumber");
      snLotNumber.SetColumnDescription("Batch ID");
      l.Add(snLotNumber);

      IUDOFindColumn bnDistNumber = new UDOFindColumn();
      bnDistNumber.SetColumnAlias("U_BnDistNumber");
      bnDistNumber.SetColumnDescription("Batch Number");
      l.Add(bnDistNumber);

      return l;
    }
  }
}
