/*
 * Handles events for the form type DORBEFEN_ItmPrpSct, where matrix item 5 is backed by the Prps
 * data table and its IsChecked column marks rows. Items 3, 4 and 480000014 rewrite IsChecked on
 * every row, and item 6 enables or disables the selection controls from the Ignore data source.
 * Before item 1 or 2 is pressed, the choice is handed to ItemPropertiesDataTransferer. If another
 * form is bound to this one, its PrpDesc data source is refreshed and the data is saved through
 * ItemPropertiesFormData.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using System.Linq;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
	[EnableEvent("DORBEFEN_ItmPrpSct")]
	class ItemPropertiesSelectorEventHandler : ApplicationItemEvent
	{
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var uid = FormUID;
				if (itemEvent.ItemUID == "1")
				{
					var form = itemEvent.CurrentForm;
					var matrix = (SAPbouiCOM.Matrix)form.Items.Item("5").Specific;
					// The matrix is flushed first so that ticks still only shown in the grid reach
					// the data table before Add reads the form.
					matrix.FlushToDataSource();

					ItemPropertiesDataTransferer.Add(form);

					// Looks up the bound form by matching this form's UID as the value; an empty
					// key means nothing is bound, and no other form is touched.
					var binding = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == uid).FirstOrDefault();
					var bindingUID = binding.Key;
					if (!string.IsNullOrEmpty(bindingUID))
					{
						try
						{
							var f = ConnectionHolder.Application.Forms.Item(bindingUID);
							if (f != null)
							{
								f.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(bindingUID);
								ItemPropertiesFormData.Save(form, f.TypeEx);
							}
						}
						catch
						{ }
					}

					// Only the item 1 path closes the form here.
					form.Close();
				}
				else if (itemEvent.ItemUID == "2")
				{
					var form = itemEvent.CurrentForm;
					// Item 2 records an empty value with the translated ignore message instead of
					// reading the form, and the save below passes true as its third argument.
					ItemPropertiesDataTransferer.Add(form.UniqueID, "", Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore"));

					var binding = ItemPropertiesDataTransferer.Bindings.Where(x => x.Value == uid).FirstOrDefault();
					var bindingUID = binding.Key;

					if (!string.IsNullOrEmpty(bindingUID))
					{
						try
						{
							var f = ConnectionHolder.Application.Forms.Item(bindingUID);
							if (f != null)
							{
								f.DataSources.UserDataSources.Item("PrpDesc").ValueEx = ItemPropertiesDataTransferer.GetDescription(bindingUID);
								ItemPropertiesFormData.Save(form, f.TypeEx, true);
							}
						}
						catch
						{ }
					}

				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "6")
				{
					var form = itemEvent.CurrentForm;
					try
					{
						// Freezing holds off redrawing while several items change; the finally
						// block unfreezes even if a lookup throws.
						form.Freeze(true);
						var ignore = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
						// An empty Ignore value counts the same as N, so the controls stay enabled
						// for both.
						var remarkEnabled = string.IsNullOrEmpty(ignore) || ignore == "N";
						form.Items.Item("9").Enabled = remarkEnabled;
						form.Items.Item("10").Enabled = remarkEnabled;
						form.Items.Item("7").Enabled = remarkEnabled;

						form.Items.Item("5").Enabled = remarkEnabled;
						var matrix = (form.Items.Item("5").Specific as SAPbouiCOM.Matrix);
						matrix.Columns.Item("2").Editable = remarkEnabled;

						form.Items.Item("3").Enabled = remarkEnabled;
						form.Items.Item("480000014").Enabled = remarkEnabled;
						form.Items.Item("4").Enabled = remarkEnabled;
					}
					catch { }
					finally
					{
						form.Freeze(false);
					}
				}
				else if (itemEvent.ItemUID == "3")
				{
					var form = itemEvent.CurrentForm;
					var dt = form.DataSources.DataTables.Item("Prps");
					var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
					// Each selection button flushes before editing the table so grid ticks are
					// kept, then reloads so the grid shows the new values.
					matrix.FlushToDataSource();
					for (int i = 0; i < dt.Rows.Count; i++)
						dt.SetValue("IsChecked", i, "N");
					matrix.LoadFromDataSourceEx();
				}
				else if (itemEvent.ItemUID == "480000014")
				{
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					var dt = form.DataSources.DataTables.Item("Prps");
					var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
					matrix.FlushToDataSource();
					for (int i = 0; i < dt.Rows.Count; i++)
					{
						string selected = dt.GetValue("IsChecked", i);
						// Inverts each row: empty or N becomes Y, anything else becomes N; rows Y,
						// "", N become N, Y, Y.
						var value = string.IsNullOrEmpty(selected) || selected == "N" ? "Y" : "N";
						dt.SetValue("IsChecked", i, value);
					}
					matrix.LoadFromDataSourceEx();
				}
				else if (itemEvent.ItemUID == "4")
				{
					var form = itemEvent.CurrentForm;
					var dt = form.DataSources.DataTables.Item("Prps");
					var matrix = form.Items.Item("5").Specific as SAPbouiCOM.Matrix;
					matrix.FlushToDataSource();
					for (int i = 0; i < dt.Rows.Count; i++)
						dt.SetValue("IsChecked", i, "Y");
					matrix.LoadFromDataSourceEx();
				}
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		/// <summary>
		/// Load and resize need no handling on this form.
		/// </summary>
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				;
			}
			catch (Exception ex)
			{
				throw;
			}
		}


		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Routes events to this handler only for the selector's own form type.
				return itemEvent.FormTypeEx == "DORBEFEN_ItmPrpSct";
			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
