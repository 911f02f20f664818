/*
 * Handles menu clicks on one form type, loading a fresh IPickReceipt from the current form in most
 * branches, so each branch sees the form's values at click time. OnMenuClickBefore checks the menu
 * UID in a chain of mostly independent if blocks: matrix row add and delete, resetting an
 * untouched new document out of add mode, loading the series combo, opening the line selector and
 * substitute picker, and opening quality control lists. OnMenuClickAfter writes the default series
 * and number, opens the shortage form, or prepares the goods receipt dialog through
 * CreateGoodsReceiptForProduction. The handler keeps no state of its own except the static
 * PickReceiptForm.QualityControlData it passes by ref.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
  using CylaLia.ProcessForce.API;
  using PostSharp.Patterns.Diagnostics;

  /// <summary>
  /// Menu handler for the form type named in the attribute; everything it reads comes from the menu
  /// event and its current form.
  /// </summary>
  [EnableEvent("DORBEFEN_PickReceipt")]
  internal class PickReceiptContextMenuEventHandler : ApplicationContextMenuEvent
  {
    /// <summary>
    /// Only the row add/delete pair and the two quality control branches exclude each other; the
    /// other UID checks are separate if blocks.
    /// </summary>
    [Log("extreeme")]
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        // Each branch hands the manager a blank document created with an empty key, then disposes
        // the context menu once the row is added or deleted.
        if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
            MatrixContextMenuManager.ContextMenuEventType.AddRow)
        {
          MatrixContextMenuManager.AddRow(menuEvent,
            UdoFactoryClass.CreateDocument(string.Empty,
              API.Core.ObjectTypes
                .PickReceipt) as API.Documents.PickReceipt.IPickReceipt);
          MatrixContextMenuManager.DisposeContextMenu(menuEvent);
        }
        else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                 MatrixContextMenuManager.ContextMenuEventType.Delete)
        {
          MatrixContextMenuManager.DeleteRow(menuEvent,
            UdoFactoryClass.CreateDocument(string.Empty,
              API.Core.ObjectTypes
                .PickReceipt) as API.Documents.PickReceipt.IPickReceipt);
          MatrixContextMenuManager.DisposeContextMenu(menuEvent);
        }

        // For these four UIDs, a form in add mode that holds an untouched document is switched to
        // OK mode. Untouched means exactly one required-items line, a date still equal to
        // DateTime.MinValue, and that line having no item code, zero planned quantity and no
        // source warehouse. A new form with one blank line becomes OK mode; if the user has typed
        // an item code it stays in add mode.
        if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" ||
            menuEvent.MenuUID == "1290" ||
            menuEvent.MenuUID == "1291")
        {
          if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
          {
            var o = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt) as
              API.Documents.PickReceipt.IPickReceipt;
            ((object)o as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
            if (o.RequiredItems.Count == 1 &&
                o.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
            {
              o.RequiredItems.SetCurrentLine(0);
              if (string.IsNullOrEmpty(o.RequiredItems.U_ItemCode) &&
                  o.RequiredItems.U_PlannedQty == 0 && string.IsNullOrEmpty(o.RequiredItems.U_SrcWhsCode))
              {
                menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
              }
            }
          }
        }

        // Reloads the series combo with add-mode series and selects the entry whose value equals
        // PickOrderHelper's default series. With values "12", "15", "20" and default 15, index 1
        // is selected; with default 99, index 0 is.
        if (menuEvent.MenuUID == "1282")
        {
          (menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
            "DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_Add);
          // An empty combo is left without a selection.
          if ((menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.Count != 0)
          {
            int indexToBeSelected = 0;
            // The default is compared as a string with each combo value.
            var defSeries = PickOrderHelper.GetDefaultSeries();
            for (int i = 0;
                 i < (menuEvent.CurrentForm.Items.Item("preSrsCbx")
                   .Specific as SAPbouiCOM.ComboBox).ValidValues.Count;
                 i++)
            {
              var series = (menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues
                .Item(
                  i);
              if (series.Value == defSeries.ToString())
              {
                indexToBeSelected = i;
                break;
              }
            }

            (menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).Select(indexToBeSelected,
              BoSearchKey.psk_Index);
          }
        }

        // The find path only reloads the combo in view mode and selects nothing.
        if (menuEvent.MenuUID == "1281")
        {
          (menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
            "DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_View);
        }

        // The required-item line number follows the last '|' in the UID.
        // "DORBEFEN_PickReceiptSelector|3" yields 3, and ShowSelector gets zero-based index 2.
        // With no '|' or a non-numeric suffix, the document is loaded but nothing opens.
        if (menuEvent.MenuUID.StartsWith("DORBEFEN_PickReceiptSelector"))
        {
          API.Documents.PickReceipt.IPickReceipt pickReceipt = (API.Documents.PickReceipt.IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
          ((UIUDOBean)pickReceipt).LoadFromForm(menuEvent.CurrentForm, true);
          int _lastIndexof = menuEvent.MenuUID.LastIndexOf('|');
          if (_lastIndexof != -1)
          {
            string requiredItemLineItem = menuEvent.MenuUID.Substring(_lastIndexof + 1);
            int reqLine = -1;
            if (int.TryParse(requiredItemLineItem, out reqLine))
            {
              PickReceiptHelper.ShowSelector(menuEvent.CurrentForm, pickReceipt, reqLine - 1);
            }
          }
        }
        // Needs a selected row in the required-items matrix. With none, a warning is shown and the
        // method returns before the try, so the bubble flag is left untouched on that path.
        if (menuEvent.MenuUID.StartsWith("PickedItemsAddSubstituteID"))
        {
          SAPbouiCOM.Form form = menuEvent.CurrentForm;
          int selectedRowIndex = (menuEvent.CurrentForm.Items.Item("preRqIMtx").Specific as SAPbouiCOM.Matrix)
            .GetNextSelectedRow();
          if (selectedRowIndex <= 0)
          {
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrderSelectRow"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
            return;
          }

          try
          {
            var receipt = (API.Documents.PickReceipt.IPickReceipt)UdoFactoryClass.CreateDocument("",
              API.Core.ObjectTypes.PickReceipt);
            ((UIUDOBean)receipt).LoadFromForm(form);
            receipt.RequiredItems.SetCurrentLine(selectedRowIndex - 1);
            // Substitutes are offered only for lines with nothing picked yet. For any other line
            // nothing opens, but the finally block still runs.
            if (receipt.RequiredItems.U_PickedQty <= 0)
            {
              // Looks up the original item from the line's base entry, line number and reference;
              // an empty item code ends the branch.
              var item = API.Tools.SubstituteTools.GetOriginalItemData("", receipt.RequiredItems.U_BaseEntry,
                receipt.RequiredItems.U_BaseLineNo, receipt.RequiredItems.U_BaseRef);
              if (string.IsNullOrEmpty(item.ItemCode))
                return;

              // The base document's item code and revision are needed for the substitute lookup;
              // without an item code the branch ends.
              var (baseItemCode, baseRev) = API.Tools.SubstituteTools.GetBaseDocumentData(string.Empty, receipt.RequiredItems.U_BaseEntry);
              var baseItem = new
              {
                baseItemCode,
                baseRev
              };
              if (string.IsNullOrEmpty(baseItem.baseItemCode))
                return;
              var substitudes = API.Tools.SubstituteTools.GetSubstituteData("", item, baseItem.baseItemCode,
                baseItem.baseRev,
                receipt.RequiredItems.U_BaseEntry, receipt.RequiredItems.U_BaseLineNo, receipt.RequiredItems.U_BaseRef);
              // No substitutes means no selector; the finally block still suppresses the bubble
              // and releases the form.
              if (substitudes.Count == 0)
              {
                return;
              }

              // The original item is appended last, so the selector lists it after its
              // substitutes. "NewSubstLine" is passed on as the cflId.
              substitudes.Add(item);
              OpenDataSelectorForm(form, substitudes, item.WarehouseCode, "NewSubstLine", menuEvent);

              var uniqueID = form.UniqueID;
            }
          }
          finally
          {
            // Runs on every exit from the try, including the early returns, so this menu's event
            // is not bubbled and the form reference is released whether or not the selector
            // opened.
            base.SetBubbleEvent(false);
            Memory.ReleaseComObject(form);
          }
        }
        // Both quality control branches pass the "PR" tag; the create branch also passes the
        // form's static QualityControlData by ref.
        if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
        {
          QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "PR");
        }
        else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
        {
          QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref PickReceiptForm.QualityControlData, "PR");
        }
      }

      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Same UID-driven structure as OnMenuClickBefore, reacting to the click after it has been
    /// handled.
    /// </summary>
    [Log("extreeme")]
    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        // After reloading the combo, the default series and the docNum filled in by ref are
        // written to row 0 of the header data source, so the new document shows them.
        if (menuEvent.MenuUID == "1282")
        {
          (menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
            "DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_Add);
          int docNum = 0;
          var series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty),
            "DORBEFEN_PickReceipt", ref docNum);
          var DS = menuEvent.CurrentForm.DataSources.DBDataSources.Item(@"@DORBEFEN_OPRE");
          DS.SetValue("Series", 0, series.ToString());
          DS.SetValue("DocNum", 0, docNum.ToString());
        }

        // The loaded receipt is stored under the form type and "pickReceipt" key first, and only
        // then is the shortage form dispatched and loaded.
        if (menuEvent.MenuUID.StartsWith("DORBEFEN_ReceiptShortage"))
        {
          API.Documents.PickReceipt.IPickReceipt receipt = UdoFactoryClass.CreateDocument(string.Empty,
            API.Core.ObjectTypes.PickReceipt) as API.Documents.PickReceipt.IPickReceipt;
          ((object)receipt as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
          FormDataHolder.SetResource("DORBEFEN_PickReceipt", "pickReceipt", receipt);
          FormDispatcher.Dispatch("ReceiptShortage").LoadForm();
        }

        // The form stays frozen while the goods receipt dialog is prepared; the finally block
        // unfreezes it even if that throws.
        if (menuEvent.MenuUID == "DORBEFEN_PickListAddGReceiptDocumentMOR")
        {
          try
          {
            menuEvent.CurrentForm.Freeze(true);
            var pickReceipt = (API.Documents.PickReceipt.IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty,
              API.Core.ObjectTypes.PickReceipt);
            ((UIUDOBean)pickReceipt).LoadFromForm(menuEvent.CurrentForm);
            // CreateGoodsReceiptForProduction runs once for each output type equal to
            // "11111112222", so it is skipped when the list has no such entry.
            foreach (var v in ((object)pickReceipt as IUIPickReceipt).GetOutputDocumentTypes())
            {
              if (v == "11111112222")
              {
                this.CreateGoodsReceiptForProduction(menuEvent.CurrentForm, pickReceipt);
              }
            }
          }
          finally { menuEvent.CurrentForm.Freeze(false); }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Returns the default series for docType as a string and discards the document number the
    /// helper fills by ref; specificDateTime is passed through unchanged.
    /// </summary>
    [Log("extreeme")]
    public string GetDefSeries(string docType, DateTime? specificDateTime = null)
    {
      int a = 0;
      return DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), docType, ref a, specificDateTime).ToString();
    }

    /// <summary>
    /// The dictionary keys are used as combo values; CreateGoodsReceiptForProduction falls back to
    /// the first key.
    /// </summary>
    [Log("extreeme")]
    public Dictionary<string, string> GetDocumentSeries(string docType)
    {
      return DocumentsHelper.GetDocumentSeries(string.Empty, docType);
    }

    /// <summary>
    /// Builds eight dialog parameters in a fixed order: series combos for types "59", "60", "59"
    /// and "30", document date, tax date, document memo and journal memo. It then opens
    /// PickOrderMessanger with "11111112222", the receipt's DocEntry and the calling form's
    /// UniqueID.
    /// </summary>
    private void CreateGoodsReceiptForProduction(SAPbouiCOM.Form form,
      API.Documents.PickReceipt.IPickReceipt porder)
    {
      var parameters = new List<PickOrderMessangerDataItem>();
      var parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries"),
        DefaultValue = this.GetDefSeries("59", porder.U_Date),
        DisplyDescription = true,
        FormItemType = BoFormItemTypes.it_COMBO_BOX,
        FormItemUID = "_DSeries",
        UdoDataLength = 10,
        UDOType = BoDataType.dt_LONG_NUMBER,
        ValidValues = this.GetDocumentSeries("59")
      };
      // An empty default, or one parsing to zero or less, is replaced by the first valid value's
      // key. Default "0" with keys "7" and "9" becomes "7". A non-numeric default is kept, and
      // with no valid values the default stays unchanged.
      if (string.IsNullOrEmpty(parameter.DefaultValue) ||
          (int.TryParse(parameter.DefaultValue, out tempNumSeries) && tempNumSeries <= 0))
      {
        if (parameter.ValidValues != null && parameter.ValidValues.Any())
        {
          parameter.DefaultValue = parameter.ValidValues.First().Key;
        }
      }

      parameter.UserDataSourceUID = "DSerDS";

      parameters.Add(parameter);
      // The second combo lists type "60" series and binds to "BFExt".
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflExSer"),
        DefaultValue = this.GetDefSeries("60", porder.U_Date),
        DisplyDescription = true,
        FormItemType = BoFormItemTypes.it_COMBO_BOX,
        FormItemUID = "_DExtSer",
        UdoDataLength = 10,
        UDOType = BoDataType.dt_LONG_NUMBER,
        ValidValues = this.GetDocumentSeries("60")
      };
      if (string.IsNullOrEmpty(parameter.DefaultValue) ||
          (int.TryParse(parameter.DefaultValue, out tempNumSeries) && tempNumSeries <= 0))
      {
        if (parameter.ValidValues != null && parameter.ValidValues.Any())
        {
          parameter.DefaultValue = parameter.ValidValues.First().Key;
        }
      }

      parameter.UserDataSourceUID = "BFExt";
      parameters.Add(parameter);
      // The third combo repeats the type "59" lookup of the first but binds to "BFEnt".
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflEntSer"),
        DefaultValue = this.GetDefSeries("59", porder.U_Date),
        DisplyDescription = true,
        FormItemType = BoFormItemTypes.it_COMBO_BOX,
        FormItemUID = "_DEntSer",
        UdoDataLength = 10,
        UDOType = BoDataType.dt_LONG_NUMBER,
        ValidValues = this.GetDocumentSeries("59")
      };
      if (string.IsNullOrEmpty(parameter.DefaultValue) ||
          (int.TryParse(parameter.DefaultValue, out tempNumSeries) && tempNumSeries <= 0))
      {
        if (parameter.ValidValues != null && parameter.ValidValues.Any())
        {
          parameter.DefaultValue = parameter.ValidValues.First().Key;
        }
      }

      parameter.UserDataSourceUID = "BFEnt";
      parameters.Add(parameter);
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries"),
        DefaultValue = this.GetDefSeries("30", porder.U_Date),
        DisplyDescription = true,
        FormItemType = BoFormItemTypes.it_COMBO_BOX,
        FormItemUID = "_jSeries",
        UdoDataLength = 10,
        UDOType = BoDataType.dt_LONG_NUMBER,
        ValidValues =
          this.GetDocumentSeries("30")
      };
      if (string.IsNullOrEmpty(parameter.DefaultValue) ||
          (int.TryParse(parameter.DefaultValue, out tempNumSeries) && tempNumSeries <= 0))
      {
        if (parameter.ValidValues != null && parameter.ValidValues.Any())
        {
          parameter.DefaultValue = parameter.ValidValues.First().Key;
        }
      }

      parameter.UserDataSourceUID = "jSerDS";

      parameters.Add(parameter);
      // Document and tax date both default to the receipt's U_Date in yyyyMMdd form.
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate"),
        DefaultValue = porder.U_Date.ToString("yyyyMMdd"),
        DisplyDescription = false,
        FormItemType = BoFormItemTypes.it_EDIT,
        FormItemUID = "_DDate",
        UdoDataLength = 0,
        UDOType = BoDataType.dt_DATE,
        UserDataSourceUID = "DDaDS"
      };
      parameters.Add(parameter);
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate"),
        DefaultValue = porder.U_Date.ToString("yyyyMMdd"),
        DisplyDescription = false,
        FormItemType = BoFormItemTypes.it_EDIT,
        FormItemUID = "_TDate",
        UdoDataLength = 0,
        UDOType = BoDataType.dt_DATE,
        UserDataSourceUID = "TDaTDS"
      };
      parameters.Add(parameter);
      // Only the caption is set here; the rest is filled after ordersstr, which both memos need,
      // is built.
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo")
      };
      // For each line with a picked quantity above zero, one query reads the DocNum of the
      // @DORBEFEN_OMOR record whose DocEntry equals the line's base entry. Distinct removes
      // repeats, so lines from orders 101, 101 and 104 give "101, 104".
      var orders = porder.RequiredItems
        .Where(p => p.U_PickedQty > 0)
        .Select(p => QueryManager.ExecuteSimpleQuery<int>("", @"@DORBEFEN_OMOR", "DocNum", "DocEntry",
          p.U_BaseEntry)).ToArray();
      var ordersstr = string.Join(", ", orders.Distinct());
      parameter.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptDocMeno", ordersstr);
      parameter.DisplyDescription = false;
      parameter.FormItemType = BoFormItemTypes.it_EXTEDIT;
      parameter.FormItemUID = "_DMemo";
      parameter.UdoDataLength = 254;
      parameter.UDOType = BoDataType.dt_LONG_TEXT;
      parameter.UserDataSourceUID = "DMemDS";

      parameters.Add(parameter);
      // The journal memo uses the same order list as the document memo.
      parameter = new PickOrderMessangerDataItem
      {
        Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo"),
        DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptJrnlMeno", ordersstr),
        DisplyDescription = false,
        FormItemType = BoFormItemTypes.it_EXTEDIT,
        FormItemUID = "_JMemo",
        UdoDataLength = 254,
        UDOType = BoDataType.dt_LONG_TEXT,
        UserDataSourceUID = "JMemDS"
      };

      parameters.Add(parameter);
      PickOrderMessanger.OpenForm("11111112222", porder.DocEntry.ToString(),
        Translation.GetTranslatedMessage("DORBEFEN_CreateGoodsReceiptMessageWindow"), parameters,
        form.UniqueID);
    }

    /// <summary>
    /// Fills the form's "Sub" data table with one row per substitute, in list order, and then opens
    /// the data selector over it.
    /// </summary>
    private void OpenDataSelectorForm(SAPbouiCOM.Form form, List<API.Tools.SubstituteTools.Substitute> substitutes, string whsCode, string cflId,
      PMenuEvent itemEvent)
    {
      // Runs before the rows are written, and those rows read ItemName and RevisionName.
      API.Tools.SubstituteTools.GetItemAndRevisionDescription("", substitutes);
      var dataTable = form.DataSources.DataTables.Item("Sub");
      var datarows = dataTable.Rows;
      // Clearing first removes rows left from an earlier opening.
      datarows.Clear();
      foreach (var substitute in substitutes)
      {
        // Add(1) appends one row, so Count - 1 is that row's index.
        datarows.Add(1);
        var id = datarows.Count - 1;
        dataTable.SetValue("SubCode", id, substitute.ItemCode);
        dataTable.SetValue("SubName", id, substitute.ItemName);
        dataTable.SetValue("SubRevCode", id, substitute.RevisionCode);
        dataTable.SetValue("SubRevName", id, substitute.RevisionName);
        dataTable.SetValue("Type", id, substitute.Type);
        dataTable.SetValue("Ratio", id, substitute.Ratio);
        dataTable.SetValue("InStock", id, substitute.InStock);
        dataTable.SetValue("ReqQty", id, substitute.RequiredQuantity);
      }

      // These are static settings on DataSelectorForm and must all be set before OpenForm;
      // multiple selection is enabled.
      DataSelectorForm.DataTable = dataTable;
      DataSelectorForm.MultipleSelection = true;
      DataSelectorForm.InfoMessage = "";
      DataSelectorForm.FormUid = form.UniqueID;
      DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
      // Eight captions, one per column written above; the in-stock caption includes the warehouse
      // code.
      DataSelectorForm.GridCaptions = new string[]
      {
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteName"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevName"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
        Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
      };

      // The selector is tied to the event's current form UniqueID and TypeEx, and cflId is passed
      // through.
      DataSelectorForm.OpenForm(itemEvent.CurrentForm.UniqueID, itemEvent.CurrentForm.TypeEx, cflId, true, "", 0);
    }
  }
}
