/*
 * Refreshes the quantity registration form after a record is added or loaded. Both handlers freeze
 * the active form, reload its data through the shared tools class, and then update the OK button
 * caption. Exceptions are passed to SetBubbleEvent with their message rather than being thrown.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
  [EnableEvent("DORBEFEN_QtyReg")]
  internal class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
  {
    public ManufacturingTimeQuantityRegistrationDataEventHandler()
    {
    }

    //Event: After adding data
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The active form is used rather than one looked up from businessObjectInfo, so the event's
      // form is assumed to be the active one.
      Form _form = ConnectionHolder.Application.Forms.ActiveForm;

      try
      {
        // Freezing hides intermediate redraws while fields are filled, and the finally block
        // unfreezes the form even when loading throws.
        _form.Freeze(true);

        ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(_form);
        ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(_form);
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        _form.Freeze(false);
      }
    }

    //Event: After loading data
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        Form _form = ConnectionHolder.Application.Forms.ActiveForm;

        try
        {
          _form.Freeze(true);

          // Unlike the add handler, the load handler clears the header data sources before
          // refilling them.
          ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(_form);
          ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(_form);
          ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(_form);

          // This line is reached only if the steps above succeed, because an exception skips it.
          ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
        }
        catch (Exception ex)
        {
          SetBubbleEvent(false, ex.Message);

        }
        finally
        {
          _form.Freeze(false);
        }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms of type "DORBEFEN_QtyReg" are handled; all others are ignored.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
    }
  }
}
