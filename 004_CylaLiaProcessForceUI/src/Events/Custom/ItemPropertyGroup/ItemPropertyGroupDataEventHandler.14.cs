/*
 * Runs business checks for the DORBEFEN_ItemPrpGrp user form around its SAP Business One data
 * events: add, update, delete and load. Each handler gets an item property group document from
 * UdoFactoryClass and fills it from the form with LoadFromForm. The before handlers then let that
 * document decide whether the action may go on. Update is the one two-step flow:
 * OnFormDataUpdateBefore keeps the form and document in the instance fields tempForm and tempUdo,
 * and OnFormDataUpdateAfter writes the document back from those fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // A new document is created for every event, so nothing carries over from earlier
                // adds.
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Any) as IItemPropertyGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The document's own result from LoadToFormBeforeAdd becomes the bubble-event
                    // flag, so a false result cancels the add in the SAP UI API.
                    this.SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", new object[] { e.Message });
                    // If LoadToFormBeforeAdd throws, the message is shown on the status bar and
                    // the add is cancelled rather than let through.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are stored in fields, not locals, because
                // OnFormDataUpdateAfter reuses this same document after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Any) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    this.SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", new object[] { e.Message });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler relies on OnFormDataUpdateBefore having run first on this instance to set
        /// tempForm and tempUdo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from Add is swallowed, so a form that already holds a Load source
                    // from an earlier update still reaches the lines below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Load is set to "1" only after LoadToForm has finished writing the document back
                // into the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Any) as IItemPropertyGroup;
                try
                {
                    // The form stays frozen while it is read, and the finally block unfreezes it
                    // even when LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the delete is cancelled and the document's
                    // ErrorDescription is passed along with the refusal.
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", new object[] { e.Message });
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Any) as IItemPropertyGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // A form in view mode is left as it is; any other form is set to OK mode, the
                    // mode for a record with no pending changes.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", new object[] { e.Message });
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Only events from the DORBEFEN_ItemPrpGrp form type are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
