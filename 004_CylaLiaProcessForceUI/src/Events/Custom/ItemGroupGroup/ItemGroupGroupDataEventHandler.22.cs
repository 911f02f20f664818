/*
 * Handles data events of forms of type "DORBEFEN_ItemGrpGrp" by creating a fresh item-group-group
 * document from the factory for each event, filling it from the form, and then either validating
 * it or writing it back. The before-add, before-update and before-delete handlers pass the
 * document's result to SetBubbleEvent to decide whether the data operation continues, with the
 * document's ErrorDescription or an exception's message. The after-update and after-load handlers
 * refresh the form from the document. Each handler that touches the form freezes it and unfreezes
 * it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The attribute uses the same object type string that HandleEvent checks and that the factory
    /// is given.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        [LogAspect]
        public ItemGroupGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new document from the active form and lets LoadToFormBeforeAdd decide: false
        /// cancels the add with the document's ErrorDescription, and true lets it proceed.
        /// </summary>
        [LogAspect]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Application = ConnectionHolder.Application;
            var form = Application.Forms.ActiveForm;
            try
            {
                // The form stays frozen while it is read and written, and the finally unfreezes it
                // even when an exception is caught.
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemGrpGrp) as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown when a cast yields null and a member is
                // called on it, cancels the event with the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogAspect]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same steps as before add, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        [LogAspect]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Application = ConnectionHolder.Application;
            var form = Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemGrpGrp) as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        /// <summary>
        /// Takes the form from the event's FormUID rather than the active form, reloads it from the
        /// document, then sets the user data source "Load" to "4". With no catch here, an exception
        /// leaves the method after the form is unfrozen.
        /// </summary>
        [LogAspect]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var application = GetApplication();
            var form = application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemGrpGrp) as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                (ItemGroupGroup as UIUDOBean).LoadToForm(form);
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // When reading "Load" throws, the source is treated as absent, so it is added
                    // as a short number of size 5 and then set.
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
        /// The document is created outside the try, so a factory exception propagates instead of
        /// cancelling the event. Only a false CanDelete or a caught exception sets the bubble to
        /// false; otherwise no bubble value is set here.
        /// </summary>
        [LogAspect]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Application = ConnectionHolder.Application;
            var form = Application.Forms.ActiveForm;
            IItemGroupGroup ItemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemGrpGrp) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!ItemGroupGroup.CanDelete())
                    SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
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

        /// <summary>
        /// Reloads the active form from a document that was filled from that same form, and an
        /// exception cancels the event with its message.
        /// </summary>
        [LogAspect]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Application = ConnectionHolder.Application;
            var form = Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemGrpGrp) as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                (ItemGroupGroup as UIUDOBean).LoadToForm(form);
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

        [LogAspect]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact, case-sensitive match on FormTypeEx routes the event to this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
