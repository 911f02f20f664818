/*
 * Handles data events (add, update, delete, load) for forms whose FormTypeEx is DORBEFEN_IText, as
 * HandleEvent decides. Each handler takes a form, usually the active one, and freezes it. It then
 * builds an item-text document through UdoFactoryClass and moves data between that document and
 * the form with the UIUDOBean methods. The before-add and before-update handlers read the form
 * into the document, let it check and write back, and report the outcome through SetBubbleEvent.
 * The before-delete handler asks the document whether deletion is allowed, and Freeze(false) sits
 * in finally blocks so a frozen form is released even when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Documents.ItemText.Beans;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Registers this handler for data events of the DORBEFEN_IText form type.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler: CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextDataEventHandler() 
        {
           
        }
        /// <summary>
        /// Reads the form into a fresh document, then calls LoadToFormBeforeAdd. A false result
        /// gives SetBubbleEvent(false) with the document's ErrorDescription, and true gives
        /// SetBubbleEvent(true). Any exception inside the inner try becomes SetBubbleEvent(false,
        /// message) instead of propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally { oForm.Freeze(false); }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so only failures outside the inner try reach
                // the caller, such as getting the active form or the Freeze(false) in finally.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the GroupName user data source on the active form after an add; if Item
                // fails, for example because the form lacks that data source, the outer catch
                // passes the exception on.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same sequence as the before-add handler, but the check goes through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally { oForm.Freeze(false); }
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
                // Unlike the other handlers, the form is looked up by the event's FormUID rather
                // than taken as the active form.
                var oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    oForm.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (doc as UIUDOBean).LoadToForm(oForm);
                    try
                    {
                        // Sets the Load user data source to 4. If that access throws, the catch
                        // treats the source as missing, adds it as a short number of size 5 and
                        // sets the value again. A second failure is not caught here and leaves
                        // through the finally and the outer rethrow, with no SetBubbleEvent call.
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally { oForm.Freeze(false); }
            }
            catch (Exception )
            {
                throw;
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // by the outer catch rather than reported through SetBubbleEvent.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                try
                {
                    oForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    // When CanDelete returns false, a status-bar message keyed by the text below
                    // is shown and SetBubbleEvent(false) carries the document's error. When it
                    // returns true, SetBubbleEvent is not called at all.
                    if (!doc.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, doc.ErrorDescription);

                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally { oForm.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// After a load, the form is read into a document and that same document is written
        /// straight back, so whatever LoadToForm derives from the loaded values reaches the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    (doc as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // A failure here only reports false with the exception message; nothing is
                    // undone on the form beyond unfreezing it.
                    SetBubbleEvent(false, ex.Message);
                }
                finally { oForm.Freeze(false); }
            }
            catch (Exception )
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_IText are handled; the comparison is exact
                // and case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch (Exception )
            {
                throw;
            }
        }
    }
}
