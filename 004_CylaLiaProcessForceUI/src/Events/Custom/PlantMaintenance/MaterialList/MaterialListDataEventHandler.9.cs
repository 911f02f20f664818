/*
 * Connects the material list form's SAP Business One data events to a material list document
 * object. Each add, update or delete "before" handler stores the current form and a new document
 * in the TemporaryForm and TemporaryUdo fields, freezes the form and loads the document from it.
 * If that step fails, or a delete is not allowed, it cancels the action through SetBubbleEvent.
 * The matching "after" handler then reads those same fields, so it depends on its "before" handler
 * having run first. It passes the action's success flag to the document, then unfreezes and
 * releases the form; the load handler works on its own local form and document.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using SAPbouiCOM;
using System.Windows.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {

        }

        /// <summary>
        /// On success the form stays frozen and referenced, because OnFormDataAddAfter unfreezes
        /// and releases it once the add completes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            // A fresh document is created for every event, so no data from an earlier add, update
            // or delete carries over.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idMaterialListDocument);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // The add is cancelled here, so the after handler may never run; the form is
                // unfrozen and released now instead.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This handler uses TemporaryForm and TemporaryUdo as the before handler left them. It
        /// unfreezes and releases the form even when AfterAdd throws.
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
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add handler, but prepares the form with
        /// LoadToFormBeforeUpdate instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idMaterialListDocument);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the form is refilled, the "Load" user data source is set to "1". If Item
                // throws because the source does not exist, the catch creates it as a short number
                // of size 5 and then sets it.
                DataSources sources = TemporaryForm.DataSources;
                UserDataSources userSources = sources.UserDataSources;
                try
                {
                    UserDataSource loadToForm = userSources.Item("Load");
                    try
                    {
                        loadToForm.ValueEx = "1";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(loadToForm);
                    }
                }
                catch (Exception)
                {
                    UserDataSource loadToForm = userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadToForm.ValueEx = "1";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(loadToForm);
                    }
                }
                finally
                {
                    // The data source collections are released whether the lookup or the Add path
                    // ran.
                    Tools.Memory.ReleaseComObject(userSources);
                    Tools.Memory.ReleaseComObject(sources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idMaterialListDocument);
            // This tracks whether the delete was stopped. Only then is the form released here;
            // otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the entry's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is unfrozen here in every case, even though the after handler unfreezes
                // it again.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Tools.Memory.ReleaseComObject(TemporaryForm);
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
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This handler uses locals rather than the shared fields, so it does not depend on any
        /// other handler having run.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IMaterialList udoForm;
            udoForm = UdoFactoryClass.CreateDocument("", ObjectTypes.idMaterialListDocument);
            try
            {
                form.Freeze(true);
                (udoForm as UIUDOBean).LoadFromForm(form);
                (udoForm as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode; any other mode is set to OK after the data
                // loads.
                if (form.Mode !=BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // The code and description controls are set up only for a record that has a Code.
                // Any failure in that step is ignored so the load still completes.
                if (!String.IsNullOrEmpty(udoForm.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch { }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only forms whose FormTypeEx equals the same identifier given in EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
