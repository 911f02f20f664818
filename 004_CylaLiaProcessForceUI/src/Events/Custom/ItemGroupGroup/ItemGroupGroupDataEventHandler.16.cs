/*
 * Validates and refreshes forms of type "DORBEFEN_ItemGrpGrp" as SAP Business One raises their
 * data events. Each handler builds a new ItemGroupGroup document through UdoFactoryClass and
 * copies the form into it or writes it back onto the form. The before-add, before-update and
 * before-delete handlers let that document's checks decide, through SetBubbleEvent, whether the
 * action goes on. Every handler freezes the form while it works and unfreezes it in a finally
 * block.
 */
#region Using
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
#endregion
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() { }

        /// <summary>
        /// Copies the form into a new document, then lets LoadToFormBeforeAdd decide whether the
        /// add proceeds. A false result cancels the add with the document's ErrorDescription. Any
        /// exception on the way also cancels it, with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                // The success branch calls SetBubbleEvent(true) explicitly, so both outcomes set
                // the bubble state.
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same steps as the before-add handler, using LoadToFormBeforeUpdate as the
        /// check.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Finds the form by the event's FormUID rather than taking the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                ((UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup) as UIUDOBean).LoadToForm(form);
                // Sets the user data source "Load" to "4". If reading it throws, it is created as
                // a short number of size 5 and then set. This handler has no outer catch, so other
                // exceptions unfreeze the form and then propagate.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, no SetBubbleEvent call is made, unlike the add and
                // update paths.
                if (!itemGroupGroup.CanDelete())
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Copies the loaded form into a new document and immediately writes that document back
            // to the same form.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                (itemGroupGroup as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts the handler to one form type by an exact, case-sensitive comparison of
            // FormTypeEx.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
