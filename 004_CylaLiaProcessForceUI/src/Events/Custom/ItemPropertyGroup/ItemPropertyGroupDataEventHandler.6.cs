/*
 * Handles data events for forms of type "DORBEFEN_ItemPrpGrp". Each handler gets an item property
 * group document from UdoFactoryClass and fills it from the current form. The "before" handlers
 * then pass the document's yes/no answer to SetBubbleEvent to let the add, update or delete go
 * ahead or cancel it. An update spans two events: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before handler
 * must run first for the same update. Inner catches show a status bar error and cancel the event,
 * while the outer catches rethrow unchanged.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal partial class ItemPropertyGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IPG) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    // The boolean from LoadToFormBeforeAdd decides the add. An exception is
                    // treated as a failed check: the add is cancelled with the error text.
                    SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reads
                // the same form and document after the update has been saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IPG) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure to add the "Load" user data source is ignored, for example when
                    // an earlier update on this form already created it. The reload and the value
                    // assignment below still run.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // The flag is set only after LoadToForm succeeds. If the reload throws, the
                // exception is rethrown and the value is not set.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sap_form = businessObjectInfo.CurrentForm;
                var udo_ = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IPG) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                try
                {
                    // Freezing stops the form redrawing while it is read. The finally block
                    // unfreezes it on success, on the early return and on an exception.
                    sap_form.Freeze(true);
                    (udo_ as API.Core.UIUDOBean).LoadFromForm(sap_form);
                    // A document that refuses deletion cancels the event and passes its
                    // ErrorDescription as the message. Otherwise the bubble state is left
                    // untouched.
                    if (!udo_.CanDelete())
                    {
                        SetBubbleEvent(false, udo_.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    sap_form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sap_form = businessObjectInfo.CurrentForm;
                try
                {
                    sap_form.Freeze(true);
                    var udo_ = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IPG) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                    (udo_ as API.Core.UIUDOBean).LoadFromForm(sap_form);
                    (udo_ as API.Core.UIUDOBean).LoadToForm(sap_form);
                    // After reloading, the form is set to OK mode so the freshly loaded data does
                    // not show as unsaved changes. A form in view mode is left alone so it stays
                    // read-only.
                    if (sap_form.Mode != BoFormMode.fm_VIEW_MODE)
                        sap_form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    sap_form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events raised by this form type are handled. Every other form type returns
                // false, so none of the handlers above run for it.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
