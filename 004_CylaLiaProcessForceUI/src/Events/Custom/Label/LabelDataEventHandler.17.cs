/*
 * Handles SAP Business One data events for the label form. Before add, update or delete, it builds
 * a label document from the form's current values and lets it validate or prepare them; on failure
 * it shows a status-bar error and cancels the action with SetBubbleEvent(false). After a load, it
 * writes the document back to the form and resets the mode. Update is split across two calls that
 * share tempForm and tempUdo: the before handler fills them, and the after handler reuses that
 * same document. HandleEvent limits all of this to forms of type DORBEFEN_Label.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form redrawing while values are read and written back;
                    // the finally block always unfreezes it, even when loading throws.
                    form.Freeze(true);
                    // A new label document is built on each add and filled from the form.
                    // LoadToFormBeforeAdd returns false to reject the add and leaves the reason in
                    // ErrorDescription.
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Clearing the bubble flag stops the add from going on to the database.
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Any exception also cancels the add, so a record that failed to prepare is
                    // not saved.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    base.SetBubbleEvent(false);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // After a successful add, the FileNameDs user data source is emptied so its
                    // value does not stay on the form for the next record.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx =
                        String.Empty;
                }
                catch (Exception exc)
                {
                    // The add has already happened here, so errors are only reported and nothing
                    // is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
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
                    // These are kept in fields rather than locals because OnFormDataUpdateAfter
                    // reads them once the update is saved.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etLabel) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result rejects the update, and the reason is shown from
                    // ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    base.SetBubbleEvent(false);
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
                // Writes the document prepared in the most recent update-before call back onto the
                // form that was stored with it.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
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
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides whether this label may be removed; when it returns false,
                    // the delete is cancelled with the document's reason.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }

                    // This runs whether or not the delete was allowed, because the check above
                    // does not return.
                    form.DataSources.UserDataSources.Item("FileNameDs").ValueEx =
                        String.Empty;
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    base.SetBubbleEvent(false);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // The document is filled from the freshly loaded form and then written back,
                    // so its own form logic runs on every load.
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // Writing values back can mark the form as changed, so it is reset to OK mode.
                    // View mode is left alone so a read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive match on the form type. Any other form type is ignored by
                // this handler.
                var ret = businessObjectInfo.FormTypeEx == "DORBEFEN_Label";

                return ret;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
