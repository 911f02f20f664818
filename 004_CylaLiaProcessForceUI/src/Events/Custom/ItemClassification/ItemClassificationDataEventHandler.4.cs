/*
 * Handles SAP Business One data events for "DORBEFEN_ItemClass" forms, checking and refreshing an
 * item classification document around add, update, delete and load. Each handler asks
 * UdoFactoryClass for a new item classification object. It then copies the form's values into it
 * with LoadFromForm, writes its state back with LoadToForm, or both. The before-events cancel the
 * operation by passing false and a message to SetBubbleEvent. Every handler except
 * OnFormDataAddAfter freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
           
        }
        /// <summary>
        /// The add goes ahead only if LoadToFormBeforeAdd returns true. If it returns false, the
        /// add is cancelled with the object's ErrorDescription. If anything throws, the add is
        /// cancelled with the exception message instead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Because the unfreeze sits in finally, a failed load or validation still leaves
                // the form unfrozen.
                form.Freeze(true);
                
                IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                (itemClassification as UIUDOBean).LoadFromForm(form);
                
                if(!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, itemClassification.ErrorDescription);
                else SetBubbleEvent(true);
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


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read from the active form rather than from businessObjectInfo.FormUID.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }


        /// <summary>
        /// Follows the same pattern as the add check, but uses LoadToFormBeforeUpdate to decide
        /// whether the update may proceed.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                (itemClassification as UIUDOBean).LoadFromForm(form);

                if(!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form)) SetBubbleEvent(false, itemClassification.ErrorDescription);
                else SetBubbleEvent(true);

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
            // The form is looked up by the event's FormUID. There is no catch, so an exception
            // here propagates to the caller after the form is unfrozen.
            Form form = (this.GetApplication().Forms.Item(businessObjectInfo.FormUID));

            try
            {
                form.Freeze(true);
                IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                (itemClassification as UIUDOBean).LoadToForm(form);

                // Item throws when the "Load" source does not exist yet. The catch then adds it as
                // a short number of length 5 and sets the value again.
                try
                {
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
            // The object is created outside the try, so a factory failure here is not turned into
            // a cancelled delete.
            IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
            try
            {
                form.Freeze(true);

                (itemClassification as UIUDOBean).LoadFromForm(form);
               
                // SetBubbleEvent is called only when deletion is refused. When CanDelete returns
                // true, the bubble state is left as it already was.
                if (!(itemClassification as IUDOBean).CanDelete())
                {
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
        /// Reads the form into a new object and writes it straight back, so the object's LoadToForm
        /// logic is applied to freshly loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                IItemClassification itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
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
        /// Only forms of type "DORBEFEN_ItemClass" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is an ordinal, case-sensitive comparison, so any other form type
            // or casing is ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
