/*
 * Checks and refreshes label documents as SAP Business One form data events fire on forms of type
 * DORBEFEN_Label. Each before-event creates a new label document from the factory, copies the
 * form's values into it and asks it to approve the add, update or delete. A refusal or an
 * exception shows a status bar error and stops the event with SetBubbleEvent(false). The update
 * pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter writes that same document back to the form, so it depends on the
 * before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using System;
using PostSharp.Patterns.Diagnostics;



namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    [Log]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redrawing while the document reads and writes many form
                    // items. The finally block unfreezes the form, so an exception does not leave
                    // it frozen.
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // LoadToFormBeforeAdd returns false when the document rejects the data. Its
                    // ErrorDescription is then shown, and bubbling is stopped so the add does not
                    // go ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is handled like a refusal, so it also stops the add.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Clears the FileNameDs user data source after the add, so the added record's
                    // value is not carried over on the form. A failure here is only reported,
                    // because the add has already completed.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and document are kept in shared fields for OnFormDataUpdateAfter. A
                    // later update overwrites them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoLabel) as ILabel;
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reloads the document prepared in OnFormDataUpdateBefore into the form. If that
                // handler has not run, tempUdo is null, and the resulting exception is caught and
                // shown here.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // CanDelete decides whether the label may be removed, and a false result
                    // cancels the delete. The FileNameDs value below is cleared in either case.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    oForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    (udo as UIUDOBean).LoadToForm(oForm);
                    // Writing values back to the form can mark it as changed. Switching to OK mode
                    // presents the freshly loaded record as unmodified, while view mode is left as
                    // it was.
                    if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only displayed, because the record has already been loaded
                    // and there is no event to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_Label are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive match on the form type. For example,
                // "DORBEFEN_Label" is handled, but "dorbefen_label" is not.
                bool handled = businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
                return handled;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
