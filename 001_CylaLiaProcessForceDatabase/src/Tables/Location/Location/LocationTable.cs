/*
 * Defines the location master-data object, which holds a symbol, name and description, plus parent
 * and brother codes stored as 8-character text. CreateUDOTable combines the fields and find
 * columns from the two builders with the base's table name, description and object code into a
 * UDOTable. That table has logging, find and delete on and the other options off. BeforeUpdateUdo
 * runs during an update, removes an older user-defined object when the installed version is low
 * enough, and then always hands control to the base implementation.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.Database.Tables.Location.Location
{
  [TableInstall]
  public partial class LocationTable : UDOManager
  {
    /// <summary>
    /// The base class keeps the company connection; BeforeUpdateUdo reaches it as base.company.
    /// </summary>
    public LocationTable(IUIDIConnection company) : base(company) { }


    protected override IUDOTable CreateUDOTable()
    {
      // The header fields and find columns are rebuilt on every call and passed in together with
      // the names supplied by the base.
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
    /// Empty because a location has no child rows.
    /// </summary>
    protected override void SetChildTables()
    {

    }
    /// <summary>
    /// Five header fields, sized in characters: symbol 15, name 100, description 250, and the
    /// parent and brother codes 8 each.
    /// </summary>
    private List<IUDOField> CreateFieldsForHeaderTable()
    {
      List<IUDOField> l = new List<IUDOField>();

      IUDOField locSymbolField = new UDOTableField();
      locSymbolField.SetName("LocSymbol");
      locSymbolField.SetDescription("Symbol");
      locSymbolField.SetType(BoFieldTypes.db_Alpha);
      locSymbolField.SetEditSize(15);
      l.Add(locSymbolField);

      IUDOField locName = new UDOTableField();
      locName.SetName("LocName");
      locName.SetDescription("Name");
      locName.SetType(BoFieldTypes.db_Alpha);
      locName.SetEditSize(100);
      l.Add(locName);

      IUDOField locDescription = new UDOTableField();
      locDescription.SetName("LocDescription");
      locDescription.SetDescription("Description");
      locDescription.SetType(BoFieldTypes.db_Alpha);
      locDescription.SetEditSize(250);
      l.Add(locDescription);

      // Parent and brother codes use the same 8-character width as LocCode in the availability,
      // inventory and item-location tables.
      IUDOField locParentCode = new UDOTableField();
      locParentCode.SetName("LocParentCode");
      locParentCode.SetDescription("Parent Code");
      locParentCode.SetType(BoFieldTypes.db_Alpha);
      locParentCode.SetEditSize(8);
      l.Add(locParentCode);

      IUDOField locBrotherCode = new UDOTableField();
      locBrotherCode.SetName("LocBrotherCode");
      locBrotherCode.SetDescription("Brother Code");
      locBrotherCode.SetType(BoFieldTypes.db_Alpha);
      locBrotherCode.SetEditSize(8);
      l.Add(locBrotherCode);
      return l;
    }
    /// <summary>
    /// Every header field is searchable, along with the built-in Code key; the aliases carry the U_
    /// prefix of user-defined fields.
    /// </summary>
    private List<IUDOFindColumn> CreateFindColumnsList()
    {
      List<IUDOFindColumn> l = new List<IUDOFindColumn>();

      IUDOFindColumn codeFind = new UDOFindColumn();
      codeFind.SetColumnAlias("Code");
      codeFind.SetColumnDescription("Code");
      l.Add(codeFind);

      IUDOFindColumn locSymbol = new UDOFindColumn();
      locSymbol.SetColumnAlias("U_LocSymbol");
      locSymbol.SetColumnDescription("Symbol");
      l.Add(locSymbol);

      IUDOFindColumn locName = new UDOFindColumn();
      locName.SetColumnAlias("U_LocName");
      locName.SetColumnDescription("Name");
      l.Add(locName);

      IUDOFindColumn locDescription = new UDOFindColumn();
      locDescription.SetColumnAlias("U_LocDescription");
      locDescription.SetColumnDescription("Description");
      l.Add(locDescription);

      IUDOFindColumn locParentCode = new UDOFindColumn();
      locParentCode.SetColumnAlias("U_LocParentCode");
      locParentCode.SetColumnDescription("Parent Code");
      l.Add(locParentCode);

      IUDOFindColumn locBrotherCode = new UDOFindColumn();
      locBrotherCode.SetColumnAlias("U_LocBrotherCode");
      locBrotherCode.SetColumnDescription("Brother Code");
      l.Add(locBrotherCode);

      return l;
    }
    /// <summary>
    /// Receives the installed version and the target version as doubles; only current_version is
    /// tested here.
    /// </summary>
    public override object BeforeUpdateUdo(double current_version, double Final_Version)
    {
      // Only installations older than 1.55 still carry the obsolete DORBEFEN_Localization object, so
      // newer ones skip the removal.
      if (current_version < 1.55)
      {
        // The metadata object is a COM object taken from the company connection; the finally block
        // releases it whether the removal succeeds or throws.
        UserObjectsMD userObjectsMD = (UserObjectsMD)base.company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
        try
        {
          // Any exception from the lookup or the removal is swallowed, so an object that is absent
          // or already removed does not stop the table update.
          userObjectsMD.GetByKey("DORBEFEN_Localization");
          int removeResult = userObjectsMD.Remove();
        }
        catch
        {
        }
        finally
        {
          Marshal.ReleaseComObject(userObjectsMD);
        }
      }
      // Reached for every version, so the base update logic always runs. Example: with
      // current_version 1.54 the old object is removed first, while 1.55 comes straight here.
      return base.BeforeUpdateUdo(current_version, Final_Version);
    }
  }
}
