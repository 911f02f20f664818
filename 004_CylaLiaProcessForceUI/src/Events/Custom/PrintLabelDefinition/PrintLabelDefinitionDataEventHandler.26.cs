/*
 * Checks and refreshes a print label definition form around SAP Business One data events. Each
 * handler builds a new print label definition object through the factory and fills it from the
 * form with LoadFromForm. It then either checks the object (add, update, delete) or writes it back
 * to the form (load, after update). A failed check or an exception shows a status bar error and
 * clears the bubble event, so the add, update or delete does not go ahead. The update pair shares
 * the tempForm and tempUdo fields: OnFormDataUpdateBefore must run first to set them, and
 * OnFormDataUpdateAfter reuses them.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [Log]
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the object reads the form. The finally block
                // unfreezes it on every path, including the early return and any exception.
                form.Freeze(true);
                IPrintLabelDefinition printLabelDefinition = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.o_ProcessForce_ParentlessDocument)) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the definition rejects the add. Its
                // ErrorDescription then becomes the status bar message.
                if (!(printLabelDefinition as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printLabelDefinition.ErrorDescription);
                    base.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These values are kept in fields rather than locals because OnFormDataUpdateAfter
                // needs the same form and object. Unlike the add and delete handlers, this one
                // does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.o_ProcessForce_ParentlessDocument)) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure of this Add is swallowed, so the assignment of "1" below still
                    // runs whether or not the source was created here.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                // LoadToForm writes the object read before the update back into the form. The form
                // is unfrozen on both the success and the error path, and an error here is shown
                // but does not stop the "Load" value from being set.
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
                    // The "Load" user data source is set to "1" only after LoadToForm has been
                    // tried. A failure here is ignored silently.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception unchanged and keeps its original stack
                // trace.
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition printLabelDefinition = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.o_ProcessForce_ParentlessDocument)) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the values just read from the form. When it returns
                // false, the delete is cancelled, with ErrorDescription as the message.
                if (!printLabelDefinition.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printLabelDefinition.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                base.SetBubbleEvent(false);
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
                IPrintLabelDefinition printLabelDefinition = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.o_ProcessForce_ParentlessDocument)) as IPrintLabelDefinition;
                (printLabelDefinition as UIUDOBean).LoadFromForm(form);
                (printLabelDefinition as UIUDOBean).LoadToForm(form);
                // Setting OK mode after LoadToForm leaves the form showing a freshly loaded record
                // rather than pending edits.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load error is only reported. Unlike the before handlers, this handler cancels
                // nothing.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx equals "DORBEFEN_PrintLblDef" exactly,
            // using case-sensitive string equality.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
