/*
 * Runs business-object data events for the item phrase group form. Before add, update and delete,
 * it copies the form into a new ItemPhraseGroup document and calls that document's check. If the
 * check fails or anything throws, SetBubbleEvent cancels the event with the error text. After
 * update and after load, it fills the form again from a new document. Each handler freezes the
 * form for its whole run and unfreezes it in finally.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using ItemPhraseGroup = CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.ItemPhraseGroup;
using IItemPhraseGroup = CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Takes the active form rather than looking one up by businessObjectInfo.FormUID, as
        /// OnFormDataUpdateAfter does.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                // If the factory returns another type, the as cast gives null and the next call
                // throws; the catch below turns that into a cancelled add.
                var itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as ItemPhraseGroup;

                itemPhraseGroup.LoadFromForm(form);

                // A false result cancels the add with the document's ErrorDescription. The return
                // skips SetBubbleEvent(true), while finally still unfreezes the form.
                if (!itemPhraseGroup.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception cancels the add and shows the exception message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore but runs the before-update check.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                var itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as ItemPhraseGroup;

                itemPhraseGroup.LoadFromForm(form);

                if (!itemPhraseGroup.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler has no catch, so exceptions propagate to the caller after the form is
            // unfrozen.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as ItemPhraseGroup;

                // No LoadFromForm call comes first here, unlike in OnFormDataLoadAfter.
                itemPhraseGroup.LoadToForm(form);

                try
                {
                    // The Item lookup throws when the "Load" user data source is not on the form
                    // yet. The catch then creates it as a short number of size 5 and sets the same
                    // value.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).Value = "4";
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
            // The document is created before the try, so a failure here is not caught and happens
            // before the form is frozen.
            var itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as ItemPhraseGroup;

            try
            {
                form.Freeze(true);

                itemPhraseGroup.LoadFromForm(form);

                // Unlike add and update, this never calls SetBubbleEvent(true). When CanDelete
                // passes, the bubble state is left as it was.
                if (!itemPhraseGroup.CanDelete())
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                var itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as ItemPhraseGroup;

                // Reads the loaded form into the document first, then writes it back through
                // LoadToForm.
                itemPhraseGroup.LoadFromForm(form);

                itemPhraseGroup.LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemPhGrp" are handled; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
