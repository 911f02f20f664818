/*
 * Handles the data events of forms whose type is "DORBEFEN_Label". For each event it builds a
 * label document from the form's current contents and lets that document check or refill the form
 * around add, update, delete and load. When the document rejects an operation or an exception
 * occurs, each before-handler shows a status-bar error and sets the bubble flag to false to cancel
 * the operation. Update is split across two calls: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the after-handler
 * relies on the before-handler having run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Reads a label document from the form and lets it prepare the form for adding. If that
        /// preparation returns false, the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;

            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes many form fields. The
                // finally block unfreezes, so an exception does not leave the form frozen.
                oForm.Freeze(true);

                ILabel oUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.label) as ILabel;
                (oUdo as UIUDOBean).LoadFromForm(oForm);

                if (!(oUdo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    // The document's ErrorDescription is the message argument, so the user sees
                    // the document's own reason for the failure.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { oUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, clears the "FileNameDs" user data source. A failure here is shown but not
        /// rethrown, and the operation is not cancelled.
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
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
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
                    // These values are stored on the instance instead of in locals because
                    // OnFormDataUpdateAfter reads them. Each new update overwrites them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.label) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // If LoadToFormBeforeUpdate returns false, the update is cancelled and the
                    // document's error description is shown.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes tempUdo, captured by OnFormDataUpdateBefore, back to tempForm. Unlike the other
        /// handlers, it does not freeze the form, and errors are only shown.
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
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            try
            {
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    ILabel oUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.label) as ILabel;
                    (oUdo as UIUDOBean).LoadFromForm(oForm);

                    // When CanDelete fails, the delete is cancelled, but execution continues. The
                    // file-name data source below is cleared whether or not the delete is vetoed.
                    if (!oUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { oUdo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }

                    oForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                    this.SetBubbleEvent(false);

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
        /// After a record loads, reads it into a document and writes it back with LoadToForm.
        /// Unless the form is in view mode, it is then set to OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            try
            {
                oForm = businessObjectInfo.CurrentForm;
                try
                {

                    oForm.Freeze(true);
                    ILabel oUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.label) as ILabel;
                    (oUdo as UIUDOBean).LoadFromForm(oForm);
                    (oUdo as UIUDOBean).LoadToForm(oForm);

                    // View mode is left unchanged, so a form opened as read-only stays read-only.
                    if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });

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
        /// Accepts only events from forms of type "DORBEFEN_Label", matching the EnableEvent
        /// attribute. Any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";

            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}
