/*
 * Fills the first page of a quality control test creation wizard. On initialization it loads the
 * "docTypeDataTable" data table from a generated SQL union with one constant row per supported
 * document type, then sets up the DocTypes grid columns, ticks every row and applies translated
 * captions. It also sets both request dates to today and styles the header pictures and labels.
 * Document properties are collected once from QCTestDocumentsGenerator and cached in a static list
 * shared by every instance. After the form is unfrozen, a short-lived background thread grows it
 * back to its XML size if it came up smaller.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Generators;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
  [LoadForm("DORBEFEN_QCTestWiz", @"UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml", new[] { "DORBEFEN_QCTestWiz" }, RequiredLicenceType.Base, RequiredLicenceType.Batch)]
  public class QualityControlTestsCreationWizardForm : AbstractFormInitializer
  {
    // Keys are grid column UniqueIDs and values are translation message keys; DocumentType and
    // DocumentTypeDescription share one message key.
    private static Dictionary<string, string> columnNameToTranslationMessageMapping;
    private static List<QCTestDocumentsGenerator.DocumentProperties> documnentPropertyList;

    internal static List<QCTestDocumentsGenerator.DocumentProperties> DocumnentPropertyList
    {
      get
      {
        // Built on first access in the order of SupportedAutoCreateTestDocumentsTypes, then reused
        // for the rest of the process, so later changes to the supported types are not picked up.
        if (documnentPropertyList == null)
        {
          documnentPropertyList = new List<QCTestDocumentsGenerator.DocumentProperties>();
          foreach (var documentType in QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes)
            documnentPropertyList.Add(QCTestDocumentsGenerator.GetDocumentPropertiesByDocumentType(documentType));
        }

        return documnentPropertyList;
      }
    }

    // *
    // * Constructor
    // *
    public QualityControlTestsCreationWizardForm(SAPbouiCOM.Application application) : base(application)
    {
    }

    public override void InitializeForm(SAPbouiCOM.Form form)
    {
      try
      {
        form.Freeze(true);

        // Initialization of form attributes
        var dataSourcesDt = form.DataSources.DataTables.Item("docTypeDataTable");
        // SetGridStateDocTypes looks up the Selected, DocumentTypeDescription, Transaction,
        // DocumentType and TransactionType columns, which are exactly the aliases this query
        // produces.
        GetDocumentTypesData(dataSourcesDt);

        var DocTypesGrid = (Grid)form.Items.Item("DocTypes").Specific;

        SetGridStateDocTypes(DocTypesGrid);
        // The query returns an empty Selected value, so every document type starts out checked
        // here.
        SetColumnData(dataSourcesDt.Columns.Item("Selected"), "Y");
        SetGridColumnsTranslation(DocTypesGrid);
        UserDataSources userDataSource = form.DataSources.UserDataSources;

        try
        {
          var today = DateTime.Now.Date;
          // The yyyyMMdd format gives eight digits with no separators.
          var todayString = today.ToString("yyyyMMdd");

          // An exception while setting either date is swallowed, so the rest of the initialization
          // still runs.
          userDataSource.Item("reqDate_f").ValueEx = todayString;
          userDataSource.Item("reqDate_t").ValueEx = todayString;
        }
        catch (Exception exc)
        {
        }
        var pictBox2 = (PictureBox)form.Items.Item("PictBox2").Specific;
        pictBox2.Picture = "WIZARD_RM_HEADER_STEP";
        var pictBox1 = (PictureBox)form.Items.Item("PictBox1").Specific;
        pictBox1.Picture = "WIZARD_RM_HEADER_STEP";

        var bLbl1 = form.Items.Item("bLbl1");
        var bLbl2 = form.Items.Item("bLbl2");
        var sLbl1 = form.Items.Item("sLbl1");
        var sLbl2 = form.Items.Item("sLbl2");

        bLbl1.BackColor = 16777215;
        bLbl2.BackColor = 16777215;
        sLbl1.BackColor = 16777215;
        sLbl2.BackColor = 16777215;

        // Releases the COM wrappers obtained above; the form itself is still used by the resize
        // thread below.
        Memory.ReleaseComObject(userDataSource, pictBox1, pictBox2, bLbl1, bLbl2, sLbl1, sLbl2);
        form.Freeze(false);
        // The thread waits 10 ms and then clamps each dimension to at least the XML size. For
        // example, a 400x300 form with a 600x500 XML size becomes 600x500, and a 700x300 form
        // becomes 700x500. Any exception is swallowed so it cannot end the process.
        new System.Threading.Thread((System.Threading.ThreadStart)delegate
        {
          try
          {
            System.Threading.Thread.Sleep(10);
            form.Freeze(true);
            try
            {
              var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
              var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
              form.Resize(width, height);
            }
            finally
            {
              // Runs even if Resize throws, so the form is never left frozen by this thread.
              form.Freeze(false);
            }
          }
          catch
          {

          }
        }).Start();
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    // Writes the same value into cells 0 to Count-1; an empty column is left unchanged.
    public static void SetColumnData(SAPbouiCOM.DataColumn selectColumn, string value)
    {
      try
      {
        var cells = selectColumn.Cells;
        var cellCount = cells.Count;
        for (var i = 0; i < cellCount; i++)
        {
          var cell = cells.Item(i);
          cell.Value = value;
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
    public static void SetGridColumnsTranslation(SAPbouiCOM.Grid grid)
    {
      try
      {
        foreach (SAPbouiCOM.GridColumn item in grid.Columns)
        {
          var itemId = item.UniqueID;
          // Columns without a mapping keep their captions from the form XML.
          if (TryGetValue(itemId))
          {
            var columnName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[itemId]);

            // A translated text that starts with "Translation" is treated as a missing
            // translation, and the existing caption is kept.
            if (!columnName.StartsWith("Translation"))
              item.TitleObject.Caption = columnName;
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
    // Runs before any static member is first used, so the mapping is ready before
    // SetGridColumnsTranslation reads it.
    static QualityControlTestsCreationWizardForm()
    {
      columnNameToTranslationMessageMapping = new Dictionary<string, string> {
        { "Selected", "QualityControlTestsCreationWizardSelectedColumn" },
        { "ObjectType", "QualityControlTestsCreationWizardObjectTypeColumn" },
        { "TransactionType", "QualityControlTestsCreationWizardTransactionTypeColumn" },
        { "DocumentType", "QualityControlTestsCreationWizardDocumentTypeColumn" },
        { "DocumentTypeDescription", "QualityControlTestsCreationWizardDocumentTypeColumn" },
        { "BusinessPartner", "QualityControlTestsCreationWizardBusinessPartnerColumn" },
        { "DocEntry", "QualityControlTestsCreationWizardDocumentNumberColumn" },
        { "DocumentDate", "QualityControlTestsCreationWizardDocumentDateColumn" },
        { "LineNo", "QualityControlTestsCreationWizardLineNoColumn" },
        { "ItemCode", "QualityControlTestsCreationWizardItemCodeColumn" },
        { "ItemName", "QualityControlTestsCreationWizardItemNameColumn" },
        { "Revision", "QualityControlTestsCreationWizardRevisionColumn" },
        { "NumberOfObjects", "QualityControlTestsCreationWizardNumberOfObjectsColumn" },
        { "QCTestForEachObject", "QualityControlTestsCreationWizardQCTestForEachObjectColumn" },
        { "TestProtocolNo", "QualityControlTestsCreationWizardTestProtocolNoColumn" },
        { "Description", "QualityControlTestsCreationWizardDescriptionColumn" },
        { "TransactionCode", "QualityControlTestsCreationWizardTransactionCodeColumn" },
        { "Transaction", "QualityControlTestsCreationWizardTransactionColumn" }
      };
    }
    #region Helper Methods (Translation)
    private static bool TryGetValue(string id)
      => columnNameToTranslationMessageMapping.ContainsKey(id);

    #endregion Helper Methods (Translation)
    // Selected becomes an 80-wide checkbox, and the description and transaction columns become
    // read-only but sortable. DocumentType and TransactionType are hidden from view but remain in
    // the data table.
    private void SetGridStateDocTypes(SAPbouiCOM.Grid grid)
    {
      var selectColumn = grid.Columns.Item("Selected");
      SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
      selectColumn.Width = 80;

      var readOpColumn = grid.Columns.Item("DocumentTypeDescription");
      SetColumnEditable(readOpColumn, false);
      SetColumnSortable(readOpColumn, true);
      readOpColumn.Width = 150;

      var updateOpColumn = grid.Columns.Item("Transaction");
      SetColumnEditable(updateOpColumn, false);
      SetColumnSortable(updateOpColumn, true);
      updateOpColumn.Width = 500;

      SetColumnVisible(grid.Columns.Item("DocumentType"), false);
      SetColumnVisible(grid.Columns.Item("TransactionType"), false);
    }

    // Like the other setters below, this only wraps one COM property assignment and rethrows any
    // failure unchanged.
    public static void SetColumnSortable(SAPbouiCOM.GridColumn whsCodeColumn, bool sortable)
    {
      try
      {
        whsCodeColumn.TitleObject.Sortable = sortable;
      }
      catch (Exception)
      {
        throw;
      }
    }
    public static void SetColumnVisible(GridColumn column, bool isVisible)
    {
      try
      {
        column.Visible = isVisible;
      }
      catch (Exception)
      {
        throw;
      }
    }
    public static void SetColumnEditable(GridColumn column, bool isEditable)
    {
      try
      {
        column.Editable = isEditable;
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
    {
      try
      {
        selectColumn.Type = columnType;
      }
      catch (Exception)
      {
        throw;
      }
    }

    // Doubles single quotes so a value can sit inside an N'...' literal, e.g. O'Brien becomes
    // O''Brien; a null value becomes an empty string.
    private static string EscapeSqlValue(object value)
      => Convert.ToString(value).Replace("'", "''");

    private string GetDocumentTypesQuery()
    {
      var queryList = new List<string>();
      foreach (var documentType in DocumnentPropertyList)
      {
        // Each document type becomes one constant SELECT. HANA requires a FROM clause, so FROM
        // DUMMY is appended there and omitted for other databases.
        queryList.Add($"SELECT N'' \"Selected\", N'{EscapeSqlValue(documentType.DocumentType)}' \"DocumentType\", N'{EscapeSqlValue(documentType.DocumentTypeDescription)}' \"DocumentTypeDescription\", N'{EscapeSqlValue(documentType.TransactionTypeDescription)}' \"Transaction\", N'{EscapeSqlValue(documentType.TransactionType)}' \"TransactionType\"{(ConnectionHolder.DbType == DatabaseType.HANA ? " FROM DUMMY" : "")}");
      }

      // With two document types the result is "SELECT ... \nUNION ALL\nSELECT ..."; with none, the
      // query is an empty string.
      return string.Join("\nUNION ALL\n", queryList);
    }

    private void GetDocumentTypesData(DataTable dataTable)
    {
      string sqlString = GetDocumentTypesQuery();

      // ExecuteQuery replaces the data table's columns and rows with the query result.
      dataTable.ExecuteQuery(sqlString);
    }
  }
}
