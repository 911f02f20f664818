/*
 * Handles data events for item phrase forms. Before add and update, it fills a new item phrase
 * document from the form and lets that document's check decide whether the action goes ahead.
 * Before delete, it blocks removal when the document says it cannot be deleted. After load and
 * update, it writes document data back to the form, and after add it clears a group name field.
 * Each handler freezes the form while working and unfreezes it in a finally block, so an exception
 * never leaves the form frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using IForm = CylaLia.Core.UI.Forms.IForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// The same identifier is the form type tested in HandleEvent and the object type passed to the
    /// factory in every handler.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public ItemPhrasesDataEventHandler()
        {

        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Acts on whichever form is active when the event fires, not the form named by the
                // event. It is fetched outside the try, so a failure here is not turned into a
                // cancelled add.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    
                    // A fresh document is created for each event. LoadFromForm fills it, then
                    // LoadToFormBeforeAdd returns false on failure, which cancels the add with the
                    // document's error text.
                    var document =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (document as UIUDOBean).LoadFromForm(form);
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else SetBubbleEvent(true);



                }
                catch (System.Exception e)
                {
                    // Any exception, including one from the cast result being used, cancels the
                    // add and reports the exception message.
                    SetBubbleEvent(false, e.Message);
                }

                finally
                {
                    form.Freeze(false);
                }
            }

        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Runs only after the add succeeded and resets the GroupName user data source on
                // the active form to an empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value =
                    "";
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    form.Freeze(true);
                   
                    var document =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (document as UIUDOBean).LoadFromForm(form);
                    // Follows the add path but uses the update-specific check before letting the
                    // update proceed.
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else SetBubbleEvent(true);
                    
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Unlike the other handlers, this one resolves the form from the event's FormUID.
                // It has no catch, so exceptions propagate after the form is unfrozen.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    
                    var document =
                        (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase as
                            UIUDOBean);
                    // The document is not filled from the form first here; only LoadToForm is
                    // called.
                    document.LoadToForm(form);

                    try
                    {
                        // If reading the Load source throws, for example because the form lacks
                        // it, the catch adds it as a short number of length 5 and then sets the
                        // same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }

            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so a factory failure is not caught by this handler.
            var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
            try
            {
                form.Freeze(true);
                
                (document as UIUDOBean).LoadFromForm(form);
                // When deletion is allowed, this handler makes no SetBubbleEvent call at all.
                if (!document.CanDelete())
                {
                    // Shows a status bar message by key, in addition to the error text passed with
                    // the cancelled event.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, document.ErrorDescription);

                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                
                // Reads the form into the document and then writes the document back to the same
                // form.
                var document =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);

            }
            catch (System.Exception e)
            {
                // A failure during the round trip is reported as the exception message through
                // SetBubbleEvent.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIPhra" are handled; every other form's data events are
            // ignored here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
