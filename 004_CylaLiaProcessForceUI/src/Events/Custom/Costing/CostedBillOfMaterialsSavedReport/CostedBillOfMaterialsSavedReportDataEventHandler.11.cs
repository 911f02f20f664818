/*
 * Checks and refreshes a costed bill of materials document around form updates, deletes and loads.
 * The Before handlers build the document from the form and can cancel the action. They store the
 * form and document in temporaryForm and temporaryUdo, and the matching After handlers reuse both,
 * so each After call depends on its Before call having run first. HandleEvent limits every handler
 * to forms whose type is DORBEFEN_CBMRep.
 */
using CylaLia.Core.DI.Database;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.Filters;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.PackageLocal;
using CylaLia.Core.UI.Events.Extensions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the update with a translated message when the document's pre-update step fails
        /// or throws. In both failure paths the form is unfrozen and released here; on success it
        /// stays frozen and held until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                // The freeze is not undone on the success path; OnFormDataUpdateAfter's finally
                // block unfreezes it.
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostedBillOfMaterials);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // The true argument is passed only in this load; the delete handler loads without
                // it.
                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError",temporaryUdo.ErrorDescription));
                    temporaryForm.ReleaseComObject();
                }
            }
            catch (Exception e)
            {
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError",e.Message));
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Passes the action's success flag to the document, writes the document back to the form,
        /// then sets the Load user data source to "1". Errors are logged and shown on the status
        /// bar rather than rethrown, and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as API.Core.UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // If reading the Load data source throws, the catch block creates it instead,
                    // so the value "1" is set either way.
                    var loadDataSource = userDataSources.Item("Load");
                    try
                    {
                        loadDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    // Fresh COM references are taken here because the ones from the try block were
                    // already released in its finally.
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // Adds the data source as a short number of size 5, then sets the same
                        // value as the normal path.
                        var loadDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
              
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError",e.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form stored
                // there.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// The document is created before the try block, so a failure there is not caught and skips
        /// the freeze.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;                
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostedBillOfMaterials);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                // Cancelling only sets the bubble flag; execution still reaches the finally block.
                if (!((API.Core.IUDOBean)(temporaryUdo)).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // The form is unfrozen here but not released; OnFormDataDeleteAfter releases it.
                temporaryForm.Freeze(false);
            }
        }
        /// <summary>
        /// Reports the delete result to the document loaded in OnFormDataDeleteBefore. The second
        /// unfreeze is harmless because that handler already unfroze the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Uses a local document rather than the shared fields, so it does not disturb any update
        /// or delete pair in progress. It reads the form and writes the post-load state back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                API.Documents.Costing.CostedBillOfMaterials.ICostedBillOfMaterials udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostedBillOfMaterials);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);                
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Must match the EnableEvent attribute's form type; forms of any other type get none
            // of these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
