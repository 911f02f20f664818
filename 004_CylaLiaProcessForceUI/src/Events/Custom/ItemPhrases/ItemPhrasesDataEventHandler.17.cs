/*
 * Handles add, update, delete and load data events for the item phrase form by creating a fresh
 * item phrase document from the factory for each event and moving data between it and the form.
 * The "before" handlers read the form into the document and then ask it to validate, and they
 * cancel the action through SetBubbleEvent(false, message) when the check fails or anything
 * throws. The "after" handlers refresh the form from the document or reset user data sources. Each
 * handler that touches the form freezes it and unfreezes it in a finally block, so redraw resumes
 * even on error.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Xml.XPath;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using CylaLia.Core;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.DataEvents;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemPhrase;
    using SAPbouiCOM;
    using System;
    /// <summary>
    /// The attribute key is the same FormTypeEx string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the active form rather than from businessObjectInfo.FormUID,
            // so this relies on the item phrase form being active when the event fires.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                var documentObj = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (documentObj as UIUDOBean).LoadFromForm(frm);
                // A false result cancels the add and passes the document's ErrorDescription as the
                // message; true lets the add go ahead.
                if (! (documentObj as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, documentObj.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception during reading or checking also cancels the add, using the
                // exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // When the add failed, nothing is reset, so the entered values stay on the form.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }
            // After a successful add, the "GroupName" user data source is cleared on the form that
            // raised the event.
            GetApplication().Forms.Item(businessObjectInfo.FormUID).DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                var documentObj = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (documentObj as UIUDOBean).LoadFromForm(frm);
                // Follows the same read-then-validate sequence as the add handler, but uses the
                // update check.
                if (!(documentObj as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, documentObj.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the "before" handlers, this one finds the form by the event's FormUID.
            Form frm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                frm.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPhrase) as IItemPhrase as UIUDOBean).LoadToForm(frm);
                // Setting "Load" fails if the user data source does not exist yet. The catch then
                // creates it as a short number of size 5 and sets it again. There is no outer
                // catch, so any other exception propagates once the finally block unfreezes the
                // form.
                try {
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch{
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                frm.Freeze(false);
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception from the factory leaves this
            // handler without setting a bubble result.
            IItemPhrase documentObj = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
            try
            {
                frm.Freeze(true);
                ((documentObj as UIUDOBean)).LoadFromForm(frm);

                // If deletion is refused, a status bar message is shown by its key and the delete
                // is cancelled. When deletion is allowed, no bubble result is set here.
                if (!(documentObj as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, documentObj.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // The document is filled from the freshly loaded form and then written back to it.
                var documentObj = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (documentObj as UIUDOBean).LoadFromForm(frm);
                (documentObj as UIUDOBean).LoadToForm(frm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles checking if the FormTypeEx is the item phrases form
        /// </summary>
        /// <returns>TRUE if the FormTypeEx is attached to the current UDO form; FALSE otherwise</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly "DORBEFEN_OIPhra" are handled; the comparison
            // is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
