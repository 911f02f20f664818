/*
 * Checks and syncs serial template documents around SAP Business One form data events for the
 * "DORBEFEN_SerialTemplate" form type. Each before-event builds a serial template object through
 * the factory, fills it from the form, and calls SetBubbleEvent to let the add, update or delete
 * go ahead or to cancel it with the object's error description or the exception message. The
 * update-before handler keeps its object in the shared udo member, which the update-after handler
 * writes back to the form. Handlers that touch the form freeze it and unfreeze it in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
  [EnableEvent("DORBEFEN_SerialTemplate")]
  internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
  {
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = ConnectionHolder.Application.Forms.ActiveForm;

      try
      {
        form.Freeze(true);
        var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.auCTSerialTemplate) as ISerialTemplate;
        (udo as UIUDOBean).LoadFromForm(form);
        // A false result cancels the add, and the return stops the SetBubbleEvent(true) below from
        // running.
        if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
        {
          SetBubbleEvent(false, udo.ErrorDescription);
          return;
        }
        SetBubbleEvent(true);
      }
      catch (Exception e)
      {
        // Any exception from the factory or the loading cancels the add with the exception's
        // message.
        SetBubbleEvent(false, e.Message);
      }
      finally
      {
        // Runs on the early return and on exceptions too, so the form is never left frozen.
        form.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        // No local declaration here: this sets the shared udo member, so OnFormDataUpdateAfter
        // reuses this same object after the save.
        udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.auCTSerialTemplate) as ISerialTemplate;
        (udo as UIUDOBean).LoadFromForm(form);
        if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
        {
          SetBubbleEvent(false, udo.ErrorDescription);
          return;
        }
        SetBubbleEvent(true);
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
      var form = businessObjectInfo.CurrentForm;
      try
      {
        form.Freeze(true);
        (udo as UIUDOBean).LoadToForm(form);
        try
        {
          // Item throws when "Load" does not exist yet; the catch then creates it as a short
          // number of width 5 and sets it. The first update on a form takes that path, and later
          // updates only set the value.
          form.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        catch
        {
          form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
          form.DataSources.UserDataSources.Item("Load").Value = "1";
        }
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = ConnectionHolder.Application.Forms.ActiveForm;
      var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.auCTSerialTemplate) as ISerialTemplate;
      try
      {
        form.Freeze(true);
        (udo as UIUDOBean).LoadFromForm(form);
        // The delete goes ahead unless CanDelete returns false; this handler never calls
        // SetBubbleEvent(true).
        if (!udo.CanDelete())
          SetBubbleEvent(false, udo.ErrorDescription);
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

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var form = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        // Reads the loaded record from the form and writes it straight back, so the object can
        // adjust the form's fields.
        var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.auCTSerialTemplate) as ISerialTemplate;
        (udo as UIUDOBean).LoadFromForm(form);
        (udo as UIUDOBean).LoadToForm(form);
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

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // These handlers run only for forms whose FormTypeEx is exactly "DORBEFEN_SerialTemplate".
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
    }
  }
}
