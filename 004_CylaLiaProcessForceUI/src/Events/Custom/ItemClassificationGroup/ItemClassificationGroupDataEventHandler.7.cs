/*
 * Checks and refreshes item classification group data on forms whose type is
 * "DORBEFEN_ItemClasGrp", the type HandleEvent accepts. Each handler takes the active form, asks
 * the factory for a new item classification group document and copies the form's values into it.
 * The add, update and delete handlers then ask the document to validate. Results go back through
 * SetBubbleEvent, which gets false and a message on failure. The form stays frozen while this runs
 * and is unfrozen in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.PersonalSettings;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {
        }

        /// <summary>
        /// A new document is built on every call, so no state carries over between events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUDO_ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the document's own ErrorDescription
                // becomes the message. When it returns true, SetBubbleEvent gets true with no
                // message.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from loading or validating are turned into a false result with the
                // exception text instead of being rethrown.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing here means an exception cannot leave the form frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUDO_ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                // This mirrors the add handler, but validation goes through
                // LoadToFormBeforeUpdate.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the document is created before the try block, so an
            // exception from the factory is not caught here.
            IItemClassificationGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUDO_ItemClasGroup) as IItemClassificationGroup;
            try
            {
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when deletion is refused. When CanDelete returns
                // true, this handler makes no call.
                if (!doc.CanDelete())
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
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
                // After a load, the form's values go into the document and LoadToForm writes them
                // back to the same form.
                IItemClassificationGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUDO_ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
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
            // This is an exact, case-sensitive match on FormTypeEx and has to stay equal to the
            // string in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
