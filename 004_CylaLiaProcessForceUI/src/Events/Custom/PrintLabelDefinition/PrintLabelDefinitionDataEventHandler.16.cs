/*
 * Handles SAP Business One data events for the print label definition form. Before an add, update
 * or delete, it builds a print label definition document from the form's contents and lets that
 * document validate. If validation fails or throws, it shows a status bar error and cancels the
 * event. An update spans two calls: the before handler stores the form and document in the shared
 * fields tempForm and tempUdo, and the after handler reuses them to write the document back. The
 * after handler therefore relies on the before handler having run for the same form. After a load,
 * the document is rebuilt from the form, written back, and the form is set to OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.JobOrder;
using CylaLia.ProcessForce.API.Items;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using BoFormMode = SAPbouiCOM.BoFormMode;
using BoYesNoEnum = SAPbouiCOM.BoYesNoEnum;
using IMessageBoxService = CylaLia.ProcessForce.UI.MessageBox.IMessageBoxService;



namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [ExtremeBackend]
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new document, then lets LoadToFormBeforeAdd decide whether the
        /// add may go ahead. A false result shows the document's ErrorDescription, and an exception
        /// shows its message. Either way, SetBubbleEvent(false) stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while the document reads and writes form items, and
                // the finally block unfreezes the form even when an error occurs.
                form.Freeze(true);
                var nUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (nUDO as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(nUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { nUDO.ErrorDescription });
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields, not locals, because OnFormDataUpdateAfter uses this same form
                // and document. That handler calls Freeze(false) on tempForm on both its success
                // and error paths.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate, or any exception, reports the update
                // error and turns bubbling off, which cancels the update.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adds a "Load" user data source to the stored form. Any exception from this add is
            // swallowed so the write-back below still runs.
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch (Exception) { }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });

            }
            // Sets the "Load" value to "1" only after the write-back has been tried, and ignores
            // any exception here as well.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch (Exception) { }
        }

        /// <summary>
        /// Builds the document from the form and asks CanDelete. A false result shows its
        /// ErrorDescription, and an exception shows its message; both turn bubbling off, which
        /// stops the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var nUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (nUDO as API.Core.UIUDOBean).LoadFromForm(form);
                if (!nUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { nUDO.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Round-trips the loaded data from the form into a new document and back onto the form.
        /// Failures are only shown on the status bar and do not affect bubbling.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var nUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                (nUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (nUDO as API.Core.UIUDOBean).LoadToForm(form);

                // Puts the form back in OK mode after LoadToForm has written to it.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler processes events only for forms of type "DORBEFEN_PrintLblDef".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
