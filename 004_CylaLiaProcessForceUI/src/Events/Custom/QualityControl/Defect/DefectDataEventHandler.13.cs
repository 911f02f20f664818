/*
 * Handles SAP Business One data events for the "DORBEFEN_Defect" form. Each handler builds a
 * Defect document object from the current form through UdoFactoryClass and lets it validate or
 * refill the form. A failed check, or any exception in a before-event, cancels the action through
 * SetBubbleEvent with a translated message. The two update handlers share the instance fields
 * tempForm and tempUdo: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter uses and
 * releases them, so they must run in that order for one update. Each COM object taken from the
 * form is released in a finally block.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler()
        {
        }
        /// <summary>
        /// Validates a new defect before SAP adds it by copying the form into a fresh Defect object
        /// and calling LoadToFormBeforeAdd. A false result cancels the add and shows the object's
        /// ErrorDescription in the translated message.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repaints while the object reads and writes form items. The
                // finally block unfreezes and releases the form even when validation throws.
                form.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a successful add, resets four user data sources to empty strings so they start
        /// blank on the form.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            // Each source is looked up by its ID. The finally block releases each wrapper in
            // reverse order of acquisition, then the collections, then the form.
            var DfGrCodDs = uds.Item("DfGrCodDs");
            var DfGrNamDs = uds.Item("DfGrNamDs");
            var DfGrRmkDs = uds.Item("DfGrRmkDs");
            var DfUseDs = uds.Item("DfUseDs");
            try
            {
                form.Freeze(true);
                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Stores the form and Defect object in the fields tempForm and tempUdo rather than in
        /// locals, because OnFormDataUpdateAfter reuses them to write data back after the save.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On rejection the form is released here, since a cancelled update has no
                    // after-event to release it. On success it stays held for
                    // OnFormDataUpdateAfter.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Completes an update started in OnFormDataUpdateBefore: LoadToForm pushes tempUdo's data
        /// back into tempForm. Errors only reach the status bar and the error log. In every case
        /// tempForm is released in the finally block.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Builds a Defect object from the form and asks CanDelete. A false result cancels the
        /// delete with a translated message. Otherwise the four user data sources are emptied and
        /// the delete proceeds.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    var DfGrCodDs = uds.Item("DfGrCodDs");
                    var DfGrNamDs = uds.Item("DfGrNamDs");
                    var DfGrRmkDs = uds.Item("DfGrRmkDs");
                    var DfUseDs = uds.Item("DfUseDs");

                    // This inner finally frees only the data source objects. The outer finally
                    // still unfreezes and releases the form.
                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(DfUseDs);
                        Memory.ReleaseComObject(DfGrRmkDs);
                        Memory.ReleaseComObject(DfGrNamDs);
                        Memory.ReleaseComObject(DfGrCodDs);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After SAP loads a record, rebuilds the Defect object from the form and lets
        /// LoadToFormAfterLoad fill further form content.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode. Any other mode, such as update mode after
                // the writes above, is set to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception exc)
            {
                // Load errors are reported on the status bar and logged rather than passed to
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Applies the handlers above only when FormTypeEx exactly equals "DORBEFEN_Defect".
            // Any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
