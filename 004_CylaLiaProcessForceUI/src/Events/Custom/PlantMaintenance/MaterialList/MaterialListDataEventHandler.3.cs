/*
 * Handles the add, update, delete and load data events of the material list form by copying the
 * form's contents into a new material list document and letting that document adjust the form
 * before the operation and react after it. Each before-event creates the document, freezes the
 * form and keeps both in the shared TemporaryUdo and TemporaryForm fields. The matching
 * after-event reuses them, then unfreezes and releases the form. A failure in a before-step
 * cancels the event through SetBubbleEvent. Load works on its own local form and document within a
 * single call.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventArgs;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.ServiceCall;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ServiceCall;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into a fresh document and lets it write values back before the add goes
        /// ahead. On success the form stays frozen here and is unfrozen only in OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            // Replaces whatever document the previous operation left in TemporaryUdo, so each add
            // starts from the form's current contents.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // The add is cancelled with the exception text. Because of that, the form is
                // unfrozen and released here rather than in the after-step.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Depends on OnFormDataAddBefore having set TemporaryUdo and TemporaryForm. ActionSuccess
        /// tells the document whether the add actually went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);  
            }
            catch (Exception ex)
            {
                // At this stage errors are only registered and shown; nothing is cancelled,
                // because the add has already been attempted.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as the add path, but the document prepares the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After the document reacts to the update, it is loaded back into the form, and the form's
        /// "Load" user data source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;

                try
                {
                    // Item throws when "Load" does not exist. The catch then creates it as a short
                    // number of size 5, so the value ends up as "1" on either path.
                    UserDataSource UserDataSource = userDataSources.Item("Load");
                    try
                    {
                        UserDataSource.ValueEx = "1";

                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                    }
                }
                catch
                {
                    //not exists
                    UserDataSource userDataSourceNew = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSourceNew.ValueEx = "1";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSourceNew);
                    }
                }
                finally
                {
                    // Released on every path, including when the data source had to be created.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                
            }
        }

        /// <summary>
        /// Asks the loaded document whether it may be deleted. A refusal cancels the delete with a
        /// translated message that carries the document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatList);
            bool cancelled = false;
            try
            {
                // This overload of LoadFromForm is called without the second argument that the add
                // and update paths pass.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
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
                // Unlike add and update, the form is unfrozen here. It is released only when the
                // delete was cancelled; otherwise it stays in TemporaryForm for
                // OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports ActionSuccess to the document created in OnFormDataDeleteBefore, then unfreezes
        /// and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Uses a local form and document instead of the shared fields, so this handler does not
        /// depend on any earlier before-event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList.IMaterialList matList = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PF_MatList); ;
            try
            {
                form.Freeze(true);
                (matList as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (matList as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view mode is set to OK mode once the loaded data has been
                // written into the form.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // SetCodeControl runs only for a record with a non-empty Code. Its exceptions are
                // swallowed so they do not reach the outer error display.
                if (!string.IsNullOrEmpty(matList.Code))
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch
                    {                       
                    }

            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether loading succeeded or not, so the form is never left frozen by this
                // handler.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_MatList form type is handled. Events from other forms are passed
            // over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
