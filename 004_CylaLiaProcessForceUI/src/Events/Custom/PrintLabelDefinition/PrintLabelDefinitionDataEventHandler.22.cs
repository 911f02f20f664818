/*
 * Validates and refreshes a print label definition on SAP Business One forms whose FormTypeEx
 * equals "DORBEFEN_PrintLblDef", the only forms HandleEvent accepts. Each handler creates a fresh
 * document through UdoFactoryClass and fills it from the form with LoadFromForm. It then runs a
 * check or writes the document back into the form. A failed check or an exception in a
 * before-event shows a status bar message and cancels the action with SetBubbleEvent(false).
 * Updates span two events: OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reads them back, so it depends on the before-event having run
 * first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [Log(AttributePriority = 0 + PostSharpScopeConstants.Base.PostSharpScopeOrdering + PostSharpScopeConstants.Base.PostSharpCustomSource + PostSharpScopeConstants.Base.PostSharpProductSource)]
    
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while it is read and written; the finally
                // block unfreezes it even after the early return or an exception.
                form.Freeze(true);

                var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                // A false result rejects the add, and the document's ErrorDescription carries the
                // reason shown to the user.
                if (!(printLabelDefinition as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printLabelDefinition.ErrorDescription);
                    // Cancels the add so nothing is saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after an add; only updates reload the form afterwards.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so the after-update handler can write
                // this same document back once the update has run; unlike the other handlers, this
                // one does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws if a "Load" data source already exists on the form, so the
                    // exception is swallowed and later updates reuse the existing source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success and failure paths of LoadToForm.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // "Load" is set to "1" only after LoadToForm has run, whether or not it
                    // succeeded; any failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                { }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                // The document, filled from the form, decides whether the delete may go ahead; if
                // not, the delete is cancelled.
                if (!printLabelDefinition.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printLabelDefinition.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);

                (printLabelDefinition as UIUDOBean).LoadToForm(form);
                // Set after LoadToForm so the form ends in OK mode whatever writing the values did
                // to its mode.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This is an after-event, so errors are only reported and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match; events from any other form type are not handled
            // here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
