/*
 * Validates and prepares the data of the form whose type is "DORBEFEN_PrintMstData" before add,
 * update and delete, and refreshes that form after loads and updates. Each handler builds a
 * printer master data object from the factory and fills it from the form's current values. Add and
 * update checks write values back to the form, and the delete check asks the object whether
 * deletion is allowed. A failed check or an exception shows a status bar error and cancels the
 * action through SetBubbleEvent(false). Update is split over two events: the before handler stores
 * the form and object in tempForm and tempUdo, and the after handler reuses them.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler():base(){}
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
				// Freezing suspends redraw while the object reads and writes the form; the finally
				// block always unfreezes it.
				form.Freeze(true);
				// A new object is created on every event, so no state carries over from earlier
				// adds.
				IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the data fails its check;
                // ErrorDescription then holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription});
                    // Setting the bubble event to false cancels the add, so the record is not
                    // saved.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
				form.Freeze(false);
            }
      }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) { }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
				// Stored in fields so OnFormDataUpdateAfter can write the same object back after
				// the update; unlike add, the form is not frozen here.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
				    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription});
				    this.SetBubbleEvent(false);
				}


            }
            catch (Exception ex)
            {
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        	// This depends on OnFormDataUpdateBefore having set tempUdo and tempForm; if tempUdo
        	// is null the call throws and only an error message results. The update is not undone.
        	try
             {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
             }
             catch (Exception ex)
             {
                 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
             }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
				form.Freeze(true);
				IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
                // The object decides whether deletion is allowed; a false result cancels the
                // delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
				form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
				form.Freeze(true);
				IPrinterMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
				(udo as UIUDOBean).LoadToForm(form);
                // Set after LoadToForm has written to the form, so the loaded record shows as
                // unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch(Exception ex){
            	// Load errors are only reported, because an after event has no action to cancel.
            	StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
				form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			// An exact, case-sensitive match, so this handler receives events only for this one
			// form type.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
