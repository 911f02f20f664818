/*
 * Handles the add, update, delete and load data events of the DORBEFEN_Reason form. Each handler
 * creates a fresh Reason UDO through UdoFactoryClass, fills it from the form with LoadFromForm,
 * and then calls a UIUDOBean hook that validates the data or writes it back to the form. In the
 * before-events, a failed check or an exception stops the event with SetBubbleEvent(false,
 * message). Update is split across two calls that share the tempUdo and tempForm fields, so the
 * update-before step must run before update-after. Every COM object taken from the form is
 * released in a finally block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FormEvents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent below.
    /// </summary>
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
        {

        }

        /// <summary>
        /// The UDO is read from the form and then passed to LoadToFormBeforeAdd. If that call
        /// returns false, the add is stopped and the message includes the UDO's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freeze stops the form from redrawing while data moves between the form and the
                // UDO. The finally block unfreezes and releases the form even after an exception.
                oForm.Freeze(true);

                // A new UDO is made on every event, so no state is carried from one add to the
                // next.
                IReason oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);

                (oUDO as UIUDOBean).LoadFromForm(oForm, true);

                if (!(oUDO as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",oUDO.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also stops the add, and the error is registered as well as shown to
                // the user.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources are emptied so the values just saved
        /// do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource oDataSource = oForm.DataSources;
            SAPbouiCOM.UserDataSources oUserDataSources = oDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource oUserDataSourceCode = oUserDataSources.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource oUserDataSourceName = oUserDataSources.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource oUserDataSourceRemarks = oUserDataSources.Item("RnGrRmkDs");
			SAPbouiCOM.UserDataSource oUserDataSourceInUse = oUserDataSources.Item("RnUseDs");
            try
            {
                oForm.Freeze(true);

                oUserDataSourceCode.ValueEx = "";
                oUserDataSourceName.ValueEx = "";
                oUserDataSourceRemarks.ValueEx = "";
                oUserDataSourceInUse.ValueEx = "";
            }
            finally
            {
                oForm.Freeze(false);
                // The objects are released in the reverse order they were obtained: each data
                // source first, then its collection, then the DataSource, and the form last.
                Memory.ReleaseComObject(oUserDataSourceInUse);
                Memory.ReleaseComObject(oUserDataSourceRemarks);
                Memory.ReleaseComObject(oUserDataSourceName);
                Memory.ReleaseComObject(oUserDataSourceCode);
                Memory.ReleaseComObject(oUserDataSources);
                Memory.ReleaseComObject(oDataSource);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// The form is kept in a field rather than released (unless the update is cancelled), because
        /// the update-after step needs the same form and UDO to write the validated data back after saving.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success, tempForm is kept open here and is released later by
                // OnFormDataUpdateAfter.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // If the check returns false, the update is stopped. The form is then released and
                // the field set to null, because this handler will not hand it on.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message));
                // The null check covers an exception thrown before tempForm was assigned.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #region Temp.Variables
        /// <summary>
        /// These fields are set in update-before and used, then cleared, in update-after. The class
        /// therefore holds at most one pending update at a time.
        /// </summary>
        private IReason tempUdo;
        private SAPbouiCOM.Form tempForm;
        #endregion

        /// <summary>
        /// Writes the UDO state prepared in update-before back to the same form. The finally block
        /// then releases tempForm and clears it, so each update-before is paired with exactly one
        /// update-after.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called separately in both the success path and the catch path,
                // rather than in the finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // No SetBubbleEvent is called here; the error is only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Before a delete, the UDO built from the form decides through CanDelete whether the
        /// record may go. A refusal stops the delete with a translated message. Otherwise the four
        /// user data sources are emptied and the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);

                IReason oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);

                (oUDO as UIUDOBean).LoadFromForm(oForm, true);
                if (!oUDO.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These nested COM objects are released in the inner finally block, while the
                    // outer finally releases the form.
                    SAPbouiCOM.DataSource oDataSource = oForm.DataSources;
                    SAPbouiCOM.UserDataSources oUserDataSources = oDataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource oUserDataSourceCode = oUserDataSources.Item("RnGrCodDs");
                    SAPbouiCOM.UserDataSource oUserDataSourceName = oUserDataSources.Item("RnGrNamDs");
                    SAPbouiCOM.UserDataSource oUserDataSourceRemarks = oUserDataSources.Item("RnGrRmkDs");
					SAPbouiCOM.UserDataSource oUserDataSourceInUse = oUserDataSources.Item("RnUseDs");
                    try
                    {
                        oUserDataSourceCode.ValueEx = "";
                        oUserDataSourceName.ValueEx = "";
                        oUserDataSourceRemarks.ValueEx = "";
                        oUserDataSourceInUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oUserDataSourceInUse);
                        Memory.ReleaseComObject(oUserDataSourceRemarks);
                        Memory.ReleaseComObject(oUserDataSourceName);
                        Memory.ReleaseComObject(oUserDataSourceCode);
                        Memory.ReleaseComObject(oUserDataSources);
                        Memory.ReleaseComObject(oDataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// After a record loads, the UDO is built from the form and LoadToFormAfterLoad applies its
        /// changes to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);

                IReason oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);

                (oUDO as UIUDOBean).LoadFromForm(oForm, true);
                (oUDO as UIUDOBean).LoadToFormAfterLoad(oForm);

                // Setting the form to OK mode marks the loaded record as unchanged. View mode is
                // left as it is, so a read-only form stays read-only.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only displayed and registered; this handler calls no
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_Reason form type is handled, matching the form named in the
            // EnableEvent attribute.
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_Reason")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
