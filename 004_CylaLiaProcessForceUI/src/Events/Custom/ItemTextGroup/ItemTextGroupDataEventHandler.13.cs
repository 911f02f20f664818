/*
 * Checks and refreshes item text group forms around their add, update, delete and load data
 * events. Each handler with a body asks the factory for a fresh item text group document and
 * copies the form's values into it. The document then either validates those values, which decides
 * whether the event goes on, or writes its values back into the form. Every handler with a body
 * freezes the form while it works and unfreezes it in a finally block, so an early return or an
 * exception still leaves the form redrawing.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Extensions;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            
            try
            {
                form.Freeze(true);
                // A new document is built for each event, so no state carries over between events;
                // LoadFromForm fills it from the screen before the add check runs.
                var document = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (document as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the document's own error text, while
                // any exception thrown here cancels it with the exception message instead.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                    return;
                }
 
                // Both outcomes set the bubble flag explicitly, so the add goes ahead only after
                // the check has passed.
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
       

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) 
        {

            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            
            try
            {
                form.Freeze(true);
                var iDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (iDocument as UIUDOBean).LoadFromForm(form);
                // This follows the same steps as the add handler but uses the update check.
                if (!(iDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, iDocument.ErrorDescription);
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
            // Unlike the other handlers, this one looks the form up by the event's FormUID rather
            // than taking the active form. With no catch block, any failure propagates after the
            // form is unfrozen.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var iupdGrp = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (iupdGrp as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the Load user data source does not exist yet. The catch
                    // then creates it as a short number of size 5 and sets the same value.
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
            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            // The document is created outside the try, so only the later steps have their errors
            // turned into a cancelled event.
            var iDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
            try
            {
                form.Freeze(true);
                (iDocument as UIUDOBean).LoadFromForm(form);
                // The delete is cancelled only when CanDelete returns false; otherwise this
                // handler leaves the bubble flag unchanged.
                if (!iDocument.CanDelete())
                {
                    SetBubbleEvent(false, iDocument.ErrorDescription);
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
            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The record just loaded is read from the form into the document and then written
                // back, so the form shows what the document produces from those values.
                var iupdGrp = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (iupdGrp as UIUDOBean).LoadFromForm(form);
                (iupdGrp as UIUDOBean).LoadToForm(form);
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
            // Only forms of type "DORBEFEN_ItemTxtGrp" are handled, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
