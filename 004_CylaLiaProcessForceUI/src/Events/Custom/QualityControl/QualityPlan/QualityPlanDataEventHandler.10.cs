/*
 * Handles SAP Business One data events for forms whose FormTypeEx is DORBEFEN_QualityPlan. Most
 * handlers route add, update, delete and load through a quality plan document built by
 * UdoFactoryClass. Such a handler freezes the form, fills the document with LoadFromForm, and then
 * calls a stage-specific method whose result decides whether the operation may go on. A refusal
 * sets the bubble event to false and gives a translated message. An update is split across two
 * events that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redrawing while the document reads and writes form fields.
                    // The finally block unfreezes the form even when the add is refused.
                    tempForm.Freeze(true);

                    // The document is created with an empty first argument and then filled from
                    // the form's current values. Every handler here passes true as the second
                    // LoadFromForm argument.
                    IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_QualPlan);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                    // ErrorDescription goes into the translated message, and the bubble event is
                    // set to false so SAP Business One cancels the add.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (System.Exception exc)
                {
                    // An exception also refuses the add, and it is logged through ExceptionHandler
                    // after the user message is set.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    // The form is unfrozen before it is released, because the reference must not
                    // be used after ReleaseComObject.
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userSources = dataSources.UserDataSources;
                try
                {
                    form.Freeze(true);
                }
                catch (System.Exception exc)
                {
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released from the user data sources upward, ending with the form
                    // that owns them.
                    Memory.ReleaseComObject(userSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are fields, not locals, so the form and document captured
                // here are reused by OnFormDataUpdateAfter; the form is released here only if the
                // update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                // When validation passes, the freeze is left on. OnFormDataUpdateAfter lifts it
                // once the document has written back to the form.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_QualPlan);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // On refusal, the form is unfrozen and released here, since OnFormDataUpdateBefore
                // captured it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception exc)
            {
                // An exception during preparation refuses the update, logs the error and undoes
                // the freeze on the stored form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document captured in OnFormDataUpdateBefore back to the stored form. The
            // finally block releases that stored reference whether or not the write fails.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                // Errors here go to the status bar, because the update event has already passed
                // the point where it could be refused.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }

            // A fresh CurrentForm reference is taken for the post-update work, separate from the
            // released tempForm.
            var form = businessObjectInfo.CurrentForm;
            DataSources dataSources = null;
            UserDataSources userSources = null;
            try
            {
                form.Freeze(true);
                // Only a successful update returns the form to OK mode and sets the Load flag.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    dataSources = form.DataSources;
                    userSources = dataSources.UserDataSources;

                    try
                    {
                        // Item throws when the Load user data source does not exist yet. The catch
                        // then creates it as a short number of size 5 and sets it, so on later
                        // updates the first assignment succeeds.
                        userSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        userSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                // These stay null when the update failed, so they are released only if they were
                // fetched.
                if (userSources != null)
                    Memory.ReleaseComObject(userSources);
                if (dataSources != null)
                    Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_QualPlan);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // CanDelete decides based on the document filled from the form. When it
                    // returns false, the delete is refused, and the return still passes through
                    // the outer finally that unfreezes and releases the form.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }
                    var dataSources = form.DataSources;
                    var userSources = dataSources.UserDataSources;
                    try
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception exc)
                {
                    // An exception also refuses the delete, with its message placed in the
                    // translated text before it is logged.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // After LoadFromForm, LoadToFormAfterLoad lets the document write its values
                    // back into the freshly loaded form.
                    IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_QualPlan);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                    // Any mode other than view mode becomes OK mode after loading, so a form left
                    // in update mode by the write-back ends as unchanged. View mode is kept as it
                    // is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception exc)
                {
                    // Load errors are shown on the status bar rather than through the bubble
                    // event, since the record has already been loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_QualityPlan are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so any other form type, including one
            // differing only by case, is passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
