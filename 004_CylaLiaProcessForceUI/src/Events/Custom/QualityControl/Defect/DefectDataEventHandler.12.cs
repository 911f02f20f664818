/*
 * Handles data events for forms of type DORBEFEN_Defect by building a Defect UDO through
 * UdoFactoryClass, filling it from the current form, and letting it validate or refresh that form.
 * Add, delete and load finish within one call: each freezes the form, works through the UDO, then
 * unfreezes and releases the COM form in a finally block. Update is split across two calls:
 * OnFormDataUpdateBefore stores the form and UDO in the shared tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back and clears them through ReleaseTempForm. Errors in a
 * before event cancel the action via SetBubbleEvent(false) with a translated message; errors in an
 * after event are only shown on the status bar and registered.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new defect before it is saved. The UDO loads the form values, and
        /// LoadToFormBeforeAdd returning false blocks the add, with the UDO's ErrorDescription
        /// placed in the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Freeze(false) undoes the Freeze(true) above whether validation passed, failed or
                // threw, and the form's COM object is released afterwards.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
        }

        /// <summary>
        /// After a successful add, resets the user data sources DfGrCodDs, DfGrNamDs, DfGrRmkDs and
        /// DfUseDs to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource TempDS = tempForm.DataSources;
            SAPbouiCOM.UserDataSources TempUDS = TempDS.UserDataSources;
            SAPbouiCOM.UserDataSource DfGrCodDs = TempUDS.Item("DfGrCodDs");
            SAPbouiCOM.UserDataSource DfGrNamDs = TempUDS.Item("DfGrNamDs");
            SAPbouiCOM.UserDataSource DfGrRmkDs = TempUDS.Item("DfGrRmkDs");
            SAPbouiCOM.UserDataSource DfUseDs = TempUDS.Item("DfUseDs");

            try
            {
                tempForm.Freeze(true);

                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";

            }
            finally
            {
                tempForm.Freeze(false);
                // Every COM wrapper obtained above is released, children before their parents,
                // ending with the form itself.
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(TempUDS);
                Memory.ReleaseComObject(TempDS);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike add, this keeps the form and UDO in the fields tempForm and tempUdo rather than
        /// in locals, so that OnFormDataUpdateAfter can use the same UDO. The form field is
        /// released here only when validation fails or throws; on success it stays set until the
        /// after event.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // LoadToFormBeforeUpdate returning false cancels the update, and the UDO's
                // ErrorDescription goes into the translated message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    ReleaseTempForm();
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ReleaseTempForm();
            }
        }

        /// <summary>
        /// Relies on the form and UDO stored by OnFormDataUpdateBefore for the same update, so that
        /// event must run first; LoadToForm writes the UDO's state back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block clears the shared form field whether or not the write back
                // succeeded, so the next update starts with tempForm null.
                ReleaseTempForm();
            }
        }

        /// <summary>
        /// Releases the COM form held in the field and sets the field to null, so a second call
        /// does nothing; tempUdo is left unchanged.
        /// </summary>
        private void ReleaseTempForm()
        {
            if (tempForm != null)
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Fills the UDO from the form and asks CanDelete whether the defect may be removed. If it
        /// returns false, the delete is cancelled with a translated message. Otherwise the same
        /// four user data sources reset after an add are set to empty strings, and the delete goes
        /// ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource TempDS = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources TempUDS = TempDS.UserDataSources;
                    SAPbouiCOM.UserDataSource DfGrCodDs = TempUDS.Item("DfGrCodDs");
                    SAPbouiCOM.UserDataSource DfGrNamDs = TempUDS.Item("DfGrNamDs");
                    SAPbouiCOM.UserDataSource DfGrRmkDs = TempUDS.Item("DfGrRmkDs");
                    SAPbouiCOM.UserDataSource DfUseDs = TempUDS.Item("DfUseDs");

                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        // Only the data source wrappers are released here; the form itself is
                        // released in the outer finally block.
                        Memory.ReleaseComObject(DfUseDs);
                        Memory.ReleaseComObject(DfGrRmkDs);
                        Memory.ReleaseComObject(DfGrNamDs);
                        Memory.ReleaseComObject(DfGrCodDs);
                        Memory.ReleaseComObject(TempUDS);
                        Memory.ReleaseComObject(TempDS);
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
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
        }

        /// <summary>
        /// After a record is loaded into the form, the UDO reads the form and LoadToFormAfterLoad
        /// writes its state back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            IDefect tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Unless the form is in view mode, it is set to OK mode so the loaded record is
                // shown as unmodified; a form in view mode keeps that mode.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load error cannot cancel anything at this point, so it is shown on the status
                // bar and registered instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
        }

        /// <summary>
        /// Events are handled only for forms of type DORBEFEN_Defect, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
