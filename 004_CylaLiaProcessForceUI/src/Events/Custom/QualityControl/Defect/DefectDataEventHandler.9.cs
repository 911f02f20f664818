/*
 * Drives the SAP Business One form for the DORBEFEN_Defect type through its add, update, delete
 * and load events by handing form data to a defect document object made by UdoFactoryClass.
 * Before-add, before-update and before-delete build that object from the form, let it check or
 * adjust the data, and cancel the event through SetBubbleEvent when it refuses. After an add, and
 * before a permitted delete, four user data sources on the form are cleared. The update pair must
 * run in order: the before-handler stores the form and document in the instance members tempForm
 * and tempUdo, and the after-handler reads them back. Most handlers freeze the form while they
 * work and release the COM objects they touched in a finally block.
 */
using CylaLia.Core.DI.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.API.Items.QualityControl;
using System;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.PostSharpAspect;
using static CylaLia.ProcessForce.API.PostSharpAspect.Logger;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Parameterless constructor; the handler keeps no state of its own apart from the tempForm
        /// and tempUdo members used by the update pair.
        /// </summary>
        public DefectDataEventHandler()
        { }
        [LogAspect(Debug = true, Exceptions = true, Warning = true)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken before the try so the finally block can unfreeze and release this form even
            // when creating the document throws.
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the document reads from it and
                // writes back to it.
                tempForm.Freeze(true);
                // A new, empty defect document is built for each add; nothing is carried over from
                // earlier events.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODFT);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the document rejects the data, and its
                // ErrorDescription fills the translated add-error message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",tempUdo.ErrorDescription));
            }
            catch (Exception exc)
            {
                // Any exception also refuses the add, so a failed check never lets the record
                // through.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Unfreezing in finally keeps the form from being left frozen after an error.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        [LogAspect(Debug = true, Exceptions = true, Warning = true)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Each COM object in the chain from form to user data source is kept in its own
            // variable so every one can be released in the finally block.
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = tempForm.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource dfGrCodDs = userDataSources.Item("DfGrCodDs");
            UserDataSource dfGrNamDs = userDataSources.Item("DfGrNamDs");
            UserDataSource dfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            UserDataSource dfUseDs = userDataSources.Item("DfUseDs");
            try
            {
                tempForm.Freeze(true);
                // After a successful add the four user data sources are emptied so their values do
                // not carry over to the next entry on the form.
                dfGrCodDs.ValueEx = "";
                dfGrNamDs.ValueEx = "";
                dfGrRmkDs.ValueEx = "";
                dfUseDs.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // Released from the innermost object out to the form, the reverse of the order in
                // which they were fetched.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfUseDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrRmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrNamDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrCodDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike the add handler, the form and document are stored in the members tempForm and
        /// tempUdo, because OnFormDataUpdateAfter reloads the form from this same document.
        /// </summary>
        [LogAspect(Debug = true , Exceptions = true, Warning = true)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo  = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODFT);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // LoadToFormBeforeUpdate returning false refuses the update and reports the
                // document's ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception exc)
            {
                // Exceptions refuse the update as well, with the exception message in place of
                // ErrorDescription.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        [LogAspect(Debug=true,Exceptions = true, Warning = true)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on tempUdo and tempForm set by OnFormDataUpdateBefore for the same update,
            // and writes the document's values back onto the form.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                // Unfreezes on the error path too, since no finally block exists here.
                tempForm.Freeze(false);
                // The update has already taken place by now, so the error is only shown on the
                // status bar instead of cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        [LogAspect(Debug = true , Warning = true , Exceptions = true )]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen across the check and the clearing of data sources, and is
                // unfrozen in the outer finally.
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODFT);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // CanDelete decides alone whether the record may go; when it is false nothing on
                // the form is cleared.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                else
                {
                    // Only on a permitted delete are the four user data sources emptied, as after
                    // an add.
                    DataSource dataSource = tempForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource dfGrCodDs = userDataSources.Item("DfGrCodDs");
                    UserDataSource dfGrNamDs = userDataSources.Item("DfGrNamDs");
                    UserDataSource dfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                    UserDataSource dfUseDs = userDataSources.Item("DfUseDs");
                    try
                    {

                        dfGrCodDs.ValueEx = "";
                        dfGrNamDs.ValueEx = "";
                        dfGrRmkDs.ValueEx = "";
                        dfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        // The inner finally releases the data source objects even if setting a
                        // value throws; the outer catch then refuses the delete.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfUseDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrRmkDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrNamDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dfGrCodDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception exc)
            {
                // An exception from loading, checking or clearing refuses the delete with the
                // translated delete-error message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        [LogAspect(Debug = true, Exceptions = true  , Warning = true)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // LoadFromForm followed by LoadToFormAfterLoad lets the document fill in or adjust
                // form values from the record just loaded.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODFT);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // Sets OK mode so the freshly loaded record shows as unmodified, while view mode
                // is kept so a read-only form is not made editable.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // The load has already happened, so failures are only reported and logged, not
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Filters incoming business object events by the FormTypeEx of the form that raised them.
        /// </summary>
        [LogAspect(Debug = true, Exceptions = true, Warning = true)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms of type DORBEFEN_Defect, the same type given in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }

    }
}
