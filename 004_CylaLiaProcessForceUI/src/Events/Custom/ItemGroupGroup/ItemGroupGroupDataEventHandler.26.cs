/*
 * Validates and refreshes the "DORBEFEN_ItemGrpGrp" form of SAP Business One around add, update,
 * delete and load events. Each handler gets a fresh item group group document from the factory and
 * loads it from the form. Before add, update or delete, the handler asks that document whether to
 * proceed and reports failure with its ErrorDescription through SetBubbleEvent. After an update or
 * load, it writes the document back to the form. The form is frozen while each handler runs and
 * unfrozen in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Controllers.UDO;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// HandleEvent below filters on this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [Log]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // A new, empty document is created for every event, so no state carries over
                // between events.
                var itemGroup = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)) as IItemGroupGroup;
                (itemGroup as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the document's ErrorDescription is
                // passed with false; otherwise SetBubbleEvent is called with no arguments.
                if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                else SetBubbleEvent();
            }
            catch (Exception ex)
            {
                // Any exception, including one from the factory or the casts, is reported with its
                // message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs even after a failure, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var itemGroup = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)) as IItemGroupGroup;
                (itemGroup as UIUDOBean).LoadFromForm(form);
                if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                else SetBubbleEvent();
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID rather
            // than taking the active form. It has no catch, so an exception propagates after the
            // form is unfrozen.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                try
                {
                    // The "Load" user data source is set to "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // When the first assignment throws, the source is added as a short number of
                    // size 5 and the assignment is repeated.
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
            // The document is created before the try block. An exception from the factory is
            // therefore not reported through SetBubbleEvent, and the form has not yet been frozen.
            var itemGroupGroup = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only on failure; unlike add and update, success makes
                // no call.
                if (!itemGroupGroup.CanDelete())
                {
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // The document reads the form's current values and then writes itself back to the
                // same form.
                var itemGroup = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)) as IItemGroupGroup;
                (itemGroup as UIUDOBean).LoadFromForm(form);
                (itemGroup as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemGrpGrp" are handled; every other form is
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
