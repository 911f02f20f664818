/*
 * Handles the data events of forms whose form type is "DORBEFEN_OIGroup", using the SAP Business
 * One UI API. Each handler creates an item group object through the factory, reads its values from
 * the active form, and then lets that object validate or refill the form. When the before-add or
 * before-update step returns false, or any exception is caught, the event is cancelled through
 * SetBubbleEvent with an error text. The form is frozen while this work runs and unfrozen in a
 * finally block, so an exception never leaves it frozen.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler() : base()
        {
        }


        /// <summary>
        /// LoadToFormBeforeAdd decides the outcome: false cancels the add with the object's
        /// ErrorDescription, and true lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.iItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(form, true);

                if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, only the "GroupName" user data source of the active form is cleared to an
        /// empty string.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same path as the add handler but calls LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.iItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(form, true);


                if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
          
            // The object is created before the try block, so an exception here is not caught and
            // the form has not been frozen yet.
            IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.iItemGroup) as IItemGroup;

            try
            {
                form.Freeze(true);
                (itemGroup as UIUDOBean).LoadFromForm(form);

                // When CanDelete returns true, SetBubbleEvent is not called here, and the delete
                // is not cancelled by this handler.
                if (!itemGroup.CanDelete())
                {
                    // Two things happen on refusal: a status bar message shown by its key, then a
                    // cancel that carries the object's ErrorDescription.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form's values are read into a new object, and
        /// LoadToFormAfterLoad then writes back to the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.iItemGroup) as IItemGroup;

                
                (itemGroup as UIUDOBean).LoadFromForm(form);
                (itemGroup as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_OIGroup" are handled. The comparison
            // is case-sensitive, so a differently cased form type is ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
