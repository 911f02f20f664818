/*
 * Validates print label definition records around add, update and delete on the form, and
 * refreshes the form after loads and updates. Each handler asks UdoFactoryClass for a label
 * definition document, fills it from the form with LoadFromForm, then runs a check or writes
 * values back to the form. A failed check or an exception shows a status bar error and cancels the
 * event with SetBubbleEvent(false). Update is split across two calls: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form while the document reads it and LoadToFormBeforeAdd runs; a false
        /// result or any exception cancels the add, and the finally block unfreezes the form in
        /// every case.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_PrintingLabelDesign) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception e)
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
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields, not locals, because OnFormDataUpdateAfter works on this same
                // form and document, so it relies on this method having run first for the same
                // update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_PrintingLabelDesign) as IPrintLabelDefinition;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update, and ErrorDescription on the document gives
                // the message shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }

        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exceptions from adding the "Load" user data source are swallowed, so a failure
                // here does not block the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing happens in both branches because this block has no finally clause.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
            try
            {
                // Sets the "Load" flag to "1" only after the reload attempt; any error here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_PrintingLabelDesign) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether the delete may go ahead; when it is refused, the
                // delete is cancelled and the document's ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception e)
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
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RT_PrintingLabelDesign) as IPrintLabelDefinition;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Set after LoadToForm has written values into the form, so the form shows as
                // unchanged instead of as modified.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals this type string are handled by this
            // class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
