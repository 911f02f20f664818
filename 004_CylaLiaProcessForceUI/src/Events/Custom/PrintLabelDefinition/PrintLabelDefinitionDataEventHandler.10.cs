/*
 * Handles data events for forms whose extended type is DORBEFEN_PrintLblDef, routing add, update,
 * delete and load through a print label definition object built by UdoFactoryClass. Each handler
 * reads the form into that object with LoadFromForm, then either asks it to check or prepare the
 * form, or writes it back with LoadToForm. A failed check or an exception shows a status bar error
 * and calls SetBubbleEvent(false), which cancels the operation. An update spans two events: the
 * before handler stores the form and object in tempForm and tempUdo, and the after handler reuses
 * them, so it depends on that order.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionDataEventHandler: ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, builds a fresh object from the form and lets LoadToFormBeforeAdd adjust
        /// the form; a false result blocks the add and shows the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the object reads and writes the form, and the
                // finally block unfreezes it even when a step throws.
                form.Freeze(true);

                IPrintLabelDefinition udo =
                    UdoFactoryClass.CreateDocument(
                        String.Empty, ObjectTypes.ProcessForce_Document_PrintLabelDefinition) as
                        IPrintLabelDefinition;

                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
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
        /// Nothing is reloaded after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields so OnFormDataUpdateAfter can reload the
                // same form from the same object once the update is saved.
                tempForm = businessObjectInfo.CurrentForm;                

                tempUdo =
                    UdoFactoryClass.CreateDocument(
                        String.Empty, ObjectTypes.ProcessForce_Document_PrintLabelDefinition) as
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-digit short number user data source named Load, and the empty catch
                // ignores any failure, for example when a source with that name is already on the
                // form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both branches because this handler has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }

            try
            {
                // Marks the form by setting Load to 1 after the reload, and failures here are also
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IPrintLabelDefinition udo =
                    UdoFactoryClass.CreateDocument(
                        String.Empty, ObjectTypes.ProcessForce_Document_PrintLabelDefinition) as
                        IPrintLabelDefinition;

                (udo as UIUDOBean).LoadFromForm(form);
                // A delete goes ahead only when CanDelete on the object read from the form returns
                // true.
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
        
        /// <summary>
        /// Metoda wywoływana po załadowaniu formularza.
        /// </summary>
        /// <param name="businessObjectInfo">Informacje na temat widoku.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Rebuilds the object from the freshly loaded form and writes it back, so whatever
            // LoadToForm fills in is shown with the record.
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IPrintLabelDefinition udo =
                    UdoFactoryClass.CreateDocument(
                        String.Empty, ObjectTypes.ProcessForce_Document_PrintLabelDefinition) as
                        IPrintLabelDefinition;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // OK mode is set after LoadToForm so the just-loaded record is shown as
                // unmodified.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load error only shows a message and does not cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms with extended type DORBEFEN_PrintLblDef are handled, and every other form
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
