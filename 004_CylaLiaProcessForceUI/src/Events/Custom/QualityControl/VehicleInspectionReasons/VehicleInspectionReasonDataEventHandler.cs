/*
 * Handles SAP Business One UI data events (add, update, delete, load) for forms whose type is
 * "DORBEFEN_VehInspRsn". Most handlers create a fresh vehicle inspection reason object from
 * UdoFactoryClass and fill it from the form with LoadFromForm. The object's check then decides
 * whether the event may continue, and a refusal or exception cancels it through
 * SetBubbleEvent(false, message). The update pair shares tempForm and tempUdo as instance state,
 * so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. After an add and before an
 * allowed delete, the user data sources CviGNmDs and CviGTCDs are reset to empty strings.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Database.Helpers;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when the object's before-add check fails or when any step throws,
        /// putting either ErrorDescription or the exception message into the translated error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze stops redraws while the object reads and writes fields, and the
                // finally block unfreezes the form on every path, including after an exception.
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason); //instancja nowego obiektu w pamięci.

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result means the object rejected the data, so the event is not bubbled
                // and the record is not added.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                // Besides cancelling the event, the exception is also registered so it is not
                // lost.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                // The handler's own reference to the form is released on every path once the
                // handler is finished with it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs only after an add succeeded and resets the two user data sources to empty strings;
        /// nothing is cancelled here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            Items tempItems = tempForm.Items;
            SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = tempDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource tempUserDs1 = userDataSources.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource tempUserDs2 = userDataSources.Item("CviGTCDs");
            /*Po dodaniu: ustawienie wartości na po operacji'*/
            
            try
            {
                tempForm.Freeze(true);
                tempUserDs1.ValueEx = "";
                tempUserDs2.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // References are released in reverse order of acquisition, from the data sources
                // out to the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs2);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs1);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// The form and object go into instance fields instead of locals because
        /// OnFormDataUpdateAfter reads them, which is why the form is not released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from the before-update check cancels the update and reports
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,  Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",tempUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);    
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back to the form, so it depends on
        /// that handler having run first for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                // The form is unfrozen in the catch as well, so a failed LoadToForm does not leave
                // it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);    
            }
        }
        /// <summary>
        /// Deletion is allowed only when CanDelete returns true on an object loaded from the
        /// current form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason); //instancja nowego obiektu w pamięci.

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    // A refusal cancels the delete with a fixed message and leaves the user data
                    // sources unchanged.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The two user data sources are cleared only when deletion may go ahead, and
                    // an inner finally releases them before the outer finally releases the form.
                    SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = tempDataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource tempUserDs1 = userDataSources.Item("CviGNmDs");
                    SAPbouiCOM.UserDataSource tempUserDs2 = userDataSources.Item("CviGTCDs");

                    try
                    {
                        tempUserDs1.ValueEx = "";
                        tempUserDs2.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs2);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUserDs1);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDataSource);
                    }                   
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Rebuilds the object from the freshly loaded form and lets it write its after-load values
        /// back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason); //instancja nowego obiektu w pamięci.
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Outside view mode the form is set to OK mode, which marks the loaded record as
                // having no pending changes after LoadToFormAfterLoad has written to it.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                // A load is already complete, so an error here is only shown on the status bar and
                // registered, not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_VehInspRsn" are processed; this is the same
        /// string given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn");
        }
    }
}
