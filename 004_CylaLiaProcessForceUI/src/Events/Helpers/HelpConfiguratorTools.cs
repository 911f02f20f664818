/*
 * Keeps a help-configuration screen's data in sync with the "@DORBEFEN_OHCF" user table through
 * HelpConfig UDO documents, using a UI data table as the editing buffer and semicolon-separated
 * CSV files for export and import. Loading reads every stored code, orders the codes by form type,
 * fills one row per record, then adds a blank row for new input. Saving walks the data table,
 * updates or adds a record for each filled form type and item UID pair, and then deletes stored
 * records that no row matched. Data table and matrix share the column names rowNoCol, frmTypCol,
 * itmUIdCol and hlpFPhCol. Form type choices and item UIDs come from FormDefinitionExtractor.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.FormDefinitionExtractor;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CylaLia.ProcessForce.API.Documents.HelpConfig;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
  internal class HelpConfiguratorTools
  {
    /// <summary>
    /// Returns the Code of each record the simple query on the help-config table yields, or an
    /// empty list when it yields none; any failure is rethrown wrapped.
    /// </summary>
    public static List<string> GetCodes()
    {
      try
      {
        QueryManager queryManager = new QueryManager();
        queryManager.SimpleTableName = "@DORBEFEN_OHCF";
        queryManager.SetSimpleResultFields(new string[] { "Code" });
        using (CTRecordset simpleParameters = queryManager.ExecuteSimpleParameters(""))
        {
          int recordCount = simpleParameters.RecordCount;
          if (recordCount == 0)
            return new List<string>();
          List<string> stringList = new List<string>();
          // The count is taken once and MoveNext follows every read; without MoveNext the same
          // record's Code would be added RecordCount times.
          for (int index = 0; index < recordCount; ++index)
          {
            stringList.Add(simpleParameters.Fields.Item("Code").Value);
            simpleParameters.MoveNext();
          }
          return stringList;
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Code values could not be retrieved.", ex);
      }
    }

    /// <summary>
    /// Binding goes by name to the data source "helpCfgDt", so the form's data table must carry
    /// that UID and those four column names. The dataTable argument only gates the null check.
    /// </summary>
    public static bool BindDataTable(Matrix matrix, DataTable dataTable)
    {
      try
      {
        if (matrix == null || dataTable == null)
          return false;
        matrix.Columns.Item("rowNoCol").DataBind.Bind("helpCfgDt", "rowNoCol");
        matrix.Columns.Item("frmTypCol").DataBind.Bind("helpCfgDt", "frmTypCol");
        matrix.Columns.Item("itmUIdCol").DataBind.Bind("helpCfgDt", "itmUIdCol");
        matrix.Columns.Item("hlpFPhCol").DataBind.Bind("helpCfgDt", "hlpFPhCol");
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Column binding failed.", ex);
      }
    }

    /// <summary>
    /// Rebuilds the column's drop-down, with form types as values and form titles as descriptions.
    /// Both extractors must load before anything is cleared, so a failed load leaves the old values
    /// in place and returns false.
    /// </summary>
    public static bool SetColumnValidValues(
      SAPbouiCOM.Column column,
      List<string> ignoredFormTypes)
    {
      try
      {
        if (column == null)
          return false;
        FormDefinitionExtractor definitionExtractor1 = new FormDefinitionExtractor("FormType");
        FormDefinitionExtractor definitionExtractor2 = new FormDefinitionExtractor("title");
        if (!definitionExtractor1.GetAttributeValues() || !definitionExtractor2.GetAttributeValues())
          return false;
        // Removes entries from the last index downward, so that each removal does not shift the
        // entries still to be removed.
        for (int index = column.ValidValues.Count - 1; index >= 0; --index)
          column.ValidValues.Remove(index, BoSearchKey.psk_Index);
        // The title at the same position under the same key describes each form type. Example:
        // FormType list ["A","B"] with title list ["Title A"] gives A → "Title A" and B → "B",
        // because index 1 is past the title list.
        foreach (string lowerInvariant in definitionExtractor1.AttributeValues.Keys)
        {
          foreach (string key in definitionExtractor1.AttributeValues[lowerInvariant])
          {
            if (!ignoredFormTypes.Contains(key))
            {
              // IndexOf finds the first occurrence, so a form type that appears twice under one
              // key always pairs with the title at its first position.
              int index = definitionExtractor1.AttributeValues[lowerInvariant].IndexOf(key);
              if (definitionExtractor2.AttributeValues.ContainsKey(lowerInvariant) && index < definitionExtractor2.AttributeValues[lowerInvariant].Count)
                column.ValidValues.Add(key, definitionExtractor2.AttributeValues[lowerInvariant][index]);
              else
                column.ValidValues.Add(key, key);
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Valid values initialization failed.", ex);
      }
    }

    /// <summary>
    /// Appends one row and fills it from the UDO loaded by code. The row number shown is 1-based:
    /// with three rows already present, the new row has index 3 and rowNoCol 4.
    /// </summary>
    private static bool AddData(DataTable dataTable, string code)
    {
      try
      {
        if (dataTable == null || dataTable.Columns.Count == 0 || string.IsNullOrEmpty(code))
          return false;
        dataTable.Rows.Add(1);
        API.Documents.HelpConfig.IHelpConfig helpConfig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptHelpConfig) as API.Documents.HelpConfig.IHelpConfig;
        helpConfig.GetByKey(code);
        int rowNo = dataTable.Rows.Count - 1;
        dataTable.SetValue("rowNoCol", rowNo, rowNo + 1);
        dataTable.SetValue("frmTypCol", rowNo, helpConfig.U_FormType);
        dataTable.SetValue("itmUIdCol", rowNo, helpConfig.U_ItemUniqueId);
        dataTable.SetValue("hlpFPhCol", rowNo, helpConfig.U_HelpFilePath);
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Data adding failed.", ex);
      }
    }

    /// <summary>
    /// True when at least one record has both the given form type and the given item UID.
    /// </summary>
    private static bool HelpConfigExists(string formType, string itemUniqueId)
    {
      try
      {
        QueryManager queryManager = new QueryManager();
        queryManager.SimpleTableName = "@DORBEFEN_OHCF";
        queryManager.SetSimpleResultFields(new string[] { "Code" });
        queryManager.SetSimpleWhereFields(new string[] { "U_FormType", "U_ItemUniqueId" });
        using (CTRecordset simpleParameters = queryManager.ExecuteSimpleParameters("", new object[2]{ formType, itemUniqueId }))
          return simpleParameters.RecordCount != 0;
      }
      catch (Exception ex)
      {
        throw new Exception("Existence checking failed.", ex);
      }
    }

    /// <summary>
    /// Replaces the table contents with the stored records in form-type order, then adds one blank
    /// row numbered with the new count. Example: two records give rows 1 and 2 plus blank row 3.
    /// </summary>
    public static bool LoadData(DataTable dataTable)
    {
      try
      {
        if (dataTable == null || dataTable.Columns.Count == 0)
          return false;
        dataTable.Rows.Clear();
        // Sort loads and checks every code before any row is added, so a code that cannot be
        // loaded leaves the table cleared and empty.
        foreach (string code in Sort(GetCodes()))
          AddData(dataTable, code);
        dataTable.Rows.Add(1);
        dataTable.SetValue("rowNoCol", dataTable.Rows.Count - 1, dataTable.Rows.Count);
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Data loading failed.", ex);
      }
    }

    /// <summary>
    /// Loads each code's UDO and orders the codes by form type. A GetByKey result other than 0
    /// aborts the whole sort. List.Sort is not stable, so codes that share a form type may come
    /// back in any order.
    /// </summary>
    private static List<string> Sort(List<string> codes)
    {
      List<HelpConfiguratorTools.SortData> sortDataList = new List<HelpConfiguratorTools.SortData>();
      List<string> stringList = new List<string>();
      try
      {
        int num = 0;
        foreach (string code in codes)
        {
          API.Documents.HelpConfig.IHelpConfig helpConfig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptHelpConfig) as API.Documents.HelpConfig.IHelpConfig;
          if (helpConfig.GetByKey(code) == 0)
            sortDataList.Add(new HelpConfiguratorTools.SortData(code, helpConfig.U_FormType));
          else
            throw new Exception(string.Format("Data could not be retrieved: {0}.", code));
          ++num;
        }
        sortDataList.Sort();
        foreach (HelpConfiguratorTools.SortData sortData in sortDataList)
          stringList.Add(sortData.Code);
        return stringList;
      }
      catch (Exception ex)
      {
        throw new Exception("Sorting failed.", ex);
      }
    }

    /// <summary>
    /// Reads the three text columns of one row. The index must lie in 0..Count-1; the casts assume
    /// those columns hold strings.
    /// </summary>
    private static HelpConfiguratorTools.HelpConfig GetHelpConfigData(
      DataTable dataTable,
      int rowNo)
    {
      try
      {
        if (rowNo < 0 || rowNo >= dataTable.Rows.Count)
          throw new Exception("Invalid row number.");
        string formType = (string) dataTable.GetValue("frmTypCol", rowNo);
        string itemUniqueId = (string) dataTable.GetValue("itmUIdCol", rowNo);
        string helpFilePath = (string) dataTable.GetValue("hlpFPhCol", rowNo);
        return new HelpConfiguratorTools.HelpConfig(formType, itemUniqueId, helpFilePath);
      }
      catch (Exception ex)
      {
        throw new Exception("HelpConfig retriving data failed.", ex);
      }
    }

    /// <summary>
    /// Deletes every stored code that is absent from processed. Each one must still load by key
    /// (result 0) before Delete is called. The method returns false only for null lists.
    /// </summary>
    private static bool Delete(List<string> processed, List<string> codes)
    {
      try
      {
        if (processed == null || codes == null)
          return false;
        foreach (string code in codes)
        {
          if (!processed.Contains(code))
          {
            API.Documents.HelpConfig.IHelpConfig helpConfig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptHelpConfig) as API.Documents.HelpConfig.IHelpConfig;
            if (helpConfig.GetByKey(code) != 0)
              throw new Exception(string.Format("HelpConfig UDO object could not be retrieved: {0}.", code));
            if (helpConfig.Delete() != 0)
              throw new Exception(string.Format("HelpConfig UDO object could not be deleted: {0}.", helpConfig.Code));
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("HelpConfig data deleting failed.", ex);
      }
    }

    /// <summary>
    /// Writes the table back to the UDO table, matching rows to records by form type plus item UID
    /// rather than by code.
    /// </summary>
    public static bool SaveData(DataTable dataTable)
    {
      try
      {
        if (dataTable == null || dataTable.Columns.Count == 0)
          return false;
        List<string> processed = new List<string>();
        // Codes are captured before any Add, so records created in this pass are never among the
        // delete candidates.
        List<string> codes = GetCodes();
        for (int rowNo = 0; rowNo < dataTable.Rows.Count; ++rowNo)
        {
          HelpConfiguratorTools.HelpConfig helpConfigData = GetHelpConfigData(dataTable, rowNo);
          // Rows with both key fields empty, such as the trailing blank row, are skipped. A row
          // with only one of them filled stops the save with an error.
          if (!string.IsNullOrEmpty(helpConfigData.FormType) || !string.IsNullOrEmpty(helpConfigData.ItemUniqueId))
          {
            if (string.IsNullOrEmpty(helpConfigData.FormType))
              throw new Exception("Form type value must be defined.");
            if (string.IsNullOrEmpty(helpConfigData.ItemUniqueId))
              throw new Exception("Item unique ID value must be defined.");
            API.Documents.HelpConfig.IHelpConfig helpConfig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptHelpConfig) as API.Documents.HelpConfig.IHelpConfig;
            if (helpConfig.GetByFormTypeItemUid(helpConfigData.FormType, helpConfigData.ItemUniqueId))
            {
              // A matched record is marked as kept whether or not its path changed. It is updated
              // only when the path differs.
              processed.Add(helpConfig.Code);
              if (!helpConfig.U_HelpFilePath.Equals(helpConfigData.HelpFilePath))
              {
                helpConfig.U_HelpFilePath = helpConfigData.HelpFilePath;
                if (helpConfig.Update() != 0)
                  throw new Exception(string.Format("HelpConfig UDO object could not be updated: {0}.", helpConfig.Code));
              }
            }
            else
            {
              helpConfig.U_FormType = helpConfigData.FormType;
              helpConfig.U_ItemUniqueId = helpConfigData.ItemUniqueId;
              helpConfig.U_HelpFilePath = helpConfigData.HelpFilePath;
              if (helpConfig.Add() != 0)
                throw new Exception(string.Format("HelpConfig UDO object could not be added: {0}.", helpConfig.Code));
            }
          }
        }
        // Runs after all rows are written, so it removes only stored records that no current row
        // matched. Adds or updates done before a thrown error stay saved.
        if (!Delete(processed, codes))
          throw new Exception("Deleting of disposed data failed.");
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Data saving failed.", ex);
      }
    }

    /// <summary>
    /// Acts only on forms of type "DORBEFEN_HelpConfig", setting the "infoLbl" caption to the
    /// translated message. Other forms get false.
    /// </summary>
    public static bool SetInfoMessage(Form form)
    {
      try
      {
        if (form.TypeEx != "DORBEFEN_HelpConfig")
          return false;
        (form.Items.Item("infoLbl").Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_InfoMessage");
        return true;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// The path must be an existing directory. Each row becomes one line of row number, form type,
    /// item UID and help path joined by ';', including the blank trailing row.
    /// </summary>
    public static bool ExportToCsv(string path, DataTable dataTable)
    {
      try
      {
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
          return false;
        if (dataTable == null)
          return false;
        StringBuilder str = new StringBuilder();
        for (int index = 0; index < dataTable.Rows.Count; ++index)
        {
          str.Append(dataTable.GetValue("rowNoCol", index));
          str.Append(";");
          str.Append(dataTable.GetValue("frmTypCol", index));
          str.Append(";");
          str.Append(dataTable.GetValue("itmUIdCol", index));
          str.Append(";");
          str.AppendLine(dataTable.GetValue("hlpFPhCol", index));
        }
        // The file name is "CSV_" plus the local time to the second, so a second export into the
        // same folder within the same second overwrites the first.
        using (StreamWriter streamWriter = new StreamWriter(Path.Combine(path, string.Format("CSV_{0}.csv", DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss")))))
        {
          streamWriter.Write(str.ToString());
          streamWriter.Close();
        }
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Export to CSV failed.", ex);
      }
    }

    /// <summary>
    /// Splits each line on ';' and keeps it only when fields 1 and 2 (form type, item UID) are
    /// non-empty. Field 0, the exported row number, is ignored. A line with fewer than three
    /// fields, including an empty line, makes the read fail, and a kept line needs a fourth field.
    /// </summary>
    private static List<HelpConfiguratorTools.HelpConfig> ReadCsvFile(string filePath)
    {
      List<HelpConfiguratorTools.HelpConfig> helpConfigList = new List<HelpConfiguratorTools.HelpConfig>();
      try
      {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
          throw new Exception("Invalid file path.");
        string str = string.Empty;
        string[] strArray = null;
        using (TextReader textReader = (TextReader) new StreamReader(filePath))
        {
          while ((str = textReader.ReadLine()) != null)
          {
            strArray = str.Split(';');
            if (!string.IsNullOrEmpty(strArray[1]) && !string.IsNullOrEmpty(strArray[2]))
              helpConfigList.Add(new HelpConfiguratorTools.HelpConfig(strArray[1], strArray[2], strArray[3]));
          }
        }
        return helpConfigList;
      }
      catch (Exception ex)
      {
        throw new Exception("CSV file read failed.", ex);
      }
    }

    /// <summary>
    /// The whole file is parsed before the table is cleared, so a read failure leaves the current
    /// rows untouched. Imported rows are renumbered from 1 and are only stored in the database when
    /// SaveData runs.
    /// </summary>
    public static bool ImportCsvFile(string filePath, DataTable dataTable)
    {
      try
      {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
          return false;
        if (dataTable == null)
          return false;
        List<HelpConfiguratorTools.HelpConfig> configList = HelpConfiguratorTools.ReadCsvFile(filePath);
        dataTable.Rows.Clear();
        int rowNo = 0;
        foreach (HelpConfiguratorTools.HelpConfig helpConfig in configList)
        {
          dataTable.Rows.Add(1);
          dataTable.SetValue("rowNoCol", rowNo, rowNo + 1);
          dataTable.SetValue("frmTypCol", rowNo, helpConfig.FormType);
          dataTable.SetValue("itmUIdCol", rowNo, helpConfig.ItemUniqueId);
          dataTable.SetValue("hlpFPhCol", rowNo, helpConfig.HelpFilePath);
          ++rowNo;
        }
        dataTable.Rows.Add(1);
        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("CSV file import failed.", ex);
      }
    }

    /// <summary>
    /// Finds the definition file for the form type and returns the uid attribute of every item
    /// element at any depth, in document order, duplicates kept. It returns an empty list when
    /// definitions cannot load or no file matches.
    /// </summary>
    public static List<string> GetItemsUniqueIds(string formType)
    {
      try
      {
        List<string> values = new List<string>();
        FormDefinitionExtractor definitionExtractor = new FormDefinitionExtractor("FormType");
        if (!definitionExtractor.GetAttributeValues())
          return values;
        string filePath = definitionExtractor.GetFilePath(formType);
        if (string.IsNullOrEmpty(filePath))
          return values;
        foreach (string str in System.Xml.Linq.XDocument.Load(filePath).Descendants((System.Xml.Linq.XName)"item").Where<System.Xml.Linq.XElement>(item => item.Attribute((System.Xml.Linq.XName)"uid") != null).Select<System.Xml.Linq.XElement, string>(item => item.Attribute((System.Xml.Linq.XName)"uid").Value))
          values.Add(str);
        return values;
      }
      catch (Exception ex)
      {
        throw new Exception("Retrieving of form's items failed.", ex);
      }
    }

    /// <summary>
    /// Holds one row's form type, item UID and help path while rows pass between the data table,
    /// CSV reading and SaveData.
    /// </summary>
    private class HelpConfig
    {
      private string formType;
      private string itemUniqueId;
      private string helpFilePath;

      public HelpConfig(string formType, string itemUniqueId, string helpFilePath)
      {
        this.formType = formType;
        this.itemUniqueId = itemUniqueId;
        this.helpFilePath = helpFilePath;
      }

      public string FormType
      {
        get => this.formType;
        set => this.formType = value;
      }

      public string ItemUniqueId
      {
        get => this.itemUniqueId;
        set => this.itemUniqueId = value;
      }

      public string HelpFilePath
      {
        get => this.helpFilePath;
        set => this.helpFilePath = value;
      }
    }

    /// <summary>
    /// Pairs a code with its form type for sorting. Ordering uses string.CompareTo on FormType
    /// alone; a null FormType on the left-hand item throws inside CompareTo, and the exception
    /// surfaces through Sort.
    /// </summary>
    private class SortData : IComparable<HelpConfiguratorTools.SortData>
    {
      public string FormType;
      public string Code;

      public SortData(string code, string formType)
      {
        Code = code;
        FormType = formType;
      }

      public int CompareTo(HelpConfiguratorTools.SortData other)
      {
        try
        {
          return FormType.CompareTo(other.FormType);
        }
        catch (Exception ex)
        {
          throw;
        }
      }
    }
  }
}
