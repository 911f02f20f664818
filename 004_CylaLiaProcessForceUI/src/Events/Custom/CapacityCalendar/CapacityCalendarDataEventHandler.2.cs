/*
 * Handles add, update and load data events for forms whose type is "DORBEFEN_CapCalendar",
 * rebuilding a capacity calendar UDO from the form and writing it back. Before add or update, the
 * UDO's result decides whether the event continues. The update path keeps the form and UDO in
 * fields between its before and after handlers, so OnFormDataUpdateBefore must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
  [EnableEvent("DORBEFEN_CapCalendar")]
  class CapacityCalendarDataEventHandler : ApplicationDataEvent
  {
    public CapacityCalendarDataEventHandler() : base() { }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
      ICapacityCalendar addUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
      (addUDO as UIUDOBean).LoadFromForm(form);
      try
      {
        // The return value of LoadToFormBeforeAdd becomes the bubble flag, so false stops the add.
        base.SetBubbleEvent((addUDO as UIUDOBean).LoadToFormBeforeAdd(form));
      }
      catch (System.Exception ex)
      {
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: { ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        // Any exception cancels the add after the translated error is shown in the status bar.
        base.SetBubbleEvent(false);
      }
    }

    /// <summary>
    /// Set only by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, together with
    /// tempCapCalUdo.
    /// </summary>
    private SAPbouiCOM.Form tempForm;
    private ICapacityCalendar tempCapCalUdo;
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      tempForm = businessObjectInfo.CurrentForm;
      tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
      (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
      try
      {
        base.SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
      }
      catch (System.Exception ex)
      {
        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: { ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        base.SetBubbleEvent(false);
      }
    }
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Adding fails once "Load" already exists on the form, and the empty catch ignores that so
        // the value below can still be set.
        tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
      }
      catch (System.Exception) { }
      (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
      tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

      SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
      ICapacityCalendar addUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
      (addUDO as UIUDOBean).LoadFromForm(form);
      (addUDO as UIUDOBean).LoadToForm(form);
      // The UDO is written back to the form, then the form is put in OK mode.
      form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only events from this form type reach the handlers above.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
    }
  }
}
