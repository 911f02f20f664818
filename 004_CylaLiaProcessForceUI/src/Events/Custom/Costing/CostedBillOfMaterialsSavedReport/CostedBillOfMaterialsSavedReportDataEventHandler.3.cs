/*
 * Validates and post-processes the saved costed bill of materials report form (form type
 * "DORBEFEN_CBMRep") around update, delete and load. Each handler builds a costed bill of
 * materials document through UdoFactoryClass and fills it from the form. The before-update and
 * before-delete handlers store the form and document in temporaryForm and temporaryUdo, and the
 * matching after handlers reuse them, so each After call relies on its Before having run first. A
 * handler cancels the action by calling SetBubbleEvent(false, message).
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    internal partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the shared fields so OnFormDataUpdateAfter can finish with the same form
                // and document.
                temporaryForm = businessObjectInfo.CurrentForm;
                // On success the freeze stays on until the finally block of OnFormDataUpdateAfter
                // lifts it.
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.COSTED_BILL_OF_MATERIAL);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result cancels the update and shows the document's own ErrorDescription
                // in the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // The freeze taken above is released here because this path cancels the update.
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
                // Item("Load") throws when the form has no "Load" user data source, and the catch
                // below then creates it.
                try
                {
                    var datasources = temporaryForm.DataSources;
                    var uds = datasources.UserDataSources;
                    var loadUdd = uds.Item("Load");
                    try
                    {
                        // Marks the form as reloaded after the update by setting "Load" to 1.
                        loadUdd.ValueEx = "1";
                    }
                    finally
                    {
                        // Each COM wrapper is released in the reverse order of acquisition, even
                        // if setting the value fails.
                        Memory.ReleaseComObject(loadUdd);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(datasources);
                    }
                }
                catch
                {
                    var datasources = temporaryForm.DataSources;
                    var uds = datasources.UserDataSources;
                    try
                    {
                        // The source is created as a short number of length 5 and then set to 1,
                        // as in the path above.
                        var loadUdd = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadUdd.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadUdd);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(datasources);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here is logged and shown on the status bar instead of cancelling,
                // because the update has already run.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Lifts the freeze from OnFormDataUpdateBefore and releases the stored form,
                // whether or not the steps above succeeded.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The shared fields are set before the try, so OnFormDataDeleteAfter still finds them if
        /// loading fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.COSTED_BILL_OF_MATERIAL);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // The delete is vetoed with a translated message when the document reports it
                // cannot be deleted.
                if (!((IUDOBean)temporaryUdo).CanDelete())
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
                // Unlike the update path, the freeze ends here in every case, before the delete
                // runs.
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
                // The form is released here, so temporaryForm must be set again by the before
                // handler before it is used next.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A local form and document are used here instead of the shared fields, so loading
            // does not disturb a pending update or delete.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                ICostedBillOfMaterials udo = UdoFactoryClass.CreateDocument("", ObjectTypes.COSTED_BILL_OF_MATERIAL);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is released even when loading into the document throws.
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this exact form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
