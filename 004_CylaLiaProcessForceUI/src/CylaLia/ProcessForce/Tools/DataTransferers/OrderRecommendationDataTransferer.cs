/*
 * Loads item unit-of-measure data and vendor names into shared static collections, reads the
 * planning rows of a data table, and looks up the order recommendation documents tied to the rows
 * of a destination table. The two-form constructor checks both forms' types, keeps the source
 * matrix and the destination data table "OrdRecDT", and fixes once whether the duplicate check
 * applies. GetDocumentNo then uses that data table and flag to pick one of two queries. GetOrders
 * runs the data table's XML through ExtractDataTableRows and wraps each parsed row in an
 * OrderData.
 */
namespace CylaLia.ProcessForce.Tools.DataTransferers
{
  #region using

  using System;
  using System.Collections.Generic;
  using System.Linq;

  using SAPbobsCOM;

  using SAPbouiCOM;

  using Application = System.Windows.Forms.Application;
  using Company = CylaLia.Core.DI.Database;
  using Form = SAPbouiCOM.Form;
  using CylaLia.ProcessForce.Tools.MRP;

  #endregion

  #region using

  using global::CylaLia.ProcessForce.API.Queries.MRP;
  using System.Linq;
  using System.Xml.Linq;
  using CylaLia.Core.Connection;
  using CylaLia.Core.DI.Database;
  using CylaLia.ProcessForce.Tools.Validators;

  #endregion

  internal partial class OrderRecommendationDataTransferer
  {
    #region Constructors and Destructors

    /// <summary>
    /// Sets only IsNewMrpEnabled; the source matrix and the destination table stay unassigned, so
    /// GetDocumentNo, which reads the destination table, needs the two-form constructor.
    /// </summary>
    public OrderRecommendationDataTransferer()
    {
      IsNewMrpEnabled = true;
    }

    /// <summary>
    /// Both form types are checked before any item or data source is read, so a wrong form throws
    /// before any field is assigned. The "as" cast leaves source null if item "3" is not a matrix.
    /// </summary>
    public OrderRecommendationDataTransferer(Form srcForm, Form destForm)
    {
      IsNewMrpEnabled = false;
      if (srcForm.TypeEx != "65217") throw new Exception("Invalid source form.");
      if (destForm.TypeEx != "DORBEFEN_OrdRec") throw new Exception("Invalid destination form.");
      source = srcForm.Items.Item("3").Specific as Matrix;
      destination = destForm.DataSources.DataTables.Item("OrdRecDT");
      // The result is fixed here for the object's lifetime and decides which query GetDocumentNo
      // runs.
      isDuplicatingEnabled = CheckDuplicateForItemVendor("");
    }

    #endregion

    #region Methods

