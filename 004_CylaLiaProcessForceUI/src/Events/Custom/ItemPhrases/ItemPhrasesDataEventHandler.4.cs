/*
 * Handles data events for forms of type DORBEFEN_OIPhra through an item-phrase document built from
 * the form. Before add, update and delete, it fills a new document from the form and cancels the
 * operation through SetBubbleEvent when the document refuses it. After add, update and load, it
 * writes document data back into the form or resets form fields. Each handler freezes the form
 * while it works and unfreezes it in a finally block, so an exception never leaves the form
 * frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using System;
using System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// Keep this form type string the same as the one compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken as the application's active form, not looked up by
                // businessObjectInfo.FormUID.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // A new, empty document is created on every event. LoadFromForm fills it from
                    // the form, then LoadToFormBeforeAdd returns false to refuse the add and
                    // leaves the reason in ErrorDescription.
                    var ip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Phrases) as IItemPhrase;
                    (ip as UIUDOBean).LoadFromForm(form);
                    if (!(ip as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        // Passing false with the document's error cancels the add. The return
                        // skips SetBubbleEvent(true), but the finally block still unfreezes the
                        // form.
                        SetBubbleEvent(false, ip.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Exceptions from loading or validating do not propagate. They cancel the
                    // event and carry the exception message instead.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
            finally
            {
            }
        }
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the GroupName user data source on the active form is emptied.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // Same flow as the add check, but validated with LoadToFormBeforeUpdate.
                    var ip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Phrases) as IItemPhrase;
                    (ip as UIUDOBean).LoadFromForm(form);
                    if (!(ip as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, ip.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, the form here is looked up by the event's FormUID
                // through GetApplication.
                var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // This handler has no catch, so an exception from LoadToForm propagates to the
                    // outer rethrow once the form is unfrozen.
                    form.Freeze(true);
                    ((UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Phrases) as IItemPhrase) as UIUDOBean).LoadToForm(form);
                    // This sets the Load user data source to "4". If Item throws for any reason,
                    // such as the source not existing yet, the catch adds it as a short number of
                    // size 5 and then sets the value.
                    try
                    {
                        (form as SAPbouiCOM.Form).DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        (form as SAPbouiCOM.Form).DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        (form as SAPbouiCOM.Form).DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of the DORBEFEN_OIPhra type are handled here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
     
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try. A failure in CreateDocument
                // therefore reaches the outer rethrow instead of cancelling the event.
                var ip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Phrases) as IItemPhrase;
                try
                {
                    form.Freeze(true);

                    (ip as UIUDOBean).LoadFromForm(form);
                    // When CanDelete refuses, a status bar message is shown and the delete is
                    // cancelled with the document's error. When it allows the delete, no
                    // SetBubbleEvent call is made here.
                    if (!ip.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        base.SetBubbleEvent(false, ip.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // The form's data is read into the document and then written back through
                    // LoadToForm. Any error cancels the event with its message.
                    var ip = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Phrases) as IItemPhrase;
                    (ip as UIUDOBean).LoadFromForm(form);
                    (ip as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
