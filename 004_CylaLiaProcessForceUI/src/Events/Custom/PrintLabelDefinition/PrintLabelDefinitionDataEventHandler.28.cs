/*
 * Validates and refreshes print label definition records as they are added, updated, deleted and
 * loaded on the DORBEFEN_PrintLblDef form. Each handler builds a new print label definition
 * document through the factory and fills it from the form with LoadFromForm. It then either asks
 * the document to check the pending action or writes the document's values back to the form. A
 * failed check or an exception shows a status bar error, and the before handlers also cancel the
 * action through SetBubbleEvent(false). An update spans two calls: the before handler stores the
 * form and document in tempForm and tempUdo, and the after handler reuses them, so the before
 * handler must run first for the same update.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbobsCOM;
using SAPbouiCOM;
using Document = CylaLia.ProcessForce.API.Documents.Document;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so the finally block can always unfreeze it, even
            // after an exception. Freezing stops redraw while the document reads and writes form
            // items.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PRINTLABELDEFINITION) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                // ErrorDescription then holds the reason shown to the user, and the add is
                // cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure while reading the form never
                // lets the add go ahead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields because OnFormDataUpdateAfter works on this same form
                // and document. Unlike the add and delete handlers, this handler does not freeze
                // the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.PRINTLABELDEFINITION) as
                        IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempForm.DataSources.UserDataSources as SAPbouiCOM.IUserDataSources).Add("Load",
                    SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,
                    1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            try
            {
                // Sets the Load source to 1 once the reload has been attempted. A failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PRINTLABELDEFINITION) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed. If it returns false, its
                // ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PRINTLABELDEFINITION) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // OK mode is set only after LoadToForm has written values into the form, so the
                // loaded record is shown with no pending changes.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Routing filter: only data events from forms of type DORBEFEN_PrintLblDef reach this
        /// handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string comparison is ordinal, so the form type must match exactly, including
            // case.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
