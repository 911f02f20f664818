/*
 * Validates and reloads print label definition records when forms of the type checked in
 * HandleEvent add, update, delete or load data. Each handler builds a fresh IPrintLabelDefinition
 * document through UdoFactoryClass, fills it from the form with LoadFromForm and then asks it to
 * check or rewrite the form. In the before-handlers, a failed check or any exception shows a
 * status bar message and calls SetBubbleEvent(false) to cancel the action. The update pair shares
 * the tempForm and tempUdo fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore
 * having run first for the same update.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the document is built and checked; the finally unfreezes it on
        /// every path, including the error path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var menuItemTableLine = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_POPL) as IPrintLabelDefinition;
                (menuItemTableLine as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription as the reason.
                if ((menuItemTableLine as UIUDOBean).LoadToFormBeforeAdd(form) == false) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", menuItemTableLine.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {}

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Keeps the form and document in fields instead of locals, because
                // OnFormDataUpdateAfter reuses these same objects rather than building new ones.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_POPL) as
                          IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The update is cancelled only when LoadToFormBeforeUpdate returns false or an
                // exception is thrown; otherwise the event goes on.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document saved before the update back to the form and unfreezes it, using
        /// separate try blocks so that one failing step does not skip the ones after it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from adding the "Load" source is ignored, so the steps after it
                    // still run when the add fails.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreezes in both the success and error branches, since this method has no
                    // finally block.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                }
                try
                {
                    // Sets "Load" to "1" only after LoadToForm has run; errors here are also
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var menuItemTableLine = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_POPL) as IPrintLabelDefinition;
                (menuItemTableLine as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed, and ErrorDescription gives
                // the reason shown when it may not.
                if (menuItemTableLine.CanDelete() == false) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", menuItemTableLine.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempLine = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_POPL) as IPrintLabelDefinition;
                (tempLine as UIUDOBean).LoadFromForm(form);
                (tempLine as UIUDOBean).LoadToForm(form);
                // Sets OK mode after LoadToForm has written its values, so the reloaded form is
                // shown as unchanged. A failure only shows a message, because a load cannot be
                // cancelled.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Handles events only when FormTypeEx exactly equals "DORBEFEN_PrintLblDef"; any other
        /// form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
