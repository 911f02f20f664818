/*
 * Runs checks and data round-trips for the DORBEFEN_WorkReg form around SAP Business One form data
 * events, and HandleEvent accepts only that form type. Each handler gets a work registration
 * document from the factory and fills it from the form with LoadFromForm. It then either validates
 * the document or writes it back to the form. A false result or an exception shows a status bar
 * error and calls SetBubbleEvent(false) on the pending action. The update pair shares the
 * class-level tempForm and tempUdo: OnFormDataUpdateBefore sets them and leaves the form frozen on
 * success, and OnFormDataUpdateAfter reloads the form from that same document and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using SAPbouiCOM;
using Register = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;




namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler: ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try so the finally block can unfreeze it. tempForm and
            // tempUdo here are locals, not the fields the update handlers share.
            var tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // The form stays frozen while the document reads and rewrites it, and the finally
                // block releases it on every path, including a thrown exception.
                tempForm.Freeze(true);
                var tempUdo = Register.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;



                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                
                // LoadToFormBeforeAdd returns false when the document refuses the add, and its
                // ErrorDescription then holds the reason shown to the user.
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);

                }



            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);

            }
            finally
            {
                tempForm.Freeze(false);
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign the shared fields rather than locals, because OnFormDataUpdateAfter
                // reuses this form and document after the update.
                tempForm = businessObjectInfo.CurrentForm;
                // The freeze is released in this method only on failure or exception. On success
                // the form stays frozen until OnFormDataUpdateAfter unfreezes it, so that handler
                // must run after this one.
                tempForm.Freeze(true);
                tempUdo = Register.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
 
                if(!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    
                }
                
                
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch keeps a failed Add, such as one on a form that already has Load,
                // from skipping the reload below.
                try
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }

            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            // This runs whether or not the reload above failed, and errors from a missing Load
            // source are swallowed.
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                
                IWorkRegistration tempUdo = Register.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete only validates and deletes nothing here. A false result stops the
                // delete and shows the document's reason.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
            


        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                
                IWorkRegistration udoWR = Register.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                (udoWR as UIUDOBean).LoadFromForm(tempForm);
                (udoWR as UIUDOBean).LoadToForm(tempForm);
                
                // After the reload, any form not in view mode is set to OK mode, whatever mode
                // LoadToForm left it in. A view-mode form keeps its mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match on FormTypeEx is exact, so every other form type returns false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg");

        }
    }
}
