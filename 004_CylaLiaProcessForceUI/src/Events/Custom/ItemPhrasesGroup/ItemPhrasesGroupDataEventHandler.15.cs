/*
 * Runs validation and form refresh for item phrase group forms when their data is added, updated,
 * deleted or loaded. Each handler freezes the form, builds a new item phrase group document from
 * the UDO factory, and moves data between the form and that document through its UIUDOBean
 * methods. The before-handlers report their outcome through SetBubbleEvent, passing false with the
 * document's ErrorDescription or the exception message to stop the operation. Every handler
 * unfreezes the form in a finally block. No state is kept between calls, because each call works
 * on its own new document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    [LogMethod(Options = LogOptions.ExceptionOptions)]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes whichever form is active, while the after-update handler looks its form
            // up by the FormUID carried in the event.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // If either as-cast yields null, the next call throws a NullReferenceException.
                // The catch below turns that into a cancelled add.
                IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // The result of LoadToFormBeforeAdd decides the outcome: true lets the add
                // proceed, and false cancels it with the document's own error text.
                if ((itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(true);
                else
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception, from the factory or from loading, cancels the add and shows its
                // message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if ((itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(true);
                else
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler has no catch, so an exception still unfreezes the form but then
            // propagates to the caller. It also calls LoadToForm on the new document without first
            // calling LoadFromForm.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Item throws when the "Load" user data source does not exist yet. The catch then
                // creates it as a short number of size 5 and sets the same value, so after either
                // path the source holds "4".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a failure here is not caught and happens
            // before the form is frozen.
            var itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when CanDelete fails. A permitted delete leaves
                // the bubble state as the base class set it.
                if (!itemPhraseGroup.CanDelete())
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form is read into the document and then written straight back, so the
                // document's LoadToForm logic is applied to freshly loaded data.
                IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is "DORBEFEN_ItemPhGrp" are handled. The comparison is
            // exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
