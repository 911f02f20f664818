/*
 * Handles the add, update, delete and load data events of the SAP Business One form whose type is
 * DORBEFEN_Reason, and HandleEvent filters out every other form. Before add, update and delete, a
 * Reason document is built through the factory and filled from the form. If its check fails, or an
 * exception is raised, the action is cancelled with a translated message. An update spans two
 * calls that share tempForm and tempUdo: the before handler creates and checks the document, and
 * the after handler writes it back and releases the form.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    [Log]
    internal partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new Reason before it is saved. The bean reads the form, and LoadToFormBeforeAdd
        /// then decides whether the add goes on. If it returns false, the add is cancelled and the
        /// message carries the bean's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repaints while the bean reads and writes items. The finally block
                // unfreezes and releases the form even when an exception is thrown.
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // The exception both cancels the add through the bubble event and is registered,
                // so a document that was only partly checked is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Once the add succeeds, the four group-related user data sources are blanked so the form
        /// starts empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // Each COM wrapper in the DataSources, UserDataSources and Item chain is held in its
            // own variable so it can be released explicitly. The finally block releases them in
            // reverse order of acquisition.
            var datasources = form.DataSources;
            var userdatasources = datasources.UserDataSources;
            var rnGrCodDs = userdatasources.Item("RnGrCodDs");
            var rnGrNamDs = userdatasources.Item("RnGrNamDs");
            var rnGrRmkDs = userdatasources.Item("RnGrRmkDs");
            var rnUseDs = userdatasources.Item("RnUseDs");

            try
            {
                form.Freeze(true);
                rnGrCodDs.ValueEx = "";
                rnGrNamDs.ValueEx = "";
                rnGrRmkDs.ValueEx = "";
                rnUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(rnUseDs);
                Memory.ReleaseComObject(rnGrRmkDs);
                Memory.ReleaseComObject(rnGrNamDs);
                Memory.ReleaseComObject(rnGrCodDs);
                Memory.ReleaseComObject(userdatasources);
                Memory.ReleaseComObject(datasources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and bean are kept in fields, not locals, so OnFormDataUpdateAfter can
                // write the bean back to this form. For that reason the form is not released here,
                // unless the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                // The document is created through the factory with an empty string and the Reason
                // object type, the same way as in the add, delete and load handlers.
                tempUdo = (IReason) UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the check fails, the form is released and the field set to null. This gives
                // the after handler's finally block nothing left to release.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                // The null check covers an exception thrown before tempForm was assigned in this
                // call.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Second half of an update: writes the bean prepared in OnFormDataUpdateBefore back into
        /// the same form, then releases it. It depends on the before handler having run first for
        /// this form.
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
                // No bubble event is set here, so an error in this handler is only shown on the
                // status bar and registered.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Setting the field to null ends the two-call exchange, so the next update starts
                // with a fresh form reference.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Only a Reason for which CanDelete returns true may be deleted. Otherwise the delete is
        /// cancelled with a translated message. If deletion is allowed, the group data sources are
        /// cleared before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    var datasources = form.DataSources;
                    var userdatasources = datasources.UserDataSources;
                    var rnGrCodDs = userdatasources.Item("RnGrCodDs");
                    var rnGrNamDs = userdatasources.Item("RnGrNamDs");
                    var rnGrRmkDs = userdatasources.Item("RnGrRmkDs");
                    var rnUseDs = userdatasources.Item("RnUseDs");

                    // This inner finally releases the data source wrappers even if clearing fails.
                    // The outer catch then cancels the delete.
                    try
                    {
                        rnGrCodDs.ValueEx = "";
                        rnGrNamDs.ValueEx = "";
                        rnGrRmkDs.ValueEx = "";
                        rnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rnUseDs);
                        Memory.ReleaseComObject(rnGrRmkDs);
                        Memory.ReleaseComObject(rnGrNamDs);
                        Memory.ReleaseComObject(rnGrCodDs);
                        Memory.ReleaseComObject(userdatasources);
                        Memory.ReleaseComObject(datasources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the bean reads the form and LoadToFormAfterLoad fills in the
        /// remaining items.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Writing to items can move the form out of OK mode, so forcing OK mode keeps a
                // freshly loaded record from looking modified. View mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are only displayed and registered; the load itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The string comparison with == is ordinal and case-sensitive, so only the exact form type
        /// returns true.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Reason form type are handled here. All other forms are
            // ignored.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
            return result;
        }
    }
}
