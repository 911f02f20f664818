 /*
  * Handles the data events of the down-time document form. Before an add or update, it builds a
  * down-time document from the form, lets the document check and adjust the form, and cancels the
  * event if that fails. After an add or update, it runs the document's after-update step and
  * writes the document back to the form. The before handlers store the form and document in
  * tempForm and tempUdo, and the matching after handler reads them, so each after event depends on
  * its before event having run on this instance. Delete and load use a local document, and caught
  * errors go to the status bar and error register.
  */
 using System;
using CylaLia.Core.Exceptions; 
 using CylaLia.Core.UI.Attributes; 
 using CylaLia.Core.UI.Events; 
 using CylaLia.Core.UI.Tools; 
using CylaLia.ProcessForce.API.Core; 
using CylaLia.ProcessForce.API.Core.Factory; 
using CylaLia.ProcessForce.API.Documents.DownTime; 
using SAPbouiCOM; 
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{ 
 [EnableEvent("DORBEFEN_DownTime")] 
 internal partial class DownTimeDataEventHandler : ApplicationDataEvent 
 {
 /// <summary>
 /// Saves the form and a document loaded from it, for OnFormDataAddAfter to use. Setting the bubble
 /// flag to false stops the add.
 /// </summary>
 public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
 { 
 try
 { 
 var currentForm = businessObjectInfo.CurrentForm;

 try 
 {
                    tempForm = currentForm;
                    // The document comes from the factory by object type with an empty key. If the
                    // result is not an IDownTime, the as-casts give null, and the catch below
                    // reports the resulting exception.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(currentForm, true); 
                    // LoadFromForm with true fills the document from the form. A false result from
                    // LoadToFormBeforeAdd means the document rejected the new record, and
                    // ErrorDescription holds the reason.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm)) 
                    {
                       StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",tempUdo.ErrorDescription);
                       // Cancelling the bubble event stops the client from writing the record, and
                       // the message is passed along with it.
                       SetBubbleEvent(false,tempUdo.ErrorDescription);
                    }
 } 
 catch (Exception e) 
 {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false,e.Message);
 } 
 finally 
 {
                    // Unfreezes the form whether the checks passed, failed or threw.
                    currentForm.Freeze(false); 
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
                    // After the add, every user data source is reset to an empty string. For
                    // example, three sources get indices 0, 1 and 2.
                    int _Count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                    UserDataSources _UDS = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                    for (int i = 0; i < _Count; i++) 
                    {
                        _UDS.Item(i).Value = "";
                    }
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_UDS);
                    // Uses the document saved by OnFormDataAddBefore and passes ActionSuccess, so
                    // the after-update step knows whether the add went through. The document is
                    // then written back to the stored form.
                    try
                    {
                        (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        tempForm.Freeze(false);
                    }
                    catch (Exception e) 
                    {
                        // There is no finally here, so the form is unfrozen on the error path too.
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    
                } 
                catch (Exception) 
                {
                    throw;
                }
            }


            /// <summary>
            /// Mirrors the add check for updates, but finds the form by its FormUID in the
            /// application's forms collection.
            /// </summary>
            public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) 
            {
            try 
            {
            try
            {
                    tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                    // document's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) 
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false,tempUdo.ErrorDescription);
                    }
            }
            catch (Exception e) 
            {
                 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",e.Message);
                 CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                 SetBubbleEvent(false,e.Message);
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
                        // Creates a one-character short-number source named Load. Any failure here
                        // is ignored so the update handling goes on, for example when a source of
                        // that name already exists.
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception)
                    {
                    }

                    // Runs the after-update step on the document from OnFormDataUpdateBefore, then
                    // reloads the stored form from it.
                    try
                    {
                        (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        tempForm.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }

                    try
                    {
                        // Sets Load to "1" once the reload is done. A missing source or a failed
                        // write is ignored.
                        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception) 
                {
                    throw; 
                }

            }

            /// <summary>
            /// Asks a fresh document built from the form whether the record may be deleted, and
            /// cancels the delete if not.
            /// </summary>
            public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) 
            {
                try 
                {
                             var currentForm = businessObjectInfo.CurrentForm;
                             try
                             {
                                 // Freezes the form while the document reads from it. The finally
                                 // block unfreezes it on every path.
                                 currentForm.Freeze(true); 
                                 var _InUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                                                (_InUDO as UIUDOBean).LoadFromForm(currentForm);
                                                if (!_InUDO.CanDelete()) 
                                                {
                                                   StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",_InUDO.ErrorDescription);
                                                   // Cancels the delete without a message. The reason
                                                   // is shown only on the status bar.
                                                   SetBubbleEvent(false);
                                                }
                             } 
                             catch (Exception e) 
                             {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",e.Message);
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                                SetBubbleEvent(false);
                             } 
                             finally 
                             {
                                currentForm.Freeze(false); 
                             }
                        } 
                        catch (Exception) 
                        {
                            throw; 
                        }
                    }

            /// <summary>
            /// After a record loads, a fresh document reads the form and then writes its after-load
            /// values back into it.
            /// </summary>
            public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) 
            {
                try 
                {
                     var currentForm = businessObjectInfo.CurrentForm;
                     try 
                     {
                        currentForm.Freeze(true);
                        var _uUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                            (_uUDO as UIUDOBean).LoadFromForm(currentForm);
                            (_uUDO as UIUDOBean).LoadToFormAfterLoad(currentForm);
                            // Writing to the form can move it into update mode, so it is put back
                            // in OK mode to show the loaded record as unchanged. Forms in view
                            // mode keep that mode.
                            if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                            {
                                currentForm.Mode = BoFormMode.fm_OK_MODE;
                            }
                     } 
                     catch (Exception e) 
                     {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                            // The load has already happened, so an error here is only reported and
                            // nothing is cancelled.
                            ExceptionHandler.RegisterError(e.Message, true, e);
                     } 
                     finally 
                     {
                         currentForm.Freeze(false); 
                     }
                }
                catch (Exception) 
                {
                    throw; 
                }
            }
        } 
    }
