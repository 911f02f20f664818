/*
 * Keeps a material list form and its document object in step around add, update, delete and load
 * actions for the DORBEFEN_MatList form type. Each Before handler stores the current form and a
 * new material list document in shared fields. It freezes the form and copies the form data into
 * the document. The matching After handler reads both fields back to report the result, then
 * unfreezes the form and releases the COM reference. A Before handler must run before its After
 * handler. The load handler works only on locals.
 */
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.UI.Forms.CommonForms.CTFindForm;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.Security.Permissions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.Core.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        
        public MaterialListDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh document is created for every action, so nothing from an earlier save
            // carries over into this one.
            TemporaryUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialListDocument);

            try
            {
                // The form stays frozen from here until the After handler (or the catch below)
                // unfreezes it, so screen redraws are held across the whole save.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                // Cancels the add and shows the exception message. The form is unfrozen and
                // released first, since the add will not go ahead.
                SetBubbleEvent(false, ex.Message);
                return;
            }
            
        }

        /// <summary>
        /// Relies on the fields set in OnFormDataAddBefore. ActionSuccess lets the document act on
        /// whether the add actually succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { 
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            { 
                // The finally runs even when AfterAdd throws, so the freeze from the Before
                // handler is always undone here.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialListDocument);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Same cancel path as the add handler: unfreeze, cancel with the message, release
                // the form.
                SetBubbleEvent(false, ex.Message);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                
                var dataSources = TemporaryForm.DataSources;
                var userSources = dataSources.UserDataSources;

                try
                {
                    // Item throws if the form has no user data source named Load. The catch below
                    // handles that case.
                    var load = userSources.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Adds the missing Load source as a short number of length 5, then sets the
                    // same value, so either way Load ends as 1.
                    var load = userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // The collections are released even when adding the source fails, before the
                    // outer catch reports the error.
                    Core.DI.Tools.Memory.ReleaseComObject(userSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
                
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            { 
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialListDocument);

            // Records whether the delete was stopped, so the finally can release the form only in
            // that case.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // Asks the document whether this entry may be deleted. If not, the delete is
                // cancelled with a translated message that includes the entry's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                // The finally still runs after this return, so the form is unfrozen and released
                // on the error path too.
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // When the delete goes ahead, the form stays held for OnFormDataDeleteAfter, which
                // releases it.
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            { 
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These locals shadow the shared fields, so a load leaves any pending Before/After
            // pair untouched.
            var TemporaryForm = businessObjectInfo.CurrentForm;

            IMaterialList TemporaryUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialListDocument);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(TemporaryForm);
                
                // Any mode other than view is switched to OK mode after loading, so loaded data
                // does not start in an edited state.
                if (TemporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                    TemporaryForm.Mode = BoFormMode.fm_OK_MODE;

                // The code controls are set up only for a record that has a Code. Errors from that
                // call are swallowed, so the load itself still completes.
                if (!string.IsNullOrEmpty(TemporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(TemporaryForm, "CodeTbx", "DescTbx");
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Returns true only for the DORBEFEN_MatList form type, so events from all other forms are
        /// skipped.
        /// </summary>
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events from the DORBEFEN_MatList form type, the same type named in the
            // EnableEvent attribute.
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";

            return res;
        }
    }
}
