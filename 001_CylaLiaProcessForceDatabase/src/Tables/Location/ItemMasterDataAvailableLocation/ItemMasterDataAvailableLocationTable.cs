/*
 * Defines the item-to-location pairing as a master-data user-defined object for SAP Business One,
 * built through the DI API. CreateUDOTable collects the header fields and find columns from the
 * two private builders. It passes them to a UDOTable together with the table name, description and
 * object code taken from the UDOManager base. No child tables are declared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Location.ItemMasterDataAvailableLocation
{
  [TableInstall]
  public partial class ItemMasterDataAvailableLocationTable : UDOManager
  {
    /// <summary>
    /// Hands the connection to the UDOManager base, which supplies the TableName, TableDescription,
    /// ObjectCode and ArchiveTableName used below.
    /// </summary>
    public ItemMasterDataAvailableLocationTable(IUIDIConnection connection) : base(connection)
    {
    }
    protected override IUDOTable CreateUDOTable()
    {
      // Fields and find columns are built anew on each call; the master-data type gives the table
      // its built-in Code key, which the find list relies on.
      IUDOTable table = new UDOTable(DefineHeaderFields(), DefineFindColumns(), this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData);
      table.RegisteredUDOName = this.TableName;
      table.RegisteredUDOCode = this.ObjectCode;
      table.ArchiveTableName = ArchiveTableName;
      // Logging, find and delete are switched on; archive, cancel, close, year transfer and the
      // default form are switched off.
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
    /// Left empty because this object has only a header table.
    /// </summary>
    protected override void SetChildTables()
    {
    }
    /// <summary>
    /// Field names are given without a prefix; the find columns refer to them as U_ItemCode and
    /// U_LocCode, the prefix SAP Business One adds to user-defined fields.
    /// </summary>
    private List<IUDOField> DefineHeaderFields()
    {
      List<IUDOField> l = new List<IUDOField>();
      IUDOField itemCode = new UDOTableField();
      itemCode.SetName("ItemCode");
      itemCode.SetDescription("Item Code");
      itemCode.SetType(BoFieldTypes.db_Alpha);
      // Edit size caps the character count: item codes hold up to 50 characters and location codes
      // up to 8.
      itemCode.SetEditSize(50);
      l.Add(itemCode);
      IUDOField locCode = new UDOTableField();
      locCode.SetName("LocCode");
      locCode.SetDescription("Location Code");
      locCode.SetType(BoFieldTypes.db_Alpha);
      locCode.SetEditSize(8);
      l.Add(locCode);
      return l;
    }
    private List<IUDOFindColumn> DefineFindColumns()
    {
      List<IUDOFindColumn> l = new List<IUDOFindColumn>();

      IUDOFindColumn codeFind = new UDOFindColumn();
      // Code is the built-in key column of a master-data table, so its alias takes no U_ prefix.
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

      return l;
    }

  }
}
