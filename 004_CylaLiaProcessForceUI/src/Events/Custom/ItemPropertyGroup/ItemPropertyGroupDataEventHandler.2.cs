/*
 * Links the SAP Business One data events of the item property group form to an item property group
 * object built by UdoFactoryClass. Before add, update and delete, the form's values are read into
 * a new object, and its result decides whether the operation goes ahead. A false result or an
 * exception cancels the operation through SetBubbleEvent, and exceptions are shown on the status
 * bar. After an update, the form and object stored by the update-before handler are reused, so
 * that handler must run first. HandleEvent limits all of this to forms of type
 * DORBEFEN_ItemPrpGrp.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                // The form and object here are locals, so nothing is kept for later handlers.
                IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops
                    // the add.
                    this.SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                    // An exception cancels the add as well, after the message is shown.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign the tempForm and tempUdo members rather than locals, because
                // OnFormDataUpdateAfter reads them back later.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // If LoadToFormBeforeUpdate returns false, the update is cancelled.
                    this.SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure from adding the "Load" source is swallowed, so the refill below
                    // still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The "Load" user data source is set to "1" only after the form has been refilled
                // from the stored object.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                var formUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPropertyGroup) as IItemPropertyGroup;

                try
                {
                    // The form stays frozen while it is read, and the finally block unfreezes it
                    // even on error.
                    form.Freeze(true);
                    (formUdo as UIUDOBean).LoadFromForm(form);
                    // A failed CanDelete check cancels the delete and passes the object's
                    // ErrorDescription along.
                    if (!formUdo.CanDelete())
                    {
                        this.SetBubbleEvent(false, formUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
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
                    // A new object is filled from the form and then written straight back to the
                    // same form.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPropertyGroup) as IItemPropertyGroup;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // After the refill, every mode except view mode is set to OK mode, so a
                    // read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ItemPrpGrp are handled; every other form type
            // returns false.
            bool result = (businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp");
            return result;
        }
    }
}
