/*
 * Reacts to the add, update, delete and load data events of the DORBEFEN_ItemClass form, with
 * HandleEvent as the filter that admits only that form type. Each handler creates a new item
 * classification object from the factory with an empty key. The Before handlers copy the form into
 * that object, check it, and report the result through SetBubbleEvent so a failure carries its
 * error text. The After handlers reset or refill form state. Each handler except
 * OnFormDataAddAfter freezes the form only while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the active form, on the view that the form raising the add is the one in focus.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new object is built on every event, so no state is kept between events.
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // The object is first filled from the form, and only then does LoadToFormBeforeAdd
                // decide the outcome. A false result passes the object's ErrorDescription to
                // SetBubbleEvent.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)itemClassification).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // An exception from loading or checking is also reported through SetBubbleEvent
                // with false, using the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the GroupName user data source on the active form once the add is done.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // Follows the same pattern as the add handler, but checks the data with
                // LoadToFormBeforeUpdate.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)itemClassification).ErrorDescription);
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
            // Finds the form by the event's FormUID, not by whichever form is active.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws if the Load data source does not exist yet. The catch then adds
                    // it as a short number of size 5 and sets the same value.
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
            // The object is created before the try, so an exception from the factory is not turned
            // into a SetBubbleEvent call.
            IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (itemClassification as UIUDOBean).LoadFromForm(form);
                // When CanDelete is true, SetBubbleEvent is not called here at all. When it is
                // false, a status bar message is shown first, and then SetBubbleEvent gets false
                // with the object's error text.
                if (!((IUDOBean)itemClassification).CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ((IUDOBean)itemClassification).ErrorDescription);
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Runs a round trip from the form into the object and back into the same form
                // after a record loads.
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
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

        /// <summary>
        /// Only forms of type DORBEFEN_ItemClass are passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string equality on FormTypeEx.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
