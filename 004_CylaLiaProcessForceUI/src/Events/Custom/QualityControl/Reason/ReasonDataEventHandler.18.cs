/*
 * Handles the data events of DORBEFEN_Reason forms by building a Reason object from the form
 * through the UDO factory and letting that object check or refresh the form around add, update,
 * delete and load. The before-events cancel the operation through SetBubbleEvent with a translated
 * message when the object rejects it or an exception is thrown. After an add, and before a delete
 * that is allowed, four user data sources are blanked. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and object in the class-level tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the after-event depends on the before-event having run
 * first. Most handlers freeze the form while working and release their COM references in finally
 * blocks.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.UI.UserDataSources;
using CylaLia.Core.Factories;
using CylaLia.ProcessForce.Database.DataBeans;

using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
     public ReasonDataEventHandler()
            : base()
        {
         
        }

        /// <summary>
        /// Runs before a Reason record is added and cancels the add if the Reason object built from
        /// the form's current values refuses it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads it and writes back
                // to it.
                tempForm.Freeze(true);

                IReason tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                
                ((tempUdo as UIUDOBean).LoadFromForm(tempForm, true));
                // LoadFromForm fills the object from the form, then LoadToFormBeforeAdd gets the
                // last say: when it returns false, the add is cancelled and the object's
                // ErrorDescription is shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a failed check never lets the record
                // through, and the error is registered as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs in finally, so the form is unfrozen and its COM reference released
                // even when the check throws.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a successful add and blanks the four user data sources, which are not bound
        /// to the saved record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource tempDs = tempForm.DataSources;
            UserDataSources tempUDSs = tempDs.UserDataSources;
            SAPbouiCOM.UserDataSource tempUDS = tempUDSs.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource tempUDS1 = tempUDSs.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource tempUDS2 = tempUDSs.Item("RnGrRmkDs");
            SAPbouiCOM.UserDataSource tempUDS3 = tempUDSs.Item("RnUseDs");
            try
            {
                tempForm.Freeze(true);
                tempUDS.ValueEx = "";
                tempUDS1.ValueEx = "";
                tempUDS2.ValueEx = "";
                tempUDS3.ValueEx = "";

            }
            finally
            {
                tempForm.Freeze(false);
                // References are released child first, in the reverse order they were obtained,
                // ending with the form itself.
                Memory.ReleaseComObject(tempUDS3);
                Memory.ReleaseComObject(tempUDS2);
                Memory.ReleaseComObject(tempUDS1);
                Memory.ReleaseComObject(tempUDS);
                Memory.ReleaseComObject(tempUDSs);
                Memory.ReleaseComObject(tempDs);
                Memory.ReleaseComObject(tempForm);                
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one keeps the form and the Reason object in class-level
        /// fields instead of locals, because OnFormDataUpdateAfter reads them again; it does not
        /// freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When LoadToFormBeforeUpdate returns false, the update is cancelled and the
                // object's ErrorDescription is shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
               
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
       
        /// <summary>
        /// Uses the tempUdo and tempForm stored by OnFormDataUpdateBefore to write the object's
        /// state back to the form once the update is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // An after-event cannot cancel the operation, so the error goes to the status bar
                // instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReason tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the Reason object reports that it cannot be deleted, the delete is
                // cancelled with a translated message and no data sources are touched.
                if ((tempUdo as IUDOBean).CanDelete() == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The four user data sources are only cleared on the branch where the delete
                    // is allowed to go ahead.
                    DataSource tempDs = tempForm.DataSources;
                    UserDataSources tempUDSs = tempDs.UserDataSources;
                    SAPbouiCOM.UserDataSource tempUDS = tempUDSs.Item("RnGrCodDs");
                    SAPbouiCOM.UserDataSource tempUDS1 = tempUDSs.Item("RnGrNamDs");
                    SAPbouiCOM.UserDataSource tempUDS2 = tempUDSs.Item("RnGrRmkDs");
                    SAPbouiCOM.UserDataSource tempUDS3 = tempUDSs.Item("RnUseDs");
                    try
                    {
                        tempUDS.ValueEx = "";
                        tempUDS1.ValueEx = "";
                        tempUDS2.ValueEx = "";
                        tempUDS3.ValueEx = "";
                    }
                    finally
                    {

                        // These release the child objects obtained in this branch; the form itself
                        // is released in the outer finally.
                        Memory.ReleaseComObject(tempUDS3);
                        Memory.ReleaseComObject(tempUDS2);
                        Memory.ReleaseComObject(tempUDS1);
                        Memory.ReleaseComObject(tempUDS);
                        Memory.ReleaseComObject(tempUDSs);
                        Memory.ReleaseComObject(tempDs);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form and lets the Reason object adjust the form
        /// for the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReason tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Unless the form is in view mode, it is set to OK mode, which SAP Business One
                // uses for a form showing a saved record with no pending edits.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {

                // An after-event cannot cancel the load, so a failure is only shown on the status
                // bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }    
           
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_Reason are handled, which keeps this handler
            // off other forms that raise the same data events.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Reason");
        }
      


    }
}
