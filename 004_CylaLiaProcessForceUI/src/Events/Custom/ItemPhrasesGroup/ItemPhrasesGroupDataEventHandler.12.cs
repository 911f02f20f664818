/*
 * Validates and refreshes item phrase group forms around their data events. Before an add or
 * update, each handler builds a fresh item phrase group document from the factory, fills it from
 * the active form, and lets it check and write back. A failed check cancels the event through
 * SetBubbleEvent, passing the document's ErrorDescription or the exception message. Before a
 * delete, the event is cancelled only when the document refuses CanDelete. After a load or update,
 * the form is repopulated from a document. Each handler creates its own document, and no state is
 * kept between calls.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, whereas OnFormDataUpdateAfter
            // looks it up by the event's FormUID.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing holds off redraws while fields change; the finally block unfreezes even
                // when validation throws.
                form.Freeze(true);
                IItemPhraseGroup udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.ud_ItemPhrase) as IItemPhraseGroup;
                (udoBean as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the data, and its ErrorDescription
                // then carries the reason shown to the user.
                if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udoBean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // If the factory result is not an IItemPhraseGroup or UIUDOBean, the as-casts give
                // null and the resulting NullReferenceException lands here, cancelling the add.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemPhraseGroup udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.ud_ItemPhrase) as IItemPhraseGroup;
                (udoBean as UIUDOBean).LoadFromForm(form);
                if (!(udoBean as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udoBean.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by the event's FormUID rather than taken as the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument("", ObjectTypes.ud_ItemPhrase) as IItemPhraseGroup as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" source does not exist yet; the catch then creates it
                // and sets the same value. This block has no outer catch, so other errors
                // propagate without SetBubbleEvent.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // The source is a short number of size 5, which holds the "4" written next.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory error here is not turned into
            // a cancelled event.
            IItemPhraseGroup udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.ud_ItemPhrase) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (udoBean as UIUDOBean).LoadFromForm(form);
                // When deletion is allowed nothing is set, leaving the bubble state as it was.
                if (!udoBean.CanDelete())
                {
                    SetBubbleEvent(false, udoBean.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemPhraseGroup udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.ud_ItemPhrase) as IItemPhraseGroup;
                (udoBean as UIUDOBean).LoadFromForm(form);
                (udoBean as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemPhGrp" reach these handlers; this must match the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
