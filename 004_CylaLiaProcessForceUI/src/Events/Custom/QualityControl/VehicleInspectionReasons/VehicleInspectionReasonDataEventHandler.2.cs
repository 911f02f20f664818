/*
 * Validates and refreshes vehicle inspection reason records on the SAP Business One form type
 * "DORBEFEN_VehInspRsn". HandleEvent limits the handling to that form type. Each handler builds a
 * new IVehicleInspectionReason document through UdoFactoryClass, copies the form's values into it
 * with LoadFromForm, and then calls the method for its stage. The before-add, before-update and
 * before-delete handlers cancel the event with SetBubbleEvent(false, message) when that method
 * reports failure. The update handlers share the tempUdo and tempForm fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. COM objects taken from the form
 * are released in finally blocks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{

    [EnableEvent("DORBEFEN_VehInspRsn")]
    //#QualityControl
    internal class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false and shows the document's
        /// ErrorDescription. An exception inside the inner try also cancels the add and is
        /// registered, not rethrown. Only failures outside it, such as reading CurrentForm, reach
        /// the outer catch and propagate.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze(true) is paired with Freeze(false) in the finally, so an exception in
                    // between still unfreezes the form.
                    form.Freeze(true);
                    // The "as" cast yields null if the created object is not an
                    // IVehicleInspectionReason. The next call then throws, and the catch below
                    // turns that into a cancelled add.
                    var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason) as IVehicleInspectionReason;

                    udo.LoadFromForm(form);
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                                udo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // The exception message goes into the same translated add-error text used for
                    // a validation failure.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// Runs after a successful add and empties the user data sources CviGNmDs and CviGTCDs.
        /// Errors here cannot cancel anything, so they are registered and rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var items = form.Items;
                var dS = form.DataSources;
                var uds = dS.UserDataSources;
                var GroupName = uds.Item("CviGNmDs");
                var CustomerName = uds.Item("CviGTCDs");
                try
                {
                    form.Freeze(true);
                    GroupName.ValueEx = "";
                    CustomerName.ValueEx = "";
                }
                finally
                {
                    // Objects are released in the reverse order of acquisition, with the form
                    // last.
                    form.Freeze(false);
                    Memory.ReleaseComObject(CustomerName);
                    Memory.ReleaseComObject(GroupName);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(dS);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. A later update-before
        /// overwrites both.
        /// </summary>
        IVehicleInspectionReason tempUdo;
        Form tempForm;

        /// <summary>
        /// Unlike the add and delete handlers, this one neither freezes nor releases the form. The
        /// form reference stays in tempForm until OnFormDataUpdateAfter releases it. Exceptions
        /// cancel the update and are registered, but they are not rethrown.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason) as IVehicleInspectionReason;

                tempUdo.LoadFromForm(tempForm);
                // A false result cancels the update and shows tempUdo.ErrorDescription in the
                // translated update-error message.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes back to the form the document that was built from the form's values
                // before the update.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // After the update, the error can only be shown on the status bar; there is no
                // event left to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                // Releases the form reference held since update-before, whether or not LoadToForm
                // succeeded.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Blocks the delete with the DataCannotBeDeleted message when CanDelete returns false.
        /// Otherwise it empties the same two user data sources as add-after and lets the delete
        /// proceed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason) as IVehicleInspectionReason;
                    udo.LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        var items = form.DataSources;
                        var uds = items.UserDataSources;
                        var GroupName = uds.Item("CviGNmDs");
                        var CustomerName = uds.Item("CviGTCDs");
                        // The inner finally releases the data source objects even if setting
                        // ValueEx fails. The outer catch then cancels the delete.
                        try
                        {
                            GroupName.ValueEx = "";
                            CustomerName.ValueEx = "";
                        }
                        finally
                        {

                            Memory.ReleaseComObject(CustomerName);
                            Memory.ReleaseComObject(GroupName);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(items);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad fills the form from the document built from
        /// that record. The form is then set to OK mode, unless it is in view mode, which is left
        /// unchanged. Load errors are shown on the status bar and registered, and are not rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason) as IVehicleInspectionReason;
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_VehInspRsn", the same identifier
        /// passed to EnableEvent on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
        }
    }
}
