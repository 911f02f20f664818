/*
 * Defines a master-data object that links a manufacturing order series ID to a production order
 * series ID, both stored as short text. CreateUDOTable passes the fields, find columns and a
 * unique index from three private builders to UDOTable. These are joined by the table name,
 * description and object code from the UDOManager base. The unique index allows each manufacturing
 * series ID in only one record, and no child tables are declared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderSeriesConfiguration
{
  [TableInstall]
  public partial class ManufacturingOrderSeriesConfigurationTable : UDOManager
  {
    /// <summary>
    /// Passes the connection to the base, which supplies the names and object code used below.
    /// </summary>
    public ManufacturingOrderSeriesConfigurationTable(IUIDIConnection connection) : base(connection) { }
    protected override IUDOTable CreateUDOTable()
    {
      // Unlike the location tables, this uses the six-argument UDOTable constructor so that the
      // index list from GetIndexes is included.
      UDOTable table = new UDOTable(GetFields(), GetFindColumns(), this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData, GetIndexes());
      table.RegisteredUDOCode = this.ObjectCode;
      table.RegisteredUDOName = this.TableName;
      table.ArchiveTableName = ArchiveTableName;
      table.CanArchive = BoYesNoEnum.tNO;
      table.CanCancel = BoYesNoEnum.tNO;
      table.CanClose = BoYesNoEnum.tNO;
      table.CanCreateDefaultForm = BoYesNoEnum.tNO;
      table.CanDelete = BoYesNoEnum.tYES;
      table.CanFind = BoYesNoEnum.tYES;
      table.CanLog = BoYesNoEnum.tYES;
      table.CanYearTransfer = BoYesNoEnum.tNO;
      return table;
    }

    /// <summary>
    /// Both series IDs are text of up to 11 characters; the name passed to SetName defines the
    /// field, not the variable that holds it.
    /// </summary>
    private List<IUDOField> GetFields()
    {
      List<IUDOField> l = new List<IUDOField>();

      UDOTableField isLotNumbers = new UDOTableField();
      isLotNumbers.SetName("ManOrderSeriesId");
      isLotNumbers.SetDescription("Man. Order Series ID");
      isLotNumbers.SetType(BoFieldTypes.db_Alpha);
      isLotNumbers.SetEditSize(11);
      l.Add(isLotNumbers);

      UDOTableField uDOTableField = new UDOTableField();
      uDOTableField.SetName("ProdOrderSeriesId");
      uDOTableField.SetDescription("Prod. Order Series ID");
      uDOTableField.SetType(BoFieldTypes.db_Alpha);
      uDOTableField.SetEditSize(11);
      l.Add(uDOTableField);

      return l;
    }
    /// <summary>
    /// Only the two series IDs are searchable; unlike the location tables, Code is not added as a
    /// find column.
    /// </summary>
    private List<IUDOFindColumn> GetFindColumns()
    {
      List<IUDOFindColumn> l = new List<IUDOFindColumn>();

      UDOFindColumn uDOFindColumn = new UDOFindColumn();
      uDOFindColumn.SetColumnAlias("U_ManOrderSeriesId");
      uDOFindColumn.SetColumnDescription("Man. Order Series ID");
      l.Add(uDOFindColumn);

      UDOFindColumn uDOFindColumn2 = new UDOFindColumn();
      uDOFindColumn2.SetColumnAlias("U_ProdOrderSeriesId");
      uDOFindColumn2.SetColumnDescription("Prod. Order Series ID");
      l.Add(uDOFindColumn2);

      return l;
    }
    /// <summary>
    /// One key named Index covers ManOrderSeriesId alone and is marked unique, so two records
    /// cannot share a manufacturing series ID. ProdOrderSeriesId has no key, so several
    /// manufacturing series may point to one production series.
    /// </summary>
    private List<IUDOTableKey> GetIndexes()
    {
      List<IUDOTableKey> l = new List<IUDOTableKey>();

      UDOTableKey manOrderSeriesIdIndex = new UDOTableKey("Index", TableName, new string[] { "ManOrderSeriesId" });
      manOrderSeriesIdIndex.Unique = BoYesNoEnum.tYES;
      l.Add(manOrderSeriesIdIndex);

      return l;
    }

    /// <summary>
    /// Empty because this configuration has no child rows.
    /// </summary>
    protected override void SetChildTables()
    {

    }
  }
}
