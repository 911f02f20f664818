namespace CylaLia.ProcessForce.Tools.DataTransferers
{
  #region using

  using System;
  using System.Collections.Generic;

  using SAPbobsCOM;

  using SAPbouiCOM;

  using Application = System.Windows.Forms.Application;
  using Company = CylaLia.Core.DI.Database;
  using Form = SAPbouiCOM.Form;
  using CylaLia.ProcessForce.Tools.MRP;

  #endregion

  #region using

  using global::CylaLia.ProcessForce.API.Queries.MRP;

  #endregion

  internal partial class OrderRecommendationDataTransferer
  {
    #region Constructors and Destructors

    public OrderRecommendationDataTransferer()
    {
      // The parameterless constructor sets no source or destination; only the new MRP path uses
      // it.
      IsNewMrpEnabled = true;
    }

    public OrderRecommendationDataTransferer(Form srcForm, Form destForm)
    {
      IsNewMrpEnabled = false;
      // Both form checks run before any item is read, so a wrong form fails here rather than on a
      // missing matrix item or data table.
      if (srcForm.TypeEx != "65217") throw new Exception("Invalid source form.");
      if (destForm.TypeEx != "DORBEFEN_OrdRec") throw new Exception("Invalid destination form.");
      source = srcForm.Items.Item("3").Specific as Matrix;
      destination = destForm.DataSources.DataTables.Item("OrdRecDT");
      // This is evaluated once per transferer, so the duplicate rule stays fixed for the life of
      // this instance.
      isDuplicatingEnabled = CheckDuplicateForItemVendor("");
    }

    #endregion

    #region Methods

    internal static void InitializeItemsUnitsOfMeasure()
    {
      try
      {
        // Clearing first means a repeated call rebuilds the cache instead of appending units twice
        // to the same items.
        ItemsUnitsOfMeasure.Clear();
        Dictionary<int, UnitOfMeasureGroup> groups = UnitOfMeasureGroup.GetUnitOfMeasureGroups();
        // If an item code appears more than once in the query result, only its first row is kept.
        foreach (ItemUnitsData itemUnitsData in GetItemsUnitData())
          if (!ItemsUnitsOfMeasure.ContainsKey(itemUnitsData.ItemCode)) ItemsUnitsOfMeasure.Add(
            itemUnitsData.ItemCode,
            itemUnitsData
          );

        // Every cached item's UnitOfMeasureGroupId must exist in the groups dictionary; a missing
        // key throws KeyNotFoundException, which the empty catch below swallows, leaving later
        // items without their unit list.
        foreach (KeyValuePair<string, ItemUnitsData> keyValuePair in ItemsUnitsOfMeasure)
          foreach (UnitOfMeasure unitOfMeasure in groups[keyValuePair.Value.UnitOfMeasureGroupId].UnitOfMeasures)
          {
            // Each unit is copied into a new UnitOfMeasure, so changes to an item's units do not
            // alter the shared group entry used by other items.
            UnitOfMeasure unitOfMeasure1 = new UnitOfMeasure();
            unitOfMeasure1.Entry        = unitOfMeasure.Entry;
            unitOfMeasure1.Code         = unitOfMeasure.Code;
            unitOfMeasure1.Name         = unitOfMeasure.Name;
            unitOfMeasure1.Quantity     = unitOfMeasure.Quantity;
            unitOfMeasure1.BaseQuantity = unitOfMeasure.BaseQuantity;
            unitOfMeasure1.IsDefault    = unitOfMeasure.IsDefault;
            keyValuePair.Value.UnitsOfMeasure.Add(unitOfMeasure1);
          }
      }
      catch { }
    }

    internal static List<ItemUnitsData> GetItemsUnitData()
    {
      try
      {
        using (Company.CTRecordset ctRecordset = new MRPBaseQueries().GetItemsUnitOfMeasureData())
        {
          int recordCount = ctRecordset.RecordCount;
          // An empty result returns an empty list, never null, so callers can enumerate it without
          // a check.
          if (recordCount == 0) return new List<ItemUnitsData>(1);
          List<ItemUnitsData> itemUnitsDataList = new List<ItemUnitsData>(1);
          // Field handles are fetched once and read on each row after MoveNext, so each Value
          // reflects the current record.
          Company.ICTField    field1            = ctRecordset.Fields.Item("ItemCode");
          Company.ICTField    field2            = ctRecordset.Fields.Item("PurchaseUomCode");
          Company.ICTField    field3            = ctRecordset.Fields.Item("PurchaseUomName");
          Company.ICTField    field4            = ctRecordset.Fields.Item("InventoryUomCode");
          Company.ICTField    field5            = ctRecordset.Fields.Item("InventoryUomName");
          Company.ICTField    field6            = ctRecordset.Fields.Item("UomGroupCode");
          for (int index = 0; index < recordCount; ++index)
          {
            ItemUnitsData itemUnitsData = new ItemUnitsData();
            itemUnitsData.ItemCode = field1.Value;
            itemUnitsData.PurchaseUnitOfMeasureCode = field2.Value;
            itemUnitsData.PurchaseUnitOfMeasureName = field3.Value;
            itemUnitsData.InventoryUnitOfMeasureCode = field4.Value;
            itemUnitsData.InventoryUnitOfMeasureName = field5.Value;
            itemUnitsData.UnitOfMeasureGroupId = field6.Value;
            itemUnitsDataList.Add(itemUnitsData);
            ctRecordset.MoveNext();
          }

          return itemUnitsDataList;
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    internal static List<int> GetUnitOfMeasureGroupIds()
    {
      try
      {
        Company.QueryManager query = new Company.QueryManager();
        query.SimpleTableName = "OUGP";
        query.SetSimpleResultFields("UgpEntry");
        using (Company.CTRecordset ctRecordset = query.ExecuteSimpleParameters(""))
        {
          int recordCount = ctRecordset.RecordCount;
          // Returns an empty list when no unit of measure groups exist.
          if (recordCount == 0) return new List<int>(1);
          List<int> intList = new List<int>(1);
          for (int index = 0; index < recordCount; ++index)
          {
            intList.Add(ctRecordset.Fields.Item("UgpEntry").Value);
            ctRecordset.MoveNext();
          }

          return intList;
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    internal static void InitializeVendorsNames()
    {
      try
      {
        VendorsNames.Clear();
        using (Company.CTRecordset ctRecordset = new MRPBaseQueries().GetVendorsNames())
        {
          int recordCount = ctRecordset.RecordCount;
          if (recordCount == 0) return;
          for (int index = 0; index < recordCount; ++index)
          {
            // Dictionary.Add throws on a duplicate vendor code; the empty catch then stops
            // loading, so the cache keeps only the vendors read before that row.
            VendorsNames.Add(ctRecordset.Fields.Item("Code").Value, ctRecordset.Fields.Item("Name").Value);
            ctRecordset.MoveNext();
          }
        }
      }
      catch
      {
      }
    }

    #endregion

    #region Static Fields

    private static CompanyService SapService;

    #endregion

    #region Fields

    private Matrix source;

    private DataTable destination;

    private List<MrpRow> sourceRows;

    #endregion
  }
}
