/*
 * Handles data events of the label form in an SAP Business One add-on. Before add, update and
 * delete, it builds a label document from the form's values, and the document checks the change.
 * On failure it shows a status-bar error and sets the bubble flag to false to stop the action.
 * Update spans two events: the before handler stores the document and form in shared members, and
 * the after handler writes that document back. So the before event must run first. After a load,
 * the document refills the form and the form's mode is reset.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.UI.Controls.ProcessForceForm;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        /// <summary>
        /// A fresh label document is filled from the form and asked to prepare it for adding. A
        /// false result or any exception shows an add error and blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing holds screen redraws while the document reads and writes the form. The
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                // The empty string is passed as the first argument, so the document is seeded only
                // from the form's values.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OLBL) as ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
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
                // Unfreezing in finally keeps a failed add from leaving the form locked.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, the FileNameDs user data source is emptied so the next entry
        /// starts without a file name.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx =
                    string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Storing the form and document in shared members lets OnFormDataUpdateAfter reuse
                // them. Without a prior before-update event those members would not hold this
                // form's data.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.DORBEFEN_OLBL) as ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Errors here are only reported, not vetoed, because the update has already been saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.DORBEFEN_OLBL) as ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                // The delete is vetoed only when the document reports it cannot be deleted.
                // ErrorDescription gives the reason shown to the user.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

                // This runs whether or not the delete was vetoed.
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OLBL) as ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // Writing document values into the form could leave it looking edited. Forcing OK
                // mode marks the loaded record as unchanged. View mode is left alone so read-only
                // forms stay read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type string equals "DORBEFEN_Label" exactly reach the
            // handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
