/*
 * Handles clicks on the Gantt chart form after they have been processed. "AddRes" opens a
 * single-choice resource picker, keeps the event and stops further handling. "altRes" reads a
 * "type" entry that FormDataHolder holds for this form and acts on it. For one or several items,
 * it builds a SchedulingDataPackage of alternative resources with their resource details and
 * pushes it, serialized, into the embedded "gantt" ActiveX control. "Refresh" reloads the chart
 * and resets the form's held data except "Initialdata". Any other type opens a document form from
 * a stored object code and doc entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Chart;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Project;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "AddRes")
                {
                    string dataTable = "SELECT \"U_RscCode\", \"U_RscName\" FROM \"@DORBEFEN_ORSC\"";
                    // DataSelectorForm is set up through static properties, so every setting must
                    // be assigned before OpenForm below reads them.
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GANTTChartResourcesString");
                    DataSelectorForm.DataTable = dataTable;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Resource") };
                    // Two flags, one for each of the two columns the query returns (code and
                    // name).
                    DataSelectorForm.GridVisibles = new bool[] { true, true };
                    DataSelectorForm.OpenForm("RscCFL", itemEvent, true);
                    // The event is kept in the shared _itemEvent field of this partial class.
                    _itemEvent = itemEvent;
                    // Setting bubble to false stops any further processing of this press.
                    this.SetBubbleEvent(false);
                } else if (itemEvent.ItemUID == "altRes")
                {
                    // The stored "type" value, set elsewhere for this form, chooses which action
                    // this press performs.
                    string type = FormDataHolder.GetResource(FormUID, "type");
                    if (type == "altRes")
                    {
                        Dictionary<string, object> data = FormDataHolder.GetResource(FormUID, "altRes");
                        var altResource = GetAlternativeResources(data);
                        GantXControl gantchart = ((ActiveX)itemEvent.CurrentForm.Items.Item("gantt").Specific).Object;
                        var package = new SchedulingDataPackage();
                        package.AlternativeResources = altResource;
                        package.Resources = new List<EResource>();
                        // One resource entry is added per alternative, so a code that appears
                        // twice is looked up twice. The multi-item branch removes duplicates
                        // instead.
                        foreach(var item in altResource)
                        {
                            package.Resources.Add(GantDataPreparer.GetRessourceExcchangeByRscCode(item.ResourceCode)); 
                        }

                        gantchart.SetAltResources(package.Serialize());
                    }
                    else if (type == "altResMulti")
                    {
                        Dictionary<string, object> data = FormDataHolder.GetResource(FormUID, "altResMulti");
                        GantXControl gantchart = ((ActiveX)itemEvent.CurrentForm.Items.Item("gantt").Specific).Object;
                        var package = new SchedulingDataPackage();
                        package.AlternativeResources = new List<ManufacturingOrderResources>();
                        package.Resources = new List<EResource>();
                        foreach (KeyValuePair<string,object> item in data)
                        {
                            // The "FormUID" entry is not an item, so it is skipped. Every other
                            // key holds one item's alternative data.
                            if (item.Key != "FormUID")
                            {
                                var altResource = GetAlternativeResources(item.Value as Dictionary<string, object>);
                                // Each alternative is tagged with the key it came from, so
                                // alternatives from different items stay apart in the combined
                                // list.
                                altResource.ForEach(p => p.GUID = item.Key);
                                package.AlternativeResources.AddRange(altResource);
                            }
                        }

                        // Distinct loads each resource code once even when items share it. For
                        // example, codes A, B, A give two lookups.
                        foreach (var item in package.AlternativeResources.Select(p => p.ResourceCode).Distinct())
                        {
                            package.Resources.Add(GantDataPreparer.GetRessourceExcchangeByRscCode(item));
                        }

                        gantchart.SetAltResourcesMulti(package.Serialize());

                    }
                    else if (type == "Refresh")
                    {
                        GantXControl form = ((ActiveX)itemEvent.CurrentForm.Items.Item("gantt").Specific).Object;
                        var package = GantDataPreparer.RefreshPackage(FormUID);
                        // "Initialdata" is read before Clear and stored again afterwards, so it
                        // survives the reset while all other held data for the form is dropped.
                        List<int> resourceIds = FormDataHolder.GetResource(FormUID, "Initialdata");
                        form.RefreshResource(package.Serialize());
                        FormDataHolder.Clear(FormUID);
                        FormDataHolder.SetResource(FormUID, "Initialdata", resourceIds);
                    }
                    else
                    {
                        Dictionary<string, object> data = FormDataHolder.GetResource(FormUID, "OpenForm");
                        // The form opens only when both keys are present. Otherwise the press does
                        // nothing.
                        if (data != null && data.ContainsKey("ObjecCode") && data.ContainsKey("DocEntry"))
                        {
                            var ObjecCode = data["ObjecCode"].ToString();
                            var docEntry = data["DocEntry"].ToString();
                            OpenForm(ObjecCode, docEntry);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception and keeps its original stack trace.
                throw;
            }
        }

    }
}
