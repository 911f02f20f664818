/*
 * Runs the form data events for the defect form and validates adds and updates against a defect
 * document built from the form's current data. Before an add or update, the factory creates an
 * empty defect document, loads it from the form and runs a check; a failed check or an exception
 * cancels the event through SetBubbleEvent with a translated message. After an add, and before a
 * delete the document allows, four user data sources for the defect group are blanked. The update
 * handlers share the instance fields tempForm and tempUdo, so the after-update step depends on the
 * before-update step having run first.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    internal partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before an add and cancels it if the form data fails the document's before-add
        /// check.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen during loading and checking, and the finally block
                // unfreezes it and releases it on every path.
                tempForm.Freeze(true);
                // The empty string with ObjectTypes.Defect gives a blank defect document, which
                // the next line fills from the form.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // ErrorDescription carries the document's own reason for the failed check into
                    // the translated error text.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                // Besides cancelling the add, the exception is passed to ExceptionHandler so it is
                // recorded as well as shown to the user.
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Runs after a successful add and blanks the four group sources so the form is ready for
        /// the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource tempDataSource = tempForm.DataSources;
            UserDataSources tempUserDataSources = tempDataSource.UserDataSources;

            // The sources are fetched before the try, so the finally block can release each one;
            // they are released in reverse order, before their parent collections and the form.
            SAPbouiCOM.UserDataSource tempDefectGroupCodeSource = tempUserDataSources.Item("DfGrCodDs");
            SAPbouiCOM.UserDataSource tempDefectGroupNameSource = tempUserDataSources.Item("DfGrNamDs");
            SAPbouiCOM.UserDataSource tempDefectGroupRemarkSource = tempUserDataSources.Item("DfGrRmkDs");
            SAPbouiCOM.UserDataSource tempDefectGroupUseSource = tempUserDataSources.Item("DfUseDs");

            try
            {
                tempForm.Freeze(true);
                tempDefectGroupCodeSource.ValueEx = "";
                tempDefectGroupNameSource.ValueEx = "";
                tempDefectGroupRemarkSource.ValueEx = "";
                tempDefectGroupUseSource.ValueEx = "";

            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempDefectGroupUseSource);
                Memory.ReleaseComObject(tempDefectGroupRemarkSource);
                Memory.ReleaseComObject(tempDefectGroupNameSource);
                Memory.ReleaseComObject(tempDefectGroupCodeSource);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Unlike the add handler, this stores the form and document in instance fields rather than
        /// locals, does not release the form, and does not freeze it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When LoadToFormBeforeUpdate returns false, the update is cancelled with the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
        }

        /// <summary>
        /// Reuses the document and form stored by OnFormDataUpdateBefore to push the document's
        /// data back onto the form after saving.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                // Unfreezes the form on both the success path and the error path, since no finally
                // block is present.
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
        }


        /// <summary>
        /// Runs before a delete and allows it only when the defect document reports that it can be
        /// deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When CanDelete returns false, the delete is cancelled with a fixed translated
                // message that carries no detail.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These sources are fetched only on the deletable path, so the inner finally
                    // releases them while the outer finally still handles the form.
                    DataSource tempDataSource = tempForm.DataSources;
                    UserDataSources tempUserDataSources = tempDataSource.UserDataSources;

                    SAPbouiCOM.UserDataSource tempDefectGroupCodeSource = tempUserDataSources.Item("DfGrCodDs");
                    SAPbouiCOM.UserDataSource tempDefectGroupNameSource = tempUserDataSources.Item("DfGrNamDs");
                    SAPbouiCOM.UserDataSource tempDefectGroupRemarkSource = tempUserDataSources.Item("DfGrRmkDs");
                    SAPbouiCOM.UserDataSource tempDefectGroupUseSource = tempUserDataSources.Item("DfUseDs");
                    try
                    {
                        tempDefectGroupCodeSource.ValueEx = "";
                        tempDefectGroupNameSource.ValueEx = "";
                        tempDefectGroupRemarkSource.ValueEx = "";
                        tempDefectGroupUseSource.ValueEx = "";

                    }
                    finally
                    {
                        Memory.ReleaseComObject(tempDefectGroupUseSource);
                        Memory.ReleaseComObject(tempDefectGroupRemarkSource);
                        Memory.ReleaseComObject(tempDefectGroupNameSource);
                        Memory.ReleaseComObject(tempDefectGroupCodeSource);
                        Memory.ReleaseComObject(tempUserDataSources);
                        Memory.ReleaseComObject(tempDataSource);
                    }
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // Runs on every path, including a refused delete and an exception.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a record is loaded and lets the document update the form from the loaded
        /// data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // A form in view mode stays read-only; any other mode becomes OK mode, so a
                // freshly loaded record does not show as changed.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Ex)
            {
                // A load error cannot be cancelled, so it is shown on the status bar and recorded
                // instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Only events whose FormTypeEx equals this exact string reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
