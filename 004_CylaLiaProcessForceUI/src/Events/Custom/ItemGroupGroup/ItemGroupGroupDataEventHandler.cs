/*
 * Handles SAP Business One data events for one form type by passing each add, update, delete and
 * load through a newly created item-group-group document object. Before-events copy the form into
 * the object and run its checks. A failed check or an exception cancels the event through
 * SetBubbleEvent(false, message). After-events write object data back onto the form. Each handler
 * freezes the form while it works and unfreezes it in a finally block, so redrawing resumes even
 * when an exception is thrown.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;


    using Factory = API.Core.Factory;

    /// <summary>
    /// Registers the handler for data events of the "DORBEFEN_ItemGrpGrp" form type, matching the
    /// check in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than the form named by businessObjectInfo.FormUID, so
            // it assumes the form raising the event is the one in focus.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new document with an empty key is created on every call and keeps no state
                // between events, so the form is its only input.
                IItemGroupGroup item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(form);

                // A false result marks a failed pre-add check, and the add is cancelled with the
                // object's ErrorDescription.
                if (!(item as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, item.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add and passes on the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(form);

                // Same pattern as the add check, but it runs the object's pre-update rules.
                if (!(item as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, item.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the before-handlers, this handler finds the form by the FormUID on the event.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then creates it as a short number of length 5 and sets the same value. This
                    // handler has no outer catch, so other exceptions propagate after the form is
                    // unfrozen.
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemGroupGroup documentModel = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (documentModel as UIUDOBean).LoadFromForm(form);
                // A false result cancels the delete. When the check passes, no SetBubbleEvent call
                // is made here.
                if (!documentModel.CanDelete())
                {
                    SetBubbleEvent(false, documentModel.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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
                // Reads the loaded record from the form into the object, then writes the object
                // back onto the same form.
                IItemGroupGroup item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(form);
                (item as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                // An exception still calls SetBubbleEvent(false, ...), even though this is an
                // after-event.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses an exact, case-sensitive string comparison against the same type as the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp"));
        }
    }
}
