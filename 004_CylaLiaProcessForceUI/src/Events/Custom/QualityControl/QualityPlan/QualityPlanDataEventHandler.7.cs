/*
 * Handles the data events of forms whose type is "DORBEFEN_QualityPlan". Before an add, update or
 * delete, it builds a quality-plan document from the form, and it cancels the event with a
 * translated message when that document rejects it. After a load or an update, it writes the
 * document's data back onto the form. Each handler freezes the form while it works and releases
 * the COM objects it fetched. The update handlers share the tempForm and tempUdo fields:
 * OnFormDataUpdateBefore fills them and leaves the form frozen, and OnFormDataUpdateAfter uses,
 * unfreezes and releases them, so the before event must run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is released in the finally block on every path, including when the add is
            // cancelled.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Each add gets a fresh document with an empty key, which LoadFromForm then fills
                // from the form's current values.
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                tempUdo.LoadFromForm(form,true);
                // A false result cancels the add and shows the document's ErrorDescription inside
                // the translated add-error message.
                if(!tempUdo.LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a failure can never let the add go
                // through; the error is registered as well.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            try
            {
                // Only the freeze happens here, and the empty catch ignores its errors. The
                // finally block releases the user data sources, then the data sources, then the
                // form.
                form.Freeze(true);
            }
            catch
            {

            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // These are fields rather than locals so that OnFormDataUpdateAfter can reuse this
                // same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form is left frozen here and is unfrozen in
                // OnFormDataUpdateAfter.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                tempUdo.LoadFromForm(tempForm,true);
                // On rejection the update is cancelled, and the form is unfrozen and released
                // here; only the accepted path leaves the form to the after handler.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                // Unexpected errors cancel the update and get the same unfreeze-and-release
                // cleanup as a rejection.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                 ExceptionHandler.RegisterError(e.Message, true, e);
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document prepared before the update back to the form. Failures only
                // go to the status bar and the error log, because this runs after the update
                // event.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the "Load" flag.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch then creates it as a short number of size 5 and sets it, and later
                        // updates find it and set it directly.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";

                    }
                    catch 
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
            }
            finally
            {
                form.Freeze(false);
                // The field is nulled after release so that a later event cannot reuse the
                // released form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan UdoObject = UdoFactoryClass.CreateDocument("",ObjectTypes.QualityPlan);
                UdoObject.LoadFromForm(form,true);
                // When CanDelete is false, the delete is cancelled with a translated message; the
                // return still runs the outer finally, which unfreezes and releases the form.
                if (!UdoObject.CanDelete())
                {
                    this.SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                var dataSource = form.DataSources;
                var userDataSources = dataSource.UserDataSources;
                // The empty try only guarantees that the user data sources and data sources
                // fetched above are released.
                try
                {
                    
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                // The document is rebuilt from the freshly loaded form, and LoadToFormAfterLoad
                // then writes its data back onto the form.
                tempUdo.LoadFromForm(form,true);
                tempUdo.LoadToFormAfterLoad(form);
                // View mode is kept as it is; every other mode is set to OK mode after the load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are shown on the status bar and registered, but the load event is
                // not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this exact form type string is routed to the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";

        }


    }
}
