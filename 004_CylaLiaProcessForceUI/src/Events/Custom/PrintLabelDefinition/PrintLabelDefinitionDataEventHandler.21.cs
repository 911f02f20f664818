/*
 * Validates and reloads the print label definition form around SAP Business One data events: add,
 * update, delete and load. Each handler builds a fresh print label definition object through
 * UdoFactoryClass and fills it from the form with LoadFromForm. Before-events then run a check
 * and, if it fails, show a status bar message and call SetBubbleEvent(false) to cancel the
 * operation. Update works in two stages: OnFormDataUpdateBefore stores the form and object in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before-event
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
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the object's
        /// ErrorDescription. The finally block unfreezes the form even when the factory or loading
        /// throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (instance as UIUDOBean).LoadFromForm(form);
                if (!(instance as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", instance.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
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
                // These fields carry state into OnFormDataUpdateAfter, which reads them without
                // checking them again. Unlike add and delete, this handler does not freeze the
                // form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source whose UID already exists raises an error, for example
                // on a second update of the same form. The empty catch ignores it, so the value is
                // still set further down.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }

            try
            {
                // "Load" is set to "1" only after the reload attempt, whether or not that attempt
                // succeeded.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false, reporting the object's
        /// ErrorDescription; exceptions cancel it too.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (instance as UIUDOBean).LoadFromForm(form);
                if (!instance.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", instance.ErrorDescription);
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the object from the loaded form and writes it back. Setting OK mode afterwards
        /// shows the loaded record as unchanged. Errors are only displayed, because this is an
        /// after-event and nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition instanec = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (instanec as UIUDOBean).LoadFromForm(form);
                (instanec as UIUDOBean).LoadToForm(form);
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
        /// The comparison is an exact, case-sensitive string match on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_PrintLblDef" are routed to this handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef") ? true : false;
        }
    }
}
