/*
 * Handles data events of forms whose FormTypeEx is "DORBEFEN_ItemClass" by routing them through a
 * new item classification document built by the UDO factory. Before add and update, the document
 * is filled from the active form and validates itself; a false result or an exception cancels the
 * event with an error text. Before delete, the event is cancelled when the document reports it
 * cannot be deleted. After load and update, document data is written back to the form, and after
 * add the "GroupName" user data source is cleared. Every handler except add-after freezes the form
 * while it works and unfreezes it in a finally block.
 */
using System;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Application;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Workstation;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Documents.ItemClassification;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {

        public ItemClassificationDataEventHandler() : base()
        {

        }

        /// <summary>
        /// LoadToFormBeforeAdd decides the outcome. False cancels the add with the document's
        /// ErrorDescription, and a thrown exception cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, itemClassification.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Running in finally unfreezes the form even when loading or validation throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Resets GroupName once the add has gone through, so the next entry starts with it
            // empty.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Mirrors the add-before handler but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, itemClassification.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by businessObjectInfo.FormUID instead of taking the active form as
            // the other handlers do.
            SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification as UIUDOBean).LoadToForm(form);

                // Sets the "Load" user data source to "4". If setting it throws for any reason,
                // the catch adds "Load" as a short number of size 5 and sets it again.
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
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// An exception here is not caught by this method. This also happens before the freeze, so
        /// the form is not frozen yet.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemClassification cls = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
            try
            {
                Form.Freeze(true);
                (cls as UIUDOBean).LoadFromForm(Form);
                // Only a refusal sets the bubble event, and an allowed delete leaves it as the
                // base class has it.
                if (!cls.CanDelete())
                {
                    // Shows the localized message for this key on the status bar, then cancels the
                    // delete with the document's own error text.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    base.SetBubbleEvent(false, cls.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// Round-trips the form through the document: LoadFromForm reads the loaded record, then
        /// LoadToForm writes the document's view of it back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);
                (itemClassification as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                // An exception during the load is reported by setting the bubble event to false
                // with its message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx, so every other
        /// form's data events are skipped.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            bool Result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            return Result;
        }
    }
}
