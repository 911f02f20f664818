/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_OIPhra" by routing add, update,
 * delete and load through an item-phrase UDO object created by Factory.UdoFactoryClass. Before add
 * and before update, the form's values are read into a fresh object, and its LoadToFormBeforeAdd
 * or LoadToFormBeforeUpdate result decides whether the event goes on. When that result is false,
 * SetBubbleEvent cancels the event with the object's error description. After an update, the form
 * is reloaded from a new object and its "Load" user data source is set. The handlers that work on
 * a form freeze it during their work and unfreeze it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }
        /// <summary>
        /// Uses the active form rather than businessObjectInfo.FormUID. Any exception in the inner
        /// block cancels the add with the exception message instead of reaching the caller.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    API.Documents.ItemPhrase.IItemPhrase iItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oUDO_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                    (iItemPhrase as UIUDOBean).LoadFromForm(frm);
                    // A false result stops the add, and the object's ErrorDescription becomes the
                    // cancel message. A true result lets the add go on.
                    if (!(iItemPhrase as UIUDOBean).LoadToFormBeforeAdd(frm))
                        SetBubbleEvent(false, iItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally
                {
                    // Runs even when LoadFromForm throws, so a failure never leaves the form
                    // frozen.
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {

                // A bare throw rethrows with the original stack trace, so this outer catch changes
                // nothing about the error.
                throw;
            }
        }

        /// <summary>
        /// Works on whichever form is active once the add has finished.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset Group Name Field
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Same flow as the before-add handler, except that LoadToFormBeforeUpdate decides whether
        /// the update proceeds.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            try
            {
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    API.Documents.ItemPhrase.IItemPhrase iItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oUDO_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                    (iItemPhrase as UIUDOBean).LoadFromForm(frm);
                    if (!(iItemPhrase as UIUDOBean).LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false,iItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Unlike the other handlers, finds the form by businessObjectInfo.FormUID. It has no inner
        /// catch, so exceptions propagate after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    frm.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oUDO_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase as API.Core.UIUDOBean).LoadToForm(frm);
                    // The first attempt assumes "Load" already exists. If Item throws because it
                    // is missing, the catch adds it as a short number of length 5 and then sets
                    // "4".
                    try
                    {
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// CreateDocument runs outside the inner try, so a failure there propagates instead of
        /// cancelling the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.ItemPhrase.IItemPhrase iItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oUDO_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                try
                {
                    frm.Freeze(true);
                    (iItemPhrase as UIUDOBean).LoadFromForm(frm);
                    // When CanDelete returns true, SetBubbleEvent is not called here, so the
                    // delete keeps its default bubble state.
                    if (!iItemPhrase.CanDelete())
                    {
                        // Shows a status bar message from this key first, then cancels with the
                        // object's own error description.
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, iItemPhrase.ErrorDescription);
                    }
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded form into a new object and writes it straight back through LoadToForm.
        /// A failure sets the bubble flag to false with the exception message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    API.Documents.ItemPhrase.IItemPhrase iItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oUDO_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                    (iItemPhrase as UIUDOBean).LoadFromForm(frm);
                    (iItemPhrase as UIUDOBean).LoadToForm(frm);
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// String.Equals is an ordinal, case-sensitive match, so only this exact form type is
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
