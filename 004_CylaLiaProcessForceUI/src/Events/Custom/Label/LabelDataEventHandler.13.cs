/*
 * Handles data events of the label form in SAP Business One by building a label document through
 * UdoFactoryClass, filling it from the form with LoadFromForm, and then asking it to validate the
 * values or write them back. When a before-event fails, it shows a status bar error and clears the
 * bubble flag, so the add, update or delete is cancelled. Update-before stores the form and
 * document in tempForm and tempUdo, and update-after reuses them to reload the form, so the two
 * must run in that order. HandleEvent limits all of this to forms of type DORBEFEN_Label.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    [Log]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a fresh label document from the current form values and lets LoadToFormBeforeAdd
        /// check them and write any prepared values back before SAP adds the record.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing suspends redraw while the document reads and writes many fields; the
                // finally block unfreezes the form even after an exception, otherwise it would
                // stay frozen.
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel);

                (udo as UIUDOBean).LoadFromForm(form);

                // A false result means the document refused the add, and its ErrorDescription is
                // shown to the user.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the user data source FileNameDs after a successful add, so the form does
                // not keep that value for the next record.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // needs the same form and document after SAP saves.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel);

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

        /// <summary>
        /// Writes the document kept by the update-before handler back into the form once the update
        /// has been saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel);
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the loaded values whether the label may be removed; a
                // false result cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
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
        /// After SAP loads a record, its values are read into a document and written back through
        /// LoadToForm, so the document's own form output is applied to the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Resetting to OK mode keeps the writes made by LoadToForm from marking the form
                // as changed; view mode is left alone so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the label form type is processed, and events from other forms are ignored by
            // this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
