/*
 * Checks, prepares and refreshes label records when a "DORBEFEN_Label" form is added, updated,
 * deleted or loaded, through the form's data events. Each handler builds a label object from the
 * factory, fills it from the form with LoadFromForm and then validates it or writes it back to the
 * form. The before-handlers call SetBubbleEvent(false) to cancel the operation when validation
 * fails or an exception is thrown. The after-handlers only report errors. The update pair shares
 * state: OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the before-handler having run first for the
 * same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    /// <summary>
    /// The string given here is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Label")]
    internal class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so that the finally block can always unfreeze
            // it, even when building the object throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new label object is created for each add, so all of its state comes from the
                // form through LoadFromForm.
                var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OLBL) as API.Documents.Label.ILabel;

                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result cancels the add and shows the object's ErrorDescription. A true
                // result lets the add continue.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a partly prepared object does not go on
                // to the save.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The FileNameDs user data source is cleared after the add. A failure here is only
                // shown, because an after-event cannot cancel the add.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            }
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in shared fields so that OnFormDataUpdateAfter can
                // write this same object back once the update finishes.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OLBL) as API.Documents.Label.ILabel;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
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
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The object prepared before the update is written back to the form. Errors are only
            // reported, because the update has already been made.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OLBL) as API.Documents.Label.ILabel;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether deletion goes ahead. A false result cancels it and
                // shows the object's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                
                // FileNameDs is cleared after the check, whether or not the delete was refused.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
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
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The record is read from the form into the object and then written back, so the
                // object fills in the values the form shows.
                var Udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OLBL) as API.Documents.Label.ILabel;
                (Udo as API.Core.UIUDOBean).LoadFromForm(form);
                (Udo as API.Core.UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode. Any other mode becomes OK mode, so the
                // newly loaded record is not treated as having unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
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
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Label form type are handled. All other forms are passed
            // over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
