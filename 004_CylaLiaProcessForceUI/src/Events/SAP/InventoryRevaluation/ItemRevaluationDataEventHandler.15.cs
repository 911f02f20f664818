/*
 * Revalues item costing records when an inventory revaluation form (type "70001") is added or
 * updated. Each before-event pulls revaluation data from the form through
 * ItemRevaluationDataExtractor and stores whether that worked in the inherited status flag. The
 * matching after-event acts only when status is true and the extractor holds data for that form
 * UID. It then calls Revaluate with cost category "000". Status is always reset afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
  [PostSharp.Patterns.Diagnostics.Log]
  [EnableEvent("70001")]
  internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Runs before the add is committed, so extraction reads the form while it still holds the
    /// user's entries.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
      }
      catch (Exception e)
      {
        status = false;
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        // Clearing the bubble event stops the add from going ahead when extraction throws.
        SetBubbleEvent(false);
      }
    }
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // A false status means extraction failed or returned false, so no costing is touched.
        if (status)
        {
          if (ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
            Revaluate(businessObjectInfo.FormUID, "000");
        }
      }
      catch (Exception e)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
      }
      finally
      {
        // Resetting in finally keeps a later after-event from reusing an old success without a
        // fresh extraction.
        status = false;
      }
    }
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Update follows the same extract-then-revalue pairing as add.
        status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
      }
      catch (Exception e)
      {
        status = false;
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        SetBubbleEvent(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        if (status)
        {
          if (ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
            Revaluate(businessObjectInfo.FormUID, "000");
        }
      }
      catch (Exception e)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
      }
      finally
      {
        status = false;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of type "70001" reach the overrides above.
      return businessObjectInfo.FormTypeEx == "70001";
    }

    private void Revaluate(string formUid, string costCategory)
    {
      // The indexer would throw on a missing form UID, which is why both callers check ContainsKey
      // first.
      foreach (ItemRevaluationData data in ItemRevaluationDataExtractor.RevaluationData[formUid])
      {
        foreach (string revision in CostingTools.GetItemRevisions("", data.ItemCode))
        {
          // A new costing document is created for each revision, so no state carries over between
          // Get calls.
          IItemCosting itemCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemCosting);
          // If no costing exists for this item, revision and category, that revision is skipped
          // without any message.
          if (itemCosting.Get(data.ItemCode, revision, costCategory))
          {
            itemCosting.Revaluate(data.NewCost, data.Warehouse);
            // A nonzero result marks a failed update; the error is shown and the loops move on to
            // the next revision.
            if (itemCosting.Update() != 0)
            {
              CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", data.ItemCode, revision, costCategory);
            }
          }
        }
      }
    }
  }
}
