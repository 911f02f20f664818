/*
 * Handles data events for the item text group form by passing each add, update, delete and load
 * through an item text group document bean. Before add and update, the form's contents are checked
 * by the bean, and a failure cancels the action with the bean's error text. Before delete, the
 * bean decides whether deletion is allowed. After an update, the form is refreshed and a "Load"
 * counter is set to 4. ItemTextGroupEventHandler's OnMatrixLoadBefore counts that value down,
 * cancelling matrix loads until it reaches zero.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.GeneralService;
using CylaLia.Core.ExceptionHandling;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
            : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used as the form being added. The finally block unfreezes it
            // whatever the outcome.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and passes the bean's ErrorDescription along as
                // the message. Otherwise, the event is explicitly allowed to continue.
                if ((masterData as API.Core.UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    this.SetBubbleEvent(false, masterData.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception exc)
            {
                // Any exception during reading or checking also cancels the add, with the
                // exception message as the reason.
                this.SetBubbleEvent(false, exc.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                // This works like the add check, but uses the update variant of the bean's
                // pre-save step.
                if ((masterData as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form) == false)
                {
                    this.SetBubbleEvent(false, masterData.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the before handlers, this one finds the form by the event's FormUID rather
            // than taking the active form.
            Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // The bean is written to the form without first being loaded from it.
                IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (masterData as API.Core.UIUDOBean).LoadToForm(form);
                // The counter is set to "4" so that the next four matrix loads are cancelled. If
                // the data source does not exist yet, Item throws, and the catch block creates it
                // as a short number of size 5 before setting it. Any other exception here is not
                // caught.
                try { form.DataSources.UserDataSources.Item("Load").Value = "4"; }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
            try
            {
                form.Freeze(true);

                (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                // Deletion is cancelled with the bean's ErrorDescription when CanDelete returns
                // false. Otherwise, the event is left as it is.
                if (masterData.CanDelete() == false)
                    this.SetBubbleEvent(false, masterData.ErrorDescription);
            }
            catch (System.Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // After a record loads, its data is read from the form and written back through
                // the bean. An exception cancels the event with its message.
                form.Freeze(true);
                IItemTextGroup masterData = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (masterData as API.Core.UIUDOBean).LoadFromForm(form);
                (masterData as API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Data events are only handled for forms whose type is DORBEFEN_ItemTxtGrp.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
