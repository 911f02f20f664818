/*
 * Handles add, update, delete and load data events for the material list form by moving values
 * between the form and a material list document made by UdoFactoryClass. Each Before handler
 * stores the current form and a new document in the shared TemporaryForm and TemporaryUdo fields,
 * freezes the form and loads the document from it. The matching After handler then calls AfterAdd,
 * AfterUpdate or AfterDelete with the action's success flag, unfreezes the form and releases it.
 * Each After handler therefore depends on its Before handler having run first for the same action.
 * The load handler uses only local variables.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Loads the document from the form with the extra true flag, then writes values back to
        /// the form before the add. On success the form stays frozen until OnFormDataAddAfter
        /// unfreezes it. On any exception the add is cancelled with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the add is cancelled through SetBubbleEvent, so the form is unfrozen
                // and released here rather than left for the After handler.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Errors from AfterAdd are shown to the user rather than rethrown. The finally block
        /// unfreezes and releases the form even when AfterAdd fails.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same flow as the add path, but it calls LoadToFormBeforeUpdate. The form stays frozen
        /// until OnFormDataUpdateAfter runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // The update is cancelled, so the form is unfrozen and released here.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is loaded back into the form and the form's user data
        /// source "Load" is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userdataSource = dataSources.UserDataSources;
                // Item throws when the form has no "Load" user data source. The catch then adds
                // one as a short number of size 5 and sets it to "1". Either way the form ends
                // with "Load" equal to "1".
                try
                {
                    var us1 = userdataSource.Item("Load");
                    try
                    {
                        us1.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us1);
                    }
                }
                catch (Exception)
                {
                    var us1 = userdataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        us1.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us1);
                    }
                }
                finally
                {
                    // The collection wrappers are released whichever branch ran, before the outer
                    // finally releases the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, LoadFromForm is called here without the true flag. The cancelled
        /// flag records whether this handler still owns the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialList);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A document that reports it cannot be deleted cancels the delete with a
                // translated message built from its Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the delete path always unfreezes here; the form itself is
                // released here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs only for deletes that were not cancelled, because a cancelled delete already
        /// released TemporaryForm in OnFormDataDeleteBefore.
        /// </summary>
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses its own local form and document, so it never touches TemporaryForm or TemporaryUdo
        /// while an add, update or delete is in progress.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IMaterialList materialList = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialList);
            try
            {
                form.Freeze(true);
                (materialList as UIUDOBean).LoadFromForm(form);
                (materialList as UIUDOBean).LoadToFormAfterLoad(form);
                // Loading data marks the form as OK unless it is in view mode, where the mode is
                // left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // The code control is set only when the loaded document has a non-empty Code.
                // Failures inside that step are ignored so the rest of the load completes.
                if (!string.IsNullOrEmpty(materialList.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to events from forms whose type is "DORBEFEN_MatList", the same id
        /// as the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
