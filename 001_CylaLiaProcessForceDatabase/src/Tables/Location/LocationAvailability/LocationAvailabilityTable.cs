/*
 * Defines a master-data object that records, for each location code, a storing flag, a picking-up
 * flag and a from and to date. CreateUDOTable builds the header fields and find columns from the
 * two private builders and wraps them in a UDOTable under the base's table name, description and
 * object code. The table allows logging, find and delete and turns the other options off. The
 * class declares no child tables and does not override the update hooks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Location.LocationAvailability
{
  [TableInstall]
  public partial class LocationAvailabilityTable : UDOManager
  {
    /// <summary>
    /// Passes the connection to the UDOManager base, which supplies the names and object code used
    /// in CreateUDOTable.
    /// </summary>
    public LocationAvailabilityTable(IUIDIConnection company) : base(company) { }

    protected override IUDOTable CreateUDOTable()
    {
      // Each call builds a fresh field list and find list; the master-data type adds the Code key
      // column that the find list includes.
      IUDOTable table = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsList(), this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData);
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
    /// Empty because availability is stored as header rows only.
    /// </summary>
    protected override void SetChildTables()
    {
    }
    /// <summary>
    /// LocCode is 8 characters, the same width as location codes in the other location tables; it
    /// is followed by two flag fields and two date fields.
    /// </summary>
    private List<IUDOField> CreateFieldsForHeaderTable()
    {
      List<IUDOField> l = new List<IUDOField>();

      IUDOField locCodeField = new UDOTableField();
      locCodeField.SetName("LocCode");
      locCodeField.SetDescription("Location Code");
      locCodeField.SetType(BoFieldTypes.db_Alpha);
      locCodeField.SetEditSize(8);
      l.Add(locCodeField);

      IUDOField enableStoringField = new UDOTableField();
      enableStoringField.SetName("EnableStoring");
      enableStoringField.SetDescription("Enable Storing");
      enableStoringField.SetType(BoFieldTypes.db_Alpha);
      // An edit size of 1 holds a single character for each flag.
      enableStoringField.SetEditSize(1);
      l.Add(enableStoringField);

      IUDOField enablePickingUpField = new UDOTableField();
      enablePickingUpField.SetName("EnablePickingUp");
      enablePickingUpField.SetDescription("Enable Picking Up");
      enablePickingUpField.SetType(BoFieldTypes.db_Alpha);
      enablePickingUpField.SetEditSize(1);
      l.Add(enablePickingUpField);

      IUDOField fromDateField = new UDOTableField();
      fromDateField.SetName("FromDate");
      fromDateField.SetDescription("From Date");
      // Date fields are given a type but no edit size.
      fromDateField.SetType(BoFieldTypes.db_Date);
      l.Add(fromDateField);

      IUDOField toDateField = new UDOTableField();
      toDateField.SetName("ToDate");
      toDateField.SetDescription("To Date");
      toDateField.SetType(BoFieldTypes.db_Date);
      l.Add(toDateField);

      return l;
    }
    /// <summary>
    /// The built-in Code and all five header fields are searchable, the two dates included, each
    /// through its U_-prefixed alias.
    /// </summary>
    private List<IUDOFindColumn> CreateFindColumnsList()
    {
      List<IUDOFindColumn> l = new List<IUDOFindColumn>();

      IUDOFindColumn codeFind = new UDOFindColumn();
      codeFind.SetColumnAlias("Code");
      codeFind.SetColumnDescription("Code");
      l.Add(codeFind);

      IUDOFindColumn locCode = new UDOFindColumn();
      locCode.SetColumnAlias("U_LocCode");
      locCode.SetColumnDescription("Location Code");
      l.Add(locCode);

      IUDOFindColumn enableStoring = new UDOFindColumn();
      enableStoring.SetColumnAlias("U_EnableStoring");
      enableStoring.SetColumnDescription("Enable Storing");
      l.Add(enableStoring);

      IUDOFindColumn enablePickingUp = new UDOFindColumn();
      enablePickingUp.SetColumnAlias("U_EnablePickingUp");
      enablePickingUp.SetColumnDescription("Enable Picking Up");
      l.Add(enablePickingUp);

      IUDOFindColumn fromDate = new UDOFindColumn();
      fromDate.SetColumnAlias("U_FromDate");
      fromDate.SetColumnDescription("From Date");
      l.Add(fromDate);

      IUDOFindColumn toDate = new UDOFindColumn();
      toDate.SetColumnAlias("U_ToDate");
      toDate.SetColumnDescription("To Date");
      l.Add(toDate);
      return l;
    }
  }
}
