/*
 * Validates and refreshes the data of the item group group user form around SAP Business One add,
 * update, delete and load events. Each handler freezes the form and creates a fresh
 * IItemGroupGroup through UdoFactoryClass. It then copies the form's values into that document
 * with LoadFromForm, or writes document values back with LoadToForm. The before-handlers cancel
 * the event through SetBubbleEvent, passing the document's ErrorDescription or the exception
 * message. The form is unfrozen in a finally block on every path, including failure.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_ItemGrpGrp" form type; HandleEvent repeats the same
    /// check so events from other forms are ignored.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Blocks the add when LoadToFormBeforeAdd returns false. On success the bubble flag is set
        /// to true explicitly.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than the one named by businessObjectInfo.FormUID, so it
            // relies on the form raising the event being the active one.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.uotItemGroupGroup) as IItemGroupGroup;

                ((itemGroupGroup as UIUDOBean)).LoadFromForm(form);
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the factory or from loading also cancel the add, with the
                // exception text as the message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing here runs even after an exception; otherwise the form would stay
                // frozen and stop repainting.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same sequence as the add check, but validation goes through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.uotItemGroupGroup) as IItemGroupGroup;

                ((itemGroupGroup as UIUDOBean)).LoadFromForm(form);
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        /// <summary>
        /// Finds the form by the event's FormUID instead of the active form. There is no catch
        /// block, so exceptions propagate to the caller after the finally unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemGroupGroup item = UdoFactoryClass.CreateDocument("", ObjectTypes.uotItemGroupGroup) as IItemGroupGroup;
                (item as UIUDOBean).LoadToForm(form);

                // Item throws when the "Load" user data source does not exist yet. The catch then
                // adds it as a short number of length 5 and sets the same value "4".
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

        /// <summary>
        /// The document is created outside the try block, so a factory exception is neither caught
        /// nor turned into a cancelled event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.uotItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                
                (doc as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete changes the bubble flag. A permitted delete leaves the
                // flag as the base class has it.
                if (!doc.CanDelete())
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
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

        /// <summary>
        /// Round-trips the loaded values from the form into the document and back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var item = UdoFactoryClass.CreateDocument("", ObjectTypes.uotItemGroupGroup) as IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(form);
                (item as UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                // A failure here is reported through SetBubbleEvent rather than rethrown.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison. A null FormTypeEx would
            // throw here instead of returning false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
