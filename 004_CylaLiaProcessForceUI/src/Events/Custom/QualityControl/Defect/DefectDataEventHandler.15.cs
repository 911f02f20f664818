/*
 * Handles SAP Business One data events for forms whose type is "DORBEFEN_Defect" and ties the form
 * to an IDefect document created through UdoFactoryClass. Before-events (add, update, delete) read
 * the form into a fresh document, check it, and cancel the action through SetBubbleEvent(false, …)
 * with a translated message when the check fails or an exception occurs. After-events either empty
 * four user data sources or write document values back onto the form. OnFormDataUpdateBefore
 * stores the form and document in the instance members tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the update pair must run in that order. Every COM object
 * taken from the form is released with Memory.ReleaseComObject.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect

{
    [EnableEvent("DORBEFEN_Defect")]
    [Log]
    internal partial class DefectDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new defect document from the form's current values and asks LoadToFormBeforeAdd
        /// to prepare or check it. A false result cancels the add, and the message carries the
        /// document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // The document is created anew on each call, so no state carries over from earlier
                // events.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ftDefect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception from loading or checking also cancels the add, and it is registered
                // with ExceptionHandler as well.
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not the add was cancelled, so the form is always unfrozen and
                // its COM reference released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a successful add, empties the user data sources DfGrCodDs, DfGrNamDs, DfGrRmkDs
        /// and DfUseDs while the form is frozen. There is no catch block, so an exception here
        /// still reaches the caller after the finally block runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;

            var codeDs = userDataSources.Item("DfGrCodDs");
            var nameDs = userDataSources.Item("DfGrNamDs");
            var remarksDs = userDataSources.Item("DfGrRmkDs");
            var useDs = userDataSources.Item("DfUseDs");

            try
            {
                form.Freeze(true);
                codeDs.ValueEx = "";
                nameDs.ValueEx = "";
                remarksDs.ValueEx = "";
                useDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);

                #region memory release
                // References are released in reverse order of acquisition: the individual data
                // sources first, then their collections, then the form.
                Memory.ReleaseComObject(useDs);
                Memory.ReleaseComObject(remarksDs);
                Memory.ReleaseComObject(nameDs);
                Memory.ReleaseComObject(codeDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
                #endregion
            }
        }

        /// <summary>
        /// Unlike the add handler, this assigns tempForm and tempUdo to instance members rather
        /// than locals, so OnFormDataUpdateAfter can work on the same form and document. The form
        /// is neither frozen nor released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ftDefect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having stored tempForm and tempUdo for this update,
        /// then writes the stored document back onto the form with LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // There is no finally block, so the catch path has to unfreeze the form itself.
                tempForm.Freeze(false);
                // An after-event cannot cancel the update, so the error is shown on the status bar
                // instead of through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Cancels the delete with a fixed translated message when CanDelete returns false.
        /// Otherwise it empties the same four user data sources and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ftDefect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The data sources are fetched only on the path where deletion is allowed, so
                    // the inner finally block releases them there.
                    var dataSources = tempForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;

                    var codeDs = userDataSources.Item("DfGrCodDs");
                    var nameDs = userDataSources.Item("DfGrNamDs");
                    var remarksDs = userDataSources.Item("DfGrRmkDs");
                    var useDs = userDataSources.Item("DfUseDs");

                    try
                    {
                        codeDs.ValueEx = "";
                        nameDs.ValueEx = "";
                        remarksDs.ValueEx = "";
                        useDs.ValueEx = "";
                    }
                    finally
                    {
                        #region memory release
                        Memory.ReleaseComObject(useDs);
                        Memory.ReleaseComObject(remarksDs);
                        Memory.ReleaseComObject(nameDs);
                        Memory.ReleaseComObject(codeDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes and releases the form on every path, including a refused or failed
                // delete.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form and lets LoadToFormAfterLoad
        /// write its values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ftDefect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // Puts the form into OK mode after loading, unless it is in view mode, which is
                // left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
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

        /// <summary>
        /// Returns true only when FormTypeEx is exactly "DORBEFEN_Defect", the same name given in
        /// EnableEvent, and false for every other form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
