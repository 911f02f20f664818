/*
 * Handles data events for the DORBEFEN_IText form by creating a fresh item-text document from the
 * factory, filling it from the form, and letting it validate the form or write back to it. The
 * before-add, before-update and before-delete handlers cancel the event through
 * SetBubbleEvent(false, ...) when the document rejects the data or an exception occurs while
 * loading. Each outer catch only rethrows. Every handler that freezes the form unfreezes it in a
 * finally block.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// This attribute names the same form type that HandleEvent compares against, so the two
    /// strings must change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IItemText document = null;
            Form form= null;
            try
            {
                // The form comes from the active form, not from businessObjectInfo.FormUID, so
                // this handler works on whichever form has focus when the event fires.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values are copied. The finally block must undo
                    // it, or the form stays frozen.
                    form.Freeze(true);
                    // The document is created empty and holds only what LoadFromForm copies out of
                    // the current form.
                    document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udotItemText) as IItemText;

                    (document as UIUDOBean).LoadFromForm(form);
                    // A false result cancels the add and passes on the document's
                    // ErrorDescription. A true result lets the add go ahead through the
                    // parameterless SetBubbleEvent.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent();
                }
                catch (Exception ex)
                {
                    // Loading failures cancel the add instead of propagating. The outer catch
                    // therefore only sees errors from reading the active form or from the finally
                    // block.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the GroupName user data source on the active form is cleared. Any
                // failure here, including a missing data source, is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IItemText document = null;
            Form form = null;
            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udotItemText) as IItemText;

                    (document as UIUDOBean).LoadFromForm(form);
                    // This is the same validation as the add path, but through
                    // LoadToFormBeforeUpdate: false cancels the update with ErrorDescription.
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent();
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udotItemText) as IItemText as UIUDOBean).LoadToForm(form);


                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of length 5 and sets it to "4", so the value is set in either
                    // case.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IItemText document = null;
            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try. A factory failure therefore
                // reaches the outer catch and is rethrown instead of cancelling the delete.
                document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udotItemText) as IItemText);

                try
                {
                    form.Freeze(true);

                    (document as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the status bar shows the message with this key
                    // and the delete is cancelled. When it returns true, this handler makes no
                    // SetBubbleEvent call.
                    if (!(document as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, document.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document reads the values just loaded into the form and then writes its
                    // result back to the same form.
                    var document = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udotItemText) as IItemText);

                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled, the same type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
