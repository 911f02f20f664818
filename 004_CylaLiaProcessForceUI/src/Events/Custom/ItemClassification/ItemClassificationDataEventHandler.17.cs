/*
 * Handles data events of the item classification form by copying the form into a new item
 * classification object from the UDO factory and letting that object act on it. Before add, update
 * and delete, the object can cancel the action through SetBubbleEvent(false, ...), passing either
 * its ErrorDescription or an exception message. After a load or an update, the object writes its
 * data back to the form. Every handler except OnFormDataAddAfter freezes the form while it works
 * and unfreezes it in a finally block. HandleEvent restricts all of this to the form type named in
 * the attribute.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.UI.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form comes from ActiveForm, not from businessObjectInfo.FormUID. The object is
        /// filled from the form, and LoadToFormBeforeAdd then decides: false cancels the add with
        /// the object's error text, and true lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oBaseForm;
            IItemClassification oItemClass;
            oBaseForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oBaseForm.Freeze(true);
                oItemClass = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassification) as IItemClassification;

                (oItemClass as API.Core.UIUDOBean).LoadFromForm(oBaseForm);

                if (!(oItemClass as API.Core.UIUDOBean).LoadToFormBeforeAdd(oBaseForm))
                {
                    SetBubbleEvent(false, oItemClass.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }

            }
            catch (Exception ex)
            {
                // Any exception cancels the add and shows its message instead of escaping to the
                // caller.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally lets the form redraw even when loading or validation
                // throws.
                oBaseForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, this clears the GroupName user data source on the active form. It has
            // no try block around it.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// This follows the same steps as the add check, but the decision comes from
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oBaseForm;
            IItemClassification oItemClass;

            oBaseForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oBaseForm.Freeze(true);
                oItemClass = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassification) as IItemClassification;

                (oItemClass as API.Core.UIUDOBean).LoadFromForm(oBaseForm);
                if (!(oItemClass as API.Core.UIUDOBean).LoadToFormBeforeUpdate(oBaseForm))
                {
                    SetBubbleEvent(false, oItemClass.ErrorDescription);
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
                oBaseForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oBaseForm;
            // Unlike the other handlers, this one finds its form by businessObjectInfo.FormUID.
            oBaseForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                oBaseForm.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassification) as IItemClassification as API.Core.UIUDOBean).LoadToForm(oBaseForm);
                try
                {
                    // This sets the Load user data source to "4". If accessing it throws, for
                    // example because it does not exist yet, the catch adds it as a short number
                    // of size 5 and sets it again.
                    oBaseForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {

                    oBaseForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    oBaseForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }



            }
            finally
            {
                // There is no catch clause, so an exception from LoadToForm propagates after the
                // form is unfrozen.
                oBaseForm.Freeze(false);
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oBaseForm;
            IItemClassification oItemClass;

            oBaseForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created outside the try block, so a factory failure here is not turned
            // into a cancelled delete.
            oItemClass = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassification) as IItemClassification;
            try
            {
                oBaseForm.Freeze(true);
                (oItemClass as API.Core.UIUDOBean).LoadFromForm(oBaseForm);

                // When CanDelete returns false, a status-bar message is shown by its resource key
                // and the delete is cancelled. When it returns true, SetBubbleEvent is not called
                // here.
                if (!oItemClass.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, oItemClass.ErrorDescription);
                }

            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oBaseForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oBaseForm;
            IItemClassification oItemClass;
            oBaseForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oBaseForm.Freeze(true);

                // The object reads from the form and then writes straight back to it, so the form
                // content passes through the object after each load.
                oItemClass = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassification) as IItemClassification;
                (oItemClass as API.Core.UIUDOBean).LoadFromForm(oBaseForm);
                (oItemClass as API.Core.UIUDOBean).LoadToForm(oBaseForm);

            }
            catch (Exception ex)
            {
                // A failure during this round trip is reported through SetBubbleEvent with the
                // exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oBaseForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemClass" are handled; this matches the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
