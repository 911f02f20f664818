/*
 * Handles item events on the routing form. After a selection in the operation combo box, it
 * refreshes the resources for the chosen operation code and keeps OK mode if the form had it.
 * After a changed listed item is validated, it round-trips add-mode data through a new routing
 * document and clears distribution-rule codes for an edited resource row. After a resize, it
 * adjusts the layout. A static helper marks the form changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Notification;
using CylaLia.ProcessForce.Implementations.MANAGER;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Exceptions;
using CylaLia.ProcessForce.UI.Utils;
using System;
using SAPbouiCOM;
using Application = SAPbouiCOM.Framework.Application;
using API_Documents = CylaLia.ProcessForce.API.Documents;
using API_Utils = CylaLia.ProcessForce.API.Utils;
using UI_Security = CylaLia.ProcessForce.UI.Security;
using UI_Utils = CylaLia.ProcessForce.UI.Utils;
using Exceptions=CylaLia.Core.Common.Exceptions;
using CylaLia.Core.UI.Events.Custom;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]         
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rtgOprCbx")
            {
                Form form = itemEvent.CurrentForm;
                bool isOK_MODE = form.Mode == BoFormMode.fm_OK_MODE;
                string OprCd = form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx;

                RoutingEventHandler.ResourceComboBoxChanged(form, OprCd, true);

                // The mode is read before the refresh. If the form was in OK mode, it is put back,
                // so the combo change alone leaves the mode as it was.
                if (isOK_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
        }

        internal static void SetUpdateFormModeHelper(Form form)
        {
            // Find mode is left untouched, so a search form is never switched to update mode.
            if (form.Mode != BoFormMode.fm_FIND_MODE)
                try
                {
                    FormTools.ClickOnCheckBox(form, "dataChdChx");
                }
                catch
                {
                    // If clicking the check box throws, update mode is set directly instead.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // Only in add mode, form data is loaded into a new routing document and
                    // written back to the form.
                    API_Documents.Routing.IRouting doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RoutingHeader) as API_Documents.Routing.IRouting;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                if (itemEvent.ItemUID.Equals("rtgOprRsc") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    // The base form is fetched by the event's form ID to pass to the
                    // distribution-rule cleanup for this row.
                    Form baseForm = base.application.Forms.Item(itemEvent.FormUID);

                    SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.RoutingHeader, "rtgOprRsc", itemEvent.Row, baseForm);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper disables post-resize handling, nothing runs. Otherwise the
            // helper adjusts first, then the resizer lays out the form.
            if (!formRestoreAdjHelper.DisableEventAfterResize)
            {
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
        }
    }
}
