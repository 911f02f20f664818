/*
 * Checks and refreshes Item Text form data around SAP Business One add, update, delete and load
 * events. Each override builds a new item text document through the factory and copies the form's
 * values into it. It then either validates those values, putting the result into the bubble flag
 * passed back to the client, or writes values back to the form. The form is frozen during this
 * work and unfrozen in a finally block, so it is unfrozen on every path. HandleEvent limits all of
 * this to forms of type DORBEFEN_IText.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Handles data events in the Item Text form
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        [Log()]
        public ItemTextDataEventHandler() : base() { }

        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        { 
            try
            {
                // The form is taken from whatever form is active, not from
                // businessObjectInfo.FormUID.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A new document is created for each event, so no document state is kept
                    // between events.
                    IItemText iText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (iText as UIUDOBean).LoadFromForm(form);
                    // A false result cancels the add, and the document's ErrorDescription becomes
                    // the message sent with the cancelled bubble.
                    if (!(iText as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, ((IUDOBean)iText).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while loading or validating also cancels the add and carries
                    // its message, instead of reaching the caller.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing runs on success, on validation failure and on exception alike.
                    form.Freeze(false);


                }
            }
            catch (Exception exc)
            {

                // Only exceptions from fetching the active form or from unfreezing reach here, and
                // they are passed on unchanged.
                throw;
            }

        }

        [Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Empties the GroupName user data source once the add has been processed.
                form.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception exc)
            {

                throw;
            }

        }

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemText iText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (iText as UIUDOBean).LoadFromForm(form);
                    // This is the same read-then-validate sequence as the add handler, using the
                    // update check; a false result cancels the update with the document's
                    // ErrorDescription.
                    if (!(iText as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, ((IUDOBean)iText).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // An exception cancels the update with its message.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {

                throw;
            }

        }

        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID rather
                // than by taking the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // There is no inner catch here, so a failure in LoadToForm propagates to the
                // caller after the finally block unfreezes the form.
                try
                {
                    form.Freeze(true);
                    var ir_document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText) as UIUDOBean;

                    // The document is written to the form without first reading the form's values
                    // into it.
                    ir_document.LoadToForm(form);

                    try
                    {
                        // If the Load user data source does not exist yet, Item throws, and the
                        // catch creates it as a short number of size 5 before setting the same
                        // value.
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
            catch (Exception exc)
            {

                throw;
            }

        }

        [Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        { 

            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created outside the inner try, so a factory failure skips the
                // freeze and propagates from the outer catch.
                IItemText iText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                try
                {
                    form.Freeze(true);
                    (iText as UIUDOBean).LoadFromForm(form);
                    // When deletion is refused, a status bar message is shown by key and the
                    // bubble is cancelled; when deletion is allowed, the bubble flag is not
                    // touched here.
                    if (!((IUDOBean)iText).CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, ((IUDOBean)iText).ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {

                throw;
            }

        }

        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The loaded record is read from the form into the document and then written
                    // straight back to the form.
                    var callUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (callUdo as UIUDOBean).LoadFromForm(form);
                    (callUdo as UIUDOBean).LoadToForm(form);
                    }
                catch (Exception e)
                {
                    // An exception here sets the bubble flag to false with the exception's
                    // message.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {

                throw;
            }
        }

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled; other forms pass through this handler
            // untouched.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }

}
