/*
 * Handles form data events (add, update, delete, load) for forms of type DORBEFEN_ItemTxtGrp,
 * registered through the EnableEvent attribute and confirmed again by HandleEvent. Each handler
 * asks UdoFactoryClass for a fresh item text group document and moves data between that object and
 * the form. The "before" handlers report their outcome through SetBubbleEvent, with the object's
 * ErrorDescription or the exception message when the outcome is negative. Each handler that
 * touches the form freezes it first and unfreezes it in a finally block, so the form is unfrozen
 * even when a step throws.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
    {
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
        {
        public ItemTextGroupDataEventHandler() : base()
            {
            }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try {
                form.Freeze(true);
                // The document object is created new on every call and is not kept between events,
                // so it must first be filled from the form before it can check or write anything.
                var itemTextGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup);
                (itemTextGroup as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd decides whether the add may go on. A false result passes the
                // object's ErrorDescription to SetBubbleEvent with a false flag.
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                else
                    SetBubbleEvent(true);
                }
            catch (Exception exc) 
                {
                    // Any exception along the way, including a failed cast that leaves the object
                    // null, gives a false bubble flag with the exception's message.
                    SetBubbleEvent(false, exc.Message);
                }
            finally
                {
                    form.Freeze(false);
                }
            }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            // Nothing is done after an add.
            return;
            }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)             
            {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
                {
                form.Freeze(true);
                var itemTextGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup);
                (itemTextGroup as UIUDOBean).LoadFromForm(form);
                
                // Same flow as the add handler, but LoadToFormBeforeUpdate makes the decision.
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            // The form is looked up by the event's FormUID rather than taken as the active form.
            // There is no catch here, so an exception leaves this method after the form is
            // unfrozen.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
                {
                form.Freeze(true);
                var itemTextGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup);
                (itemTextGroup as UIUDOBean).LoadToForm(form);
                try
                    {
                    // Item throws when the user data source "Load" does not exist yet. The catch
                    // then adds it as a short number of length 5 and sets the same value, so after
                    // either path "Load" holds "4".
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

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup;

            try
                {
                form.Freeze(true);
                (itemTextGroup as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete sets the bubble flag. When deletion is allowed,
                // SetBubbleEvent is not called at all.
                if (!itemTextGroup.CanDelete())
                    {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);                 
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
      
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
                {
                form.Freeze(true);
                var itemTextGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup);
                (itemTextGroup as UIUDOBean).LoadFromForm(form);
                (itemTextGroup as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
            // Only forms of type DORBEFEN_ItemTxtGrp are handled; the comparison is exact and
            // case-sensitive.
            if (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp"))
                return true;
            else 
                    return false;
            }
        }
    }
