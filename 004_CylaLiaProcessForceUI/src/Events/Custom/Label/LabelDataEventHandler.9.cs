/*
 * Handles SAP Business One data events for DORBEFEN_Label forms by passing each form's contents
 * through a label document that UdoFactoryClass creates. Before an add, update or delete, the
 * form's values are loaded into a new ILabel. The label's check decides whether the action goes
 * ahead; a failed check or any exception shows a localized status bar error and calls
 * SetBubbleEvent(false) to cancel it. After a load, the label writes its values back and the form
 * returns to OK mode. The update handlers share tempForm and tempUdo, so OnFormDataUpdateAfter
 * relies on OnFormDataUpdateBefore having run for the same update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.API.Globals;
using SAPbouiCOM;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false and shows the label's
        /// ErrorDescription. The form stays frozen while the label reads and writes it, so it is
        /// redrawn once at the end.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                // The result is cast with as, so a document that is not an ILabel becomes null;
                // the next call then throws, and the catch below handles it.
                var label = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoLabel) as ILabel;
                label.LoadFromForm(form);
                if (!label.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_AddError, label.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch( Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_AddError, ex.Message);
                SetBubbleEvent(false);
                return;

            }
            finally
            {
                // This finally block also runs on both early returns, so the form is unfrozen on
                // every path.
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Runs after the record is stored, so a failure to clear FileNameDs is only reported, and
        /// the add stands.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);

            try
            {
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch( Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_AddError, ex.Message);
                }
            }
            catch
            {
                throw;
            }
        }
       
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
                try
                {
                    // These are kept in fields rather than locals because OnFormDataUpdateAfter
                    // reuses this form and this label object.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoLabel) as ILabel;
                    tempUdo.LoadFromForm(tempForm);

                    // Unlike the add path, this does not freeze the form. Nothing follows the
                    // cancel, so no return is needed.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_UpdateError, tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_UpdateError, ex.Message);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                try
                {
                    // Writes the label object filled before the update back into the same form,
                    // rather than building a new label from the form's current values.
                    tempUdo.LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_UpdateError, ex.Message);
                }

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Cancels the deletion when CanDelete returns false for the label built from the form.
        /// FileNameDs is cleared only when the delete is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                var label = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoLabel) as ILabel;
                label.LoadFromForm(form);
                if (!label.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_DeleteError, label.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_DeleteError, ex.Message);
                SetBubbleEvent(false);
                return;

            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                var label = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoLabel) as ILabel;
                label.LoadFromForm(form);

                // Reading the form into the label and writing it straight back lets the label
                // rewrite the form from the values just loaded.
                label.LoadToForm(form);

                // Writing to the form can switch it into update mode; resetting it to OK mode
                // keeps a freshly loaded record from looking edited, and a form in view mode is
                // left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load is never cancelled here; the error is only shown.
                StatusBarTools.DisplayErrorMessage(Localization.Localization.DORBEFEN_ProcessForceForm_LoadError, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for the DORBEFEN_Label form type, matching the EnableEvent attribute
        /// on the class; any other form type gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
