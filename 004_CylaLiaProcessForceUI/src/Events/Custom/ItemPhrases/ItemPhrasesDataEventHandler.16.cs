/*
 * Handles data events for the item-phrase form. Before an add or update, it builds an item-phrase
 * document from the active form's contents, and that document's check decides through
 * SetBubbleEvent whether the operation goes ahead. Before a delete, removal is blocked when
 * CanDelete returns false. After a load or update, the form is read into a fresh document and
 * written back. After an update, the user data source "Load" is set to "4", and after an add,
 * "GroupName" is cleared. Every handler that touches a document freezes the form while it works
 * and unfreezes it in a finally block.
 */
using System;
using System.Security.Principal;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Enums;

using CylaLia.ProcessForce.API.Documents.ItemPhrase;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// Registers the handler for the form type DORBEFEN_OIPhra; HandleEvent checks the same type.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base() { }


        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the document's
        /// ErrorDescription. Any exception inside also cancels the add, with the exception message
        /// instead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from ActiveForm, not from businessObjectInfo.FormUID, so this
                // relies on the event's form being the active one.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values move between form and document; the
                    // finally block unfreezes even when loading throws.
                    form.Freeze(true);
                    IItemPhrase oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (oItemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadFromForm must run first, so the check sees the values currently on the
                    // form rather than an empty document.
                    if (!(oItemPhrase as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
                    }
                    else SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                // Failures inside are already turned into a cancelled event, so only errors from
                // fetching the form or from unfreezing it reach this rethrow.
                throw;
            }
        }

        /// <summary>
        /// Empties the active form's GroupName user data source once the record has been added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Same flow as the add check, but validation goes through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (oItemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(oItemPhrase as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
                    }
                    else SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler looks the form up by businessObjectInfo.FormUID and has no inner catch, so
        /// errors are rethrown after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    IItemPhrase oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (oItemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    (oItemPhrase as API.Core.UIUDOBean).LoadToForm(form);
                    // If "Load" does not exist yet, Item throws. The catch then adds it as a
                    // short-number source of size 5 and sets the value, so later updates on the
                    // same form take the first branch.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The event is cancelled only when CanDelete fails or an exception occurs. Otherwise
        /// SetBubbleEvent is not called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure skips Freeze
                // and the finally block and is rethrown by the outer catch.
                var oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (oItemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!oItemPhrase.CanDelete())
                    {
                        // A status-bar message is shown by key, while the bubble-event message
                        // carries the document's ErrorDescription.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Each time a record is loaded, the form is read into a new document and written back, so
        /// values set by LoadToForm are refreshed on every load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemPhrase oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (oItemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                    (oItemPhrase as API.Core.UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_OIPhra are handled; any other form type
                // returns false.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
