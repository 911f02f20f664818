/*
 * Handles SAP Business One data events for the vehicle inspection reason form: add, update, delete
 * and load. Each event builds a vehicle inspection reason UDO through UdoFactoryClass, fills it
 * from the form with LoadFromForm, and lets the bean check or rewrite the form. The before-events
 * cancel the operation with SetBubbleEvent(false, message). Update is split across two calls that
 * share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. After an add, and before an allowed delete, the two user data sources
 * CviGNmDs and CviGTCDs are set to empty strings.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Interfaces.DataEvents;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Exceptions;
using CylaLia.ProcessForce.API.Code.InjectionMolds.InjectionMold;
using CylaLia.ProcessForce.API.Code.Warehouses;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Data;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.ProcessForce.UI.Events.Arguments.QualityControl.VehicleInspectionReasons;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    /// <summary>
    /// The same form type string is the one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspRsn")]
    class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is committed; the bean read from the form decides through
        /// LoadToFormBeforeAdd whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while the bean reads and writes the form; the
                    // finally block always unfreezes, even when an exception is caught.
                    Form.Freeze(true);
                    // The result is used only through IVehicleInspectionReason and UIUDOBean.
                    IVehicleInspectionReason UDO =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);

                    (UDO as UIUDOBean).LoadFromForm(Form, true);

                    // A false result cancels the add, and the translated message carries the UDO's
                    // ErrorDescription.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(Form))
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));

                }
                catch (Exception exc)
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // through; the error is registered as well.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Form.Freeze(false);
                    // The form is released once this handler is done with it, since nothing else
                    // in this method keeps it.
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so failures outside the inner try, such as
                // reading CurrentForm or the finally calls, reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Runs after a successful add and empties the two user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                Items Items = Form.Items;
                SAPbouiCOM.DataSource DataSource = Form.DataSources;
                SAPbouiCOM.UserDataSources UserDataSources = DataSource.UserDataSources;
                SAPbouiCOM.UserDataSource Ds = UserDataSources.Item("CviGNmDs");
                SAPbouiCOM.UserDataSource Ds3 = UserDataSources.Item("CviGTCDs");
                try
                {
                    Form.Freeze(true);
                    Ds.ValueEx = "";
                    Ds3.ValueEx = "";


                }
                finally
                {
                    // COM objects are released in reverse order of acquisition, from data source
                    // down to form, after unfreezing.
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Ds3);
                    Memory.ReleaseComObject(Ds);
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DataSource);
                    Memory.ReleaseComObject(Items);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add, this keeps the form and UDO in fields for OnFormDataUpdateAfter, and it does
        /// not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A form kept from an earlier update is released before being replaced, so at most
                // one form is held at a time.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update with the UDO's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription));
            }
            catch (Exception exc)
            {
                // Exceptions cancel the update and are registered, so the after-handler's fields
                // then hold whatever this call had set before failing.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);

            }
        }

        /// <summary>
        /// Set only in OnFormDataUpdateBefore and kept until the next update replaces it.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private IVehicleInspectionReason tempUdo;

        /// <summary>
        /// Writes the UDO stored by the before-handler back into the stored form, then unfreezes
        /// it; errors go to the status bar rather than through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // tempForm is not released here; it stays in the field until the next
                // OnFormDataUpdateBefore releases it.
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Runs before a delete; the UDO read from the form decides through CanDelete whether the
        /// record may be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    IVehicleInspectionReason UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                    (UDO as UIUDOBean).LoadFromForm(Form, true);


                    // When CanDelete returns false, the delete is cancelled with a fixed
                    // translated message that carries no detail.
                    if (!UDO.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
                        // These objects are taken only on the allowed path, and the inner finally
                        // releases them before the outer finally releases the form.
                        SAPbouiCOM.DataSource DataSource = Form.DataSources;
                        SAPbouiCOM.UserDataSources UserDataSources = DataSource.UserDataSources;
                        SAPbouiCOM.UserDataSource Ds = UserDataSources.Item("CviGNmDs");
                        SAPbouiCOM.UserDataSource Ds3 = UserDataSources.Item("CviGTCDs");
                        try
                        {
                            Ds.ValueEx = "";
                            Ds3.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(Ds3);
                            Memory.ReleaseComObject(Ds);
                            Memory.ReleaseComObject(UserDataSources);
                            Memory.ReleaseComObject(DataSource);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception, including one from CanDelete, cancels the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        
        /// <summary>
        /// After a record loads, the bean reads the form and then rewrites it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    IVehicleInspectionReason UDO =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                    (UDO as UIUDOBean).LoadFromForm(Form, true);
                    (UDO as UIUDOBean).LoadToFormAfterLoad(Form);

                    // Any mode other than view mode is set to OK mode, so the form shows the
                    // loaded record as unchanged after the bean's writes; view mode is kept as it
                    // is.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }

                }
                catch (Exception exc)
                {
                    // Load errors are only shown and registered, because there is no operation
                    // left to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The check is an exact, case-sensitive string comparison on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms whose type is DORBEFEN_VehInspRsn reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
            }
            catch (Exception)
            {
                // Any exception here, such as one from reading FormTypeEx, propagates unchanged.
                throw;
            }
        }

    }
}
