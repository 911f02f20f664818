/*
 * Runs sampling-table document logic around the add, update, delete and load data events of forms
 * whose FormTypeEx is "DORBEFEN_SamplingTbl". The add, update, delete and load handlers each
 * create a sampling-table document from the factory and fill it from the form. They then have it
 * check or rewrite the form. A failure in a before-event cancels the action through SetBubbleEvent
 * with a translated message, and the exception is registered. Update spans two events: the before
 * handler stores the form and document in fields, and the after handler reads them back, so it
 * depends on the before handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable {
    [EnableEvent("DORBEFEN_SamplingTbl")]
    partial class SamplingTableDataEventHandler : ApplicationDataEvent {
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, whose finally block
        /// releases it.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        /// <summary>
        /// Filled from the form before the update, then reused after the update to write its values
        /// back to the form.
        /// </summary>
        private ISamplingTable tempUdo;

        public SamplingTableDataEventHandler() {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;

            try {
                // Freezing suspends redrawing while the document reads and writes the form, and
                // the finally block unfreezes it on every path.
                form.Freeze(true);
                    
                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);

                samplingTable.LoadFromForm(form, true);

                // A false result cancels the add and puts the document's ErrorDescription into the
                // translated message.
                if (!samplingTable.LoadToFormBeforeAdd(form))
                   SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", samplingTable.ErrorDescription));

            } catch (System.Exception e) {
                // An exception also cancels the add, so the record is not added when preparing the
                // form fails.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
                // Released only after unfreezing, because Freeze still needs the form reference.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
          
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                tempUdo.LoadFromForm(tempForm, true);

                // A false result cancels the update and shows the document's ErrorDescription.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            } catch (System.Exception e) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Writes the document loaded before the update back into the form once the update
                // has finished.
                tempUdo.LoadToForm(tempForm);     
                tempForm.Freeze(false);
            }catch (System.Exception e) {
                tempForm.Freeze(false);
                // After the update an error can no longer cancel the action, so it is only shown
                // on the status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);

                samplingTable.LoadFromForm(form, true);

                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no details.
                if (!samplingTable.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

            }
            catch (System.Exception e) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);

                samplingTable.LoadFromForm(form, true);

                samplingTable.LoadToFormAfterLoad(form);             

                // Any mode except view is set to OK, so the values written by LoadToFormAfterLoad
                // do not leave the loaded record marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            } catch (System.Exception e) {
                // A load error cannot be cancelled, so it is reported on the status bar instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                  form.Freeze(false);             
                  Memory.ReleaseComObject(form);
             }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // Limits handling to the form type named in the EnableEvent attribute. Events from any
            // other form return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
