/*
 * Runs the costed bill of materials business logic around data events on forms of type
 * "DORBEFEN_CBMRep". Before an update or delete, it builds a costed bill of materials document
 * from the form and checks it, and SetBubbleEvent(false, ...) cancels the action when a check
 * fails. The before handlers store the form and document in fields, and the matching after handler
 * reads those fields, so each after call depends on its before call having run. The after handlers
 * finish the document's work, then unfreeze the form and release its COM object.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Conditions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Forecasting.AccuracyMeasure;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.SystemTables;
using CylaLia.Core.UI.DIHelpers;
using CylaLia.Core.Services;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field so OnFormDataUpdateAfter works on the same form.
                temporaryForm = businessObjectInfo.CurrentForm;
                // The form stays frozen through the whole update and is unfrozen only in the after
                // handler or on a failure path here.
                temporaryForm.Freeze(true);
                // Fills a new costed bill of materials document from the form's current values,
                // passing true as LoadFromForm's second argument.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.dCostedBillOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result means the document rejected the update, so the form is unfrozen
                // at once and the update is cancelled with the document's error description.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the update, after unfreezing the form and registering
                // the error.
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
                // Sets the form's "Load" user data source to "1". If reading the item throws, as
                // when the source does not exist yet, it is added as a short number of size 5 and
                // then set.
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "1";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "1";
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Runs even when the after work fails, so the freeze from OnFormDataUpdateBefore
                // is always undone and the form is released.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.dCostedBillOfMaterials);
            // Unlike the update path, the form here is unfrozen in finally, so it is never left
            // frozen between the delete events.
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                // Unfreezes again and releases the form stored by OnFormDataDeleteBefore.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Uses a local document rather than the shared fields, because the load event has
                // no matching before handler.
                ICostedBillOfMaterials udo = UdoFactoryClass.CreateDocument("", ObjectTypes.dCostedBillOfMaterials);
                (udo as UIUDOBean).LoadFromForm(CurrentForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(CurrentForm);

            }
            catch (Exception ex)
            {
                // Load errors are registered and shown to the user, but nothing is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(CurrentForm);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for the "DORBEFEN_CBMRep" form type are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
