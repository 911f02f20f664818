/*
 * Handles clicks on this form type's context menu. For the "shwMRLM" entry it reads the document
 * number and series from the form, looks up the matching DocEntry in OQUT, and opens the
 * "DORBEFEN_PPF_MAP" plugin form for the right-clicked line. It depends on
 * SalesQuotationContextMenuInitializer.RowNo, which is set by the right-click handler before the
 * menu opens. The form stays frozen for the whole click and is unfrozen in the outer finally.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.CompositionRoot;
using CylaLia.ProcessForce.UI.Events.SAP.Document;
using CylaLia.ProcessForce.UI.Events.SAP.SalesQuotation;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesQuotation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("149")]
    public class SalesQuotationContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            // The freeze is paired with the outer finally, so the early return and any exception
            // still unfreeze the form.
            form.Freeze(true);
            try
            {
                if (menuEvent.MenuUID == "5890")
                    return;

                if (menuEvent.MenuUID == "shwMRLM")
                {
                    var items = form.Items;
                    var docNumItem = items.Item("8");
                    var docNumEdit = docNumItem.Specific as SAPbouiCOM.EditText;
                    var seriesItem = items.Item("88");
                    var seriesCombo = seriesItem.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        // Convert.ToInt32 throws on non-numeric text; the inner finally still
                        // releases the COM objects and the exception propagates.
                        var docNum = Convert.ToInt32(docNumEdit.Value);
                        var series = Convert.ToInt32(seriesCombo.Selected.Value);
                        var docEntry = GetSalesQuotationDocEntry(docNum, series);
                        // Both values must be positive: RowNo is 0 or less when no matrix row was
                        // recorded, and docEntry is -1 when the lookup fails.
                        if (
                                    SalesQuotationContextMenuInitializer.RowNo > 0 &&
                                    docEntry > 0
                            )
                        {
                            // RowNo is the 1-based matrix row and GetValue takes a 0-based offset,
                            // so row 3 reads offset 2. The stored LineNum is sent rather than the
                            // visual row position.
                            var rowNo = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("QUT1").GetValue("LineNum", SalesQuotationContextMenuInitializer.RowNo - 1).Trim());
                            FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>()
                                {
                                    {"recCode",string.Empty},
                                    {"scenarioCode",string.Empty},
                                    {"docType","23"},
                                    {"docKey",docEntry.ToString()},
                                    {"docLineNum",rowNo.ToString()},
                                    {"includeUnrealizedRecommendations","false"},
                                    {"runId",string.Empty}
                                }
                                );
                        }
                    }
                    finally
                    {
                        // The objects are released in reverse order of how they were obtained:
                        // children first, then the Items collection.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { seriesCombo, seriesItem, docNumEdit, docNumItem, items });
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

		/// <summary>
		/// Queries OQUT for the DocEntry whose DocNum and Series both match. It returns -1 when no
		/// row is found or when anything throws, so callers should only trust results above 0.
		/// </summary>
		[Log]
		public int GetSalesQuotationDocEntry(int docNum, int series)
		{
			int result;
			try
			{
				QueryManager queryManager = new QueryManager
				{
					SimpleTableName = "OQUT"
				};
				queryManager.SetSimpleResultFields(new string[]
				{
				"DocEntry"
				});
				queryManager.SetSimpleWhereFields(new string[]
				{
				"DocNum",
				"Series"
				});
				using (CTRecordset ctrecordset = queryManager.ExecuteSimpleParameters("", new object[]
				{
				docNum,
				series
				}))
				{
					if (ctrecordset.RecordCount == 0)
					{
						result = -1;
					}
					else
					{
						result = ctrecordset.Fields.Item("DocEntry").Value;
					}
				}
			}
			catch
			{
				result = -1;
			}
			return result;
		}

    }
}
