/*
 * Handles data events of the Label form, with HandleEvent limiting them to form type
 * DORBEFEN_Label. Before an add, update or delete, each handler creates a Label document through
 * UdoFactoryClass and copies the form's values into it with LoadFromForm. It then checks the
 * document and cancels the event with SetBubbleEvent(false) and a status bar message when the
 * check fails or throws. Update-before stores the form and document in tempForm and tempUdo, and
 * update-after writes that same document back to the form, so the two must run in that order.
 * After a record loads, the form is refreshed through a new document and set to OK mode unless it
 * is in view mode.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using System;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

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
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its items, and the finally block unfreezes it even after a caught exception,
                    // so the form is not left frozen.
                    form.Freeze(true);

                    // The document is filled from the form before it is checked, so the check sees
                    // the values the user entered rather than stored ones.
                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // A false result shows the document's ErrorDescription, and
                    // SetBubbleEvent(false) stops the add from going ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while preparing the document also cancels the add.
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
                // This catch only sees exceptions from reading CurrentForm, from Freeze(false) or
                // from inside the inner catch, and rethrows them unchanged.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    try
                    {
                        // After the add, the FileNameDs user data source is emptied, and a failure
                        // here is only reported because the add has already taken place.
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
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and document are kept in fields because OnFormDataUpdateAfter
                    // reuses them, and this method does not freeze the form.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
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
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // A false result from CanDelete cancels the delete and shows the document's
                    // ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    // This line runs whatever CanDelete returned, so FileNameDs is also cleared
                    // when the delete was just cancelled.
                    form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The loaded values are read from the form and then written back through the
                    // document's LoadToForm.
                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Setting OK mode marks the freshly loaded record as unchanged after
                    // LoadToForm has written to the form, while a form in view mode keeps that
                    // mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only reported and the event is not cancelled.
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
        /// Only events from forms of type DORBEFEN_Label are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The string comparison is exact and case-sensitive.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_Label");
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
