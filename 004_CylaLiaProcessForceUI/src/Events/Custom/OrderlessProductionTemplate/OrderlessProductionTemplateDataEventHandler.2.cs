/*
 * Handles data events for the form type "DORBEFEN_OlProdTepl", which HandleEvent filters on.
 * Before an add or update, it builds an orderless production template object, fills it from the
 * form and validates it, cancelling the event with the object's error text on failure. After a
 * load, it passes the form through a fresh object. After an update, it reuses the bomUDO field set
 * in OnFormDataUpdateBefore, so that handler must run first. Every form change is wrapped in
 * Freeze(true)/Freeze(false), with the unfreeze in finally blocks.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Orders;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.BOApi;
using CylaLia.ProcessForce.BOForms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Dialogs;
using CylaLia.ProcessForce.Gantt.Enums;
using CylaLia.ProcessForce.Gantt.GanttTask;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
  [EnableEvent("DORBEFEN_OlProdTepl")]
  class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
  {
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // A new object is created on every add, so nothing carries over from earlier events.
        bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          // Freezing stops redraws while values are copied. The finally block unfreezes the form
          // even if loading or validation throws.
          form.Freeze(true);
          (bomUDO as UIUDOBean).LoadFromForm(form, true);
          // A false result cancels the add via SetBubbleEvent and shows the object's
          // ErrorDescription.
          if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
            SetBubbleEvent(false, bomUDO.ErrorDescription);
        }
        catch (Exception e)
        {
          // Any exception also cancels the add instead of propagating.
          SetBubbleEvent(false, e.Message);
        }
        finally
        {
          form.Freeze(false);
        }

      }
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // This instance stays in bomUDO and is what OnFormDataUpdateAfter later calls AfterUpdate
        // and LoadToForm on.
        bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          (bomUDO as UIUDOBean).LoadFromForm(form, true);
          if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
          {
            var whatHappend = bomUDO.ErrorDescription;
            SetBubbleEvent(false, whatHappend);
            // Unlike the add path, the failure is also registered with ExceptionHandler.
            ExceptionHandler.RegisterError(whatHappend, true);
          }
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
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = businessObjectInfo.CurrentForm;
        try
        {
          form.Freeze(true);
          // A local variable is used here, so loading a record does not replace the object kept
          // from an update.
          var temp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
          temp.Clean();
          (temp as UIUDOBean).LoadFromForm(form);
          (temp as UIUDOBean).LoadToFormAfterLoad(form);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        try
        {
          (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
        }
        catch (Exception e)
        {
          // A failing AfterUpdate is reported, but the form refresh below still runs.
          ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
        }
        Form form = businessObjectInfo.CurrentForm;
        form.Freeze(true);
        try
        {
          if (businessObjectInfo.ActionSuccess)
          {
            (bomUDO as UIUDOBean).LoadToForm(form);
            form.Mode = BoFormMode.fm_OK_MODE;
            try
            {
              // Item throws when the "Load" source does not exist yet; the catch then adds it as a
              // short number and sets it to "1".
              form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
              form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
              form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
          }
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
