/*
 * Checks item phrase group forms before an add, update or delete is committed, and rewrites the
 * form after an update or a load. Each handler creates a new item phrase group document through
 * UdoFactoryClass, fills it from the form, and then either validates it or writes its values back
 * to the form. In the before-events, a false result or any exception cancels the action through
 * SetBubbleEvent(false, message). Every handler freezes the form and unfreezes it in a finally
 * block, so repainting resumes even after a failure.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
		public ItemPhrasesGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed. LoadToFormBeforeAdd returns false to cancel the add,
        /// and the document's ErrorDescription becomes the message. A true result passes the event
        /// on explicitly.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from ActiveForm, not from businessObjectInfo.FormUID, so this
                // handler depends on the item phrase group form being the active one when the
                // event fires.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadFromForm has to run before this call, so that the document holds the
                    // values currently on the form.
                    if (!(itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                        return;
                    }
                    else SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, and the exception text is shown in place
                    // of ErrorDescription.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Exceptions thrown outside the inner try, such as failing to get the active form,
                // are rethrown unchanged rather than turned into a cancelled event.
                throw;
            }
        }

        /// <summary>
        /// Works the same way as the add handler but calls LoadToFormBeforeUpdate, so a false
        /// result or an exception cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);



                    IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                        return;
                    }
                    else SetBubbleEvent(true);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after an update is committed. The form is looked up by the event's FormUID, and a
        /// new document writes its values to it through LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Unlike the other handlers, this one has no inner catch, so an exception from
                // LoadToForm or from the data source steps propagates after the form is unfrozen.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(
                    businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // The "Load" user data source may not exist yet, and then Item throws. The
                    // catch creates it as a short number of size 5 and sets the value again. After
                    // that first creation, later updates go through the try branch.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete. The document is created before the form is frozen, so a factory
        /// failure here propagates rather than cancelling the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                try
                {
                    form.Freeze(true);
                    (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // When CanDelete is true, SetBubbleEvent is not called, so the delete goes
                    // ahead with whatever bubble state was already set.
                    if (!itemPhraseGroup.CanDelete())
                    {
                        SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded. The form's values go into a new document and are written
        /// straight back to the form. A failure is reported through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_ItemPhGrp", the same type named in the EnableEvent
        /// attribute, reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
    }
}
