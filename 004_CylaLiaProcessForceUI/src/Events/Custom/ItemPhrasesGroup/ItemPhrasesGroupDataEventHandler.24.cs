/*
 * Checks and post-processes data events on the DORBEFEN_ItemPhGrp form with an item phrase group
 * object that is created fresh through UdoFactoryClass in each handler. Before add and update, the
 * object reads the form and validates it. A false result or a caught exception cancels the
 * operation through SetBubbleEvent with the object's ErrorDescription or the exception text.
 * Delete is blocked when CanDelete fails. After an update, the Load user data source is set to 4,
 * and OnMatrixLoadBefore in ItemPhrasesGroupEventHandler reads that value to cancel the matrix
 * loads that follow. The form is frozen while each handler works and unfrozen in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The "as" conversions yield null on a type mismatch, and the next call then
                // throws into the catch, which cancels the add.
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false to reject the add. Its ErrorDescription is
                // passed to SetBubbleEvent as the reason.
                if (!((group as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)group).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form);

                // Works the same way as the add check, using LoadToFormBeforeUpdate.
                if (!((group as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)group).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by businessObjectInfo.FormUID
            // through GetApplication rather than taking the active form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;

                (group as API.Core.UIUDOBean).LoadToForm(form);
                // Load is set to 4, so OnMatrixLoadBefore cancels the next four matrix loads and
                // counts down 4, 3, 2, 1, 0. If setting the value throws, the code assumes the
                // source is missing, adds it as a short number of size 5, and sets it again.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // An exception thrown here or anywhere in this method is not caught. It
                    // propagates after the finally block unfreezes the form.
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try block, so an exception from CreateDocument escapes this
            // handler.
            IItemPhraseGroup group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (group as API.Core.UIUDOBean).LoadFromForm(form);
                // No status bar message is shown here; the only feedback is ErrorDescription,
                // passed with the cancellation.
                if (!((IUDOBean)group).CanDelete())
                {
                    SetBubbleEvent(false, ((IUDOBean)group).ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a load, the object reads the form and writes its values back with the
                // plain LoadToForm call.
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form);
                ((group as API.Core.UIUDOBean)).LoadToForm(form);
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // FormTypeEx must not be null, because Equals is called on it.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
