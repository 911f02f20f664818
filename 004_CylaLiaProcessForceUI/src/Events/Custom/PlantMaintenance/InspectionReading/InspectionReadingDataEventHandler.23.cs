/*
 * Runs the inspection reading form's add, update, delete and load events through a newly created
 * document object that reads values from the form and writes results back to it. The add, update
 * and delete before-handlers keep the form and document in TemporaryForm and TemporaryUdo, freeze
 * the form and load it into the document. The matching after-handlers reuse those fields, so they
 * rely on their before-handler having run first. A failure in a before-handler cancels the action
 * through SetBubbleEvent with the error message. The load handler uses only local variables, and
 * every handler unfreezes and releases the form it froze.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {

        public InspectionReadingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // When no error occurs, the form stays frozen and unreleased after this method
            // returns, because OnFormDataAddAfter unfreezes and releases it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_INSPREAD);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released at once, and the add is stopped
                // with the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// AfterAdd receives ActionSuccess, so it is called whether or not the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            {
                // Errors here are logged and shown but do not stop the event, and the finally
                // still unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except that it calls LoadToFormBeforeUpdate before the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_INSPREAD);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                    
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is written back to the form, the user data source "Load" is
                // set to "3".
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item is tried first. If it throws, the catch adds "Load" as a short number
                    // of size 5 and sets the same value, so the value is written whether or not
                    // the source already existed.
                    var udsUpdateState = userDataSources.Item("Load");
                    try
                    {
                        udsUpdateState.ValueEx = "3";
                    }
                    finally { Memory.ReleaseComObject(udsUpdateState); }
                }
                catch { var udsUpdateState = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); try { udsUpdateState.ValueEx = "3"; } finally { Memory.ReleaseComObject(udsUpdateState); } }
                finally { Memory.ReleaseComObject(userDataSources); Memory.ReleaseComObject(dataSources); }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is not released in this handler unless the document refuses the delete,
            // since OnFormDataDeleteAfter still uses it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_INSPREAD);
            // Records whether CanDelete refused the delete, so the finally releases the form only
            // in that case.
            var deleteRefused = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // A refusal from CanDelete cancels the delete and shows the document's
                // ErrorDescription.
                if (!TemporaryUdo.CanDelete())
                {
                    deleteRefused = true;
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);                        
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case, so the delete
                // itself runs with an unfrozen form.
                TemporaryForm.Freeze(false);
                if (deleteRefused)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Uses only local variables and does not touch TemporaryForm or TemporaryUdo, so it does
        /// not depend on the other handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IInspectionReading temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_INSPREAD);
            try
            {
                form.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Adjusts the form's controls from the loaded document.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, temporaryUdo);
                // Any mode except view mode is set to OK mode, so the freshly loaded record
                // appears unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Events are handled only for forms whose FormTypeEx equals "DORBEFEN_InspRead", the same
        /// string passed to EnableEvent on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
