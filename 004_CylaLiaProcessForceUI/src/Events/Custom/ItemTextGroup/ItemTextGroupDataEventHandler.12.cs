/*
 * Handles data events for forms of type "DORBEFEN_ItemTxtGrp" by creating a fresh item text group
 * object from the factory in each handler, loading it from or into the form, and reporting the
 * outcome through SetBubbleEvent. The before-add and before-update handlers run a check and pass
 * true, or false with the object's ErrorDescription. Before-delete asks CanDelete, and
 * update-after and load-after write the object back to the form. Every handler with a body freezes
 * the form while it works and unfreezes it in finally. No state is kept between calls.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {

        }

        /// <summary>
        /// Loads the form into a new object, and then LoadToFormBeforeAdd decides what is reported.
        /// True is passed when it succeeds. False is passed with ErrorDescription when it fails, or
        /// with the exception message when anything throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the active form, not looked up by businessObjectInfo.FormUID
            // as in the update-after handler.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(true);
                else
                    this.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Does nothing after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same sequence as the before-add handler, but the check is
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(true);
                else
                    this.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Looked up by the event's FormUID. There is no catch here, so an exception propagates
            // to the caller after finally unfreezes the form.
            SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item("Load") throws when the data source does not exist yet. The catch then
                    // adds it as a short number of size 5 and sets the same value, so later calls
                    // take this first path. Any other exception from this line also leads to the
                    // Add.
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

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try, so a factory failure is not caught here and
            // happens before the form is frozen.
            CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup);
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called at all.
                if (!udo.CanDelete())
                    this.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {

                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Reads the form into the object and then writes that same object back into the form. On
        /// an exception it passes false with the message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemTxtGrp" are handled, the same type named in
            // EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
