/*
 * Handles the data events (add, update, delete and load) of forms of type "DORBEFEN_OIPhra" by
 * passing the form's contents through an item-phrase document object built by UdoFactoryClass.
 * Before add and update, the form is read into that object and checked; the result goes to
 * SetBubbleEvent, which lets the operation go ahead or blocks it with the object's
 * ErrorDescription. The after-add, after-update and after-load handlers write back to the form or
 * reset its user data sources. Each handler freezes the form while it works and unfreezes it in a
 * finally block. HandleEvent limits all of this to the matching form type.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// AttributeExclude keeps PostSharp's logging aspect off the constructor while the other
        /// methods stay logged and timed.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ItemPhrasesDataEventHandler()
        {
        }
        /// <summary>
        /// Runs before an add is committed, so blocking the bubble here stops the new record from
        /// being saved.
        /// </summary>
        [Log, TimeIt]
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes whichever form is active in the application, not the form named in
            // businessObjectInfo.
            SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {  
                // Freezing stops the form from redrawing while the object reads and writes it; the
                // finally block unfreezes it even when an exception occurs.
                form.Freeze(true);
                // A new object is created for each event, so no phrase state carries over between
                // calls.
                global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase udoItemPhrase= global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhrase) as global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
                (udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeAdd returns false, the add is blocked and ErrorDescription
                // explains why; otherwise the add goes ahead.
                if (!(udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, udoItemPhrase.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (System.Exception x)
            {
                // Any exception also blocks the add and shows the exception's message.
                this.SetBubbleEvent(false,x.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After-add handler.
        /// </summary>
        [Log, TimeIt]
        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Once the add has succeeded, the "GroupName" user data source on the active form is
            // cleared.
            global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        [Log, TimeIt]
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase udoItemPhrase= global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhrase) as global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;

                (udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Same check as the before-add handler, but it uses LoadToFormBeforeUpdate, so a
                // false result blocks the update.
                if (!(udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(false, udoItemPhrase.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (System.Exception x)
            {
                this.SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log, TimeIt]
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This handler looks the form up by businessObjectInfo.FormUID instead of using the
            // active form.
            SAPbouiCOM.Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception from LoadToForm propagates to the caller
            // once the form is unfrozen.
            try
            {
                form.Freeze(true);
                (global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhrase) as global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // If the "Load" data source does not exist yet, Item throws and the catch
                    // creates it, so later updates on the same form reuse it.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // The source is added as a short number of size 5 and then given the same
                    // value as in the try block.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log, TimeIt]
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created outside the try block, so a failure in CreateDocument is not
            // turned into a blocked event here.
            global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase IItemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhrase) as global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
            try
            {
                form.Freeze(true);

                (IItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a status-bar message is shown and the delete is
                // blocked; when it returns true, this handler does not call SetBubbleEvent at all.
                if (!IItemPhrase.CanDelete())
                {
                    global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, IItemPhrase.ErrorDescription);
                }
            }
            catch (System.Exception x)
            {
                this.SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log, TimeIt]
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Runs after a record loads into the form.
            SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The loaded values are read into the object and written straight back, so the
                // form shows whatever LoadToForm derives from them.
                global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase udoItemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhrase) as global::CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
                (udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udoItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception x)
            {
                // Exceptions here are reported through SetBubbleEvent, just as in the before-event
                // handlers.
                this.SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log, TimeIt]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_OIPhra" are handled; this must match the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
