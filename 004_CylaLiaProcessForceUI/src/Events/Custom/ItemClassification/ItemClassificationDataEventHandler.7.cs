/*
 * Ties the item classification form's data events to an ItemClassification document from
 * UdoFactoryClass. Before add, update and delete, it fills a blank document from the active form
 * with LoadFromForm and lets the document's checks decide the outcome; on refusal it passes the
 * document's ErrorDescription to SetBubbleEvent. After update and load it writes a document back
 * onto the form with LoadToForm, and after add it clears the GroupName user data source. Each
 * handler creates its own document, so nothing is shared between calls. HandleEvent filters events
 * by form type.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
  /// <summary>
  /// The handler runs only when HandleEvent below sees the form type "DORBEFEN_ItemClass".
  /// </summary>
  [Attributes.EnableEvent("DORBEFEN_ItemClass")]
  internal class ItemClassificationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
  {
    public ItemClassificationDataEventHandler()
    {
    }

    /// <summary>
    /// Order matters here: LoadToFormBeforeAdd runs on the document just filled from the form. A
    /// false result or any caught exception sends false with a message to SetBubbleEvent; success
    /// sends true.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        // Freeze stops the form redrawing while the document reads and writes it, and the finally
        // block unfreezes it even after a caught exception.
        activeForm.Freeze(true);
        API.Documents.ItemClassification.IItemClassification blankUdoBean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doPFItemClassification) as API.Documents.ItemClassification.IItemClassification;
        (blankUdoBean as API.Core.UIUDOBean).LoadFromForm(activeForm);
        if (!(blankUdoBean as API.Core.UIUDOBean).LoadToFormBeforeAdd(activeForm))
          SetBubbleEvent(false, blankUdoBean.ErrorDescription);
        else
          SetBubbleEvent(true);
      }
      catch (Exception Ex)
      {
        SetBubbleEvent(false, Ex.Message);
      }
      finally
      {
        activeForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm
          .DataSources.UserDataSources.Item("GroupName").Value = ""; // do this, to prevent from adding new items with old group name
    }

    /// <summary>
    /// Same flow as the add check, but the decision comes from LoadToFormBeforeUpdate.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        activeForm.Freeze(true);
        API.Documents.ItemClassification.IItemClassification blankUdoBean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doPFItemClassification) as API.Documents.ItemClassification.IItemClassification;
        (blankUdoBean as API.Core.UIUDOBean).LoadFromForm(activeForm);
        if (!(blankUdoBean as API.Core.UIUDOBean).LoadToFormBeforeUpdate(activeForm))
          SetBubbleEvent(false, blankUdoBean.ErrorDescription);
        else
          SetBubbleEvent(true);
      }
      catch (Exception Ex)
      {
        SetBubbleEvent(false, Ex.Message);
      }
      finally
      {
        activeForm.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The form is found by businessObjectInfo.FormUID, not taken from the active form.
      Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
      try
      {
        form.Freeze(true);
        var blankUdoBean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doPFItemClassification) as API.Documents.ItemClassification.IItemClassification;
        (blankUdoBean as API.Core.UIUDOBean).LoadToForm(form);
        // Item throws when no Load user data source exists yet. The catch then adds it as a short
        // number of length 5 and sets it, so both paths leave Load at "4".
        try
        {
          form.DataSources.UserDataSources.Item("Load").Value = "4";
        }
        catch
        {
          form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
          form.DataSources.UserDataSources.Item("Load").Value = "4";
        }
      }
      finally
      {
        // With no catch on the outer try, other exceptions reach the caller, but only after the
        // form is unfrozen.
        form.Freeze(false);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      API.Documents.ItemClassification.IItemClassification blankUdoBean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doPFItemClassification) as API.Documents.ItemClassification.IItemClassification;
      try
      {
        activeForm.Freeze(true);
        (blankUdoBean as API.Core.UIUDOBean).LoadFromForm(activeForm);
        // When CanDelete is false, a status bar message is shown by its key and the event is
        // refused with the document's error. When it is true, SetBubbleEvent is not called here.
        if (!blankUdoBean.CanDelete())
        {
          StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
          base.SetBubbleEvent(false, blankUdoBean.ErrorDescription);
        }
      }
      catch (Exception Ex)
      {
        SetBubbleEvent(false, Ex.Message);
      }
      finally
      {
        activeForm.Freeze(false);
      }
    }

    /// <summary>
    /// After a record loads, the document is filled from the form and written straight back, so the
    /// form shows what the document holds for that record.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        activeForm.Freeze(true);
        API.Documents.ItemClassification.IItemClassification blankUdoBean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doPFItemClassification) as API.Documents.ItemClassification.IItemClassification;
        (blankUdoBean as API.Core.UIUDOBean).LoadFromForm(activeForm);
        (blankUdoBean as API.Core.UIUDOBean).LoadToForm(activeForm);
      }
      catch (Exception Ex)
      {
        SetBubbleEvent(false, Ex.Message);
      }
      finally
      {
        activeForm.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      bool returnValue;

      // Equals is an ordinal, case-sensitive match, so "dorbefen_itemclass" gives false. A null
      // FormTypeEx would throw rather than return false.
      returnValue = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");

      return returnValue;
    }
  }
}
