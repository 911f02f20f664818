/*
 * Handles SAP Business One form data events for the "DORBEFEN_CBMRep" form type through a costed
 * bill of materials document made by UdoFactoryClass. The update and delete before-handlers store
 * the event's form and a new document in the shared temporaryForm and temporaryUdo fields, and the
 * matching after-handlers reuse them. A before call must therefore precede its after call. A
 * before-handler cancels the action with SetBubbleEvent(false, message) and a translated message.
 * The load handler uses only a local document, and every after-handler releases its form's COM
 * object.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    using PostSharp.Patterns.Diagnostics;
    using NLog;
    using CylaLia.Core;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CBMRep")]
    internal partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                // When validation passes, the form stays frozen here and is unfrozen in the
                // finally block of OnFormDataUpdateAfter, so the two handlers work as a pair.
                temporaryForm.Freeze(true);

                // Builds an empty document, fills it from the form's current values and lets it
                // apply its pre-update changes to the form. A false result cancels the save with
                // the document's ErrorDescription.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // The form is unfrozen before the save is cancelled so that it does not stay
                    // frozen after the rejected update.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (System.Exception exc)
            {
                // Any exception from the factory or the loading is logged, the form is unfrozen,
                // and the update is cancelled with the exception message.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", exc.Message));
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate receives whether the save succeeded, and then the document is written
            // back into the form.
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    // Sets the form's user data source "Load" to "1". If the Item lookup throws,
                    // the catch branch treats the source as missing and adds it as a short number
                    // of size 5 before setting the value.
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var loadDs = userDataSources.Item("Load");
                    try
                    {
                        loadDs.ValueEx = "1";
                    }
                    finally
                    {
                        // Each COM object taken from the chain is released in the reverse order in
                        // which it was obtained.
                        Memory.ReleaseComObject(loadDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        var loadDs = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDs.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDs);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception exc)
            {
                // Errors that occur after the update are shown on the status bar instead of
                // through SetBubbleEvent.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", exc.Message);
            }
            finally
            {
                // The form stored by OnFormDataUpdateBefore is unfrozen and released on every
                // outcome, which ends the update pair.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete on the loaded document decides whether the delete may go ahead, and
                // false cancels it.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", exc.Message));
            }
            finally
            {
                // Unlike the update path, the delete path unfreezes the form here on every
                // outcome.
                temporaryForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes the delete result to the document that OnFormDataDeleteBefore created.
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", exc.Message);
            }
            finally
            {
                // Releases the form stored by OnFormDataDeleteBefore.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // This local variable hides the shared field, so loading leaves the state used by
                // the update and delete pairs untouched.
                ICostedBillOfMaterials temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception exc)
            {
                // The error is logged and shown, and the load is not cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the same form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
