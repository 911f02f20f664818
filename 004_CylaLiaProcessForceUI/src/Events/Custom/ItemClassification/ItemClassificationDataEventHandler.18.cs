/*
 * Runs the validation and form-refresh steps for SAP Business One data events on forms of type
 * "DORBEFEN_ItemClass". Each handler creates a new item classification document through
 * UdoFactoryClass and either fills it from the form (LoadFromForm) to validate it, or writes its
 * data back into the form (LoadToForm). Any failure cancels the event through
 * SetBubbleEvent(false, message). The form is frozen during the work and unfrozen in a finally
 * block, so an exception never leaves it frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
  [EnableEvent("DORBEFEN_ItemClass")]
  internal class ItemClassificationDataEventHandler : ApplicationDataEvent
  {
    public ItemClassificationDataEventHandler()
    {
    }

    /// <summary>
    /// Before an add, the document is filled from the form and LoadToFormBeforeAdd decides the
    /// outcome: false cancels the add with the document's ErrorDescription, and true lets it
    /// proceed.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemClassification) as IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
          this.SetBubbleEvent(false, itemClassification.ErrorDescription);
        else
          this.SetBubbleEvent(true);
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // After an add succeeds, the "GroupName" user data source is reset to an empty string.
      ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
    }

    /// <summary>
    /// Follows the same flow as the add check, except that LoadToFormBeforeUpdate gates the update.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemClassification) as IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
          this.SetBubbleEvent(false, itemClassification.ErrorDescription);
        else
          this.SetBubbleEvent(true);
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Looks up the form by businessObjectInfo.FormUID instead of taking the active form. There
      // is no catch block, so an exception propagates after the form is unfrozen.
      Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
      try
      {
        form.Freeze(true);
        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemClassification) as IItemClassification;
        (itemClassification as UIUDOBean).LoadToForm(form);
        try
        {
          // Sets the "Load" user data source to "4". If that source does not exist yet, Item
          // throws; the catch then adds it as a short number of size 5 and sets it.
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
        form.Freeze(false);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = ConnectionHolder.Application.Forms.ActiveForm;
      // The document is created outside the try block, so an exception from the factory here is
      // neither caught nor reported through SetBubbleEvent.
      IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemClassification) as IItemClassification;
      try
      {
        form.Freeze(true);
        (itemClassification as UIUDOBean).LoadFromForm(form);
        // The bubble flag is set only when CanDelete returns false, in which case a status-bar
        // message is shown as well as the error description. Otherwise the flag is left unchanged
        // and the delete proceeds.
        if (!itemClassification.CanDelete())
        {
          StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
          this.SetBubbleEvent(false, itemClassification.ErrorDescription);
        }
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        // After a record loads, its data is read from the form and then written back, so
        // LoadToForm refreshes the form from the loaded values.
        IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemClassification) as IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        (itemClassification as UIUDOBean).LoadToForm(form);
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Accepts only events whose FormTypeEx exactly equals "DORBEFEN_ItemClass"; string.Equals
      // compares ordinally and is case-sensitive.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
    }
  }
}
