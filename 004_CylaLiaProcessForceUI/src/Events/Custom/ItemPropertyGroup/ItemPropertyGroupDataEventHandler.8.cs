/*
 * Runs the SAP Business One form data events (add, update, delete and load) for item property
 * group forms. Each handler asks UdoFactoryClass for an IItemPropertyGroup document, fills it from
 * the form with LoadFromForm, and then either writes it back to the form or checks it. The
 * before-events cancel the action through SetBubbleEvent(false) and show a status bar message when
 * the check fails or throws. An update is split across two calls: the before-handler stores the
 * form and document in tempForm and tempUdo, and the after-handler reuses them, so it depends on
 * the before-handler having run first for the same update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
        {

        }

        /// <summary>
        /// The bool returned by LoadToFormBeforeAdd decides whether the add goes ahead. If it
        /// throws, the user sees the error and the add is cancelled. The outer catch rethrows
        /// unchanged, so errors raised while building or filling the document propagate to the
        /// caller.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);

                try
                {
                    SetBubbleEvent((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm));

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reads
                // them after the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    // A false result, or an exception, stops the update from being committed.
                    SetBubbleEvent((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                    SetBubbleEvent(false);
                }



            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Reuses the document that OnFormDataUpdateBefore built and writes it back into the same
        /// form.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is swallowed, so a later update on the same form,
                    // where "Load" may already exist, still reaches the reload.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // The flag is set only after LoadToForm returns, so it is not set if the reload
                // throws.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletion is allowed only when the document loaded from the form passes CanDelete.
        /// Otherwise the delete is cancelled and the document's ErrorDescription is passed along as
        /// the reason.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;

                try
                {
                    // Freezing stops the form from repainting while it is read. The finally block
                    // unfreezes it even when loading or the check throws.
                    currentForm.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                try
                {
                    // The form is frozen across the full read-then-write round trip and thawed in
                    // finally.
                    currentForm.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                    // A form in view mode stays read-only. Any other mode is reset to OK after the
                    // reload.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx equals "DORBEFEN_ItemPrpGrp" are handled. Every
        /// other form type gets false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
