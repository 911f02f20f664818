/*
 * Handles SAP Business One form data events for forms whose type is "DORBEFEN_ItemPhGrp". Before
 * add, update and delete, it builds an item phrase group document from the active form's data. If
 * a check fails or an exception occurs, it sets the bubble event to false, passing the document's
 * error description or the exception message. After update and after load, it writes the
 * document's data back into the form. Each handler freezes the form while it works and unfreezes
 * it in a finally block, so the form is unfrozen even when something throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The `as` cast yields null if the factory returns another type; the next call
                // would then throw, and the catch turns that into a false bubble result carrying
                // the exception message.
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPhraseGroup) as IItemPhraseGroup;
                ((document as UIUDOBean)).LoadFromForm(form);
                // LoadToFormBeforeAdd returns the validation outcome: false stops the add with the
                // document's error text, and true lets it proceed.
                if (!((document as UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPhraseGroup) as IItemPhraseGroup;
                ((document as UIUDOBean)).LoadFromForm(form);
                // This mirrors the add path but uses the update-specific check,
                // LoadToFormBeforeUpdate.
                if (!((document as UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by the event's FormUID rather than taken as the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemPhraseGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPhraseGroup) as IItemPhraseGroup;
                (document as UIUDOBean).LoadToForm(form);
                // This handler has no catch block, so any exception leaves the method once the
                // finally block has unfrozen the form.
                try
                {
                    // The "Load" user data source is set to "4". If Item throws, for example
                    // because the source does not exist yet, the catch adds it as a short number
                    // of size 5 and then sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                };
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try block, so an exception from the factory is
            // not turned into a bubble result here.
            var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                ((document as UIUDOBean)).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called, and the bubble state
                // is left as it was.
                if (!document.CanDelete())
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The document is loaded from the form and then written back to it in a round
                // trip, so the form shows the document's processed state.
                IItemPhraseGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPhraseGroup) as IItemPhraseGroup;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This string Equals is ordinal and case-sensitive, and it throws if FormTypeEx is
            // null.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
