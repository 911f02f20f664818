/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_MatList" form, using a
 * material list document created by UdoFactoryClass for each event. Each Before handler stores the
 * event's form in TemporaryForm and a new document in TemporaryUdo, freezes the form and loads the
 * document from it. The matching After handler reuses those same two fields, passes on whether the
 * action succeeded, then unfreezes and releases the form. Before must therefore run before its
 * After counterpart on the same instance. The load handler uses only local variables and shares no
 * state with the others.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SBO = SAPbobsCOM;
using BaseForm = CylaLia.Core.UI.Events.BaseFormEvent;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Resources;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UserSettings;
using CylaLia.Core.Enumeration;
using SAPbobsCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MatList")]
    internal partial class MaterialListDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
            : base()
        {
        }
        /// <summary>
        /// On success the form stays frozen and TemporaryForm is kept for OnFormDataAddAfter, which
        /// unfreezes and releases it. On an exception the add is cancelled with the exception
        /// message, and the form is unfrozen and released here instead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created on every Before event and replaces whatever TemporaryUdo
            // held from an earlier event.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaterialList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. Its finally block
        /// unfreezes and releases the form whether or not AfterAdd throws.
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
        /// Mirrors OnFormDataAddBefore. On success the form stays frozen until
        /// OnFormDataUpdateAfter. On failure the update is cancelled and the form is released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaterialList);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// After AfterUpdate, the document is written back to the form and the user data source
        /// "Load" is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    // If "Load" does not exist yet, Item throws and the catch below creates it as
                    // a short number of size 5 before setting the value. Either way the value ends
                    // up as "1".
                    try
                    {
                        var udsItem = uds.Item("Load");
                        try
                        {
                            udsItem.ValueEx = "1";
                        }
                        finally
                        {
                            // Each data source item is released right after its value is set, on
                            // both the lookup path and the create path.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsItem);
                        }
                    }
                    catch
                    {
                        var udsItem = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsItem.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsItem);
                        }
                    }
                }
                finally
                {
                    // The collections are released in reverse order of retrieval, even when
                    // setting "Load" fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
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
        /// The document is loaded from the form without the second argument used in the add and
        /// update handlers. If CanDelete returns false, the delete is cancelled with a translated
        /// message that includes the entry's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaterialList);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);


                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }

            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete is cancelled. Otherwise
                // OnFormDataDeleteAfter still needs TemporaryForm and releases it there. Unlike
                // add and update, the form is unfrozen here in every case.
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm from OnFormDataDeleteBefore, and releases the
        /// form that was kept there.
        /// </summary>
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Uses its own local form and document rather than the shared fields. The form is always
        /// unfrozen and released in the finally block.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var businessForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList.IMaterialList udoParameters = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaterialList);
            try
            {
                businessForm.Freeze(true);
                (udoParameters as UIUDOBean).LoadFromForm(businessForm);
                (udoParameters as UIUDOBean).LoadToFormAfterLoad(businessForm);
                // After a load, any mode other than view mode is switched to OK mode. For example,
                // a form in update mode ends in OK mode, while a form in view mode stays
                // unchanged.
                if (businessForm.Mode != BoFormMode.fm_VIEW_MODE)
                    businessForm.Mode = BoFormMode.fm_OK_MODE;
                // SetCodeControl runs only for a loaded entry with a non-empty Code. Any exception
                // it throws is swallowed so that it never reaches the error display.
                if (!string.IsNullOrEmpty(udoParameters.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(businessForm, "CodeTbx", "DescTbx");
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
                businessForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_MatList" form type are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MatList");
        }
    }
}
