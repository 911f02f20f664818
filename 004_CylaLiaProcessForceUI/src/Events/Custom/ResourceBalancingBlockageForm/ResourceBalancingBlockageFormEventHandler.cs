/*
 * Handles item events for one custom form type: it lays out the form again when it is resized and
 * turns link clicks in its results grid into opening the related document or master data form. The
 * constructor loads the resize layout once, and later resize events use that stored layout. Link
 * handling reads the clicked row from the form's "Data" data table, looks up the key the target
 * form needs, and then cancels the client's own link handling.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Scheduling;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceBalancingBlockageForm
{
    [EnableEvent("DORBEFEN_RscBlcBlock")]
    class ResourceBalancingBlockageFormEventHandler : ApplicationItemEvent
    {
        public ResourceBalancingBlockageFormEventHandler()
        {
            // Loading the layout here means the resizer is ready before the first resize event
            // arrives.
            InitializeFormResizeInfo();
        }
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Resize events on a form that is not yet shown are ignored, so layout only happens
            // once the form is visible.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler accepts events by the form type named in the attribute above, the
            // type the form's XML gives it.
            return (itemEvent.FormTypeEx == "DORBEFEN_RscBlcBlock");
        }
        
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only links in the "ResultsGrd" item are handled; link presses elsewhere on the form
            // keep their default behaviour.
            if (itemEvent.ItemUID == "ResultsGrd")
            {
                DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                switch(itemEvent.ColUID)
                {
                    case "Key":
                        string link = data.GetValue("Key", itemEvent.Row);
                        // A row whose Type matches the translated "mwi02" text opens a bill of
                        // materials by key and revision; any other row treats Key as an order's
                        // document number.
                        if (data.GetValue("Type", itemEvent.Row) == Translation.GetTranslatedMessage("mwi02"))
                        {
                            string revision = data.GetValue("Revision", itemEvent.Row);
                            FormOpener.OpenBillOfMaterials(link, revision);
                        }
                        else
                        {
                            var manualSchedulingFormUID = "DORBEFEN_6";
                            // The grid shows the order's document number, but the form is opened
                            // by DocEntry, so the number is looked up in @DORBEFEN_OMOR first.
                            var docEntry = QueryManager.ExecuteSimpleQuery<int>(HANASchema: "",
                                query: "@DORBEFEN_OMOR", columnName: "DocEntry", whereCondition: "DocNum", parameters:
                                    link);
                            FormOpener.OpenDocumentForm(manualSchedulingFormUID, docEntry.ToString(),
                                ObjectTypes.Imported);
                        }
                        
                        break;
                    case "Routing":
                        string routing = data.GetValue("Routing", itemEvent.Row);
                        // Master data forms open by Code, so the routing code shown in the grid is
                        // matched against U_RtgCode to find that Code first.
                        FormOpener.OpenMasterDataForm("DORBEFEN_13",
                            QueryManager.ExecuteSimpleQuery<string>(HANASchema: "",
                                query: "@DORBEFEN_ORTG", columnName: "Code", whereCondition: "U_RtgCode", parameters:
                                    routing), ObjectTypes.Routing);
                        break;
                    case "Operation":
                        string operation = data.GetValue("Operation", itemEvent.Row);
                        // This works like the routing case, matching the operation code against
                        // U_OprCode.
                        FormOpener.OpenMasterDataForm("DORBEFEN_14",
                            QueryManager.ExecuteSimpleQuery<string>(HANASchema: "",
                                query: "@DORBEFEN_OOPR", columnName: "Code", whereCondition: "U_OprCode",
                                parameters:
                                    operation), ObjectTypes.Operation);
                        break;
                    case "Resource":
                        string resource = data.GetValue("Resource", itemEvent.Row);
                        // This works like the routing case, matching the resource code against
                        // U_RscCode.
                        FormOpener.OpenMasterDataForm("DORBEFEN_12",
                            QueryManager.ExecuteSimpleQuery<string>(HANASchema: "",
                                query: "@DORBEFEN_ORSC", columnName: "Code", whereCondition: "U_RscCode",
                                parameters:
                                    resource), ObjectTypes.Resource);
                        break;
                }
                
                // Setting the bubble flag to false stops the client's default link action, so only
                // the form opened above appears; this also applies to grid columns not listed in
                // the switch.
                SetBubbleEvent(false);
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process working directory, so the UI folder
            // must be located there.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
