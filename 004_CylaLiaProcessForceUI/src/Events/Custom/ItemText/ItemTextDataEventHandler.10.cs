/*
 * Handles form data events for DORBEFEN_IText forms by building an ItemText document through the
 * UDO factory, filling it from the form and letting it check or rewrite the form. Before add or
 * update, the document's answer decides whether the event goes on; a false answer or any exception
 * cancels it with a message. Before delete, the event is cancelled when the document reports it
 * cannot be deleted. After update and after load, the document is read from the form and written
 * back to it, and after update the "Load" user data source is set to "4". Every handler freezes
 * the form while it works and unfreezes it in a finally block.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Registers this handler for the form type DORBEFEN_IText; HandleEvent checks the same type
    /// string, so the two must change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextDataEventHandler() : base()
        { }

        /// <summary>
        /// Exceptions inside the inner try become a cancelled add carrying the exception message.
        /// Only exceptions from fetching the active form or from unfreezing reach the outer catch,
        /// which rethrows them unchanged.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from ActiveForm, not from businessObjectInfo.FormUID, so this
                // relies on the event's form being the active one.
                SAPbouiCOM.Form formRef = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                {
                    try
                    {
                        // Freezing stops redraws while the document rewrites fields, and the
                        // finally block unfreezes the form even when validation throws.
                        formRef.Freeze(true);
                        var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                        // The new document, created with an empty key, is empty until LoadFromForm
                        // copies the user's entries into it. It must be filled before
                        // LoadToFormBeforeAdd can check or adjust those entries.
                        itemText.LoadFromForm(formRef);
                        if (!itemText.LoadToFormBeforeAdd(formRef))
                        {
                            SetBubbleEvent(false, itemText.ErrorDescription);
                        }
                        else
                        {
                            SetBubbleEvent(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        SetBubbleEvent(false, ex.Message);
                    }
                    finally
                    {
                        formRef.Freeze(false);
                    }

                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// There is no inner catch here, so a missing GroupName user data source raises an
        /// exception that is rethrown to the caller.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var w = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                w.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but LoadToFormBeforeUpdate decides whether
        /// the update goes on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form formRef = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                {
                    try
                    {
                        formRef.Freeze(true);
                        var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                        itemText.LoadFromForm(formRef);
                        if (!itemText.LoadToFormBeforeUpdate(formRef))
                        {
                            SetBubbleEvent(false, itemText.ErrorDescription);
                        }
                        else
                        {
                            SetBubbleEvent(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        SetBubbleEvent(false, ex.Message);
                    }
                    finally
                    {
                        formRef.Freeze(false);
                    }

                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID
                // instead of using the active form.
                SAPbouiCOM.Form formRef = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    formRef.Freeze(true);

                    var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                    // Reading from the form and then writing back refreshes the displayed fields
                    // from the document after the update. Any exception here is not turned into a
                    // message; it is rethrown after the form is unfrozen.
                    itemText.LoadFromForm(formRef);
                    itemText.LoadToForm(formRef);

                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of size 5 and sets it, so both the first update and later ones
                    // end with "4".
                    try
                    {
                        formRef.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        formRef.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        formRef.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    formRef.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing calls SetBubbleEvent(true), so the delete is cancelled only when CanDelete
        /// returns false or something throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form formRef = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // by the outer catch instead of cancelling the delete with a message.
                var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                {
                    try
                    {
                        formRef.Freeze(true);
                        itemText.LoadFromForm(formRef);
                        if (!itemText.CanDelete())
                        {
                            // The argument is a message key that DisplayMessage shows on the
                            // status bar, in addition to the error text passed with the
                            // cancellation.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                            SetBubbleEvent(false, itemText.ErrorDescription);
                        }
                    }
                    catch (Exception ex)
                    {
                        SetBubbleEvent(false, ex.Message);
                    }
                    finally
                    {
                        formRef.Freeze(false);
                    }

                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same read-then-write round trip as the after-update handler, but on the active
        /// form and without touching the "Load" data source. Exceptions are passed to
        /// SetBubbleEvent instead of being rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form formRef = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    formRef.Freeze(true);
                    var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                    itemText.LoadFromForm(formRef);
                    itemText.LoadToForm(formRef);

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    formRef.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_IText are processed; any other form type returns
        /// false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
