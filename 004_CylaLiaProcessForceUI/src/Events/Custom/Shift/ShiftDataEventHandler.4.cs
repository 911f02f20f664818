/*
 * Handles data events of forms whose type is "DORBEFEN_Shift". Before an add or update, a Shift
 * document is created from the factory and filled from the form, and its result decides whether
 * the event goes on. An exception in that step cancels the event and shows a translated error on
 * the status bar. After a load, the document is read from the form and written back, then the form
 * is set to OK mode.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.BusinessPartners;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SalesOrder;
using CylaLia.ProcessForce.UI.Translations;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using SAPbouiCOM;
using DBH = CylaLia.ProcessForce.API.Core.DatabaseHelper.DatabaseHelperClass;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.UI.MenuItems.Calculations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift {
  [EnableEvent("DORBEFEN_Shift")]
  internal class ShiftDataEventHandler : ApplicationDataEvent {
    public ShiftDataEventHandler() {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
      try {
        var form = businessObjectInfo.CurrentForm;
        // The created object is used through both IShift and UIUDOBean, so it must implement both
        // for the calls below.
        var shift = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Shift) as IShift;

        (shift as UIUDOBean).LoadFromForm(form);
        try {
          // The bool from LoadToFormBeforeAdd becomes the bubble flag, so false stops the add.
          SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));

        } catch (Exception ex) {
          // Any exception cancels the add and shows the translated message followed by the
          // exception text.
          SetBubbleEvent(false);
          Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }

      } catch (Exception e) {
        // Errors from creating or filling the object outside the inner try reach the caller
        // unchanged.
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
      try {
      }
      catch (Exception e) {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
      try {
        var form = businessObjectInfo.CurrentForm;
        var shift = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Shift) as IShift;

        (shift as UIUDOBean).LoadFromForm(form);

        try {
          // Same pattern as the add: false from LoadToFormBeforeUpdate stops the update.
          SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
        } catch (Exception ex) {
          SetBubbleEvent(false);
          Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }

      } catch (Exception e) {
        
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
      try {
        var form = businessObjectInfo.CurrentForm;
        var shift = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Shift) as IShift;

        (shift as UIUDOBean).LoadFromForm(form);

        (shift as UIUDOBean).LoadToForm(form);

        // Set after the object has written to the form, so the form ends in OK mode.
        form.Mode = BoFormMode.fm_OK_MODE;
      } catch (Exception e) {
        
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
      // Returns true only for this form type.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
    }
  }
}
