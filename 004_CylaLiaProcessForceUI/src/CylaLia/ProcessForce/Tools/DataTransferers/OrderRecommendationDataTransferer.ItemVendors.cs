/*
 * Collects vendor and matrix data for order recommendations, using query recordsets that are
 * always disposed by a using block once read. A configuration flag decides whether vendor rows are
 * created. An item's vendors are assembled into one list with its default vendor first. Business
 * partner names are looked up by code. The matrix is serialized to XML and turned into MRP rows
 * keyed by MrpColumn.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Queries.Queries;
using CylaLia.ProcessForce.Tools.Helpers;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
  internal partial class OrderRecommendationDataTransferer
  {
    /// <summary>
    /// Passes "1" as the Code filter; the result is true only when that row exists and
    /// U_MrpCreateVendorRow is exactly "Y", so a missing row, an empty value or any other text
    /// gives false.
    /// </summary>
    public static bool CheckDuplicateForItemVendor(string token)
    {
      QueryManager queryManager = new QueryManager();
      queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
      queryManager.SetSimpleResultFields(new string[1]
      {
        "U_MrpCreateVendorRow"
      });
      queryManager.SetSimpleWhereFields(new string[1]
      {
        "Code"
      });
      using (CTRecordset ctRecordset = queryManager.ExecuteSimpleParameters(token, "1"))
      {
        bool createVendorRow;
        if (ctRecordset.RecordCount == 0)
        {
          createVendorRow = false;
        }
        else
        {
          string str = ctRecordset.Fields.Item("U_MrpCreateVendorRow").Value;
          if (string.IsNullOrEmpty(str))
            createVendorRow = false;
          else
            createVendorRow = str == "Y";
        }
        return createVendorRow;
      }
    }

    /// <summary>
    /// The default vendor is added first with percentage 0, and the item vendor rows then fill in
    /// percentages. For example, default V1 with rows (V2, 40) and (V1, 60) gives [V1 default 60,
    /// V2 non-default 40].
    /// </summary>
    private List<VendorData> GetItemVendors(string token, string itemCode)
    {
      string defaultVendorCode = "";
      List<VendorData> vendorDataList = new List<VendorData>(1);
      using (CTRecordset itemVendorCode = new MRPBaseQueries().GetDefaultVendorCode(token, itemCode))
      {
        // With no default vendor record, defaultVendorCode stays empty, and the promotion branch
        // below is then used.
        if (itemVendorCode.RecordCount != 0)
        {
          defaultVendorCode = itemVendorCode.Fields.Item("U_VendorCode").Value;
          VendorData vendorData = new VendorData();
          vendorData.Code = defaultVendorCode;
          vendorData.IsDefault = true;
          vendorData.Percentage = 0.0;
          vendorDataList.Add(vendorData);
        }
      }
      using (CTRecordset itemVendors = new MRPBaseQueries().GetItemVendors(token, itemCode, CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("")))
      {
        int recordCount = itemVendors.RecordCount;
        // Returns the list holding only the default vendor, or an empty list, when the item has no
        // vendor rows.
        if (recordCount == 0)
          return vendorDataList;
        int num = 0;
        while (num < recordCount)
        {
          dynamic vendorCode = itemVendors.Fields.Item("U_VendorCode").Value;
          dynamic percentage = itemVendors.Fields.Item("U_Percentage").Value;
          // With no default vendor, the first returned row is promoted to default and keeps its
          // own percentage; later rows are added as non-default.
          if (num == 0 && string.IsNullOrEmpty(defaultVendorCode))
          {
            VendorData vendorData = new VendorData();
            vendorData.Code = vendorCode;
            vendorData.IsDefault = true;
            vendorData.Percentage = percentage;
            vendorDataList.Add(vendorData);
          }
          else
          {
            // A row matching the default vendor only updates that entry's percentage, so the
            // default is never listed twice.
            if (!string.IsNullOrEmpty(defaultVendorCode) && vendorCode == defaultVendorCode)
            {
              VendorData vendorData = vendorDataList.Where<VendorData>(x => x.Code == defaultVendorCode).FirstOrDefault<VendorData>();
              if (vendorData != null)
                vendorData.Percentage = percentage;
            }
            else
            {
              VendorData vendorData = new VendorData();
              vendorData.Code = vendorCode;
              vendorData.IsDefault = false;
              vendorData.Percentage = percentage;
              vendorDataList.Add(vendorData);
            }
          }
          itemVendors.MoveNext();
          ++num;
        }
        return vendorDataList;
      }
    }

    /// <summary>
    /// Returns an empty string when no business partner has the given CardCode.
    /// </summary>
    private string GetVendorName(string token, string vendorCode)
    {
      QueryManager queryManager = new QueryManager();
      queryManager.SimpleTableName = "OCRD";
      queryManager.SetSimpleResultFields(new string[1]
      {
        "CardName"
      });
      queryManager.SetSimpleWhereFields(new string[1]
      {
        "CardCode"
      });
      using (CTRecordset ctRecordset = queryManager.ExecuteSimpleParameters(token, vendorCode))
      {
        if (ctRecordset.RecordCount == 0)
          return "";
        else
          return ctRecordset.Fields.Item("CardName").Value;
      }
    }

    /// <summary>
    /// Rows are numbered from 1 in XML document order. Columns whose ID starts with "U_" are
    /// skipped.
    /// </summary>
    public List<MrpRow> ExtractMatrixRows()
    {
      XDocument data = XDocument.Parse(this.source.SerializeAsXML(BoMatrixXmlSelect.mxs_All));
      int rowKey = 1;
      Dictionary<int, Dictionary<MrpColumn, string>> dictionary = new Dictionary<int, Dictionary<MrpColumn, string>>(1);
      foreach (XElement xelement1 in data.Descendants((XName) "Row").Select<XElement, XElement>(node => node).ToList<XElement>())
      {
        dictionary.Add(rowKey, new Dictionary<MrpColumn, string>(1));
        foreach (XElement element in xelement1.Descendants((XName) "Column").Select<XElement, XElement>(node => node))
        {
          if (!element.Element((XName) "ID").Value.StartsWith("U_"))
          {
            // Any exception while casting the ID, converting a date or adding a duplicate column
            // key is swallowed, so that column is dropped from the row.
            try
            {
              if ((MrpColumn) element.Element((XName) "ID").Value == MrpColumn.ReleaseDate || (MrpColumn) element.Element((XName) "ID").Value == MrpColumn.DueDate || (MrpColumn) element.Element((XName) "ID").Value == MrpColumn.FirstRequestDate)
              {
                // Release, due and first request dates are normalized to yyyyMMdd text. All other
                // values are stored as displayed.
                DateTime date = AdministrationTools.ConvertToDate(element.Element((XName) "Value").Value, true);
                dictionary[rowKey].Add((MrpColumn) element.Element((XName) "ID").Value, date.ToString("yyyyMMdd"));
              }
              else
                dictionary[rowKey].Add((MrpColumn) element.Element((XName) "ID").Value, element.Element((XName) "Value").Value);
            }
            catch
            {
            }
          }
        }
        ++rowKey;
      }
      IEnumerable<int> ints = dictionary.Keys;
      List<MrpRow> mrpRowList = new List<MrpRow>(1);
      // Keys are added in ascending order, so the MrpRow list keeps the matrix row order. Each row
      // is built with both flags set to true.
      foreach (int key in ints)
        mrpRowList.Add(new MrpRow(dictionary[key], true, true));
      return mrpRowList;
    }
  }
}
