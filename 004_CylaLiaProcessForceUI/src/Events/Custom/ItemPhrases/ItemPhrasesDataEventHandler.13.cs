/*
 * Handles data events of SAP Business One item phrase forms, with HandleEvent limiting them to
 * form type "DORBEFEN_OIPhra". Each handler creates an empty item phrase document through
 * UdoFactoryClass and moves data between it and the form. The Before handlers allow or cancel the
 * action through SetBubbleEvent. The After handlers refresh form state. Each handler freezes the
 * form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the active form, while the Add After and Update After handlers
            // look it up by businessObjectInfo.FormUID.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ITEM_PHRASE) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the document's ErrorDescription; a true
                // result lets the add go ahead.
                if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, (itemPhrase as IUDOBean).ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception from creating, loading or validating also cancels the add, with
                // the exception message as the reason.
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Unfreezing in finally means the form is not left frozen when validation fails or
                // throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A failed add leaves the form unchanged, so the GroupName user data source keeps the
            // entered value.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }
            GetApplication().Forms.Item(businessObjectInfo.FormUID).DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ITEM_PHRASE) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                // Works like the add path, but validates with LoadToFormBeforeUpdate.
                if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, (itemPhrase as IUDOBean).ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception from LoadToForm reaches the caller after the
            // form is unfreezed.
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ITEM_PHRASE) as IItemPhrase as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws if the form has no "Load" user data source. The catch then adds
                    // it as a short number of size 5 and sets it again, so the value ends up "4"
                    // either way.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            var document = UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.ITEM_PHRASE) as IItemPhrase;

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, the handler makes no SetBubbleEvent call and the
                // delete goes ahead.
                if (!(document as IUDOBean).CanDelete())
                {
                    // The status bar message is shown in addition to the ErrorDescription passed
                    // to SetBubbleEvent.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ITEM_PHRASE) as IItemPhrase;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                // Setting the bubble flag to false here reports the failure, but the load itself
                // has already happened.
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_OIPhra" reach these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
