/*
 * Handles data events for DORBEFEN_ItemGrpGrp forms by creating a new item-group-group object
 * through UdoFactoryClass for each event and syncing it with the form. Before add and update, the
 * object's pre-save step decides whether the action goes ahead; before delete, CanDelete decides.
 * On failure, the object's ErrorDescription or the exception message goes to SetBubbleEvent. After
 * load and after update, the object is written back to the form. After update, the form's "Load"
 * user data source is also set to "4", which ItemGroupGroupEventHandler.OnMatrixLoadBefore counts
 * down. Each handler freezes the form while it works and unfreezes it in finally.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.CodeDom;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from Forms.ActiveForm rather than from businessObjectInfo, so the
            // active form has to be the one raising the event.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                var uiUdo = udo as UIUDOBean;

                uiUdo.LoadFromForm(activeForm);

                // On success the bubble is explicitly set to true, so the add proceeds.
                if (!uiUdo.LoadToFormBeforeAdd(activeForm))
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception cancels the add and passes its message along.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }       
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                var uiUdo = udo as UIUDOBean;

                uiUdo.LoadFromForm(activeForm);

                // Same pattern as the add path, but the update-specific pre-save step decides.
                if (!uiUdo.LoadToFormBeforeUpdate(activeForm))
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers here, this one finds the form by FormUID instead of taking
            // the active form.
            var activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {

                // A new object is written to the form without first being loaded from it.
                activeForm.Freeze(true);
                ((UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup) as UIUDOBean).LoadToForm(activeForm);
                try
                {
                    // With "4" stored, OnMatrixLoadBefore cancels the next four matrix loads
                    // (4→3→2→1→0) and then lets loads through again.
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // If reading the item throws, "Load" is treated as missing: it is added as a
                    // short number of length 5 and then set.
                    activeForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally

            {

                activeForm.Freeze(false);

            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try, so a failure in the factory is not caught by
            // this handler.
            IItemGroupGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;

            try
            {
                activeForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(activeForm);
                // If CanDelete returns false, the delete is cancelled with the object's
                // ErrorDescription.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }         
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (udo as UIUDOBean).LoadFromForm(activeForm);
                (udo as UIUDOBean).LoadToForm(activeForm);
            }
            catch (Exception ex)
            {
                // Unlike the DownTime load handler, a failure here also calls
                // SetBubbleEvent(false) with the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is case-sensitive, so only an exact FormTypeEx match reaches these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
