/*
 * Validates and synchronises item phrase records for one form type through SAP Business One form
 * data events. Before an add, update or delete, a new item phrase document is filled from the
 * active form and checked, and a failed check or an exception cancels the action through
 * SetBubbleEvent(false, message). After an update or load, a document writes its values back into
 * the form. After an update, the "Load" user data source is also set to "4". After an add, the
 * "GroupName" user data source is cleared. Each handler that builds a document freezes the form
 * while it works and unfreezes it in a finally block.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// Registers the handler for the same form type string that HandleEvent compares against, so
    /// the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Runs before the add is committed; the bubble flag set here decides whether the add goes
        /// ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase obj;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suppresses redraws while the document reads and rewrites form data;
                    // the finally block releases it even when loading or validation throws.
                    form.Freeze(true);
                    obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDOItemPhrase) as IItemPhrase;
                    (obj as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when validation fails; the document's
                    // ErrorDescription then becomes the cancel message, while SetBubbleEvent()
                    // with no arguments lets the add continue.
                    if (!(obj as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, obj.ErrorDescription);
                    else
                        SetBubbleEvent();
                }
                catch (System.Exception ex)
                {
                    // An exception while loading or validating cancels the add with the exception
                    // text instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form rather than the form named in businessObjectInfo, and clears
            // the group name field once the add has succeeded.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase obj;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDOItemPhrase) as IItemPhrase;
                    (obj as UIUDOBean).LoadFromForm(form);
                    // Same flow as the add check, but it runs the update-specific validation on
                    // the document.
                    if (!(obj as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, obj.ErrorDescription);
                    else
                        SetBubbleEvent();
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
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase obj;
            try
            {
                // Unlike the other handlers, this one looks up the form by the FormUID carried in
                // the event instead of using the active form.
                form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // The fresh document writes its values straight to the form without first
                    // being filled from it, unlike the load-after handler.
                    obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDOItemPhrase) as IItemPhrase;
                    (obj as UIUDOBean).LoadToForm(form);
                    // Item throws when "Load" does not exist yet, so the catch creates it as a
                    // short number of size 5 and then assigns the same value.
                    try { form.DataSources.UserDataSources.Item("Load").Value = "4"; }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no inner catch here, so an exception reaches the caller after the
                    // form is unfrozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPhrase obj;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDOItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (obj as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, a status bar message is shown by its key and
                    // the delete is cancelled with the document's error text; when it returns
                    // true, the bubble flag is left untouched.
                    if (!obj.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, obj.ErrorDescription);
                    }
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
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Fills the document from the freshly loaded form and writes it back, so the
                    // values the document derives appear on the displayed record.
                    var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDOItemPhrase) as IItemPhrase;
                    (obj as UIUDOBean).LoadFromForm(form);
                    (obj as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Errors here are reported through the bubble flag with the exception text
                    // rather than being thrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only on an exact, case-sensitive match of FormTypeEx; a null FormTypeEx
        /// makes Equals throw, and the exception is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_OIPhra are handled, which matches the
                // EnableEvent registration.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
