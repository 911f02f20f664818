/*
 * Handles the SAP Business One data events (add, update, delete and load) of the quality plan
 * form. Each handler freezes the form, creates a quality plan document from the factory and fills
 * it from the form with LoadFromForm, then lets that document check or rewrite the form. When a
 * Before handler fails, SetBubbleEvent(false) cancels the action with a translated message. When
 * an After handler fails, a status bar error is shown, and both paths register the exception. An
 * update spans two calls, with the Before handler passing its form and document to the After
 * handler through the tempForm and tempUdo fields.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.BusinesObjects;
    using CylaLia.Core.UI.Events.FormTypes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
    using CylaLia.ProcessForce.API.Documents.QualityControl.QMeasure;
    using CylaLia.ProcessForce.API.Documents.Resources.QualityPoints;
    using CylaLia.Core.Processes;
    using CylaLia.Core.UI.Events.Custom;
    using CylaLia.Core.UI.Events.Custom.Events.FormEvents;
    using CylaLia.ProcessForce.UI.Forms;
    using CylaLia.ProcessForce.UI.Tools.ChooseFromList;
    using CylaLia.Core.UI.Events.Custom.Events.MenuEvents;
    using CylaLia.Core.UI.Events.Custom.FormActions;
    using CylaLia.ProcessForce.UI.CFLHelpers;
    using CylaLia.ProcessForce.UI.FormActions.Forms.QualityControl.QualityPlan;
    using CylaLia.Core.UI.Events.Custom.Events.Global;
    using CylaLia.ProcessForce.UI.Tools.System;
    using CylaLia.ProcessForce.API.Core.Events;
    using CylaLia.ProcessForce.API.Core.Clients;
    using CylaLia.Core.Interfaces;
    using CylaLia.Core.UI.Events.Custom.FormActions.DataEventHandlers;
    using CylaLia.Core;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.Core.UI;
    using CylaLia.ProcessForce.API;
    using CylaLia.Core.UI.Events.Custom.Events.Global.DataEvents.LoadEvents;
    using CylaLia.Core.UI.Events.Custom.Events.Global.DataEvents.AddEvents;
    using CylaLia.Core.UI.Events.Custom.Events.Global.DataEvents.UpdateEvents;
    using CylaLia.Core.UI.Events.Custom.Events.Global.DataEvents.DeleteEvents;
    using CylaLia.ProcessForce.UI.Helpers;
    using CylaLia.ProcessForce.UI.ToolTips;
    using CylaLia.ProcessForce.UI.Events.Custom.Handlers;
    using CylaLia.ProcessForce.UI.UDOActionExecuters;
    using CylaLia.ProcessForce.UI.Events.FormEventHandlers.Common;
    using CylaLia.Core.UI.Events.Custom.FormActions.BusinessLogic;
    using CylaLia.ProcessForce.UI.UDOEventsExecuters;
    using CylaLia.ProcessForce.UI.Events.FormEventHandlers.ResourceAttendancesForWorkers;
    using CylaLia.Core.UI.Events.Utills;
    using CylaLia.ProcessForce.UI.Helpers.Splash;
    using CylaLia.ProcessForce.UI.Events.FormEventHandlers;
    using CylaLia.ProcessForce.Analytics;
    using CylaLia.ProcessForce.UI.UDOWizard.MenuActions;
    using CylaLia.ProcessForce.UI.Events.Custom.FormActions;
    using CylaLia.Core.UI.Events.Custom.Events.Global.AppEvents;
    using System;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
    internal partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new quality plan before it is saved. The form's current contents are copied
        /// into a fresh document, and LoadToFormBeforeAdd gives the result. A false result cancels
        /// the add, and the message includes the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally unfreezes the form and releases its COM reference, even after an
                // exception.
                form.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oQualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception cancels the add just as a failed check does, so the record is not
                // saved when the check cannot finish.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Runs after an add has completed, so nothing is cancelled here. Exceptions are swallowed
        /// by the empty catch, and the finally still unfreezes the form and releases the objects.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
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
                // COM objects are released from the innermost, the user data sources, out to the
                // form, in the reverse of the order in which they were obtained.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Checks an edited quality plan with LoadToFormBeforeUpdate. A false result or an
        /// exception cancels the update with a translated UpdateError message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields, not locals, because OnFormDataUpdateAfter pushes this same
                // object back to this form. The form stays frozen on success and is unfrozen and
                // released only in the After handler.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oQualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The update is cancelled at this point, so the form is unfrozen and released
                    // here instead of being left for the After handler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Works in two phases. First the document stored by OnFormDataUpdateBefore is written back
        /// to the stored form with LoadToForm. Then the form from this event is switched to OK mode
        /// and the "Load" flag is set, but only when the update succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Errors found after the save cannot cancel it any more, so they are reported on
                // the status bar instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally releases the stored form and clears the field whether or not
                // LoadToForm succeeded, so the next update starts without an old reference.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }

            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // This try has no catch. An exception in the second phase leaves the method after the
            // finally has unfrozen and released the form objects.
            try
            {
                form.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    /* Reload to connect queries to form */
                    try
                    {
                        // Setting "Load" throws if the user data source does not exist yet. The
                        // catch then creates it as a short number of size 5 and sets it to "1".
                        userDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        userDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Stops a delete when the document's CanDelete returns false, giving the
        /// DataCannotBeDeleted message. An exception also cancels the delete, with a DeleteError
        /// message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local variable that hides the tempUdo field, so this delete check does not
                // disturb an update that is in progress.
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oQualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;

                    try
                    {
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record is loaded into the form, the document is rebuilt from the form and
        /// LoadToFormAfterLoad writes its values back. A load cannot be cancelled, so failures are
        /// shown on the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oQualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is left unchanged. Any other mode is set to OK mode, so the record
                // just loaded does not count as edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_QualityPlan". Any
        /// other form type is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
