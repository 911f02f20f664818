/*
 * Handles SAP Business One form data events for the item-text form by routing add, update, delete
 * and load through an item-text document object created by the UDO factory. Before add and update,
 * the form's values are read into the document and then written back with validation. A false
 * result or an exception cancels the event through SetBubbleEvent(false, message). After an update
 * or a load, the document writes its values back onto the form. Each handler that uses the
 * document freezes the form first and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Before an add, the document is filled from the form and then LoadToFormBeforeAdd decides
        /// the outcome. If it returns false, the add is cancelled with the document's
        /// ErrorDescription. Otherwise the event is explicitly allowed to continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing here pairs with the Freeze(false) in finally, so the form is
                    // unfrozen even when loading or validation throws.
                    _form.Freeze(true);
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (bean as UIUDOBean).LoadFromForm(_form);
                    if (!(bean as UIUDOBean).LoadToFormBeforeAdd(_form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception error)
                {
                    // An exception cancels the add and reports its message, instead of letting the
                    // add go ahead with unchecked data.
                    SetBubbleEvent(false, error.Message);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add, the GroupName user data source is cleared so its value
                // does not carry over to the next entry. Any error here is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add path, but uses LoadToFormBeforeUpdate to accept or cancel the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    _form.Freeze(true);
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (bean as UIUDOBean).LoadFromForm(_form);
                    if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(_form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception error)
                {
                    SetBubbleEvent(false, error.Message);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID rather
                // than taking the active form.
                var _form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    _form.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText as UIUDOBean).LoadToForm(_form);
                    try
                    {
                        // Sets the Load user data source to "4". If setting it fails, for example
                        // because the form has no such data source, the catch adds it as a short
                        // number of size 5 and sets it again.
                        _form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        _form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        _form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so an error while creating it
                // skips the Freeze/unfreeze pair and is rethrown.
                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                try
                {
                    _form.Freeze(true);
                    (bean as UIUDOBean).LoadFromForm(_form);
                    // When CanDelete is false, a status bar message chosen by key is shown and the
                    // delete is cancelled. When it is true, the bubble event is left untouched
                    // here.
                    if (!bean.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                }
                catch (Exception error)
                {
                    SetBubbleEvent(false, error.Message);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var _form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    _form.Freeze(true);
                    // After a record loads, the form's values go into the document and straight
                    // back onto the form. Any failure cancels the event.
                    var i = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (i as UIUDOBean).LoadFromForm(_form);
                    (i as UIUDOBean).LoadToForm(_form);
                }
                catch (Exception error)
                {
                    SetBubbleEvent(false, error.Message);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events whose FormTypeEx equals this exact string are handled. This is the
                // same string passed to the EnableEvent attribute on the class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch
            {
                throw;
            }
        }
    }
}
