/*
 * Ties the form type DORBEFEN_VehInspGrp to a vehicle inspection group document object. Each
 * handler creates a fresh document from the factory and fills it from the form with LoadFromForm
 * before doing anything else. Before add and before update, the bool returned by the document's
 * LoadToFormBeforeAdd or LoadToFormBeforeUpdate is passed to SetBubbleEvent. Before delete, the
 * document's CanDelete check can refuse the deletion. After load, the document is written back to
 * the form and the form mode is set.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The event key here is the same string that HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public VehicleInspectionGroupDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created with the VehicleInspectionGroup object type and cast with as, so a
                // failed cast leaves doc null.
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                ((API.Core.UIUDOBean)doc).LoadFromForm(form);
                // LoadFromForm has already run, so the document holds the form's current data when
                // LoadToFormBeforeAdd is called.
                try
                {
                    SetBubbleEvent(((API.Core.UIUDOBean)doc).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // If LoadToFormBeforeAdd throws, the error is only shown on the status bar and
                    // SetBubbleEvent is not called by this method.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from creating or filling the document are rethrown, unlike those from
                // the inner call, which end on the status bar.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add; the body is an empty try that rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same steps as the before-add handler, using LoadToFormBeforeUpdate and the
        /// DORBEFEN_UpdateError message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                ((API.Core.UIUDOBean)doc).LoadFromForm(form);
                try
                {
                    SetBubbleEvent(((API.Core.UIUDOBean)doc).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the application's active form rather than businessObjectInfo.CurrentForm,
                // which the other handlers use.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup);
                try
                {
                    // The form is frozen while the document reads from it; the finally block
                    // unfreezes it on every path, including exceptions.
                    form.Freeze(true);
                    ((API.Core.UIUDOBean)doc).LoadFromForm(form);
                    // The deletion is vetoed only when CanDelete returns false; otherwise
                    // SetBubbleEvent is not called here.
                    if (!((API.Core.IUDOBean)doc).CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking cancels the delete with the
                    // exception's message, instead of being rethrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                ((API.Core.UIUDOBean)doc).LoadFromForm(form);
                ((API.Core.UIUDOBean)doc).LoadToFormAfterLoad(form);

                // After load the form goes to OK mode, except that view mode is kept, so a
                // read-only form stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exact, case-sensitive match, so events from any other form type return false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
