/*
 * Runs the SAP Business One data events for the form whose type is "DORBEFEN_Reason", using a
 * Reason object built from the form's current values. The add, update and delete "before" events
 * validate that object and cancel the operation by calling SetBubbleEvent(false) with a translated
 * message when validation fails or throws. After an add, and before an allowed delete, the form's
 * four reason-group user data sources are cleared. The update events must run as a pair:
 * OnFormDataUpdateBefore stores the form and Reason in the class's tempForm and tempUdo members,
 * and OnFormDataUpdateAfter reads them back.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Production.Routing;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.Extentions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using Application = CylaLia.Core.Application;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new Reason and calls LoadToFormBeforeAdd. If that returns false,
        /// the add is cancelled with the object's ErrorDescription. The form stays frozen while
        /// this runs.
        /// </summary>
        [ExtremelyNoisyLog(
            OmitReturnValue = true,
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // Cancelling the bubble stops SAP from adding the record, and the translated
                    // add-error message carries the reason.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                        tempUdo.ErrorDescription));
                }
                
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a half-checked record is never written.
                // The error is shown to the user and registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs on success, on a refused add and on an exception, so the form never
                // stays frozen and the form COM reference is always released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                
            }
        }

        /// <summary>
        /// Runs after the add has succeeded and resets the four reason-group fields to empty
        /// strings, so the next entry starts blank. Each COM wrapper on the path form, DataSources,
        /// UserDataSources, item is held in its own variable so it can be released.
        /// </summary>
        [ExtremelyNoisyLog(
            OmitReturnValue = true,
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource tempDs = tempForm.DataSources;
            UserDataSources tempUserDS = tempDs.UserDataSources;
            UserDataSource tempCodeDs = tempUserDS.Item("RnGrCodDs");
            UserDataSource tempNameDs = tempUserDS.Item("RnGrNamDs");
            UserDataSource tempRemarksDs = tempUserDS.Item("RnGrRmkDs");
            UserDataSource tempUsedDs = tempUserDS.Item("RnUseDs");
            try
            {
                    // Freezing around the four writes lets the form redraw once instead of after
                    // each value.
                    tempForm.Freeze(true);
                    tempCodeDs.ValueEx = "";
                    tempNameDs.ValueEx = "";
                    tempRemarksDs.ValueEx = "";
                    tempUsedDs.ValueEx = "";
            }
            finally
            {
                    tempForm.Freeze(false);
                    // Objects are released in the reverse order they were obtained, each child
                    // before its parent.
                    Memory.ReleaseComObject(tempUsedDs);
                    Memory.ReleaseComObject(tempRemarksDs);
                    Memory.ReleaseComObject(tempNameDs);
                    Memory.ReleaseComObject(tempCodeDs);
                    Memory.ReleaseComObject(tempUserDS);
                    Memory.ReleaseComObject(tempDs);
                    Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Keeps the form and Reason in the members tempForm and tempUdo instead of locals.
        /// OnFormDataUpdateAfter needs them to write the saved data back, so neither is released
        /// here.
        /// </summary>
        [ExtremelyNoisyLog(
            OmitReturnValue = true,
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                   
                    // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                    // object's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription));
                    }
               
            }
            catch (Exception e)
            {
                // An exception also cancels the update. Because tempUdo may only be partly filled
                // at this point, the after event is not reached on this path when SAP honours the
                // cancel.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
         
        /// <summary>
        /// Relies on the OnFormDataUpdateBefore of the same update having set tempForm and tempUdo.
        /// It writes the Reason back onto the form through LoadToForm.
        /// </summary>
        [ExtremelyNoisyLog(
            OmitReturnValue = true, 
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success path and the error path, so the
                    // form is not left frozen.
                    tempForm.Freeze(false);
                
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // The update has already been saved by now, so a failure can only be reported on
                // the status bar; it can no longer cancel the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        [ExtremelyNoisyLog(
            OmitReturnValue = true,
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Asks the Reason object, filled from the form, whether it can be deleted. If not, the
            // delete is cancelled and the method returns early. The outer finally still unfreezes
            // the form and releases it.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
               
                    tempForm.Freeze(true);
                    IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }

                    // The fields are cleared only after deletion is allowed, so a refused delete
                    // leaves the reason-group values on the form as they were.
                    DataSource tempDs = tempForm.DataSources;
                    UserDataSources tempUserDS = tempDs.UserDataSources;
                    UserDataSource tempCodeDs = tempUserDS.Item("RnGrCodDs");
                    UserDataSource tempNameDs = tempUserDS.Item("RnGrNamDs");
                    UserDataSource tempRemarksDs = tempUserDS.Item("RnGrRmkDs");
                    UserDataSource tempUsedDs = tempUserDS.Item("RnUseDs");
                    // The inner finally releases the data-source wrappers even if a write throws.
                    // The outer catch then cancels the delete.
                    try
                    {
                        tempCodeDs.ValueEx = "";
                        tempNameDs.ValueEx = "";
                        tempRemarksDs.ValueEx = "";
                        tempUsedDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(tempUsedDs);
                        Memory.ReleaseComObject(tempRemarksDs);
                        Memory.ReleaseComObject(tempNameDs);
                        Memory.ReleaseComObject(tempCodeDs);
                        Memory.ReleaseComObject(tempUserDS);
                        Memory.ReleaseComObject(tempDs);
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
        /// After a record loads, the form's values are copied into a Reason, and
        /// LoadToFormAfterLoad writes its derived values back onto the form.
        /// </summary>
        [ExtremelyNoisyLog(
            OmitReturnValue = true,
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
               
                    tempForm.Freeze(true);
                    IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // Resets the form to OK mode so the freshly loaded record is shown as
                    // unchanged. View mode is left alone so a read-only form does not become
                    // editable.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                
            }
            catch (Exception e)
            {
                // A load error cannot be cancelled, so it is only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                
            }
        }

        [ExtremelyNoisyLog(
            LifetimeSource = "ReasonDataEventHandler"
            )]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Only events from the "DORBEFEN_Reason" form type are handled here. Every other form
            // type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }


    }

}
