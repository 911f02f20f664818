/*
 * Handles SAP Business One data events for the DORBEFEN_MESInspPoint form by running an MES
 * inspection point document through the form's add, delete, load and update stages. Each handler
 * builds a fresh document with UdoFactoryClass, fills it from the form with LoadFromForm and then
 * calls a step specific to that stage, keeping the form frozen while this runs. Failures in the
 * before-stages cancel the action through SetBubbleEvent, while load failures go to the status
 * bar. Each handler's finally block unfreezes the form and releases its COM reference. No state is
 * kept between events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Collections;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.WPFControls.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Subscribes this handler to data events of the DORBEFEN_MESInspPoint form type; HandleEvent
    /// applies the same form-type filter.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]

    class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Before an add is committed, LoadToFormBeforeAdd prepares the form from the loaded
        /// document; a false return cancels the add and puts the document's ErrorDescription into
        /// the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document reads and writes form data; the
                // finally block undoes it on every exit from the try.
                form.Freeze(true);
                IMESInspectionPoint mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                (mESInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                if (!(mESInspectionPoint as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", mESInspectionPoint.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is registered with the exception handler
                // in addition to the message shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Releases the COM form reference taken from businessObjectInfo; the form must not
                // be used after this point.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Before a delete, CanDelete on the document loaded from the form decides whether the
        /// record may go; a refusal cancels the delete with a translated message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mESInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                if (!mESInspectionPoint.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // When deletion is allowed, the user data sources MICodeDS, PointIdDS and
                    // AspPntIdDS are set to empty strings before the delete goes ahead.
                    DataSource dataSource = form.DataSources;
                    UserDataSources oUserDataSources = dataSource.UserDataSources;
                    UserDataSource MIDS = oUserDataSources.Item("MICodeDS");
                    UserDataSource PIDS = oUserDataSources.Item("PointIdDS");
                    UserDataSource AIDS = oUserDataSources.Item("AspPntIdDS");
                    try
                    {
                        try
                        {
                            // Errors while clearing these values are swallowed, so they never
                            // cancel the delete; the finally block still releases every COM
                            // object.
                            MIDS.ValueEx = "";
                            PIDS.ValueEx = "";
                            AIDS.ValueEx = "";
                        }
                        catch {; }
                    }
                    finally
                    {
                        // COM objects are released in the reverse order they were obtained, from
                        // the individual data sources back to the form's DataSources.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(AIDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(PIDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MIDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUserDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record loads, the document reads the form and writes back through
        /// LoadToFormAfterLoad; if the form is then in update mode it is reset to OK mode, so the
        /// freshly loaded record does not show as having pending changes.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mESInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                (mESInspectionPoint as UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // An after-event is not cancelled here; the error is shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Acts as a form-type filter: it returns true only when FormTypeEx equals
        /// DORBEFEN_MESInspPoint.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint");
        }
        /// <summary>
        /// Before an update, LoadToFormBeforeUpdate prepares the form, and its result is not
        /// checked, so only an exception cancels the update. The document is created before the
        /// try, outside its catch.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);
                (mESInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                (mESInspectionPoint as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // Cancels the update using the exception text unchanged, without translating it or
                // registering the error.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