    /// <summary>
    /// Rebuilds ItemsUnitsOfMeasure from scratch, keyed by item code. When several records share an
    /// item code, only the first is kept.
    /// </summary>
    internal static void InitializeItemsUnitsOfMeasure()
    {
      try
      {
        ItemsUnitsOfMeasure.Clear();
        Dictionary<int, UnitOfMeasureGroup> groups = UnitOfMeasureGroup.GetUnitOfMeasureGroups();
        foreach (ItemUnitsData itemUnitsData in GetItemsUnitData())
          if (!ItemsUnitsOfMeasure.ContainsKey(itemUnitsData.ItemCode)) ItemsUnitsOfMeasure.Add(
            itemUnitsData.ItemCode,
            itemUnitsData
          );

        // Items whose UnitOfMeasureGroupId is not in the groups dictionary are skipped, so the
        // remaining items still receive their unit list.
        foreach (KeyValuePair<string, ItemUnitsData> keyValuePair in ItemsUnitsOfMeasure.Where(kv => groups.ContainsKey(kv.Value.UnitOfMeasureGroupId)))
          foreach (UnitOfMeasure unitOfMeasure in groups[keyValuePair.Value.UnitOfMeasureGroupId].UnitOfMeasures)
          {
            // Each item gets its own copy of every unit in its group, so items sharing a group do
            // not share UnitOfMeasure instances.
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
      catch { throw; }
    }

    /// <summary>
    /// Builds one ItemUnitsData per recordset row; returns an empty list when the query yields no
    /// rows.
    /// </summary>
    internal static List<ItemUnitsData> GetItemsUnitData()
    {
      try
      {
        using (Company.CTRecordset ctRecordset = new MRPBaseQueries().GetItemsUnitOfMeasureData())
        {
          int recordCount = ctRecordset.RecordCount;
          if (recordCount == 0) return new List<ItemUnitsData>(1);
          List<ItemUnitsData> itemUnitsDataList = new List<ItemUnitsData>(1);
          // The field handles are taken once, and the loop reads their Value after each MoveNext,
          // so every read gives the current record's value.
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

    /// <summary>
    /// Reads UgpEntry from every OUGP row, passing an empty parameter string; an empty result gives
    /// an empty list.
    /// </summary>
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

    /// <summary>
    /// Refills VendorsNames as code to name. Any exception, including Add meeting a repeated code,
    /// is caught and ends the load, keeping the pairs already added.
    /// </summary>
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

    /// <summary>
    /// Matrix item "3" of the validated source form, set only by the two-form constructor.
    /// </summary>
    private Matrix source;

    private List<MrpRow> sourceRows;

    #endregion

    /// <summary>
    /// Collects column "7" from every destination row and passes only its smallest and largest
    /// values, with AbsNo, to the query. Example: values "A1", "A3", "A2" give the range "A1" to
    /// "A3". An empty table returns an empty list without querying.
    /// </summary>
    public List<ProcessedOrderRecommendation> GetDocumentNo(string AbsNo)
    {
        var documentNoList = new List<string>(1);
        for (var i = 0; i < destination.Rows.Count; i++)
        {
            documentNoList.Add(destination.GetValue("7", i));
        }
        if (documentNoList.Count == 0)
            return new List<ProcessedOrderRecommendation>(1);

        // With the duplicate check on, the query also takes the company date, and each result
        // carries the vendor code as well as the document and item.
        if (isDuplicatingEnabled)
        {
            try
            {
                // Convert.ToInt32 throws on a non-numeric AbsNo, and the surrounding catch rewraps
                // that with the message prefix.
                using (var recordset = new MRPBaseQueries().GetDuplicateOrderRecommendationDocumentIds(string.Empty, documentNoList.Min(), documentNoList.Max(), Convert.ToInt32(AbsNo), ConnectionHolder.GetCompanyDate(string.Empty)))
                {
                    var recordCount = recordset.RecordCount;
                    if (recordCount == 0)
                        return new List<ProcessedOrderRecommendation>(1);

                    var ordersToReprocessing = new List<ProcessedOrderRecommendation>();
                    for (var i = 0; i < recordCount; i++)
                    {
                        var processedRecommendation = new ProcessedOrderRecommendation
                        {
                            DocumentId = recordset.Fields.Item("DocEntry").Value,
                            CardCode = recordset.Fields.Item("U_VendorCode").Value,
                            ItemCode = recordset.Fields.Item("ItemCode").Value
                        };

                        ordersToReprocessing.Add(processedRecommendation);
                        recordset.MoveNext();
                    }
                    return ordersToReprocessing;
                }
            }
            catch (Exception ex)
            {
                // The original exception stays as the inner exception, so its stack trace is kept.
                throw new Exception($"Recommendation data retrieving failure: {ex.Message}", ex);
            }
        }

        try
        {
            // Without the duplicate check, the query has no date, and results carry only the
            // document entry and item code.
            using (var recordset = new MRPBaseQueries().GetOrderRecommendationDocumentIds(string.Empty, documentNoList.Min(),
                documentNoList.Max(), Convert.ToInt32(AbsNo)))
            {
                var recordCount = recordset.RecordCount;
                if (recordCount == 0)
                    return new List<ProcessedOrderRecommendation>();

                var ordersToReprocessing = new List<ProcessedOrderRecommendation>();
                for (var i = 0; i < recordCount; i++)
                {
                    var processedRecommendation = new ProcessedOrderRecommendation
                    {
                        DocumentId = recordset.Fields.Item("DocEntry").Value,
                        ItemCode = recordset.Fields.Item("ItemCode").Value
                    };

                    ordersToReprocessing.Add(processedRecommendation);
                    recordset.MoveNext();
                }
                return ordersToReprocessing;
            }
        }
        catch (Exception ex)
        {
            throw new Exception($"Recommendation data retrieving failure: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// Parses the data table's XML. Each Row's cells are split by column id: ids starting with "U_"
    /// go into a string-keyed dictionary, and all others are converted to MrpColumn keys. A column
    /// id repeated in one row makes Add throw.
    /// </summary>
    private static List<MrpRow> ExtractDataTableRows(string xmlData)
    {
        var doc = XDocument.Parse(xmlData);
        // Row counter starting at 1, used only as the key of rowsPerKeys.
        var i = 1;
        var rowsPerKeys = new Dictionary<int, Dictionary<MrpColumn, string>>(1);
        var retList = new List<MrpRow>(1);
        foreach (var row in doc.Descendants("Row").Select(node => node).ToList())
        {
            rowsPerKeys.Add(i, new Dictionary<MrpColumn, string>(1));
            var currentRowCells = row.Descendants("Cell").Select(node => node);
            var userDefinedColumns = new Dictionary<string, object>(1);
            foreach (var cell in currentRowCells)
            {
                var columnUiid = cell.Element("ColumnUid").Value;
                if (columnUiid.StartsWith("U_"))
                {
                    userDefinedColumns.Add(columnUiid, cell.Element("Value").Value);
                }
                else
                {
                    // The explicit conversion to MrpColumn decides how a column id string becomes
                    // a key.
                    rowsPerKeys[i].Add((MrpColumn)columnUiid, cell.Element("Value").Value);
                }
            }

            // Each row's fixed and user-defined cells are kept together in one MrpRow, in document
            // order.
            retList.Add(new MrpRow(rowsPerKeys[i], userDefinedColumns, true, false));
            i++;
        }
        return retList;
    }

    /// <summary>
    /// A null table gives an empty list. Any parse or conversion failure is rethrown with a message
    /// prefix and the original as the inner exception.
    /// </summary>
    public static List<OrderData> GetOrders(SAPbouiCOM.DataTable dataTable)
    {
        if (dataTable == null)
            return new List<OrderData>(1);
        try
        {
            var retList = new List<OrderData>(1);
            foreach (var dataRow in ExtractDataTableRows(dataTable.GetAsXML()))
            {
                retList.Add(new OrderData(dataRow));
            }
            return retList;
        }
        catch (Exception ex)
        {
            throw new Exception($"Order data extraction failure: {ex.Message}", ex);
        }
    }
  }
}
