/*
 * Handles item events on the resource form: matrix link presses open related master data forms,
 * validation keeps the resource count and planning columns consistent, and double clicks on the
 * attachments matrix go to a shared attachment helper. The link and validation handlers build a
 * resource document from the form through the UDO factory and read it; validation then writes it
 * back. The before and after double-click handlers pass the file-dialog flag through a static
 * ResourceForm property, so the after handler reads what the before handler stored.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every link press on this form ends with bubbling turned off, so the default link
        /// navigation never runs, even for columns not handled here.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region  prpCodCol
            // Only the column is checked here, not the item, so a prpCodCol column in any matrix
            // on the form reaches this branch, while the cell is always read from rscPrpMtx.
            if (itemEvent.ColUID == "prpCodCol")
            {
                Form oForm = itemEvent.CurrentForm;
                string value = (((oForm.Items.Item("rscPrpMtx").Specific) as Matrix).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
                if (!string.IsNullOrEmpty(value))
                {
                    // The opened form's rscCodBox is disabled.
                    FormOpener.OpenMasterDataForm("DORBEFEN_17", GetPropertyCode(value)).Items.Item("rscCodBox").Enabled = false;
                }
                this.SetBubbleEvent(false);
            }
            #endregion prpCodCol
            #region  prpWrCCol
            if (itemEvent.ColUID == "prpWrCCol")
            {
                Form oForm = itemEvent.CurrentForm;
                string value = (((oForm.Items.Item("rscPrpMtx").Specific) as Matrix).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
                // The lookup maps the cell's word code to the word setup Code. It runs before the
                // empty check, so it also runs for an empty cell, whose result is then unused.
                string wordCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", value);
                if (!string.IsNullOrEmpty(value))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, ObjectTypes.WordSetup);
                }
                this.SetBubbleEvent(false);
            }
            #endregion prpWrCCol
            #region Link To Tool
            if (itemEvent.ItemUID == "rscLToMtx" && itemEvent.ColUID == "lToCodCol")
            {
                IResource rsc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Resource) as IResource;
                (rsc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                rsc.LinkedTools.SetCurrentLine(itemEvent.Row - 1);
                // The linked tool's code is a resource code, so its Code is looked up in the
                // resource table before the resource form is opened.
                string rscCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORSC", "Code", "U_RscCode", rsc.LinkedTools.U_LinkToolCode);
                FormOpener.OpenMasterDataForm("DORBEFEN_12", rscCode, ObjectTypes.Resource);
                this.SetBubbleEvent(false);
            }
            #endregion Link To Tool
            this.SetBubbleEvent(false);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing either warehouse field resets its matching bin field: wBhsCod clears
            // U_BinAbs and RBwhsCod clears U_RBinAbs, both set to "0" on row 0 of the resource
            // data source.
            if (itemEvent.ItemUID == "wBhsCod" || itemEvent.ItemUID == "RBwhsCod")
            {
                if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value.Trim()))
                {
                    itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").SetValue(itemEvent.ItemUID == "wBhsCod" ? "U_BinAbs" : "U_RBinAbs", 0, "0");
                }
            }

            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is rebuilt; the finally block
                    // unfreezes it even if loading or writing back throws.
                    oForm.Freeze(true);
                    IResource resource = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
                    (resource as UIUDOBean).LoadFromForm(oForm);
                    // A count of zero or less, such as 0 or -2, becomes 1 before the resource is
                    // written back to the form.
                    if (resource.U_ResourceCount <= 0)
                        resource.U_ResourceCount = 1;
                    (resource as UIUDOBean).LoadToForm(oForm);
                    // DORBEFEN_RSC3 turns the planning columns off, while the query and warning
                    // fields turn them on; other items leave them as they are.
                    if (itemEvent.ItemUID == "DORBEFEN_RSC3")
                    {
                        ResourceFormTools.EnablePlanningInformationColumns(oForm, resource, false);
                    }
                    else
                    {
                        if (itemEvent.ItemUID == "SqlQryCbx" || itemEvent.ItemUID == "WrnTabCmb" || itemEvent.ItemUID == "WrnFldTbx")
                            ResourceFormTools.EnablePlanningInformationColumns(oForm, resource, true);
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscAttMtx")
            {
                // The helper reports whether it opened a file dialog and whether it handled the
                // event; only a handled event stops bubbling.
                global::CylaLia.ProcessForce.UI.Events.Helpers.Attachments.AttachmentsMatrixOnDoubleClickBefore(
               "rscAttMtx",
               "fpathCol",
               new System.Collections.Generic.List<string> { "attPthCol", "attFNmCol", "attADtCol" },
               ObjectTypes.Resource,
               itemEvent,
               out bool isFileDialogDisplayed,
               out bool eventHandled);

                // Stored in a static property so the after-event handler, which gets a separate
                // call, can read the flag.
                global::CylaLia.ProcessForce.UI.Forms.Custom.Resource.ResourceForm.IsFileDialogDisplayed = isFileDialogDisplayed;

                if (eventHandled)
                    this.SetBubbleEvent(false);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscAttMtx")
            {
                bool displayed = global::CylaLia.ProcessForce.UI.Forms.Custom.Resource.ResourceForm.IsFileDialogDisplayed;

                // The helper may change the flag through ref, and the new value is stored again
                // for the next double click.
                global::CylaLia.ProcessForce.UI.Events.Helpers.Attachments.AttachmentsMatrixOnDoubleClickAfter(
                    "rscAttMtx",
                    "fpathCol",
                    ObjectTypes.Resource,
                    itemEvent,
                    ref displayed);

                global::CylaLia.ProcessForce.UI.Forms.Custom.Resource.ResourceForm.IsFileDialogDisplayed = displayed;
            }
        }
    }
}
