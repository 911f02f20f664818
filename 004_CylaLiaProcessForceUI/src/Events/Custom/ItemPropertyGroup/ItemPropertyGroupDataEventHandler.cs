/*
 * Validates and reloads item property group data around the add, update, delete and load events of
 * its form. Each handler gets a new item property group document from the factory and fills it
 * from the current form with LoadFromForm. Before-handlers then run a check (LoadToFormBeforeAdd,
 * LoadToFormBeforeUpdate or CanDelete) and pass the result to SetBubbleEvent, which lets the event
 * go on or cancels it. After-handlers write the document back into the form with LoadToForm. In
 * every handler except the update-after one, any exception is shown on the status bar and the
 * event's bubble flag is set to false.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.Core.UI.Attributes;using CylaLia.Core.UI.Tools;using CylaLia.ProcessForce.BaseLayer;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [Log]
    [EnableCompileTimeDebugLogging]
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
            : base()
        { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            // A new document is created on each event, so no document state is kept between
            // events.
            IItemPropertyGroup tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptItemPropertyGroup);
            ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops the
                // add before it is saved.
                SetBubbleEvent(((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception ex)
            {
                // Any exception thrown while checking also cancels the add, after its message is
                // shown on the status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptItemPropertyGroup);
            ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                // The same pattern as the add check applies here: a false result or an exception
                // cancels the update.
                SetBubbleEvent(((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptItemPropertyGroup);
            ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                // The empty catch ignores a failed Add, such as when a "Load" source is already on
                // the form from an earlier update, so the handler still goes on to LoadToForm.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
            // The value is set only after LoadToForm returns, and an exception from LoadToForm
            // leaves this handler uncaught.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptItemPropertyGroup);
            try
            {
                // Freezing stops the form from redrawing while it is read, and the finally block
                // unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // When CanDelete returns false, the delete is cancelled and the document's
                // ErrorDescription is passed along as the message.
                if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, ((API.Core.IUDOBean)tempUdo).ErrorDescription);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemPropertyGroup tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptItemPropertyGroup);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Writing values through LoadToForm can mark the form as changed, so forms not in
                // view mode are set back to OK mode, while view mode is left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }

        /// <summary>
        /// The form type compared here is the same string given to the EnableEvent attribute on the
        /// class, so changing one requires changing the other.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms of type DORBEFEN_ItemPrpGrp reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
