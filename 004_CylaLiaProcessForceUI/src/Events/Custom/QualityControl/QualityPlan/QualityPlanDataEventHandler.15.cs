/*
 * Runs validation and post-processing for the add, update, delete and load data events of the
 * quality plan form. Most handlers freeze the form, create a quality plan document through
 * UdoFactoryClass, fill it from the form with LoadFromForm, and let it check or adjust the form. A
 * failure cancels the event through SetBubbleEvent with a translated message and is registered
 * with ExceptionHandler. Update is split across two calls that share the tempForm and tempUdo
 * fields: the before-update handler stores them and the after-update handler reuses them, so the
 * before call must run first. Unfreezing and COM release normally happen in finally blocks.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.UI.Events.ApplicationEvents;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler() : base()
        {
        
        }

        /// <summary>
        /// A false result from LoadToFormBeforeAdd or any exception cancels the add, passing false
        /// to SetBubbleEvent with the translated add-error message filled with the document's
        /// ErrorDescription or the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while the document reads and writes the form, and the
                // finally block unfreezes and releases the form whether validation passes, fails
                // or throws.
                form.Freeze(true);
                IQualityPlan udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                (udoBean as UIUDOBean).LoadFromForm(form, true);
                if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form)) 
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udoBean.ErrorDescription));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Only freezes and unfreezes the form, then releases the user data sources, data sources
        /// and form COM references in the reverse order they were taken.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSource = form.DataSources;
            var userDataSource = dataSource.UserDataSources;
            try
            {
                form.Freeze(true);
              
            }
            catch 
            {
            }
            finally
            {
                form.Freeze(false);
                userDataSource.ReleaseComObject();
                dataSource.ReleaseComObject();
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Stores the form and document in tempForm and tempUdo so OnFormDataUpdateAfter can write
        /// back to the same form with the same document. On success the form is left frozen here;
        /// it is unfrozen and released in this method only when validation returns false or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    tempForm.ReleaseComObject();
                }

            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                tempForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Writes tempUdo's data back into tempForm, then unfreezes and releases it. Errors here
        /// are shown on the status bar and registered, and SetBubbleEvent is not called.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.ReleaseComObject();
            }
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The "Load" user data source is set only when the update succeeded and the form
                // has been put in OK mode.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // When Item("Load") throws, the source is added as a short number of size
                        // 5 and then set, so the flag is written either way.
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }

            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// A false CanDelete result cancels the delete with a translated message that takes no
        /// arguments. An exception cancels it with the delete-error message and the exception text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // This local tempUdo hides the field of the same name, so the document stored by
                // OnFormDataUpdateBefore is left untouched.
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!tempUdo.CanDelete()) 
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                { 
                    var dataSource = form.DataSources;
                    var userDataSource = dataSource.UserDataSources;
                    try
                    {
                    }
                    finally
                    {
                        userDataSource.ReleaseComObject();
                        dataSource.ReleaseComObject();
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Lets the document adjust the form with LoadToFormAfterLoad, then sets OK mode unless the
        /// form is in view mode, which is left unchanged. Errors are only shown on the status bar
        /// and registered, and the load is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IQualityPlan udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan);
                (udoBean as UIUDOBean).LoadFromForm(form, true);
                (udoBean as UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler only processes events from forms whose FormTypeEx is exactly
            // "DORBEFEN_QualityPlan".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
