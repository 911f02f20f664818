/*
 * Handles data events of one form type for item groups. Before add and update, it builds a fresh
 * item group object from the factory, fills it from the active form, and runs the matching
 * before-step. The result goes to SetBubbleEvent, with the object's error description on failure.
 * Before delete it asks the object whether it can be removed, and after load it copies the form
 * data back through the object. Each step runs with the form frozen, and the finally block
 * unfreezes it.
 */
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler:ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try, so an exception from ActiveForm escapes without
            // reaching Freeze or the finally block.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new object is created per event, so nothing carries over between events; if
                // the factory result is not an IItemGroup or UIUDOBean, the cast gives null and
                // the next call throws into the catch.
                IItemGroup currentPForceBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (currentPForceBean as UIUDOBean).LoadFromForm(form, true);
                // Only the boolean result decides what goes to SetBubbleEvent; on false, the
                // message is the object's ErrorDescription.
                if (!(currentPForceBean as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, currentPForceBean.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also passes false to SetBubbleEvent, with the exception message
                // instead of the object's error.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the GroupName user data source on the form that is active after the add.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = ""; 
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroup currentPForceBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (currentPForceBean as UIUDOBean).LoadFromForm(form, true);
                // Same flow as add, but calls the update variant of the before-step.
                if (!(currentPForceBean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, currentPForceBean.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Nothing runs after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the object is created outside the try, so a factory
            // exception here is not caught.
            IItemGroup ItemGroupBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
            try
            {
                form.Freeze(true);
                (ItemGroupBean as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is only called when deletion is refused; when CanDelete is true,
                // this handler passes nothing to it.
                if (!ItemGroupBean.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ItemGroupBean.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // LoadFromForm is called without the second argument that the add and update paths
                // pass as true.
                IItemGroup currentPForceBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (currentPForceBean as UIUDOBean).LoadFromForm(form);
                (currentPForceBean as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals this exact string are handled; the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
