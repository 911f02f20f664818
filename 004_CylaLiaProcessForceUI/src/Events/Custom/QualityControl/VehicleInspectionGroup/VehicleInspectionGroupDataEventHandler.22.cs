/*
 * Handles SAP Business One form data events for the vehicle inspection group form. For add,
 * update, delete and load, a fresh vehicle inspection group document is created through the UDO
 * factory and filled from the form, and that bean decides or shapes the outcome. Before-add and
 * before-update pass the bean's result to SetBubbleEvent, before-delete asks CanDelete, and
 * after-load lets the bean write back to the form and then resets the mode. No state is kept
 * between events, since each of those handlers builds its own bean. HandleEvent accepts only forms
 * whose FormTypeEx equals the key used in the EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// This key is the same string HandleEvent compares FormTypeEx against, so the two need to stay
    /// in step.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {


        public VehicleInspectionGroupDataEventHandler()
        {
        }

        #region Form data

        /// <summary>
        /// The form data is copied into a new vehicle inspection group bean, and the bean's verdict
        /// is returned as the bubble event. If that step throws, the error is shown on the status
        /// bar and the bubble event is set false, so the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            
           
            IVehicleInspectionGroup row;

            try
            {
                form = businessObjectInfo.CurrentForm;
                
              var Manager = Factory.UdoFactoryClass;


                // The bean is new on every call, and LoadFromForm copies the form's current values
                // into it, so the before-add check sees what is on the form at that moment.
                row = Manager.CreateDocument("", ObjectTypes.cVehicleInspectionGroup) as IVehicleInspectionGroup;
                (row as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((row as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception innerEx)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), innerEx.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                // A bare throw rethrows the original exception with its stack trace intact. Errors
                // from the inner check never reach here, because the inner catch handles them.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Follows the same flow as before-add, but the verdict comes from
            // LoadToFormBeforeUpdate.
            Form form;
            
            IVehicleInspectionGroup row;

            try
            {
                form = businessObjectInfo.CurrentForm;

                var Manager = Factory.UdoFactoryClass;
                row = Manager.CreateDocument("", ObjectTypes.cVehicleInspectionGroup) as IVehicleInspectionGroup;
                (row as UIUDOBean).LoadFromForm(form);

                try
                {
                    SetBubbleEvent((row as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception innerEx)
                {
                    // The translated update-error text is prefixed to the exception message, and
                    // the bubble event is then set false so the update is cancelled.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),innerEx.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form form;
            

            try
            {
                // Unlike the other handlers, delete takes the application's active form rather
                // than businessObjectInfo.CurrentForm.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                
                IVehicleInspectionGroup row = null;
                row = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.cVehicleInspectionGroup);
                try
                {
                    // Freezing stops the form repainting while the bean reads it. The finally
                    // block unfreezes it whether loading and CanDelete succeed or throw, so an
                    // error does not leave the form frozen.
                    form.Freeze(true);
                    (row as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the delete is cancelled with a translated
                    // message. Otherwise the bubble event is left unchanged.
                    if (!row.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception innerEx)
                {
                    // Any failure while loading or checking cancels the delete and reports the
                    // exception's own message.
                    SetBubbleEvent(false, innerEx.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            
            try
            {
                form = businessObjectInfo.CurrentForm;
                IVehicleInspectionGroup row = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cVehicleInspectionGroup) as IVehicleInspectionGroup;
                (row as UIUDOBean).LoadFromForm(form);
                (row as UIUDOBean).LoadToFormAfterLoad(form);
                // Once LoadToFormAfterLoad has written to the form, the mode is forced to OK
                // unless the form is in view mode, in which case view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        #endregion

        #region MenuEvents

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler reports that it handles an event only when the form type string matches
            // exactly, case included. For any other form it returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }

        #endregion

    }

}
