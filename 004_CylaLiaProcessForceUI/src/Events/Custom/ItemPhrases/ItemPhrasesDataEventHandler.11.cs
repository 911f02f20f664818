/*
 * Handles data events of the item phrase form: before add, update or delete it gets an item phrase
 * document from the factory, fills it from the form and lets it check the data, cancelling the
 * event with the document's error text when the check fails. After add it clears the "GroupName"
 * user data source, and after update or load it writes the document back onto the form. Each
 * handler that touches the document freezes the form while working and unfreezes it in a finally
 * block, so an exception never leaves the form frozen.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Custom.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Documents.Production.Operation;
using CylaLia.ProcessForce.API.Documents.Resource;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.FormSearchManager;
using CylaLia.ProcessForce.UI.Events.Custom.Documents;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Grid.Field;
using CylaLia.Core.Helpers.Logging;
using CylaLia.ProcessForce.API.Other;
using CylaLia.Core.UI.EventArguments;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Log;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is used rather than businessObjectInfo.FormUID, so this relies
                // on the item phrase form being the one in focus when the event fires.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A document is requested from the factory on every event and nothing is kept
                    // between handlers, so each handler must load it from the form before using
                    // it.
                    API.Documents.ItemPhrase.IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.uddo_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;

                    (phrase as UIUDOBean).LoadFromForm(form);
                    // A false result means the document rejected the form data;
                    // SetBubbleEvent(false, ...) then stops the add and reports the document's
                    // ErrorDescription, while true lets the add go ahead.
                    if (!(phrase as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, phrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception from loading or checking also cancels the add, reporting its
                    // message instead of passing the exception to the caller.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so failures before the inner try, such as reading
                // the active form, propagate unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws if the form has no "GroupName" user data source, and that exception
                // is rethrown to the caller.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.ItemPhrase.IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.uddo_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;

                    (phrase as UIUDOBean).LoadFromForm(form);
                    // Same rule as for add: false cancels the update with the document's
                    // ErrorDescription, true lets it proceed.
                    if (!(phrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, phrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                { form.Freeze(false); }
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
                // Unlike the other handlers, the form is looked up by the event's FormUID instead
                // of taking the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.uddo_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // If no "Load" user data source exists yet, Item throws and the catch adds
                        // one as a short number of size 5 before setting "4", so the first update
                        // creates it and later updates reuse it.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                // There is no inner catch here, so an error from LoadToForm unfreezes the form and
                // then reaches the caller instead of cancelling the event.
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                API.Documents.ItemPhrase.IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.uddo_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (phrase as UIUDOBean).LoadFromForm(form);
                    // When deletion is refused, a status bar message is shown and the delete is
                    // cancelled with the document's ErrorDescription; when it is allowed, no
                    // SetBubbleEvent call is made here.
                    if (!phrase.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, phrase.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                { form.Freeze(false); }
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
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The record just loaded is read from the form into the document and written
                    // straight back, so whatever LoadToForm fills is refreshed from the loaded
                    // data.
                    API.Documents.ItemPhrase.IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.uddo_ItemPhrase) as API.Documents.ItemPhrase.IItemPhrase;
                    (phrase as UIUDOBean).LoadFromForm(form);
                    (phrase as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors here cancel the event through SetBubbleEvent rather than being
                    // thrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIPhra" are handled, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
