/*
 * Handles the data events of forms whose type is "DORBEFEN_MatList", pairing each add, update and
 * delete with a material list object created by UdoFactoryClass. Each Before handler stores the
 * current form and a new object in the shared TemporaryForm and TemporaryUdo fields, freezes the
 * form, copies form data into the object and lets it prepare the form, and cancels the action
 * through SetBubbleEvent if anything throws. The matching After handler reports ActionSuccess to
 * that same object, then unfreezes and releases the stored form, so each After relies on its
 * Before having run first on the same instance. Load uses only local variables and needs no
 * earlier call.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPO = CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;
    using Core.Exceptions;
    using Core.Translations;

    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Prepares an add: when preparation succeeds, the form stays frozen until
        /// OnFormDataAddAfter unfreezes it. LoadFromForm gets true here and for update, but is
        /// called without it for delete and load.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and business object are kept in fields so the matching After handler can
            // finish the same add; the form is released there, or here if the add is cancelled.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", SAPO.ObjectTypes.DORBEFEN_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as SAPO.UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as SAPO.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen and released at once, and SetBubbleEvent(false,
                // ...) cancels the add with the exception's message.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Calls AfterAdd with ActionSuccess, whether the add worked or not; errors are registered
        /// and displayed but not rethrown, and the finally block always unfreezes and releases the
        /// form stored by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as SAPO.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the add path, except that the object prepares the form through
        /// LoadToFormBeforeUpdate; on failure the update is cancelled before the form is released.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", SAPO.ObjectTypes.DORBEFEN_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as SAPO.UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as SAPO.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as SAPO.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as SAPO.UIUDOBean).LoadToForm(TemporaryForm);
                // After AfterUpdate, the object's data is loaded back into the form, then the user
                // data source "Load" is set to "1".
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources userDataSources = ds.UserDataSources;
                try
                {
                    try
                    {
                        // If looking up "Load" throws, the catch adds it as a short number of size
                        // 5 and sets the same value, so either path leaves Load at "1".
                        UserDataSource udsLoad = userDataSources.Item("Load");
                        try
                        {
                            udsLoad.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsLoad);
                        }
                    }
                    catch
                    {
                        UserDataSource udsAdded = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsAdded.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsAdded);
                        }
                    }
                }
                finally
                {
                    // The data-source wrappers are released in the reverse order of their
                    // acquisition: the user data sources first, then the data sources.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", SAPO.ObjectTypes.DORBEFEN_MatList);
            // Set on both cancel paths, a failed CanDelete check or an exception, so the finally
            // block knows to release the form here.
            bool deleteCancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as SAPO.UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    // Cancels the delete with a translated message that includes the entry's Code.
                    SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                    deleteCancelled = true;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false,ex.Message);
                deleteCancelled = true;
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here on every path; it is released
                // here when the entry cannot be deleted, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (deleteCancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as SAPO.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore; this handler still ends
                // the delete cycle by releasing the stored form.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works only on locals, so it leaves TemporaryForm and TemporaryUdo untouched; the form
        /// fetched here is always released in its finally block.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IMaterialList udo = UdoFactoryClass.CreateDocument("", SAPO.ObjectTypes.DORBEFEN_MatList);
            try
            {
                form.Freeze(true);
                (udo as SAPO.UIUDOBean).LoadFromForm(form);
                (udo as SAPO.UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, any mode other than view is set to OK mode, so the loaded record
                // shows as unchanged; view mode is kept.
                if (form.Mode!=BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // For an entry that has a code, SetCodeControl is called with the code and
                // description text box ids; any exception from it is swallowed, so the load still
                // completes.
                if (!string.IsNullOrEmpty(udo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch 
                    {
                        
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        
        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_MatList", and false for any other
        /// form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
