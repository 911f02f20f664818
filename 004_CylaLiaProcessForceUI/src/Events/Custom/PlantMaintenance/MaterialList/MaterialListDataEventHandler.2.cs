/*
 * Prepares and finishes the add, update and delete data events of the "DORBEFEN_MatList" form, and
 * fills the form after a load. Each Before handler stores the current form in TemporaryForm and a
 * new material-list document in TemporaryUdo, freezes the form, and loads the document from the
 * form. The matching After handler then reads those two members, so it relies on its Before
 * handler having run first on the same handler instance. After handlers pass ActionSuccess to the
 * document, then unfreeze and release the form. The load handler uses only a local form and
 * document.
 */
#region

using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListDataEventHandler : ApplicationDataEvent
    {
        #region Methods

        /// <summary>
        /// If loading or preparing fails, the add is cancelled with the exception message, and the
        /// form is unfrozen and released here. On success the form stays frozen and held for
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterAdd receives the success flag, so it runs whether or not the add worked.
                // The finally block always unfreezes and releases the stored form.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Same flow as the add case, except the form is prepared with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // Writes the document back to the form after the update, then sets the "Load" user
                // data source to "1".
                TemporaryUdo.LoadToForm(TemporaryForm);
                using (var _UserDataSources = TemporaryForm.DataSources.UserDataSources)
                try
                {
                    using (var item = _UserDataSources.Item("Load"))
                        item.ValueEx = "1";
                }
                catch
                {
                    using (var item = _UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5))
                        item.ValueEx = "1";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Unlike add and update, this handler unfreezes the form in every case. It releases the
        /// form only when the delete is refused, so OnFormDataDeleteAfter can still use it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_MatList);
            // Set when CanDelete returns false or any step throws. Either case cancels the event
            // and releases the form in the finally block.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                // Called without the second argument that the add and update paths pass as true.
                TemporaryUdo.LoadFromForm(TemporaryForm);
                if (TemporaryUdo.CanDelete() == false)
                {
                    cancelled = true;
                    // The refusal message is translated and includes the document's Code.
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
                if (cancelled)
                    TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A local document is used here, so TemporaryForm and TemporaryUdo are left untouched.
            IMaterialList x = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_MatList);
            try
            {
                form.Freeze(true);
                x.LoadFromForm(form);
                x.LoadToFormAfterLoad(form);
                // Any mode other than view is reset to OK mode after LoadToFormAfterLoad writes
                // its values.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                // The code controls are set up only for a record with a non-empty Code. Any error
                // from that call is ignored, so the load still completes.
                if (string.IsNullOrEmpty(x.Code) == false)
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
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Limits handling to events whose form type matches the form named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }

        #endregion
    }
}
