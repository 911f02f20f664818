/*
 * Handles form data events for the item group group document form by building a new document
 * object from the factory for each event and moving data between it and the form. Before add and
 * before update, the form's values are copied into the document and checked. The outcome is passed
 * to SetBubbleEvent, with the document's ErrorDescription or an exception message on failure.
 * Before delete, only a refusal from CanDelete is reported. After update and after load, the
 * document writes back into the form, and after update a "Load" user data source is set and is
 * created if absent. Handlers that touch the form freeze it and unfreeze it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The same form type string is compared again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base() { }
        #region Form Data Events
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken as the application's active form here, while OnFormDataUpdateAfter
            // looks it up by the event's FormUID.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing holds back redraws while values are moved, and the finally block
                // unfreezes the form even when loading throws.
                form.Freeze(true);
                // A new document with an empty key is created on every event, so no document state
                // carries over between events.
                IItemGroupGroup dbDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_UDO_ItemGroupGroup) as IItemGroupGroup;
                (dbDocument as UIUDOBean).LoadFromForm(form);
                // LoadFromForm has to run first so this check sees the values on the form; on
                // false, the document's ErrorDescription becomes the message.
                if (!(dbDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, dbDocument.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                // Exceptions from creating, loading or checking the document are turned into a
                // false result with their message instead of leaving the handler.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup dbDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_UDO_ItemGroupGroup) as IItemGroupGroup;
                (dbDocument as UIUDOBean).LoadFromForm(form);
                // This mirrors the add path, but the check is LoadToFormBeforeUpdate.
                if (!(dbDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, dbDocument.ErrorDescription);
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is found through the event's FormUID rather than through the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_UDO_ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                // Item throws when no "Load" source exists yet; the catch then adds it as a short
                // number of size 5 and sets the value. Later updates on the same form reuse that
                // source.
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

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure here is not caught and happens
            // before the form is frozen.
            IItemGroupGroup dbDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_UDO_ItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (dbDocument as UIUDOBean).LoadFromForm(form);
                // Only a refusal sets the result; when CanDelete returns true, the bubble state is
                // left as it was.
                if (!dbDocument.CanDelete())
                {
                    SetBubbleEvent(false, dbDocument.ErrorDescription);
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form's values are loaded into the document and then written back through
                // LoadToForm, which refreshes the form from the document.
                IItemGroupGroup dbDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_UDO_ItemGroupGroup) as IItemGroupGroup;
                (dbDocument as UIUDOBean).LoadFromForm(form);
                (dbDocument as UIUDOBean).LoadToForm(form);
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
        #endregion

        #region Custom Events
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler reacts only to forms whose FormTypeEx is exactly "DORBEFEN_ItemGrpGrp"; the
            // match is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
        #endregion
    }
}
