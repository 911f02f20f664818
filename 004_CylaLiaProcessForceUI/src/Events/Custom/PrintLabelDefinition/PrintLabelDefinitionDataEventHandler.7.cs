/*
 * Handles SAP Business One form data events for the print label definition form. Before an add,
 * update or delete, it copies the form's values into a new print label definition UDO from
 * UdoFactoryClass and lets that object validate. If validation fails or throws, it shows a status
 * bar error and cancels the action. After a record loads, the same UDO reads the form, writes its
 * values back, and leaves the form in OK mode. Update spans two calls that share the tempForm and
 * tempUdo fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for
 * the same form.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {

        public PrintLabelDefinitionDataEventHandler()
        {

        }

        /// <summary>
        /// A fresh UDO is built on every call. It holds only what LoadFromForm reads from the
        /// current form, and LoadToFormBeforeAdd returning false is what blocks the add.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form repainting while the UDO reads and may write its
                    // fields. The finally block below unfreezes it on success, on failure and on
                    // exceptions.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;

                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Clearing the bubble flag in a Before event cancels the add, so nothing
                        // is saved after a failed validation.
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Unlike add and delete, this keeps the form and UDO in fields rather than locals.
        /// OnFormDataUpdateAfter reuses them after the save, and this method does not freeze the
        /// form.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result cancels the update and reports the UDO's own error
                    // description.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This uses the form and UDO kept by OnFormDataUpdateBefore. If that method did not run or
        /// failed before setting them, the calls below operate on whatever the fields last held.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the "Load" user data source fails if the form already has one, for
                    // example on a second update. That failure is swallowed, so the value
                    // assignment further down still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {

                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and the error path, because this
                    // method has no finally block.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // The "Load" flag is set only after LoadToForm has finished. Errors here are
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {

                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Deletion is allowed only when the UDO, loaded from the form's current values, reports
        /// CanDelete as true. Otherwise its error description is shown and the delete is cancelled.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;

                    (udo as UIUDOBean).LoadFromForm(form);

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
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Round-tripping the freshly loaded record through the UDO lets it write its values back
        /// into the form.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // The write-back can leave the form looking edited, so setting OK mode shows
                    // the just-loaded record as unchanged.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the form's FormTypeEx is exactly "DORBEFEN_PrintLblDef". Data
        /// events from any other form are not taken by this handler.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            }
            catch (Exception)
            {
                throw;
            }
        }



    }
}
