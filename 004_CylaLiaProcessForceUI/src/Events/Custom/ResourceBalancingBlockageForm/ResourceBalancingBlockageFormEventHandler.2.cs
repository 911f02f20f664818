/*
 * Opens the related business form when a link in the "ResultsGrd" grid of the
 * "DORBEFEN_RSCBLCBLOCK" form is pressed, and keeps the form's layout in step with resizes. The
 * constructor builds a FormResizeInfo from a form XML file, which OnFormResizeAfter then applies.
 * The link handler reads the clicked row from the "Data" data table and picks a target form by
 * column. It then stops the event so the grid's own link action does not also run.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceBalancingBlockageForm
{
    /// <summary>
    /// The attribute names "DORBEFEN_RSCBLCBLOCK", and HandleEvent accepts only that form type.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RSCBLCBLOCK")]
    class ResourceBalancingBlockageFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ResourceBalancingBlockageFormEventHandler()
            : base()
        {
            // The resizer must exist before the first resize event, because OnFormResizeAfter uses
            // formresizer without a null check.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
            // The layout is applied only while the form is visible; resize events for a hidden
            // form change nothing.
            if (pForm.Visible)
            {
                formresizer.Resize(ref pForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RSCBLCBLOCK";
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "ResultsGrd")
            {
                var pForm = itemEvent.CurrentForm;
                // Values come from the "Data" data table, by column name and the event's row
                // index, not from the grid cells.
                var dt = pForm.DataSources.DataTables.Item("Data");
                switch (itemEvent.ColUID)
                {
                    case "Key":
                        string mrpKey = dt.GetValue("Key", itemEvent.Row);
                        // The Type cell is compared with the translated text for "mwi02", so a
                        // match needs the table to hold that text in the current language. A match
                        // opens a bill of materials by key and revision.
                        if (dt.GetValue("Type", itemEvent.Row) == Translation.GetTranslatedMessage("mwi02"))
                        {
                            string mrpRevision = dt.GetValue("Revision", itemEvent.Row);
                            FormOpener.OpenBillOfMaterials(mrpKey, mrpRevision);
                        }
                        else
                        {
                            // Otherwise the key is a production order DocNum, looked up in
                            // "@DORBEFEN_OMOR" to get the DocEntry the form needs.
                            FormOpener.OpenDocumentForm("DORBEFEN_6", QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocEntry", "DocNum", mrpKey).ToString(), ObjectTypes.ProductionOrder);
                        }
                        break;
                    case "Routing":
                        {
                            // Routing, operation and resource rows hold the user-facing code. Each
                            // is looked up in its own table to find the Code the master data form
                            // opens by, for example U_RtgCode in "@DORBEFEN_ORTG".
                            string routingName = dt.GetValue("Routing", itemEvent.Row);
                            FormOpener.OpenMasterDataForm("DORBEFEN_13", QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORTG", "Code", "U_RtgCode", routingName), ObjectTypes.Routing, false);
                            break;
                        }
                    case "Operation":
                        {
                            string operationName = dt.GetValue("Operation", itemEvent.Row);
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", operationName), ObjectTypes.Operation, false);
                            break;
                        }
                    case "Resource":
                        {
                            string resourceName = dt.GetValue("Resource", itemEvent.Row);
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", resourceName), ObjectTypes.Resource, false);
                            break;
                        }
                }
                // Reached for every column of "ResultsGrd", including columns the switch does not
                // list, so the grid's default link action never runs for this grid.
                base.SetBubbleEvent(false);
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so it resolves against the
            // directory the process was started in.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
