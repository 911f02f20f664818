/*
 * Checks and prepares item group form data around add, update, delete and load events on the SAP
 * Business One UI. Each handler reads the active form, builds a new item group object from the
 * factory, fills it from that form and lets the object decide whether the event may go on, passing
 * the verdict and any error text to SetBubbleEvent. The form is frozen during this work and
 * unfrozen in a finally block, so redrawing resumes even after an exception. HandleEvent limits
 * all of this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using PBusinessObjectInfo = CylaLia.Core.UI.Events.PBusinessObjectInfo;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that finally can unfreeze it; an exception from
            // this read is not caught here.
            var formObj = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formObj.Freeze(true);

                // A new object is built for each event, so no item group state is kept between
                // events. If the factory result is not an IItemGroup, the as casts yield null and
                // the next call throws a NullReferenceException, which the catch turns into a
                // false bubble with its message.
                var itemGroupObj =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemGroup) as IItemGroup);
                (itemGroupObj as UIUDOBean).LoadFromForm(formObj, true);

                // A false return refuses the add, and the object's ErrorDescription becomes the
                // reason given.
                if (!(itemGroupObj as UIUDOBean).LoadToFormBeforeAdd(formObj))
                {
                    SetBubbleEvent(false, (itemGroupObj as IUDOBean).ErrorDescription);
                    return;
                }

                // Success is stated explicitly rather than left to a default.
                SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formObj.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Once the add has gone through, the GroupName user data source is reset to an
                // empty string. The catch only rethrows, so any failure passes to the caller
                // unchanged.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value =
                    "";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formObj = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formObj.Freeze(true);

                // Same steps as the add check, except that LoadToFormBeforeUpdate makes the
                // decision. Add and update pass true to LoadFromForm, while delete and load use
                // its default.
                var itemGroupObj =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemGroup) as IItemGroup);
                (itemGroupObj as UIUDOBean).LoadFromForm(formObj, true);

                if (!(itemGroupObj as UIUDOBean).LoadToFormBeforeUpdate(formObj))
                {
                    SetBubbleEvent(false, (itemGroupObj as IUDOBean).ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formObj.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formObj = ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the object is created outside the try, so a factory
            // exception is not turned into a false bubble.
            var itemGroupObj =
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemGroup) as IItemGroup);
            try
            {
                formObj.Freeze(true);
                (itemGroupObj as UIUDOBean).LoadFromForm(formObj);

                // When deletion is refused, a localized status bar message is shown by its key
                // before the bubble is set to false. When deletion is allowed, no SetBubbleEvent
                // call is made.
                if (!(itemGroupObj as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, (itemGroupObj as IUDOBean).ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formObj.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formObj = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formObj.Freeze(true);

                var itemGroupObj =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemGroup) as IItemGroup);
                (itemGroupObj as UIUDOBean).LoadFromForm(formObj);
                (itemGroupObj as UIUDOBean).LoadToFormAfterLoad(formObj);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formObj.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIGroup" are routed here. The string must match the one in
            // the EnableEvent attribute, or these handlers never run for that form.
            var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            return result;
        }
    }
}
