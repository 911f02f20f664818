/*
 * Hooks the Inventory Register form's data events so that add, update and delete requests go
 * through the inventory register document before the client carries them out, and loaded records
 * are written back to the form with a mode chosen by status. Each handler gets a new document from
 * the factory and fills it from the form. It then either validates the document or rewrites the
 * form from it. A failed check or any exception shows a status-bar error, and in the
 * before-handlers it also cancels the event. Update is split across two events: the before-handler
 * stores the form and document in instance members and the after-handler reuses them, so it relies
 * on the before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Production.WasteConfirmation;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
   [EnableEvent("DORBEFEN_InvReg")]
   partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
   {
      /// <summary>
      /// Excluded from the PostSharp logging aspect; the constructor does nothing else.
      /// </summary>
      [Log(AttributeExclude = true)]
      public InventoryRegisterDataEventHandler() { }


      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         Form tempForm = businessObjectInfo.CurrentForm;

         try
         {
            // Freezing stops the form redrawing while the document reads and writes it, and the
            // finally block unfreezes it even when validation throws.
            tempForm.Freeze(true);

            var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            // A false result means the document refused the add, so its error text is shown and
            // the add is cancelled by clearing the bubble flag.
            if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
            {
               StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
               SetBubbleEvent(false);
            }
         }
         catch (System.Exception e)
         {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            ExceptionHandler.RegisterError(e.Message, true, e);
            SetBubbleEvent(false);
         }
         finally { tempForm.Freeze(false); }
      }

      public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
      }

      public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         try
         {
            // Assigned to instance members rather than locals because OnFormDataUpdateAfter reads
            // both; unlike add and delete, the form is not frozen here.
            tempForm = businessObjectInfo.CurrentForm;

            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
            {
               StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
               SetBubbleEvent(false);
            }
         }
         catch (System.Exception e)
         {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            ExceptionHandler.RegisterError(e.Message, true, e);
            SetBubbleEvent(false);
         }
      }

      public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
         try
         {
            // Adds a one-digit short-number user data source, and any failure is swallowed so the
            // reload below still runs.
            tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
         }
         catch (System.Exception) { }
         try
         {
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Unfrozen on both the success and failure paths because this handler has no finally
            // block.
            tempForm.Freeze(false);
         }
         catch (System.Exception e)
         {
            tempForm.Freeze(false);
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            ExceptionHandler.RegisterError(e.Message, true, e);
         }
         try
         {
            // Set only after the document has been written back to the form, and any failure is
            // ignored.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
         }
         catch (System.Exception) { }
      }

      public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
         Form tempForm = businessObjectInfo.CurrentForm;

         try
         {
            tempForm.Freeze(true);

            var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            // Delete is checked only through CanDelete, and nothing is written back to the form.
            if (!tempUdo.CanDelete())
            {
               StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
               SetBubbleEvent(false);
            }
         }
         catch (System.Exception e)
         {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
            ExceptionHandler.RegisterError(e.Message, true, e);
            SetBubbleEvent(false);
         }
         finally { tempForm.Freeze(false); }
      }


      public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
         Form tempForm = businessObjectInfo.CurrentForm;

         try
         {
            tempForm.Freeze(true);

            var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Closed registers open read-only in view mode, while any other status leaves them
            // editable in OK mode.
            if (tempUdo.U_Status == InventoryRegisterStatus.Closed)
            {
               tempForm.Mode = BoFormMode.fm_VIEW_MODE;
            }
            else
            {
               tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
         }
         catch (System.Exception e)
         {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            ExceptionHandler.RegisterError(e.Message, true, e);
         }
         finally { tempForm.Freeze(false); }
      }


      public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
      {
         // Only events from forms whose FormTypeEx is exactly this type reach the handlers above.
         var c = businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
         return c;
      }
   }
}
