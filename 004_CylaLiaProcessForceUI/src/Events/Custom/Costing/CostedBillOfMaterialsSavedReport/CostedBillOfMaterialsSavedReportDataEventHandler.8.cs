/*
 * Handles the SAP Business One data events of the form whose type is "DORBEFEN_CBMRep" by
 * rebuilding a costed bill of materials document from the form for each update, delete and load.
 * Each Before handler stores the current form and a new document in the temporaryForm and
 * temporaryUdo fields. The matching After handler reuses that pair, so it relies on its Before
 * handler having run first. Errors are logged through ExceptionHandler and, in Before handlers,
 * passed with a translated message to SetBubbleEvent with false.
 */
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Helper;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    internal partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is frozen here. When the checks pass, it stays frozen until the finally
                // block of OnFormDataUpdateAfter unfreezes it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result refuses the update, so the form is unfrozen at once and the
                // document's ErrorDescription goes into the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The exception text is both logged and placed in the refusal message, so the user
                // sees ex.Message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Item throws when the form has no "Load" user data source. The catch then adds
                // one as a short number of size 5, so either path leaves Load equal to "1".
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "1";
                }
                catch
                {
                    var userDataSource = temporaryForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    userDataSource.ValueEx = "1";
                    userDataSource.Dispodize();
                }
            }
            catch (Exception
            error)
            {
                // An After handler passes no bubble flag, so errors are shown on the status bar
                // instead.
                ExceptionHandler.RegisterError(error.Message, true, error);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", error.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                temporaryForm.Dispodize();
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These fields are set outside the try, and the finally block always unfreezes the
            // form. The form is therefore not left frozen between the delete's Before and After
            // calls.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // A false CanDelete result refuses the delete with a message and without raising
                // an exception.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", exc.Message));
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
            catch (Exception error)
            {
                ExceptionHandler.RegisterError(error.Message, true, error);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", error.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                temporaryForm.Dispodize();
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The load uses a local document and form rather than the shared fields, so it
                // does not overwrite a pending update or delete pair.
                ICostedBillOfMaterials udo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception error)
            {
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                form.Dispodize();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this form type is handled, the same string as in the EnableEvent attribute. All
            // other forms return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
