/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_RscCost", the type HandleEvent
 * accepts. Most handlers share one round trip: create an empty resource costing document, fill it
 * from the form with LoadFromForm, read or change fields, then write it back with LoadToForm. In
 * find mode the choose-from-list is replaced by a data selector whose rows come from GetSqlQuery.
 * OnDataSelectionAfter then opens the chosen record and sets whether the cost matrix can be
 * edited. A "Load" user data source counts matrix load events that are to be swallowed.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Runtime;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace  CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
  /// <summary>
  /// The same form type string is compared in HandleEvent, OnDataSelectionAfter and GetSqlQuery.
  /// </summary>
  [EnableEvent("DORBEFEN_RscCost")]
  [PostSharp.Patterns.Diagnostics.Log]
	class ResourceCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public ResourceCostingEventHandler()
		{
      InitializeFormResizeInfo();
      // These are the item UIDs whose changed values make OnValidateAfter refresh the whole form.
      this.validatingControls = new List<string>();
      this.validatingControls.Add("RscCodTbx");
      this.validatingControls.Add("RctCstMtx");
		}

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // Link presses read the code from the form, not from the link item, so the document must be
      // loaded first.
      if (itemEvent.ItemUID == "RscCodLnk")
      {
        try
        {
          Form form = itemEvent.CurrentForm;
          IResourceCosting document = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.otResourceCosting);
          (document as UIUDOBean).LoadFromForm(form as Form);
          // Bubbling is cancelled before the empty check, so the default link action is suppressed
          // even when no form opens.
          SetBubbleEvent(false);
          if (!string.IsNullOrEmpty(document.DS_ResourceTableCode))
          {
            FormOpener.OpenMasterDataForm("DORBEFEN_12", document.DS_ResourceTableCode, ObjectTypes.otResource);
          }
        }
        catch (System.Exception e)
        {
          // Errors are registered and not rethrown, so the event still ends with bubbling
          // cancelled if that step was reached.
          ExceptionHandler.RegisterError(e.Message, true, e);
        }
      }

      else if (itemEvent.ItemUID == "CstCatLnk")
      {
        try
        {
          Form form = itemEvent.CurrentForm;
          IResourceCosting document = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting);
          (document as UIUDOBean).LoadFromForm(form as Form);
          SetBubbleEvent(false);
          // An empty cost category code opens nothing.
          if (!string.IsNullOrEmpty(document.DS_CostCategoryTableCode))
          {
            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", document.DS_CostCategoryTableCode, ObjectTypes.otCostCategories);
          }
        }
        catch (System.Exception e)
        {
          ExceptionHandler.RegisterError(e.Message, true, e);
        }
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      Form form = itemEvent.CurrentForm;
      try
      {
        // If "Load" is missing or not numeric, Convert throws, the empty catch swallows it, and
        // the event bubbles normally. With "2", this load and the next are suppressed as the value
        // drops to "1" and then "0", and a third load passes.
        int loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
        if (loads > 0)
        {
          SetBubbleEvent(false);
          form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
        }
      }
      catch (System.Exception) { }
    }

    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

        // The "-1" UID is handled the same way as the header resource code list.
        if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || cflEvent.ChooseFromListUID == "-1")
        {
          Form form = itemEvent.CurrentForm;
          // Outside find mode the standard choose-from-list runs unchanged.
          if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
          {
            DataSelectorForm.FormUid = FormUID;
            // The query is filtered by whatever is currently typed in the resource code textbox.
            DataSelectorForm.DataTable = GetSqlQuery(form);
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
            DataSelectorForm.GridVisibles = new bool[] { false };
            // The five captions follow the column order of the SELECT in GetSqlQuery.
            DataSelectorForm.GridCaptions = new string[] { 
              Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"),
              Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), 
              Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), 
              Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), 
              Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };

            // The DataSelectorForm static settings above must be set before this dispatch.
            // Cancelling bubbling stops the standard list from opening as well.
            FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            SetBubbleEvent(false);
          }
        }
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      Form form = itemEvent.CurrentForm;
      // This runs only when the value actually changed and the item is one registered in the
      // constructor.
      if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
      {
        IResourceCosting document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
        try
        {
          // Freezing avoids repainting during the load and write-back, and the finally block
          // unfreezes even if either step throws.
          form.Freeze(true);
          (document as UIUDOBean).LoadFromForm(form);
          (document as UIUDOBean).LoadToForm(form);
        }
        catch (Exception e)
        {
          // The user sees the refresh error on the status bar, and it is also registered.
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[1] {e.Message});
          ExceptionHandler.RegisterError(e.Message, true, e);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      Form form = itemEvent.CurrentForm;
      Items i = form.Items;
      Item rectangle = i.Item("Rectangle");
      Item matrix = i.Item("RctCstMtx");
      try
      {
        // The rectangle frames the matrix with a 12 pixel margin, so a 400x200 matrix gives a
        // 412x212 rectangle.
        rectangle.Width = matrix.Width + 12;
        rectangle.Height = matrix.Height + 12;
      }
      finally
      {
        // The COM references are released in reverse order of acquisition, whether or not the
        // resize succeeds.
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(rectangle);
        Memory.ReleaseComObject(i);
        Memory.ReleaseComObject(form);
      }
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        ChooseFromListEvent chosen = itemEvent.CFL_Event;
        // A cancelled or empty selection changes nothing.
        if (chosen.SelectedObjects != null && chosen.SelectedObjects.Rows.Count > 0)
        {
          if (chosen.ChooseFromListUID == "CFL_Hdr_RscCode")
          {
            Form form = itemEvent.CurrentForm;
            IResourceCosting document = (IResourceCosting)UdoFactoryClass.CreateDocument(
              string.Empty, ObjectTypes.otResourceCosting);
            (document as UIUDOBean).LoadFromForm(form);
            // Only the first selected row is used.
            document.U_RscCode = chosen.SelectedObjects.GetValue("U_RscCode", 0);
            (document as UIUDOBean).LoadToForm(form);
            // Unlike the cost category branch below, this one also switches a form in find mode to
            // update mode.
            if (form.Mode != BoFormMode.fm_ADD_MODE)
            {
              form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
          }
          else if (chosen.ChooseFromListUID == "CFL_Hdr_CostCatCode")
          {
            Form form = itemEvent.CurrentForm;
            IResourceCosting document = (IResourceCosting)UdoFactoryClass.CreateDocument(
              string.Empty, ObjectTypes.otResourceCosting);
            (document as UIUDOBean).LoadFromForm(form);
            // The chosen row's U_CostCode column fills the document's cost category code.
            document.U_CostCategoryCode = chosen.SelectedObjects.GetValue("U_CostCode", 0);
            (document as UIUDOBean).LoadToForm(form);
            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
            {
              form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
          }
        }
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }

    public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
    {
      try
      {
        // Failures are ignored so that a missing data source cannot break menu handling.
        menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
      }
      catch { }
    }

    public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
    {
      // This acts only while a data selection is pending and the target form is a resource costing
      // form.
      if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
        ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
      {
        SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
        try
        {
          form.Freeze(true);
          // The first entry is taken in the sorted list's key order, and any other rows are
          // ignored.
          if (data.Count > 0 && data[data.Keys[0]].Count > 0)
          {
            string documentCode = (string)data[data.Keys[0]]["Code"];

            if (!string.IsNullOrEmpty(documentCode))
            {
              FormOpener.OpenMasterDataForm(form, documentCode, ObjectTypes.otResourceCosting);

              Item costMatrix = form.Items.Item("RctCstMtx");
              // Cost category "000" makes the matrix read-only unless ResourceCostingGuiTools
              // reports that editing is enabled. Every other category leaves it editable.
              if (((string)data[data.Keys[0]]["U_CostCategoryCode"]) == "000" &&
                !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
              {
                costMatrix.SetAutoManagedAttribute(
                  BoAutoManagedAttr.ama_Editable,
                  -1,
                  BoModeVisualBehavior.mvb_False);
                ResourceCostingGuiTools.SetCostsMatrix(form, false);
              }
              else
              {
                costMatrix.SetAutoManagedAttribute(
                  BoAutoManagedAttr.ama_Editable,
                  -1,
                  BoModeVisualBehavior.mvb_True);
                ResourceCostingGuiTools.SetCostsMatrix(form, true);
              }
            }
          }
        }
        catch (Exception e)
        {
          ExceptionHandler.RegisterError(e.Message, true, e);
          StatusBarTools.DisplayErrorMessage(e.Message);

        }
        finally
        {
          form.Freeze(false);
          // The selector and its holder are disposed on every path, so the pending-selection check
          // above fails until a new selection starts.
          DataSelectorForm.Dispose();
          DataSelectorHolder.Dispose();
        }
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Every item event for other form types is rejected here.
      return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
    }

    public void InitializeFormResizeInfo()
		{
			// The layout XML is located relative to the process's current directory, not the
			// assembly location.
			formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
		}

    private string GetSqlQuery(Form form)
    {
      // A null or foreign form yields an empty query string.
      if (form == null || form.TypeEx != "DORBEFEN_RscCost")
      {
        return "";
      }
      string code = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
      if (!string.IsNullOrEmpty(code))
      {
        // Asterisks are stripped and single quotes doubled for the SQL literal. For example,
        // "R*'1" becomes "R''1", giving LIKE 'R''1%'.
        code = code.Replace("*", "").Replace("'", "''");
      }
      // Non-MSSQL databases get double-quoted identifiers and MSSQL gets bracketed ones. Both
      // forms return the same five columns for resource codes starting with the typed text.
      if (ConnectionHolder.DbType != DatabaseType.dtMSSQL)
      {
        return
          string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost" +
            " INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\"" +
            " INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\"" +
            " WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", code);
      }
      else
      {
        return
          string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost]" +
            " INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode" +
            " INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode" +
            " WHERE RscCost.U_RscCode LIKE '{0}%'", code);
      }
    }
	}
}
