/*
 * Handles data events on the vehicle inspection group form. For add, update, delete and load, each
 * handler asks UdoFactoryClass for a new vehicle inspection group object, fills it from the form
 * with LoadFromForm and lets that object produce the outcome. The before-add and before-update
 * handlers pass the object's result to SetBubbleEvent, and the delete handler passes false when
 * deletion is refused. No state is kept between calls, and HandleEvent limits these handlers to
 * one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a record is added: the form's values are read into a new object, and its
        /// LoadToFormBeforeAdd result goes to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The bean is created from the VehicleInspectionGroup object type and cast to
                // IVehicleInspectionGroup; if that cast yields null, the following UIUDOBean call
                // throws.
                var differenceToProduction = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((object)differenceToProduction as UIUDOBean).LoadFromForm(form);
                try
                {
                    // If LoadToFormBeforeAdd throws, SetBubbleEvent is never called here, and the
                    // translated error and exception text go to the status bar instead.
                    SetBubbleEvent(((object)differenceToProduction as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows the exception with its stack trace intact.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs before an update, in the same steps as the add handler but with
        /// LoadToFormBeforeUpdate and its own translated error text.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var differenceToProduction = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((object)differenceToProduction as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent(((object)differenceToProduction as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs before a delete and passes false with a message when the loaded object reports that
        /// it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the application's active form instead of businessObjectInfo.CurrentForm,
                // as the other handlers do.
                Form f = ConnectionHolder.Application.Forms.ActiveForm;
                IVehicleInspectionGroup differenceToProduction = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup);
                try
                {
                    // Freezing stops the form redrawing while it is read, and the finally block
                    // unfreezes it even when loading or CanDelete throws.
                    f.Freeze(true);
                    ((object)differenceToProduction as UIUDOBean).LoadFromForm(f);
                    if (!((API.Core.IUDOBean)differenceToProduction).CanDelete())
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    // Any failure while checking also refuses the delete, and the exception
                    // message becomes the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form, writes back to it, and then the form
        /// mode is reset.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var differenceToProduction = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((object)differenceToProduction as UIUDOBean).LoadFromForm(form);
                ((object)differenceToProduction as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode stays in view mode, and any other mode, such as update mode
                // after the write-back, becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so only forms whose FormTypeEx
                // equals this string are handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
