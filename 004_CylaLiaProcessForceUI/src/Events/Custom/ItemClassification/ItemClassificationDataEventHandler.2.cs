/*
 * Runs checks and refreshes for forms of type "DORBEFEN_ItemClass" around the add, update, delete
 * and load data events, using an item classification bean from UdoFactoryClass. The "before"
 * handlers copy the active form into a new bean and run its add, update or delete check. A failed
 * check or any exception cancels the event through SetBubbleEvent(false, ...), passing the bean's
 * ErrorDescription or the exception message. The "after" handlers write bean data back into the
 * form or reset user data sources. Each handler that freezes the form unfreezes it in a finally
 * block, so the form is unfrozen even when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [CylaLia.Core.UI.Attributes.EnableEvent(@"DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Checks the form data before an add; if the bean's check fails, passing false to
        /// SetBubbleEvent cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form that is active in the shared application connection, not the one
            // named by businessObjectInfo.FormUID.
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A fresh bean with an empty key is built on every event, so nothing from an
                // earlier event carries over.
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the check fails, and the reason is then
                // read from ErrorDescription.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the cast or the factory, also cancels the add
                // and shows its message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Resets the "GroupName" user data source to an empty string after every add.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same steps as the add check, but calls LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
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
            // Unlike the other handlers, this one finds the form by the FormUID of the event.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemClassification) as IItemClassification as UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "4".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // Reached when reading "Load" throws; the source is then created as a short
                    // number of size 5 and set.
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
        /// Blocks the delete when CanDelete returns false. On success SetBubbleEvent is never
        /// called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The bean is created outside the try block, so an exception from the factory here is
            // not caught by this handler.
            IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (itemClassification as UIUDOBean).LoadFromForm(form);
                if (!itemClassification.CanDelete())
                {
                    // Shows a status bar message by its resource key, then cancels the delete with
                    // the bean's own error description.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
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

        /// <summary>
        /// After a record loads, the form data goes into the bean and is then written back to the
        /// form through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                (itemClassification as UIUDOBean).LoadToForm(form);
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
            // Only forms of type "DORBEFEN_ItemClass" are handled. Other forms get none of these
            // handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
