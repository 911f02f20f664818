/*
 * Handles data events for forms of type "DORBEFEN_TestPrp". Each handler gets an ITestProperty
 * from UdoFactoryClass, loads it from the form, and lets it check or fill the form around add,
 * update, delete and load. The before-handlers call SetBubbleEvent with false and a translated
 * message when the object reports a failure or an exception is thrown; the after-handlers can only
 * show or log errors. Update is split across two calls: the before-handler stores the form and
 * object in tempForm and tempUdo, and the after-handler writes that object back and unfreezes the
 * form. The four user data sources are cleared after an add and when a delete is accepted.
 */
using System;

using SAPbouiCOM;
using SBO = SAPbobsCOM;


using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using ProcessForce.API.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler() : base() { }

        /// <summary>
        /// Before an add, this reads the form into a new ITestProperty and lets LoadToFormBeforeAdd
        /// check and prepare the form; a false result refuses the add with the object's
        /// ErrorDescription.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also refuses the add, this time with the exception message, and is
                // registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on every path, so the form is never left frozen and the COM reference
                // taken from CurrentForm is always released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a successful add, this empties the four user data sources so their values do not
        /// carry over into the next record entered on the form.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var usd = ds.UserDataSources;
            var tsgrcodds = usd.Item("TsGrCodDs");
            var tsgrnamds = usd.Item("TsGrNamDs");
            var tsgrrmkds = usd.Item("TsGrRmkDs");
            var tspruseds = usd.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);
                tsgrcodds.ValueEx = "";
                tsgrnamds.ValueEx = "";
                tsgrrmkds.ValueEx = "";
                tspruseds.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // These are released in reverse of how they were obtained: the items first, then
                // the UserDataSources collection, then DataSources, then the form.
                Memory.ReleaseComObject(tspruseds);
                Memory.ReleaseComObject(tsgrrmkds);
                Memory.ReleaseComObject(tsgrnamds);
                Memory.ReleaseComObject(tsgrcodds);
                Memory.ReleaseComObject(usd);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // When the update goes ahead, the form stays frozen after this handler returns. OnFormDataUpdateAfter
                // unfreezes it and fills it from the same tempUdo, so both are kept in fields
                // rather than locals. That is also why tempForm is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the check fails the update is refused, so the form is unfrozen here rather
                // than in OnFormDataUpdateAfter.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// This completes the update started in OnFormDataUpdateBefore: it writes tempUdo back into
        /// tempForm and lifts the freeze set there. The update has already taken place, so errors
        /// are only shown on the status bar and logged.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen before the error is shown so that it stays usable.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Before a delete, the CanDelete result of an object read from the form decides whether
        /// the delete may go ahead.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The outer finally block still unfreezes and releases the form on this early
                    // return.
                    return;
                }
                var ds = form.DataSources;
                var usd = ds.UserDataSources;
                var tsgrcodds = usd.Item("TsGrCodDs");
                var tsgrnamds = usd.Item("TsGrNamDs");
                var tsgrrmkds = usd.Item("TsGrRmkDs");
                var tspruseds = usd.Item("TsPrUseDs");
                try
                {

                    // These are cleared only after CanDelete allows the delete, so a refused
                    // delete leaves their values in place.
                    tsgrcodds.ValueEx = "";
                    tsgrnamds.ValueEx = "";
                    tsgrrmkds.ValueEx = "";
                    tspruseds.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(tspruseds);
                    Memory.ReleaseComObject(tsgrrmkds);
                    Memory.ReleaseComObject(tsgrnamds);
                    Memory.ReleaseComObject(tsgrcodds);
                    Memory.ReleaseComObject(usd);
                    Memory.ReleaseComObject(ds);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad fills the form from the object just read out
        /// of it. The load has already taken place, so failures are shown on the status bar and
        /// logged.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Filling the form can mark it as edited, so it is put back into OK mode; a form
                // in view mode is left as it is.
                if (form.Mode!=BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Determines if the event handler should handle event for given BO or skip it
        /// </summary>
        /// <param name="businessObjectInfo">business object info of the handled event</param>
        /// <returns></returns>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the type named in EnableEvent are handled; data
            // events from any other form are skipped.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp");
        }

    }
}
