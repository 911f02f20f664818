/*
 * Handles SAP Business One form data events for the licence plate group form, filtered by the form
 * type that HandleEvent checks. Before an add or update, it builds a fresh licence plate group
 * object from the form's data and lets that object's check decide, through SetBubbleEvent, whether
 * the write goes ahead. A failing check puts a translated error on the status bar. After a load,
 * the same object writes its data back to the form, and the form is set to OK mode.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
  /// <summary>
  /// The attribute names the same form type string that HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_LicPlateGroup")]
  internal class LicensePlateGroupEventHandler : ApplicationDataEvent
  {
    public LicensePlateGroupEventHandler()
    {

    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        // A new object is made from the factory on every event, so no state is kept between
        // events.
        ILicencePlateGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup;
        (resourceGroup as UIUDOBean).LoadFromForm(form);
        try
        {
          // The result of LoadToFormBeforeAdd decides whether the add goes ahead. If it throws,
          // the status bar error is shown and the add is stopped.
          SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(form));
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false);
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }
      }
      catch (Exception ex)
      {
        // A bare throw passes the caught exception on unchanged, with its stack trace.
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Nothing is done after an add.
        return;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        ILicencePlateGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup;
        (resourceGroup as UIUDOBean).LoadFromForm(form);
        try
        {
          // Update uses the same before-add check, so one rule set gates both writes.
          SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(form));
        }
        catch (Exception ex)
        {
          // The message is set before the bubble flag is cleared, and both happen before the
          // handler returns.
          ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        ILicencePlateGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup;
        (resourceGroup as UIUDOBean).LoadFromForm(form);
        (resourceGroup as UIUDOBean).LoadToForm(form);
        // Writing values into the form can change its mode, so OK mode is set last to show the
        // loaded record as unchanged.
        form.Mode = BoFormMode.fm_OK_MODE;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The comparison is exact and case-sensitive, and any other form type returns false.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
