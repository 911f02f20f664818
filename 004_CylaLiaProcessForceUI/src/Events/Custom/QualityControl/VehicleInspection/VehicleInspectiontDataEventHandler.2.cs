/*
 * Handles the add, update, delete and load data events of SAP Business One forms whose type is
 * DORBEFEN_VehInsp, using a vehicle inspection object built by UdoFactoryClass to move values
 * between the form and business rules. Each before-event copies the form into a fresh object, asks
 * it to validate or prepare, and cancels the standard action with SetBubbleEvent(false) when that
 * fails or throws. Update is split in two: OnFormDataUpdateBefore stores the form and object in
 * instance fields, and OnFormDataUpdateAfter reads them back, so the after-handler depends on the
 * before-handler having run first for the same update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Core.Factory;
using PFCore = CylaLia.ProcessForce.API;
using PFUI = CylaLia.ProcessForce.UI;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before SAP adds the record; leaving the bubble event untouched lets the add go
        /// ahead, and setting it false with a translated message blocks it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {

                // Freezing stops the form redrawing while values are read and written back; the
                // finally block always unfreezes, whether the method returns normally or through
                // the catch.
                tempForm.Freeze(true);
                IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.VehicleInspection);

                tempUdo.LoadFromForm(tempForm, true);
                // A false result means the object rejected the data; its ErrorDescription is put
                // into the add-error message shown to the user.
                if (tempUdo.LoadToFormBeforeAdd(tempForm) == false)//load to form plus managing status
                {
                    //error occurs
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));//prevent standard data add!


                }


                return;
            }
            catch (System.Exception ex) //any error occure
            {
                // Any exception while preparing the add also cancels it, so a half-prepared record
                // is never saved.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true,ex);
                return;//exit CUD method
            }
            finally
            {
                tempForm.Freeze(false);
                // The form reference came from COM, so it is released here on every exit path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);

            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in instance fields rather than locals so OnFormDataUpdateAfter can reload
                // the same object into the same form once SAP finishes the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.VehicleInspection);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // Same pattern as add: a false result cancels the update and reports the object's
                // ErrorDescription.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)//load to form plus managing status
                {
                    //error occurs
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));//prevent standard data update!
                }
                return;
            }
            catch (System.Exception ex) //any error occure
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;//exit CUD method
            }
        }

        /// <summary>
        /// First writes the object stored by OnFormDataUpdateBefore back to the form and unfreezes
        /// it, then, only when the update succeeded, sets the form to OK mode and marks the Load
        /// user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex) //any error occure
            {
                // Unfreezing in the catch as well keeps the form usable if reloading fails; errors
                // here can only be shown, since the update has already happened.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message,true, ex);
                
            }


            // Releases the stored form reference before a new reference is taken from
            // businessObjectInfo below.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);

            Form TempForm = businessObjectInfo.CurrentForm;
            
            try
            {
                TempForm.Freeze(true);
                // ActionSuccess is false when SAP did not complete the update, in which case mode
                // and the Load flag stay as they were.
                if (businessObjectInfo.ActionSuccess)
                {

                    TempForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Setting the value throws if the form has no Load data source yet; the
                        // catch then adds it as a short number of size 5 and sets it to 4, so
                        // either way it ends as 4.
                        TempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        TempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        TempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }

                }
            }
            finally
            {
                TempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TempForm);
            }
            return;
        }

        /// <summary>
        /// Runs before SAP deletes the record; the object decides through CanDelete, and a false
        /// answer or any exception cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form TempForm = businessObjectInfo.CurrentForm;
            try
            {
                TempForm.Freeze(true);
                IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.VehicleInspection);

                tempUdo.LoadFromForm(TempForm, true);    //we can delete if all we need is PK value on the form              
                if (tempUdo.CanDelete() == false)  //we cannot delete so we cancel the event
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                return;
            }
            catch (System.Exception ex) //any error occure
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                TempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TempForm);
            }

        }

        /// <summary>
        /// Runs after SAP loads a record into the form; it fills the remaining fields from the
        /// object, and errors can only be reported because the load cannot be cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form TempForm = businessObjectInfo.CurrentForm;
            IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.VehicleInspection);
            try
            {
                TempForm.Freeze(true);
                tempUdo.LoadFromForm(TempForm, true); //load key values from form
                //if object type is null add default object type 20
                if (string.IsNullOrWhiteSpace(tempUdo.U_ObjType)) { tempUdo.U_ObjType = "20"; }
                tempUdo.LoadToFormAfterLoad(TempForm);  //load object to form
                // View mode is left unchanged; any other mode becomes OK so the freshly loaded
                // record is not shown as modified.
                if (TempForm.Mode != BoFormMode.fm_VIEW_MODE) { TempForm.Mode = BoFormMode.fm_OK_MODE; }
            }
            catch (System.Exception ex) //any error occure
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {

                TempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TempForm);
            }
            return;


        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_VehInsp form type are handled. All other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
