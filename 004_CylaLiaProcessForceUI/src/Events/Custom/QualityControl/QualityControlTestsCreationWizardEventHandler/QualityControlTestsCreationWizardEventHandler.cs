/*
 * Drives a two-pane wizard that finds documents for the selected document types and date range and
 * creates quality control tests for the grid rows the user ticks. On pane 1 the user picks
 * document types in the "DocTypes" grid and a date range. Next builds one query per selected type,
 * joins them with UNION ALL into the "docWQTDT" table, and moves to pane 2, where Next (captioned
 * Run) creates tests row by row and reloads the grid. Back clears the results and returns to pane
 * 1. Both panes enable Back and Next through the buttons' editable attribute, and each click
 * checks that attribute before acting. Link arrows in the result grid open the related document,
 * test protocol or operation form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Generators;
using static CylaLia.ProcessForce.API.Generators.QCTestDocumentsGenerator;
using static CylaLia.ProcessForce.API.Queries.Query;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestsCreationWizardEventHandler
{
  /// <summary>
  /// Handles item events for the wizard form only, since HandleEvent accepts only that form type.
  /// The instance keeps selection state between events.
  /// </summary>
  [EnableEvent("DORBEFEN_QCTestWiz")]
  public class QualityControlTestsCreationWizardEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Decides what the next header click on the Selected column writes. It starts true, so the
    /// first click writes "N" to every row and the second writes "Y".
    /// </summary>
    private bool selectAll = true;
    /// <summary>
    /// When true, Next on the first pane does nothing and the wizard stays on pane 1.
    /// </summary>
    private bool wrongSelection;

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      return itemEvent.FormTypeEx == "DORBEFEN_QCTestWiz";
    }
    /// <summary>
    /// Opens the form behind a link arrow in the result grid, chosen by the column that was
    /// clicked. Each case cancels the default link action with SetBubbleEvent(false) only after its
    /// own opening code has run. Exceptions are swallowed, so if a lookup throws before that point
    /// the platform's default link action still runs.
    /// </summary>
    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {

      if (itemEvent.ItemUID.Equals("docWQTDT") == true)
      {
        switch (itemEvent.ColUID)
        {
          case "TestProtocolNo":
            try
            {
              string columnUID = itemEvent.ColUID;
              int row = itemEvent.Row;
              var cellValue = itemEvent.CurrentForm.DataSources.DataTables.Item("docWQTDT").GetValue(columnUID, row);
              // The grid shows the protocol's own number. The master data form is opened by its
              // Code, which is looked up in @DORBEFEN_OTCL.
              var testProtocolCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", cellValue);
              // When no protocol matches the number, no form opens, but the default link action is
              // still cancelled.
              if (!String.IsNullOrEmpty(testProtocolCode))
              {
                FormOpener.OpenMasterDataForm("DORBEFEN_51", testProtocolCode, ObjectTypes.TestProtocol);
              }
              SetBubbleEvent(false);

            }
            catch (Exception)
            { }
            break;
          case "DocEntry":
            try
            {
              string columnUID = itemEvent.ColUID;
              int row = itemEvent.Row;
              SAPbouiCOM.DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("docWQTDT");
              // The DocEntry cell alone cannot tell which form to open. The same row's
              // TransactionType column picks the form in OpenDocumentForm.
              string trasactionCode = dataTable.GetValue(columnUID, row).ToString();
              string transactionType = dataTable.GetValue("TransactionType", row);
              OpenDocumentForm(trasactionCode, transactionType);
              SetBubbleEvent(false);
            }
            catch (Exception)
            { }
            break;
          case "Operation":
            try
            {
              string columnUID = itemEvent.ColUID;
              int row = itemEvent.Row;
              var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("docWQTDT");
              var itemCodeCellValue = dataTable.GetValue(columnUID, row).ToString();
              // The cell value goes to GetOperationCode as its second argument, with an empty
              // first argument. The code it returns opens the operation master data form.
              var operationCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, itemCodeCellValue);
              ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, ObjectTypes.Operation);
              SetBubbleEvent(false);
            }
            catch (Exception)
            { }
            break;
          default:
            break;
        }
      }
    }
    /// <summary>
    /// Maps a two-letter transaction type to the form that shows the document. Standard documents
    /// open through the application's OpenForm with the document number as key, and job receipts
    /// and manufacturing orders open through FormOpener. BT, ST and IT share the stock transfer
    /// form, and MN and MO share the manufacturing order form. Any other type opens nothing.
    /// </summary>
    private static void OpenDocumentForm(string documentNo, string transactionType)
    {
      switch (transactionType)
      {
        case "PG":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceiptPO, "", documentNo);
          break;
        case "PP":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, "", documentNo);
          break;
        case "PI":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoice, "", documentNo);
          break;
        case "SS":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order, "", documentNo);
          break;
        case "SD":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_DeliveryNotes, "", documentNo);
          break;
        case "SI":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Invoice, "", documentNo);
          break;
        case "GR":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceipt, "", documentNo);
          break;
        case "PR":
          ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_53", documentNo, ObjectTypes.JobReceipt);
          break;
        case "BT":
        case "ST":
        case "IT":
          CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_StockTransfers, "", documentNo);
          break;
        case "MN":
        case "MO":
          ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", documentNo, ObjectTypes.ManufacturingOrder);
          break;
      }

    }


    /// <summary>
    /// Row -1 is the grid's column header. A press on the Selected header toggles every row through
    /// FillColumnInRows, using selectAll to alternate between clearing and setting.
    /// </summary>
    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {

      var form = itemEvent.CurrentForm;

      if (itemEvent.ItemUID.Equals("docWQTDT"))
      {
        if (itemEvent.Row == -1 && itemEvent.ColUID.Equals("Selected"))
        {
          if (selectAll == true)
          {
            selectAll = !selectAll;
            FillColumnInRows(itemEvent.ColUID, "N");
          }
          else
          {
            FillColumnInRows(itemEvent.ColUID, "Y");
            selectAll = !selectAll;
          }
        }
      }
    }
    /// <summary>
    /// Double-clicking the Selected column of either grid toggles all its rows. Each call returns
    /// at once unless both the item and the column match, so at most one of the two calls acts.
    /// </summary>
    public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
    {
      SetCheckBoxesInColumn(itemEvent, "DocTypes", "Selected");
      SetCheckBoxesInColumn(itemEvent, "docWQTDT", "Selected");
    }

    /// <summary>
    /// Row 0 decides the new value for every row. If row 0 is "Y", all rows become "N"; otherwise
    /// all become "Y". The form is frozen during the loop and unfrozen in finally, even if a cell
    /// write throws.
    /// </summary>
    private static void SetCheckBoxesInColumn(PItemEvent itemEvent, string gridUid, string columnUid)
    {
      if (!itemEvent.ItemUID.Equals(gridUid) || !itemEvent.ColUID.Equals(columnUid))
      {
        return;
      }

      SAPbouiCOM.Form form = itemEvent.CurrentForm;
      try
      {
        form.Freeze(true);
        dynamic objSpecific = itemEvent.CurrentForm.Items.Item(gridUid).Specific;
        bool value = (!(objSpecific.DataTable.GetValue(columnUid, 0) == "Y"));

        for (int i = 0; i < objSpecific.DataTable.Rows.Count; i++)
          objSpecific.DataTable.SetValue(columnUid, i, value ? "Y" : "N");
      }
      finally
      {
        form.Freeze(false);
      }

    }
    /// <summary>
    /// Routes the wizard's buttons. Back and Next act only when their editable attribute in OK mode
    /// is true, which is how the other branch disables them.
    /// </summary>
    public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
    {


      SAPbouiCOM.Form form = itemEvent.CurrentForm;
      SAPbouiCOM.Items items = form.Items;
      var backBtnItem = items.Item("BackBtn");
      var nextBtnItem = items.Item("NextBtn");
      switch (itemEvent.ItemUID)
      {

        case "CancBtn":
          form.Close();
          break;
        case "BackBtn":
          if (backBtnItem.GetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, BoAutoFormMode.afm_Ok) !=
              BoModeVisualBehavior.mvb_True)
            break;

          //step set
          form.PaneLevel = 1;
          // Returning to pane 1 makes DocTypes the settings matrix, disables Back, enables Next
          // with its Next caption and empties the result table. A later Next therefore reloads
          // from scratch.
          form.Freeze(true);
          var backBtn = backBtnItem.Specific;
          var nextBtn = nextBtnItem.Specific;
          try
          {
            form.Settings.Enabled = true;
            form.Settings.MatrixUID = "DocTypes";
            backBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
            nextBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
            nextBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestsCreationWizard_Next");
            var dt = form.DataSources.DataTables.Item("docWQTDT");
            dt.Rows.Clear();
          }
          catch (Exception)
          {
          }
          finally
          {

            Memory.ReleaseComObject(backBtnItem, backBtn, nextBtnItem, nextBtn);
            form.Freeze(false);
          }
          break;
        case "NextBtn":
          if (nextBtnItem.GetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, BoAutoFormMode.afm_Ok) !=
              BoModeVisualBehavior.mvb_True)
            break;
          // On pane 1, Next switches to pane 2, enables Back and disables Next until the load
          // finishes. The load re-enables Next, now captioned Run, only when it found records.
          if (form.PaneLevel == 1)
          {
            if (this.wrongSelection)
              break;

            //step set
            form.PaneLevel = 2;
            var backBtnSpecific = backBtnItem.Specific;
            var nextBtnSpecific = nextBtnItem.Specific;
            try
            {
              form.Freeze(true);
              form.Settings.Enabled = true;
              form.Settings.MatrixUID = "docWQTDT";
              backBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
              nextBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

            }
            catch (Exception)
            {
            }
            finally
            {
              Memory.ReleaseComObject(backBtnItem, backBtnSpecific);
              form.Freeze(false);
            }
            try
            {
              form.Freeze(true);
              // Passing true ticks Selected on every loaded row.
              var recordExists = GetDataForDataTableInSecondStep(itemEvent, true);
              nextBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, recordExists ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
              nextBtnSpecific.Caption = Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestsCreationWizard_Run");
            }
            catch (Exception)
            {
            }
            finally
            {
              Memory.ReleaseComObject(nextBtnItem, nextBtnSpecific);
              form.Freeze(false);
            }
          }
          else if (form.PaneLevel == 2)
          {
            try
            {
              form.Freeze(true);
              // Creates tests for every ticked row. CreateQCTest reports each row's result on the
              // status bar and catches its own errors, so one failing row does not stop the rest.
              foreach (int row in this.GetSelectedRows(form))
                CreateQCTest(form, row);

              // Reloads the grid with the same date range and passes false, so Selected is not
              // forced to "Y" on the reloaded rows. Run stays enabled only if the reload returned
              // rows.
              var recordExists = GetDataForDataTableInSecondStep(itemEvent, false);
              nextBtnItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, recordExists ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
            }
            catch (Exception)
            {
            }
            finally
            {
              form.Freeze(false);
            }
          }

          break;
        case "ClosBtn":
          form.Close();
          break;
      }
      Memory.ReleaseComObject(backBtnItem, nextBtnItem, items, form);
    }
    /// <summary>
    /// True when either end of the pair is non-empty. For example ("", "B") gives true, and only
    /// ("", "") gives false.
    /// </summary>
    private bool HasValue(Tuple<string, string> valuePair)
    {
      if (!string.IsNullOrEmpty(valuePair.Item1) || !string.IsNullOrEmpty(valuePair.Item2))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Joins values with a carriage return placed only between them. Adding "A" and then "B" gives
    /// "A\rB", with no leading separator.
    /// </summary>
    private void AddValue(System.Text.StringBuilder valueList, string value)
    {
      if (valueList.Length > 0)
      {
        valueList.Append('\r');
      }
      valueList.Append(value);
    }
    private string GetItemValue(SAPbouiCOM.Form form, string itemUid)
    {
      return form.DataSources.UserDataSources.Item(itemUid).ValueEx;
    }
    /// <summary>
    /// Reads a from/to pair from two user data sources whose names are the template plus the
    /// selection criteria form's FromSuffix and ToSuffix.
    /// </summary>
    private Tuple<string, string> GetItemsValue(SAPbouiCOM.Form form, string itemUidTemplate)
    {
      var from = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.FromSuffix).ValueEx;
      var to = form.DataSources.UserDataSources.Item(itemUidTemplate + MORSelectorSelectionCriteriaForm.ToSuffix).ValueEx;
      return new Tuple<string, string>(from, to);
    }

    /// <summary>
    /// Collects the DocumentType value of every row in docTypeDataTable whose Selected cell is "Y",
    /// confirmed against DocumnentPropertyList. A value missing from that list is added as null,
    /// and GetDocumentsWithoutQTData later skips it unless some list entry has a null DocumentType.
    /// Each cell and the column and table objects are released in finally blocks.
    /// </summary>
    private List<string> GetSelectedDocumentTypeCollection(SAPbouiCOM.Form form)
    {
      List<string> result = new List<string>();
      var dataSource = form.DataSources;
      var dataTables = dataSource.DataTables;
      var dataTable = dataTables.Item("docTypeDataTable");
      var dataTableColumns = dataTable.Columns;
      var dataTableColumnSelected = dataTableColumns.Item("Selected");
      var dataTableCellSelected = dataTableColumnSelected.Cells;
      var dataTableColumnDocumentType = dataTableColumns.Item("DocumentType");
      var dataTableCellDocumentType = dataTableColumnDocumentType.Cells;

      var rowCount = dataTableCellSelected.Count;
      try
      {
        for (var i = 0; i < rowCount; i++)
        {

          var selectedCell = dataTableCellSelected.Item(i);
          var documentDescriptionCell = dataTableCellDocumentType.Item(i);
          try
          {
            var selected = selectedCell.Value;
            if (selected.Equals("Y"))
            {
              var documentTypeCellValue = documentDescriptionCell.Value;
              var documentType = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.DocumnentPropertyList
                 .Where(d => d.DocumentType == documentTypeCellValue)
                 .Select(d => d.DocumentType)
                 .FirstOrDefault();
              result.Add(documentType);
            }
          }
          finally
          {
            Memory.ReleaseComObject(selectedCell, documentDescriptionCell);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(
         dataTableCellDocumentType,
        dataTableColumnDocumentType,
        dataTableCellSelected,
        dataTableColumnSelected,
        dataTableColumns,
        dataTable,
        dataTables,
        dataSource);
      }

      return result;
    }
    /// <summary>
    /// Returns the zero-based indexes of the result table rows whose Selected cell is "Y", in table
    /// order. CreateQCTest reads each index back. For example, with ticks on rows 0 and 2 the
    /// result is [0, 2].
    /// </summary>
    private List<int> GetSelectedRows(SAPbouiCOM.Form form)
    {
      List<int> result = new List<int>();

      var dataSource = form.DataSources;
      var dataTables = dataSource.DataTables;
      var dataTable = dataTables.Item("docWQTDT");
      var dataTableColumns = dataTable.Columns;
      var dataTableColumnSelected = dataTableColumns.Item("Selected");
      var dataTableCellSelected = dataTableColumnSelected.Cells;
      try
      {
        for (var i = 0; i < dataTableCellSelected.Count; i++)
        {
          var selectedCell = dataTableCellSelected.Item(i);
          try
          {
            var selected = selectedCell.Value;
            if (selected.Equals("Y"))
            {
              result.Add(i);
            }
          }
          finally
          {
            Memory.ReleaseComObject(selectedCell);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(
      dataTableCellSelected,
      dataTableColumnSelected,
      dataTableColumns, dataTable, dataTables, dataSource);
      }
      return result;
    }

    /// <summary>
    /// Loads pane 2's grid and reports whether any rows came back. A four-step progress bar tracks
    /// the query, the empty check and the grid setup. Errors are displayed rather than thrown, and
    /// finally always stops the progress bar, shows and unfreezes the form, and warns on the status
    /// bar when nothing was found.
    /// </summary>
    private bool GetDataForDataTableInSecondStep(PItemEvent itemEvent, bool setChecboxesChecked = true)
    {
      SAPbouiCOM.Form form = itemEvent.CurrentForm;

      SAPbouiCOM.Grid dataGrid = null;
      ProgressBarManager progressBarManager = null;
      bool dataExists = true;
      try
      {
        progressBarManager = new ProgressBarManager(ConnectionHolder.Application, string.Empty, 4);
        progressBarManager.SetValue(1);
        form.Freeze(true);
        // Today's date stays the fallback for each end whose date field is empty or not in
        // yyyyMMdd format. The parse errors are swallowed, so an unreadable end quietly becomes
        // today.
        DateTime postingDateFrom = DateTime.Now.Date;
        DateTime postingDateTo = DateTime.Now.Date;

        var dataSource = form.DataSources;
        var userDataSources = dataSource.UserDataSources;
        var reqDateFromUserDataSource = userDataSources.Item("reqDate_f");
        var reqDateToUserDataSource = userDataSources.Item("reqDate_t");
        try
        {
          var labelValueTo = "";
          var labelValueFrom = reqDateFromUserDataSource.ValueEx;
          labelValueTo = reqDateToUserDataSource.ValueEx;
          try { postingDateFrom = DateTime.ParseExact(labelValueFrom, "yyyyMMdd", null); } catch (Exception) { }
          postingDateTo = DateTime.ParseExact(labelValueTo, "yyyyMMdd", null);
        }
        catch (Exception ) { }
        finally
        {
          Memory.ReleaseComObject(
            reqDateToUserDataSource,
            reqDateFromUserDataSource,
            userDataSources,
           dataSource);
        }

        var dataTable = form.DataSources.DataTables.Item("docWQTDT");
        this.GetDocumentsWithoutQTData(dataTable, form, postingDateFrom, postingDateTo);
        progressBarManager.SetValue(2);

        // An empty result is detected by a DocEntry of 0 in the first row. If an exception is
        // raised before this check, dataExists keeps its initial true, so the caller still enables
        // Run.
        var docEntry = dataTable.GetValue("DocEntry", 0);
        if (docEntry == 0)
        {
          dataExists = false;
        }
        else
        {
          dataExists = true;
        }
        progressBarManager.SetValue(3);
        // Column types, visibility and checkboxes are set after the query, because ExecuteQuery
        // rebuilds the grid's columns.
        dataGrid = (itemEvent.CurrentForm.Items.Item("docWQTDT").Specific as SAPbouiCOM.Grid);
        SetGridStateDocumentsWithoutQT(dataGrid, setChecboxesChecked);
        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetGridColumnsTranslation(dataGrid);
        progressBarManager.SetValue(4);
      }
      catch (System.Exception exc)
      {
        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
      }
      finally
      {
        progressBarManager?.Stop();
        progressBarManager?.Dispose();
        form.Visible = true;
        form.Freeze(false);

        if (!dataExists)
        {
          ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoDataToLoadMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }
      }
      return dataExists;
    }
    /// <summary>
    /// Builds one SQL statement per selected document type and loads their UNION ALL into the data
    /// table. MN, MO and PR use their own templates with six placeholders: transaction type,
    /// description, business partner condition, test protocol field, and the from and to date
    /// conditions. The default template adds DataTableHeader and DataTableRows as {2} and {3},
    /// which pushes the rest to {4} to {7}. Dates go into the conditions as dd-MM-yyyy.
    /// </summary>
    private void GetDocumentsWithoutQTData(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.Form form, DateTime dateFrom, DateTime dateTo)
    {
      var queries = new List<string>();
      foreach (var documentType in this.GetSelectedDocumentTypeCollection(form))
      {
        var currentDocumentProperty =
           CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.DocumnentPropertyList
           .Where(x => x.DocumentType == documentType)
           .FirstOrDefault();
        if (currentDocumentProperty == null)
        {
          continue;
        }

        string query = "";
        var businessPartnerTransactionField = currentDocumentProperty.BusinessPartnerTransactionField;
        // A type with a blank business partner field gets an empty string, so its template formats
        // with no partner condition.
        var businessPartnerSubQuery = string.IsNullOrWhiteSpace(businessPartnerTransactionField)
            ? "" :
            QualityControlQueries.QCTestDocumentsGeneratorBuisnessPartnerConditionSubQuery(businessPartnerTransactionField, currentDocumentProperty.TransactionType);
        switch (currentDocumentProperty.TransactionType)
        {
          case "MN":
            query = string.Format(QualityControlQueries.QualityControlTestsCreationWizardDocumentsWithoutQTManufacturingOrderQuery(), currentDocumentProperty.TransactionType,
            currentDocumentProperty.DocumentTypeDescription, businessPartnerSubQuery, currentDocumentProperty.TestProtocolTransactionField, QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateFrom.ToString("dd-MM-yyyy")), QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateTo.ToString("dd-MM-yyyy")));
            break;

          case "MO":
            query = string.Format(QualityControlQueries.QualityControlTestsCreationWizardDocumentsWithoutQTManufacturingOrderOperationQuery(), currentDocumentProperty.TransactionType,
            currentDocumentProperty.DocumentTypeDescription, businessPartnerSubQuery, currentDocumentProperty.TestProtocolTransactionField, QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateFrom.ToString("dd-MM-yyyy")), QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateTo.ToString("dd-MM-yyyy")));
            break;

          case "PR":
            query = string.Format(QualityControlQueries.QualityControlTestsCreationWizardDocumentsWithoutQTPickReceiptQuery(), currentDocumentProperty.TransactionType,
            currentDocumentProperty.DocumentTypeDescription, businessPartnerSubQuery, currentDocumentProperty.TestProtocolTransactionField, QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateFrom.ToString("dd-MM-yyyy")), QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateTo.ToString("dd-MM-yyyy")));
            break;

          default:
            query = string.Format(QualityControlQueries.QualityControlTestsCreationWizardDocumentsWithoutQTQuery(), currentDocumentProperty.TransactionType,
            currentDocumentProperty.DocumentTypeDescription, currentDocumentProperty.DataTableHeader, currentDocumentProperty.DataTableRows, businessPartnerSubQuery, currentDocumentProperty.TestProtocolTransactionField, QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateFrom.ToString("dd-MM-yyyy")), QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateTo.ToString("dd-MM-yyyy")));
            break;
        }
        if (!string.IsNullOrWhiteSpace(query))
        {
          // TransactionType and DocumentTypeDescription are also bound as named parameters, and
          // GetPreparedSQL returns the text with them applied. Only that prepared text is kept for
          // the union.
          var prepared = new QueryManager { CommandText = query };
          prepared.AddParameter("TransactionType", currentDocumentProperty.TransactionType);
          prepared.AddParameter("DocumentTypeDescription", currentDocumentProperty.DocumentTypeDescription);
          queries.Add(prepared.GetPreparedSQL());
        }
      }
      // With no usable queries, for example when no type is ticked, the table keeps whatever it
      // held before. After Back, that is an empty table. The UNION ALL needs every template to
      // return the same columns in the same order.
      if (queries.Count > 0)
      {
        var query = string.Join("\nUNION ALL\n", queries);

        try
        {
          // After the query the "#" column gets a one-based running number. Three rows get 1, 2
          // and 3. A failing query is displayed and swallowed, leaving the table as ExecuteQuery
          // left it.
          dataTable.ExecuteQuery(query);
          for (var rowNo = 0; rowNo < dataTable.Rows.Count; rowNo++)
          {
            dataTable.SetValue("#", rowNo, rowNo + 1);
          }
        }
        catch (Exception exc)
        {
          ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
        }
      }
    }
    /// <summary>
    /// Prepares the result grid. It hides the ObjectType and TransactionType columns and shows
    /// three columns as checkboxes. Only Selected and QCTestForEachObject stay editable and keep
    /// their sort setting, so CreatePool is displayed as a checkbox but read-only. Link arrows are
    /// assigned to the columns that OnMatrixLinkPressedBefore handles.
    /// </summary>
    private void SetGridStateDocumentsWithoutQT(SAPbouiCOM.Grid grid, bool setChecboxesChecked)
    {
      CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnVisible(grid.Columns.Item("ObjectType"), false);
      CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnVisible(grid.Columns.Item("TransactionType"), false);
      CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnType(grid.Columns.Item("CreatePool"), BoGridColumnType.gct_CheckBox);

      CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnType(grid.Columns.Item("Selected"), BoGridColumnType.gct_CheckBox);
      CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnType(grid.Columns.Item("QCTestForEachObject"), BoGridColumnType.gct_CheckBox);
      List<string> exceptColumns = new List<string> { "Selected", "QCTestForEachObject" };
      SetAllColumnsEditable(grid, false, exceptColumns);
      SetAllColumnsSortable(grid, true, exceptColumns);

      SetColumnLinkedObject(grid.Columns.Item("Operation"), BoLinkedObject.lf_Items);
      SetColumnLinkedObject(grid.Columns.Item("BusinessPartner"), BoLinkedObject.lf_BusinessPartner);
      SetColumnLinkedObject(grid.Columns.Item("DocEntry"), BoLinkedObject.lf_GoodsReceiptPO);
      SetColumnLinkedObject(grid.Columns.Item("ItemCode"), BoLinkedObject.lf_Items);
      SetColumnLinkedObject(grid.Columns.Item("TestProtocolNo"), BoLinkedObject.lf_Items);
      // On the first load every row is ticked. A reload after Run passes false and leaves Selected
      // as the query returned it.
      if (setChecboxesChecked)
      {
        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnData(grid.DataTable.Columns.Item("Selected"), "Y");
      }
      SetCheckBoxesQCTestForEachObject(grid);
    }
    /// <summary>
    /// Forces QCTestForEachObject to "Y" on rows whose NumberOfObjects is 1 and locks that cell.
    /// The column position is stored one-based, with 0 meaning not found, because SetCellEditable
    /// counts rows and columns from 1. For example, a column at index 3 is stored as 4, and row 0
    /// is locked as cell (1, 4). If the column is not found, values are still set but no cell is
    /// locked.
    /// </summary>
    private void SetCheckBoxesQCTestForEachObject(SAPbouiCOM.Grid grid)
    {
      var dataTable = grid.DataTable;
      try
      {
        var numberOfObjectsColIdx = 0;
        for (var i = 0; i < dataTable.Columns.Count; i++)
        {
          if (dataTable.Columns.Item(i).Name == "QCTestForEachObject")
          {
            numberOfObjectsColIdx = i + 1;
            break;
          }
        }

        for (var row = 0; row < dataTable.Rows.Count; row++)
        {

          int numberOfObjects = dataTable.GetValue("NumberOfObjects", row);
          if (numberOfObjects == 1)
          {
            dataTable.SetValue("QCTestForEachObject", row, "Y");

            if (numberOfObjectsColIdx > 0)
              grid.CommonSetting.SetCellEditable(row + 1, numberOfObjectsColIdx, false);
          }

        }
      }
      finally
      {
        Memory.ReleaseComObject(dataTable);
      }
    }
    /// <summary>
    /// Casts the column to an edit text column and sets its linked object type to the enum's
    /// integer value as text. A column of another type makes the cast yield null and the assignment
    /// throw.
    /// </summary>
    private void SetColumnLinkedObject(SAPbouiCOM.GridColumn gridColumn, BoLinkedObject boLinkedObject)
    {
      (gridColumn as SAPbouiCOM.EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString(); ;
    }
    /// <summary>
    /// Sets every grid column except the listed ones to the given editable state. The column list
    /// is matched against column UniqueIDs.
    /// </summary>
    private static void SetAllColumnsEditable(SAPbouiCOM.Grid dataGrid, bool isEditable, List<string> exceptColumns)
    {
      foreach (SAPbouiCOM.GridColumn gridColumn in dataGrid.Columns)
      {
        string columnUid = gridColumn.UniqueID;
        if (!exceptColumns.Contains(columnUid))
        {
          CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnEditable(gridColumn, isEditable);
        }
      }
    }

    /// <summary>
    /// Sets every grid column except the listed ones to the given sortable state.
    /// </summary>
    private static void SetAllColumnsSortable(SAPbouiCOM.Grid dataGrid, bool isSortable, List<string> exceptColumns)
    {
      foreach (SAPbouiCOM.GridColumn gridColumn in dataGrid.Columns)
      {
        string columnUid = gridColumn.UniqueID;
        if (!exceptColumns.Contains(columnUid))
        {
          CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm.QualityControlTestsCreationWizardForm.SetColumnSortable(gridColumn, isSortable);
        }
      }
    }
    /// <summary>
    /// Writes one value into a column for every row of the active form's result grid. It uses the
    /// application's active form rather than the form that raised the event. The form stays frozen
    /// during the write and is unfrozen in finally.
    /// </summary>
    private void FillColumnInRows(string columnUid, string value)
    {

      SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;


      var items = form.Items;
      var grid = (items.Item("docWQTDT").Specific as SAPbouiCOM.Grid);
      var dataTable = grid.DataTable;
      form.Freeze(true);
      try
      {
        FastCheckAll(dataTable, columnUid, value);
      }
      finally
      {
        Memory.ReleaseComObject(dataTable, grid, items);

        form.Freeze(false);
      }
    }
    /// <summary>
    /// Sets one column in every row with a single serialize and reload instead of one SetValue call
    /// per cell. In the data-only XML, each cell's ColumnUid element sits beside its Value element,
    /// so setting Value on the parent of every matching ColumnUid rewrites that column in all rows.
    /// Cells of other columns are written back unchanged.
    /// </summary>
    private void FastCheckAll(SAPbouiCOM.DataTable dt, string columnUID, string value)
    {
      var dataTableBody = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
      XDocument doc = XDocument.Parse(dataTableBody);
      var selected = doc.Descendants().
        Where(p => (p.Name == "ColumnUid") && (p.Value == columnUID));
      foreach (XElement element in selected)
      {
        element.Parent.SetElementValue("Value", value);
      }
      var csvResult = doc.ToString();
      dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, csvResult);

    }

    /// <summary>
    /// Creates quality control tests for one result row. It reads the row's item, document,
    /// protocol, partner and option cells, trimming trailing spaces from the text values, and
    /// passes them to QCTestDocumentsGenerator.CreateQCTests. Progress and the outcome go to the
    /// status bar. Errors are recorded and not rethrown, and the data source objects are released
    /// in finally.
    /// </summary>
    public void CreateQCTest(SAPbouiCOM.Form form, int row)
    {
      var dataSource = form.DataSources;
      var dataTables = dataSource.DataTables;
      var dataTable = dataTables.Item("docWQTDT");
      try
      {
        string itemCode = ((string)dataTable.GetValue("ItemCode", row)).TrimEnd();
        int docEntry = dataTable.GetValue("DocEntry", row);
        string objectType = (string)dataTable.GetValue("ObjectType", row);
        string testProtocolCode = ((string)dataTable.GetValue("TestProtocolNo", row)).TrimEnd();
        string businessPartner = ((string)dataTable.GetValue("BusinessPartner", row)).TrimEnd();
        string documentType = ((string)dataTable.GetValue("DocumentType", row)).TrimEnd();

        QCTestItemData qCTestItemData = new QCTestItemData("",
                         itemCode, docEntry, objectType,
                         testProtocolCode, businessPartner, false, 0);
        // Checkbox cells hold "Y" or "N". Any value other than "Y" counts as false.
        qCTestItemData.CreateQCTestForEachObject = ((dataTable.GetValue("QCTestForEachObject", row) == "Y")) ? true : false;
        qCTestItemData.CreatePool = ((dataTable.GetValue("CreatePool", row) == "Y")) ? true : false;
        qCTestItemData.NumberOfSamples = dataTable.GetValue("NumberOfSamples", row);
        qCTestItemData.OperationCode = (dataTable.GetValue("Operation", row)).TrimEnd();

        ConnectionHolder.Application.StatusBar.SetText(
            Translation.GetTranslatedMessage("DORBEFEN_QCT_CreatingQualityControlTestsForTestProtocol", qCTestItemData.ItemCode,
                                            qCTestItemData.TestProtocolCode),
            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);

        bool testsCreated = false;
        // A generator exception is recorded without a dialog and counts as failure, so the status
        // bar then shows the error message for this row.
        try
        {
          testsCreated = QCTestDocumentsGenerator.CreateQCTests(qCTestItemData);
        }
        catch (Exception exc)
        {
          testsCreated = false;
          ExceptionHandler.RegisterError(exc.Message, true, exc);
        }

        string messageText = (testsCreated) ? Translation.GetTranslatedMessage("DORBEFEN_QCT_QualityControlTestsCreatedSuccessfully") :
                                                    Translation.GetTranslatedMessage("DORBEFEN_QCT_CreatingQualityControlTestsError");
        BoStatusBarMessageType messageType = (testsCreated) ? BoStatusBarMessageType.smt_Success : BoStatusBarMessageType.smt_Error;
        ConnectionHolder.Application.StatusBar.SetText(messageText, BoMessageTime.bmt_Short, messageType);
      }
      catch (Exception exc)
      {
        // Errors reading the row's cells land here, before any test is created, and no result
        // message is shown.
        ExceptionHandler.RegisterError(exc.Message, true, exc);
      }
      finally
      {
        Memory.ReleaseComObject(dataTable, dataTables, dataSource);
      }
    }
  }
}
