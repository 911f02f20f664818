/*
 * Handles data events on forms whose FormTypeEx is "DORBEFEN_ItemClass": add, update, delete and
 * load. Each handler builds a fresh item classification document through UdoFactoryClass and fills
 * it from the form with LoadFromForm. It then validates the document, checks whether it can be
 * deleted, or writes it back with LoadToForm. Before-events report the outcome through
 * SetBubbleEvent, where false plus an error text stops the action. Handlers that touch the
 * document freeze the form while they work and unfreeze it in a finally block, and no state is
 * kept between calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
  /// <summary>
  /// The same string is compared against FormTypeEx in HandleEvent.
  /// </summary>
  [EnableEvent("DORBEFEN_ItemClass")]
  class ItemClassificationDataEventHandler:ApplicationDataEvent
  {
    #region Methods

    public ItemClassificationDataEventHandler()
    {
    }

    /// <summary>
    /// Runs before the add is committed. False from LoadToFormBeforeAdd blocks the add with the
    /// document's ErrorDescription, and any exception blocks it with the exception message.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form;
      form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        // Freezing stops redrawing while fields are read and written. The finally block unfreezes
        // the form even after a caught exception.
        form.Freeze(true);
        IItemClassification itemClassification = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ycItemClass)) as IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        if (false == (itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
          SetBubbleEvent(false, (itemClassification as IUDOBean).ErrorDescription);
        else SetBubbleEvent(true);

      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }

      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // After an add, clears the "GroupName" user data source on the active form.
      ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form;
      form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        IItemClassification itemClassification = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ycItemClass)) as IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        // Same flow as the add case, but validation goes through LoadToFormBeforeUpdate.
        if (false == (itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
          SetBubbleEvent(false, (itemClassification as IUDOBean).ErrorDescription);
        else SetBubbleEvent(true);
      }
      catch (Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }

      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form;
      // Unlike the other handlers, this one finds the form by businessObjectInfo.FormUID instead
      // of taking the active form.
      form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
      try
      {
        form.Freeze(true);
        ((CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ycItemClass)) as IItemClassification as UIUDOBean).LoadToForm(form);
        // Sets "Load" to "4". If that assignment throws, "Load" is added as a short number of size
        // 5 and then set. Other exceptions here are not caught, so they reach the caller once the
        // form is unfrozen.
        try { form.DataSources.UserDataSources.Item("Load").Value = "4"; }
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
      SAPbouiCOM.Form form;
      form = ConnectionHolder.Application.Forms.ActiveForm;
      IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ycItemClass)) as IItemClassification;
      try
      {
        form.Freeze(true);
        (itemClassification as UIUDOBean).LoadFromForm(form);
        // When CanDelete returns false, a status bar message is shown and the delete is blocked
        // with the document's error. When it returns true, no SetBubbleEvent call is made here.
        if (false == (itemClassification as IUDOBean).CanDelete())
        {
          StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
          SetBubbleEvent(false, (itemClassification as IUDOBean).ErrorDescription);
        }
      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

      SAPbouiCOM.Form form;
      form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        // Reads the loaded record from the form into the document, then writes it straight back
        // with LoadToForm.
        CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification itemClassification = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ycItemClass)) as CylaLia.ProcessForce.API.Documents.ItemClassification.IItemClassification;
        (itemClassification as UIUDOBean).LoadFromForm(form);
        (itemClassification as UIUDOBean).LoadToForm(form);
      }
      catch (System.Exception e)
      {
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Returns true only on an exact, case-sensitive match of FormTypeEx.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
    }

    #endregion Methods
  }
}
