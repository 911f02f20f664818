/*
 * Handles data events of the DORBEFEN_CBMRep form by passing each update, delete and load through
 * a costed bill of materials document read from the form's contents. The before-update and
 * before-delete handlers create that document, load the form into it and cancel the action through
 * SetBubbleEvent when it is rejected. The matching after-handlers reuse the same document and form
 * from shared fields, so each after-event depends on its before-event having set them. During an
 * update the form stays frozen from the before-event to the end of the after-event, which then
 * releases the form's COM object.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field so OnFormDataUpdateAfter can refresh, unfreeze and release this
                // same form.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);

                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials) as ICostedBillOfMaterials;
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result cancels the save and shows the document's ErrorDescription, and
                // the form is unfrozen first because the update will not go ahead.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", (temporaryUdo as IUDOBean).ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception from creating or loading the document also unfreezes the form and
                // cancels the save, with the exception message as the reason.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                try
                {
                    // The Load user data source is set to 1 after every update. Reading it throws
                    // if it does not exist yet, and the catch then adds it as a short number of
                    // length 5 with the same value.
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "1";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "1";
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Runs whether or not the refresh failed, so the freeze set in
                // OnFormDataUpdateBefore is lifted and the form's COM reference is released.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Assigned before the try so the finally can unfreeze the form; both fields stay set
            // for OnFormDataDeleteAfter.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials) as ICostedBillOfMaterials;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                if (!(temporaryUdo as IUDOBean).CanDelete())
                {
                    // A refused deletion is cancelled with a fixed message and no reason from the
                    // document.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // Unlike the update path, the form is unfrozen here before the delete runs, and
                // its reference is released only in OnFormDataDeleteAfter.
                temporaryForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a local form and document, so loading leaves the fields shared by the update
            // and delete handlers untouched.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICostedBillOfMaterials CostedBillOfMaterialsDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials) as ICostedBillOfMaterials;
                (CostedBillOfMaterialsDocument as UIUDOBean).LoadFromForm(form);
                (CostedBillOfMaterialsDocument as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_CBMRep reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String equality here is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
