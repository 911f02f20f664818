/*
 * Validates and refreshes Label documents on forms of type DORBEFEN_Label through the add, update,
 * delete and load data events. Each handler builds a Label document with UdoFactoryClass, fills it
 * from the form, then either checks it or writes it back to the form. A failed check or any
 * exception shows a status bar error, and in the before handlers SetBubbleEvent(false) stops the
 * operation. The update pair shares state: OnFormDataUpdateBefore stores the form and document in
 * the tempForm and tempUdo members, and OnFormDataUpdateAfter reuses them, so that handler must
 * run first.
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
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it, and the finally block unfreezes it even when a step throws.
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Label) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result from LoadToFormBeforeAdd rejects the add, and the document's
                    // ErrorDescription gives the reason shown to the user.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is reported and also cancels the add. This includes the null
                    // reference that occurs if the factory result is not an ILabel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);

                }
                finally
                {
                    tempForm.Freeze(false);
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
                    // Once the add has gone through, the FileNameDs user data source is reset to
                    // an empty string.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = String.Empty;

                }
                catch (Exception ex)
                {
                    // The add has already happened, so this error is only reported and bubbling is
                    // left unchanged.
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
                    // These are members rather than locals, so OnFormDataUpdateAfter can write
                    // this same document back to this same form.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Label) as ILabel;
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
                // Writes back the document prepared in OnFormDataUpdateBefore. If that handler did
                // not run, tempUdo still holds whatever it last held.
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
                var tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Label) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result from CanDelete cancels the delete, using the document's
                    // ErrorDescription as the message.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }

                    // This line runs whether or not the delete was allowed, so FileNameDs is
                    // cleared even when the delete is cancelled.
                    tempForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = String.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    SetBubbleEvent(false);

                }
                finally
                {
                    tempForm.Freeze(false);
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
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // The loaded record is read into a document and written straight back, so
                    // LoadToForm refreshes the form from that data.
                    var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Label) as ILabel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);


                    // Any mode other than view mode is replaced with OK mode, which means a
                    // view-only form keeps its mode.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx equals DORBEFEN_Label under case-sensitive ordinal
            // string comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }

    }
}
