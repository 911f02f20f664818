/*
 * Handles data events for vehicle inspection group forms. Before add or update it builds a vehicle
 * inspection group object from the factory, fills it from the form, and lets that object decide
 * whether the event goes on. Before delete it asks the object whether the record may be deleted.
 * After load it lets the object write values back and resets the form mode. Each handler builds
 * its own object, so no state is shared between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                // If the factory result is not an IVehicleInspectionGroup, "as" yields null and
                // the LoadFromForm call below throws, which reaches the caller through the outer
                // rethrow.
                IVehicleInspectionGroup ope = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((UIUDOBean)ope).LoadFromForm(frm);
                try
                {
                    // The bool from LoadToFormBeforeAdd becomes the bubble flag: false cancels the
                    // add, true lets it proceed.
                    SetBubbleEvent(((UIUDOBean)ope).LoadToFormBeforeAdd(frm));
                }
                catch (Exception ex)
                {
                    // A failure while pushing values shows a status bar message and cancels the
                    // add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                // Errors from creating or filling the object are not handled here and reach the
                // caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add, so a successful add triggers no follow-up step in this class.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                IVehicleInspectionGroup ope = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((UIUDOBean)ope).LoadFromForm(frm);
                try
                {
                    // As with add, LoadToFormBeforeUpdate's result decides whether the update goes
                    // ahead, and an exception shows a translated update error and cancels it.
                    SetBubbleEvent(((UIUDOBean)ope).LoadToFormBeforeUpdate(frm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, delete reads the application's active form rather
                // than the event's form, and uses the factory result without an "as" cast.
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                IVehicleInspectionGroup ope = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);
                try
                {
                    // The finally block unfreezes the form even when reading it or CanDelete
                    // throws.
                    frm.Freeze(true);

                    ((UIUDOBean)ope).LoadFromForm(frm);

                    // A false CanDelete cancels the delete with a translated message, while an
                    // exception cancels it with the exception text.
                    if (!ope.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                IVehicleInspectionGroup ope = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
                ((UIUDOBean)ope).LoadFromForm(frm);
                ((UIUDOBean)ope).LoadToFormAfterLoad(frm);
                // Writing values into the form can leave it in a changed mode, so it is reset to
                // OK mode; a form in view mode is left as it is.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;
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
                // Only forms with exactly this type string are handled, and the comparison is
                // case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
