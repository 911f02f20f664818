/*
 * Handles SAP Business One form data events for the complaint group form: before an add, update or
 * delete, it builds a complaint group document from the form's current contents and cancels the
 * event with a translated message when validation fails or an exception occurs. After a load or
 * add, it adjusts the form itself. The update pair shares the form and document through the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for
 * the same form. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using CylaLia.ProcessForce.Models.QualityControl.Complaint;
using CylaLia.Tools.Extensions.GeneralExtensions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;


 namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup {
   [EnableEvent("DORBEFEN_ComplaintGrp")]
   partial class ComplaintGroupDataEventHandler : ApplicationDataEvent {
     public ComplaintGroupDataEventHandler() : base() {
     }
     /// <summary>
     /// LoadToFormBeforeAdd returns false to reject the add, and its ErrorDescription becomes the
     /// message. Any exception also cancels the add, using the exception text instead.
     /// </summary>
     public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
       var form = businessObjectInfo.CurrentForm;

       try {
								
         // Freezing stops redraws while the document writes into the form. The finally block
         // always unfreezes and releases the COM form, whether the add is accepted, rejected or
         // throws.
         form.Freeze(true);
		IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
		(udo as UIUDOBean).LoadFromForm(form, true);
		if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
       } catch(Exception ex){
         SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
         ExceptionHandler.RegisterError(ex.Message, true, ex);
       } finally{
         form.Freeze(false);
         form.ReleaseComObject();
       }
     }
     
     /// <summary>
     /// Re-enables the items CustCbx, SuppCbx and IntCbx after a successful add. There is no catch
     /// here, so an exception from Items.Item propagates once the finally block has unfrozen and
     /// released the form.
     /// </summary>
     public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
     {

      var form = businessObjectInfo.CurrentForm;
       try {
         form.Freeze(true);
        form.Items.Item("CustCbx").Enabled = true;
        form.Items.Item("SuppCbx").Enabled = true;
        form.Items.Item("IntCbx").Enabled = true;
        
       } finally{
         form.Freeze(false);
         form.ReleaseComObject();
       }
     }
     
     public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
     {
         // Unlike the other handlers, the form and UDO are kept in fields so OnFormDataUpdateAfter
         // can reuse them; the form is not frozen here and is released here only when the update is
         // cancelled, so otherwise the after handler must run for the same form.
         try{
					tempForm = businessObjectInfo.CurrentForm;
					tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
					(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
					if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription)); tempForm.ReleaseComObject(); }
         } catch(Exception ex) {
           SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
           tempForm.ReleaseComObject();
           ExceptionHandler.RegisterError(ex.Message, true, ex);
         } 
     }
     
     /// <summary>
     /// Writes tempUdo back into tempForm after the update. Errors are shown on the status bar
     /// instead of through SetBubbleEvent, and the finally block releases the form stored by the
     /// before handler.
     /// </summary>
     public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
     {
         try {
						(tempUdo as UIUDOBean).LoadToForm(tempForm);
				    tempForm.Freeze(false);						
         } catch(Exception ex){ 
           // Unfreezes on failure too, because the finally block only releases the form.
           tempForm.Freeze(false);
           StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
           ExceptionHandler.RegisterError(ex.Message, true, ex);
         } finally {
           tempForm.ReleaseComObject();
         }
     }
     
     /// <summary>
     /// CanDelete returning false cancels the delete with a fixed message that carries no detail.
     /// Exceptions cancel it with the exception text.
     /// </summary>
     public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
     {
       var form = businessObjectInfo.CurrentForm;
       
       try {
         form.Freeze(true);
					IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
					(udo as UIUDOBean).LoadFromForm(form, true);
					if (!udo.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
       } catch (Exception ex){
         SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
         ExceptionHandler.RegisterError(ex.Message, true, ex);
       } finally {
         form.Freeze(false);
         form.ReleaseComObject();
       }
     }

     /// <summary>
     /// Failures here only reach the status bar and never cancel the load.
     /// </summary>
     public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
     {
       var form = businessObjectInfo.CurrentForm;

       try {
         form.Freeze(true);
					IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
					(udo as UIUDOBean).LoadFromForm(form, true);
					(udo as UIUDOBean).LoadToFormAfterLoad(form);
					// LoadToFormAfterLoad has just written into the form, so forcing OK mode marks
					// the loaded record as unchanged. Forms in view mode keep that mode.
					if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
     } catch (Exception ex){
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
     } finally {
					form.Freeze(false);
					form.ReleaseComObject();
				}
     }
     
     /// <summary>
     /// Uses the same form type string as the EnableEvent attribute. The comparison is an exact,
     /// case-sensitive string equality.
     /// </summary>
     public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
     {
       return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
     }
   }
}
