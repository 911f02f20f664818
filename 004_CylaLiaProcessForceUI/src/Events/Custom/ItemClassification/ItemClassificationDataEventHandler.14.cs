/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_ItemClass" by creating an
 * item-classification UDO bean through UdoFactoryClass and moving data between the form and that
 * bean. Before add or update, the bean reads the form with LoadFromForm and then runs
 * LoadToFormBeforeAdd or LoadToFormBeforeUpdate; a false result or an exception cancels the
 * operation through SetBubbleEvent(false, message). Before delete, CanDelete decides whether the
 * delete goes ahead. After update and after load, LoadToForm repopulates the form. Every handler
 * freezes the form while it works and unfreezes it in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler: ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is committed, so a false bubble result here stops the record from
        /// being added.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form redrawing while the bean writes values; the finally
                // block unfreezes it even when an exception is caught.
                form.Freeze(true);


                API.Documents.ItemClassification.IItemClassification item = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                (item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // On failure the bean's ErrorDescription becomes the message shown when the add is
                // cancelled.
                if (!(item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, item.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, this clears the GroupName user data source on the active form, which
            // must already exist or Item throws.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                API.Documents.ItemClassification.IItemClassification item = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                (item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // Same validation as the add path, but through LoadToFormBeforeUpdate, which can
                // also cancel the update.
                if (!(item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, item.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this resolves the form from the event's FormUID rather
            // than the active form; there is no catch here, so exceptions propagate after the
            // finally unfreezes the form.
            SAPbouiCOM.Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" data source is not yet on the form, so the catch
                // creates it as a short number of size 5 and then sets it.
                try
                {

                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally { form.Freeze(false); }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                API.Documents.ItemClassification.IItemClassification c = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
            try
            {
                form.Freeze(true);
                (c as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a status bar message is shown by its key and the
                // delete is cancelled; when it returns true, the bubble result is left unchanged.
                if (!c.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, c.ErrorDescription);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }


        }

        /// <summary>
        /// After a record loads, the form values are read into a fresh bean and written straight
        /// back through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                API.Documents.ItemClassification.IItemClassification item = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                (item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (item as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only events whose FormTypeEx exactly matches the form type named in the EnableEvent
            // attribute reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
