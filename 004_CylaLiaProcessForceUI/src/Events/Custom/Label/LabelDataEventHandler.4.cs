/*
 * Runs checks and keeps data in step when a SAP Business One form adds, updates, deletes or loads
 * a label document, and acts only on forms whose type is DORBEFEN_Label. Each handler gets a new
 * label document from the factory and fills it from the form. In the before-handlers, a false
 * result from the document or any exception shows a status-bar error and clears the bubble flag,
 * so the operation does not go ahead. The update pair shares the tempForm and tempUdo fields, so
 * the after-update handler reuses the document built before the update. Add and delete both clear
 * the FileNameDs user data source.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.UI.Events.Custom.Label;
using UIAttributes = CylaLia.Core.UI.Attributes;
using SapBouiCom = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [UIAttributes.EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {
            
        }

        /// <summary>
        /// Builds a label document from the form's current values and lets it decide whether the
        /// add may proceed, then writes its result back to the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads and writes its
                    // fields; the finally block below undoes it.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // A false result means the document refused the add, and its ErrorDescription
                    // holds the reason shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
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
                    // This runs on success, refusal and exception alike, so the form is never left
                    // frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Once the add has gone through, the FileNameDs field is emptied. A failure here only
        /// shows a message, because the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the form and the document in fields rather than locals, because
        /// OnFormDataUpdateAfter needs the same instances after the update completes.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Label) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document built in OnFormDataUpdateBefore back to the form. If tempUdo was
        /// never assigned, the cast gives null and the resulting exception is caught and shown as
        /// an update error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the document whether the record can be deleted, and refuses the delete with its
        /// ErrorDescription when it cannot.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                    // This line runs whether or not CanDelete refused, so FileNameDs is cleared
                    // even when the delete is blocked.
                    form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a document from the form and writes it straight back, so the document can set the
        /// form's fields after a record loads.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // A form in view mode stays read-only. Any other mode is set to OK, so the
                    // values just written do not count as unsaved edits.
                    if (form.Mode != SapBouiCom.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SapBouiCom.BoFormMode.fm_OK_MODE;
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
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Acts as the filter for this handler: it returns true only when the form type exactly
        /// matches DORBEFEN_Label, and other forms' data events are left alone.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
