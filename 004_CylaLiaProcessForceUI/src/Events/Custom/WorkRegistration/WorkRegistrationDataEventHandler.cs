/*
 * Validates and refreshes the work registration form around its data events. Before an add, update
 * or delete, it builds a DORBEFEN_OWOR document from the form's current contents. If the document
 * rejects the change or throws, it shows a status-bar error and cancels the event. After a load or
 * update, it writes the document back into the form. The update path spans two calls that share
 * tempForm and tempUdo: OnFormDataUpdateBefore stores them and leaves the form frozen on success,
 * and OnFormDataUpdateAfter reuses them and unfreezes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.WorkRegistration;
  using SAPbouiCOM;

  /// <summary>
  /// Registers the handler for the DORBEFEN_WorkReg form type, the same value HandleEvent checks.
  /// </summary>
  [EnableEvent("DORBEFEN_WorkReg")]
  internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
  {
    public WorkRegistrationDataEventHandler() { }

    /// <summary>
    /// Vetoes the add when LoadToFormBeforeAdd returns false or anything throws. The finally block
    /// unfreezes the form on every path.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      {
        var form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          // A fresh document is filled from the form, so validation sees the user's unsaved edits
          // rather than stored data.
          var UDOObj = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWOR) as IWorkRegistration;
          ((API.Core.UIUDOBean)UDOObj).LoadFromForm(form);
          if (!((API.Core.UIUDOBean)UDOObj).LoadToFormBeforeAdd(form))
          {
            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)UDOObj).ErrorDescription);
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception e)
        {
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
          SetBubbleEvent(false);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      {
        try
        {
          // The form and document go into fields rather than locals because OnFormDataUpdateAfter
          // needs the same instances.
          tempForm = businessObjectInfo.CurrentForm;
          tempForm.Freeze(true);

          tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWOR) as IWorkRegistration;
          ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
          if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
          {
            // There is no finally here. Each failure branch unfreezes itself, while the success
            // path stays frozen until OnFormDataUpdateAfter.
            tempForm.Freeze(false);
            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription);
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception e)
        {
          tempForm.Freeze(false);
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
          SetBubbleEvent(false);
        }
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      {
        // w is the form captured by OnFormDataUpdateBefore, not the one in businessObjectInfo.
        var w = tempForm;
        try
        {
          // Adding "Load" fails if an earlier update already created it. That error is swallowed
          // so the reload below still runs.
          w.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
        }
        catch (System.Exception)
        {
        }
        try
        {
          ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
          // Releases the freeze left in place by the successful before-update call.
          tempForm.Freeze(false);
        }
        catch (System.Exception e)
        {
          tempForm.Freeze(false);
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
        }
        try
        {
          // Sets "Load" to "2" once the reload has been attempted. Failures are ignored, so a
          // missing source never surfaces.
          w.DataSources.UserDataSources.Item("Load").Value = "2";
        }
        catch (System.Exception)
        {
        }
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      {
        var form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          var UDOObj = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWOR) as IWorkRegistration;
          ((API.Core.UIUDOBean)UDOObj).LoadFromForm(form);
          // CanDelete decides the veto, and ErrorDescription supplies the message shown.
          if (!((API.Core.IUDOBean)UDOObj).CanDelete())
          {
            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((API.Core.IUDOBean)UDOObj).ErrorDescription);
            SetBubbleEvent(false);
          }
        }
        catch (System.Exception e)
        {
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
          SetBubbleEvent(false);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      {
        var form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          var UDOObj = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWOR) as IWorkRegistration;
          ((API.Core.UIUDOBean)UDOObj).LoadFromForm(form);
          ((API.Core.UIUDOBean)UDOObj).LoadToForm(form);
          // LoadToForm has just written into the form, so the mode is reset to OK. A form opened
          // in view mode keeps that mode.
          if (form.Mode != BoFormMode.fm_VIEW_MODE)
          {
            form.Mode = BoFormMode.fm_OK_MODE;
          }
        }
        catch (System.Exception e)
        {
          // No veto is issued here: the load has already happened, so only the message is shown.
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Exact, case-sensitive match on the extended form type, the same value named in
      // EnableEvent.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
    }
  }
}
