/*
 * Runs the data events of the form type "DORBEFEN_ItemTxtGrp" for item text group documents. Each
 * handler gets a new item text group object from the factory and fills it from the form. The
 * handler then either lets the event continue or cancels it with a message through SetBubbleEvent.
 * Each form is frozen while it is read or written and unfrozen in a finally block. HandleEvent
 * limits these handlers to the one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// The attribute holds the same form type string that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The form's values are copied into the object, and LoadToFormBeforeAdd decides the
        /// result. False cancels the add with the object's ErrorDescription, and true lets it go
        /// on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The freeze is undone in finally, so the form is unfrozen even when loading
                // throws.
                form.Freeze(true);
                IItemTextGroup data = (UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup);
                (data as UIUDOBean).LoadFromForm(form);

                if (!(data as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                // Any exception also cancels the add, with the exception's message shown.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Nothing runs after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Works like the add check, but LoadToFormBeforeUpdate decides whether the update goes on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup data = (UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup);
                (data as UIUDOBean).LoadFromForm(form);

                if (!(data as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID instead of
            // the active form.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
                // Sets the user data source "Load" to "4". If reading it throws, the catch adds it
                // as a short number of size 5 and then sets it. There is no outer catch, so other
                // exceptions go to the caller once the form is unfrozen.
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
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try, so an error from the factory is not caught
            // here.
            IItemTextGroup data = (UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup);
            try
            {
                form.Freeze(true);
                (data as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete changes the bubble state. When deleting is allowed,
                // SetBubbleEvent is not called.
                if (!(data as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a load, values go from the form into the object and back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup documentObject = (UdoFactoryClass.CreateDocument("", ObjectTypes.ItemTextGroup) as IItemTextGroup);
                (documentObject as UIUDOBean).LoadFromForm(form);
                (documentObject as UIUDOBean).LoadToForm(form);


            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Equals makes an exact, case-sensitive match on FormTypeEx.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
