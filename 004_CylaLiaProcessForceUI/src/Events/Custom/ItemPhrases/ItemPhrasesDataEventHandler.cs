/*
 * Handles the add, update, delete and load data events of the item phrase form by routing form
 * data through a fresh item phrase document object from UdoFactoryClass. Each handler copies the
 * form into the object, the object into the form, or both. The before-add, before-update and
 * before-delete handlers use SetBubbleEvent to let the operation go ahead or to cancel it with an
 * error text. Handlers freeze the form while they work and unfreeze it in a finally block.
 * HandleEvent limits these handlers to one form type, and each outer catch rethrows unchanged.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;

using System;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// The attribute value is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() { }
        /// <summary>
        /// The object reads the form's current data, then LoadToFormBeforeAdd decides whether the
        /// add proceeds. False cancels with the object's ErrorDescription, and any exception
        /// cancels with its message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase itemPhrase;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the object reads and writes the form, and the
                    // finally block unfreezes it even if an exception is thrown.
                    form.Freeze(true);
                    itemPhrase = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.doItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }              
                finally 
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the "GroupName" user data source is cleared; if that source is
                // missing, Item throws and the exception propagates.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Mirrors the before-add flow, but the decision comes from LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form;
            IItemPhrase itemPhrase;
            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    itemPhrase = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.doItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }

        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this looks up the form by businessObjectInfo.FormUID
                // instead of taking the active form. There is no inner catch, so a failure is not
                // turned into a cancelled bubble: the form is unfrozen and the exception reaches
                // the caller.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.doItemPhrase) as IItemPhrase;

                    (itemPhrase as UIUDOBean).LoadToForm(form);


                    // If setting "Load" throws, the source is added as a short number of size 5
                    // and then set; an exception from that retry escapes.
                    try
                    {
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
            catch (Exception) { throw; }



        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase itemPhrase;
            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so a factory failure skips the freeze and the
                // bubble handling and is rethrown.
                itemPhrase = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.doItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    // Only a false CanDelete cancels the delete; on success SetBubbleEvent is not
                    // called, so the bubble state is left as it was.
                    if (!itemPhrase.CanDelete())
                    {
                        // The message key is shown in the status bar before the bubble is
                        // cancelled with the object's own error text.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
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
            catch (Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A round trip from form to object and back to the form; an exception cancels
                    // the bubble with its message.
                    IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.doItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    (itemPhrase as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an exact ordinal match, so a form type that differs only in case is
            // not handled, and a null FormTypeEx throws.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }

    }
}
