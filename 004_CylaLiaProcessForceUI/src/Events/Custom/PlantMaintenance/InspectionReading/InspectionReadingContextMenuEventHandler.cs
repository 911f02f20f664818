/*
 * Reloads the series combo box of the inspection reading form around two menu clicks. Before one
 * menu runs, it fills the combo with series in view mode. After another menu runs, it fills the
 * combo in add mode, writes the default series and its document number into the header data
 * source, and refreshes the form's controls. Both handlers freeze the form while they work and
 * release the COM objects they take in finally blocks, the form last.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Licensing;
using CylaLia.Core.Licensing.Base;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Views.MasterData;
using CylaLia.ProcessForce.API.Documents.InspectionReading;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Forms.Documents.InspectionReading;
using CylaLia.ProcessForce.Forms.Documents.TypicalDowntimeEvent;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
	[EnableEvent("DORBEFEN_InspRead")]
	internal class InspectionReadingContextMenuEventHandler : ApplicationContextMenuEvent
	{

		/// <summary>
		/// Only MenuUID "1281" is handled here; for any other menu the form is just released.
		/// </summary>
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			var oForm = menuEvent.CurrentForm;
			try
			{
				if (menuEvent.MenuUID == "1281")
				{
					try
					{
						// Freezing stops redraws while the valid values are replaced, and the
						// outer finally unfreezes it even if loading fails.
						oForm.Freeze(true);
						var items = oForm.Items;
						var seriesItem = items.Item("SeriesCmb");
						var seriesCombo = seriesItem.Specific as ComboBox;
						var validValues = seriesCombo.ValidValues;
						try
						{
							validValues.LoadSeries("DORBEFEN_InspectionRead", BoSeriesMode.sf_View);
						}
						finally
						{
							// Objects are released in reverse order of acquisition, each child
							// before the object it came from.
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCombo);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesItem);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
						}

					}
					finally
					{
						oForm.Freeze(false);
					}
				}
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
			}
		}
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			var oForm = menuEvent.CurrentForm;

			try
			{
				if (menuEvent.MenuUID == "1282")
				{
					try
					{
						oForm.Freeze(true);
						var items = oForm.Items;
						var seriesItem = items.Item("SeriesCmb");
						var seriesCombo = seriesItem.Specific as ComboBox;
						var validValues = seriesCombo.ValidValues;
						var dataSources = oForm.DataSources;
						var dbDataSources = dataSources.DBDataSources;
						var headerDataSource = dbDataSources.Item("@DORBEFEN_OIRD");
						try
						{
							validValues.LoadSeries("DORBEFEN_InspectionRead", BoSeriesMode.sf_Add);

							int docNum = 0;
							// docNum is passed by ref so the helper can hand back a document
							// number alongside the series it returns.
							var series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_InspectionRead", ref docNum);
							// Row 0 is the header record, so the values go into the form's only
							// header row as strings.
							headerDataSource.SetValue("Series", 0, series.ToString());
							headerDataSource.SetValue("DocNum", 0, docNum.ToString());
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(headerDataSource);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCombo);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesItem);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
						}
						// The refresh runs inside the frozen section, so its changes are drawn
						// once when the form is unfrozen.
						InspectionReadingEventHandler.RefreshFormControls(oForm);
					}
					finally
					{
						oForm.Freeze(false);
					}
				}
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
			}
		}


	}
}
