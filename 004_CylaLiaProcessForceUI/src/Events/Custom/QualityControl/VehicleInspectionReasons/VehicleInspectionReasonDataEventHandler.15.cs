/*
 * Handles add, update, delete and load data events for one form type. Each handler builds a
 * vehicle inspection reason document from the factory, fills it from the form, and lets it check
 * or adjust the form before or after the action. A before-handler cancels the action by calling
 * SetBubbleEvent(false, …) with a translated message when the document refuses or an exception is
 * thrown. Load and update-after errors can no longer cancel anything, so they are only shown on
 * the status bar and registered. Update before and after share the tempForm and tempUdo fields, so
 * the after handler depends on the before handler having run for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    partial class VehicleInspectionReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler() : base()
        { }


        #region BeforeAction
        /// <summary>
        /// The document is filled from the form, and LoadToFormBeforeAdd decides whether the add
        /// may proceed. A false result cancels the add, and the message carries the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while the document changes it. The finally
                // block unfreezes the form even when a step throws.
                tempForm.Freeze(true);

                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OUVIR);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a check that fails by throwing never lets
                // the record through.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }
        /// <summary>
        /// After a successful add, the two user data sources are emptied so their values do not
        /// carry over into the next record entered on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items tempItems = tempForm.Items;
            SAPbouiCOM.DataSource appDataSources = tempForm.DataSources;
            SAPbouiCOM.UserDataSources tempDt = appDataSources.UserDataSources;
            SAPbouiCOM.UserDataSource tempStrNumber = tempDt.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource tempStrNoSP = tempDt.Item("CviGTCDs");
            try
            {
                tempForm.Freeze(true);


                tempStrNumber.ValueEx = "";
                tempStrNoSP.ValueEx = "";

            }
            finally
            {
                tempForm.Freeze(false);

                // COM objects are released child before parent, the reverse of the order they were
                // taken, ending with the form itself.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempStrNoSP);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempStrNumber);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appDataSources);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }
        /// <summary>
        /// Unlike the other handlers, this one keeps the form and document in fields rather than
        /// locals and does not release the form, because OnFormDataUpdateAfter reuses both.
        /// LoadToFormBeforeUpdate returning false cancels the update with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OUVIR);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion

        #region AfterAction
        /// <summary>
        /// Writes the document built during the update-before step back to the form. If that step
        /// never assigned tempUdo, the cast yields null and the call throws into the catch.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }

            catch (Exception ex)
            {
                // The form is unfrozen here as well, because there is no finally block and the
                // Freeze(false) in the try is skipped when LoadToForm throws.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Deletion is cancelled with a translated message when the document's CanDelete returns
        /// false. Otherwise the two user data sources are cleared and the delete is allowed to
        /// continue.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {  
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OUVIR);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources tempDt = tempDataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource tempStrNumber = tempDt.Item("CviGNmDs");
                    SAPbouiCOM.UserDataSource tempStrNoSP = tempDt.Item("CviGTCDs");
                    // The inner finally releases the data source objects even if clearing them
                    // fails. The outer catch then cancels the delete.
                    try
                    {
                        tempStrNumber.ValueEx = "";
                        tempStrNoSP.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempStrNoSP);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempStrNumber);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDataSource);
                    }
                }
            }
            catch (Exception err)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", err.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                tempForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and then adjusts it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OUVIR);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Any mode other than view is set to OK mode, so adjustments made by
                // LoadToFormAfterLoad do not leave the freshly loaded record marked as changed.
                // View mode is left as it is.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception err)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_VehInspRsn are handled; data events from other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
