/*
 * Handles data events for vehicle inspection reason forms. Before an add, update or delete, it
 * builds a vehicle inspection reason object from the form and cancels the event with a translated
 * message when that object rejects it. After an add, and after a delete check passes, it blanks
 * two user data sources, and after a load it writes the object back into the form. An update spans
 * two events: OnFormDataUpdateBefore stores the form and object in the tempForm and tempUdo
 * fields, and OnFormDataUpdateAfter reuses and then releases them. Most handlers freeze the form
 * while working and release the COM objects they fetch in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// A false result from LoadToFormBeforeAdd cancels the add and shows the object's
        /// ErrorDescription. An exception does the same and is also registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The new object is filled from the current form contents, so the checks see what
                // the user entered.
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoVehicleInspectionReasons);
                tempUdo.LoadFromForm(form);
                if (!tempUdo.LoadToFormBeforeAdd(form))
                {
                    // Passing false as the bubble flag stops SAP Business One from carrying out
                    // the pending add.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezing in finally keeps a failed check from leaving the form frozen. The
                // form is released only after this call, because the call still needs it.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, the CviGNmDs and CviGTCDs user data sources are blanked so they start
        /// empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource objectType = userDataSources.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource userDataSource1 = userDataSources.Item("CviGTCDs");
            try
            {
                form.Freeze(true);
                objectType.ValueEx = "";
                userDataSource1.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Objects are released from the innermost one out to the form, the reverse of the
                // order they were fetched.
                Memory.ReleaseComObject(userDataSource1);
                Memory.ReleaseComObject(objectType);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reads both.
                // The form is released there, not here, so it stays valid between the two events.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoVehicleInspectionReasons);
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the object, which was filled from the form before the update, back into
                // the form.
                tempUdo.LoadToForm(tempForm);
                // Unfreezes a form this class never froze; the shown update handlers call Freeze
                // only with false, and tempForm is released in the finally below.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Failures here go only to the status bar. Unlike the before handlers, this one
                // never calls SetBubbleEvent.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases the form stored by OnFormDataUpdateBefore, so each update-before must
                // be paired with this handler before tempForm is used again.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason templIvehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.udoVehicleInspectionReasons);
                templIvehicleInspectionReason.LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled with a fixed message and
                // the data sources are left untouched.
                if (!templIvehicleInspectionReason.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Only an allowed delete blanks the two data sources, the same ones
                    // OnFormDataAddAfter clears.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource objectType = userDataSources.Item("CviGNmDs");
                    SAPbouiCOM.UserDataSource userDataSource1 = userDataSources.Item("CviGTCDs");
                    try
                    {
                        objectType.ValueEx = "";
                        userDataSource1.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource1);
                        Memory.ReleaseComObject(objectType);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This outer finally unfreezes and releases the form on every path, including an
                // exception thrown inside the inner block.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason templUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoVehicleInspectionReasons);
                templUdo.LoadFromForm(form);
                // A failure in this handler is shown only in the status bar, and the load event is
                // not cancelled.
                templUdo.LoadToFormAfterLoad(form);

                // Switching to OK mode marks the freshly loaded form as unchanged. A form in view
                // mode is left in view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the id in the EnableEvent attribute are handled;
            // every other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
