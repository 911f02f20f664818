/*
 * Validates one user-defined object form's data before an add, update or delete, and refreshes the
 * form after a load or update. Each handler freezes the form and creates a fresh document with
 * UdoFactoryClass.CreateDocument. Most handlers then copy the form's values into it with
 * LoadFromForm, and either let the document check them or write them back with LoadToForm. The
 * form is unfrozen in a finally block. Results reach the framework through SetBubbleEvent: false
 * with a message cancels the action, and true lets it go on.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_ItemGrpGrp form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, the form's current values go into a new document, and LoadToFormBeforeAdd
        /// decides whether the add may continue. On false, the document's ErrorDescription is
        /// reported and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            SAPbouiCOM.Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form from redrawing while values are copied, and the finally
                // block unfreezes it even when an exception is thrown.
                activeForm.Freeze(true);
                API.Documents.ItemGroupGroup.IItemGroupGroup item = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemGrpGrp) as API.Documents.ItemGroupGroup.IItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(activeForm);
                if (!(item as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                {
                    SetBubbleEvent(false, item.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true, null);
            }
            catch (Exception e)
            {
                // Any exception cancels the add and uses the exception message as the reason.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same steps as the add check, but LoadToFormBeforeUpdate decides whether the
        /// update may continue.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                API.Documents.ItemGroupGroup.IItemGroupGroup item = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemGrpGrp) as API.Documents.ItemGroupGroup.IItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(activeForm);
                if (!(item as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                {
                    SetBubbleEvent(false, item.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true, null);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by businessObjectInfo.FormUID
            // instead of taking the active form.
            SAPbouiCOM.Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // There is no catch here, so an exception from LoadToForm or from the data source
                // calls still unfreezes the form and then reaches the caller.
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemGrpGrp) as API.Documents.ItemGroupGroup.IItemGroupGroup as UIUDOBean).LoadToForm(form);

                try
                {
                    // Item throws when the form has no "Load" user data source yet. The catch then
                    // adds it as a short number of length 5 and writes "4" again.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try block, so an exception from CreateDocument
            // is not turned into a cancelled delete.
            API.Documents.ItemGroupGroup.IItemGroupGroup item = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemGrpGrp) as API.Documents.ItemGroupGroup.IItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
            try
            {
                activeForm.Freeze(true);
                (item as UIUDOBean).LoadFromForm(activeForm);
                // If CanDelete returns false, the delete is cancelled with the document's
                // ErrorDescription. On success SetBubbleEvent is not called, so the event's
                // default outcome stands.
                if (!item.CanDelete())
                {
                    SetBubbleEvent(false, item.ErrorDescription);
                    return;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, its values are passed from the form into a new document and
        /// written back with LoadToForm. A failure cancels the event with the exception message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                API.Documents.ItemGroupGroup.IItemGroupGroup item = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemGrpGrp) as API.Documents.ItemGroupGroup.IItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                (item as UIUDOBean).LoadFromForm(activeForm);
                (item as UIUDOBean).LoadToForm(activeForm);
            }
            catch (Exception e)
            {

                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemGrpGrp reach these handlers; the comparison is
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
