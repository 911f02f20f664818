/*
 * Handles item and menu events for the form whose type HandleEvent accepts, a batch template
 * editor with a planning formula on pane 1 and a supplementary formula on pane 2. The "Dst" and
 * "Sup" buttons switch panes, and the token buttons append a placeholder to the formula of
 * whichever pane is active. "ValBtn" loads the form into a batch template document and checks both
 * formulas. The OK button ("1") asks for confirmation when batch creation is enabled and a formula
 * uses classification. A "Load" user data source counter suppresses that many matrix loads.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using System.Collections.Generic;
using BatchTemplateDocument = CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
	[EnableEvent("DORBEFEN_BatchTemplate")]
	internal class BatchTemplateEventHandler : ApplicationItemEvent
	{
		public BatchTemplateEventHandler()
		{
			// ItemsToValidate starts empty, so OnValidateAfter reloads the form only for item IDs
			// that are in this list.
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form findForm = itemEvent.CurrentForm;
				try
				{
					// Counts down the suppressed loads: with "Load" at 2, this load is cancelled
					// and 1 is stored, the next is cancelled and 0 is stored, and the third goes
					// ahead. A missing data source or a non-numeric value is swallowed, so the
					// load proceeds.
					int loadValue = System.Convert.ToInt32(findForm.DataSources.UserDataSources.Item("Load").Value);
					if (loadValue > 0)
					{
						SetBubbleEvent(false);
						findForm.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
					}
				}
				catch
				{
				}
			}
			catch
			{
				throw;
			}
		}

		private void SwitchPanel(ref PItemEvent itemEvent)
		{
			try
			{
				// Only these two buttons change the pane: "Dst" shows pane 1 (planning) and "Sup"
				// shows pane 2 (supplementary).
				if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Sup")
				{
					Form frm = itemEvent.CurrentForm;
					try
					{
						// Freezing stops redraws during the switch, and the finally block
						// unfreezes the form even if setting the pane fails. The rethrown error
						// reaches the outer catch and is shown on the status bar, not propagated.
						frm.Freeze(true);
						switch (itemEvent.ItemUID)
						{
							case "Dst": frm.PaneLevel = 1; break;
							case "Sup": frm.PaneLevel = 2; break;
						}
					}
					catch
					{
						throw;
					}
					finally
					{
						frm.Freeze(false);
					}
				}
			}
			catch (System.Exception ex)
			{
				application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
			}
		}

		private void AppendString(Form frm, string word)
		{
			// Pane 1 edits U_Template and any other pane edits U_SuppTemplate. For example, "LOT-"
			// with trailing spaces plus "%Date%" becomes "LOT-%Date%" because of the Trim.
			bool isPlanning = frm.PaneLevel == 1;

			var dbs = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
			var str = dbs.GetValue(isPlanning ? "U_Template" : "U_SuppTemplate", 0).Trim() + word;

			dbs.SetValue(isPlanning ? "U_Template" : "U_SuppTemplate", 0, str);

			// Moving from OK to update mode marks the form as changed, so the appended token can
			// be saved.
			if (frm.Mode == BoFormMode.fm_OK_MODE)
			{
				frm.Mode = BoFormMode.fm_UPDATE_MODE;
			}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "1")
				{
					if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
					{
						string planningFormula;
						string supplementaryFormula;

						// The classification check runs only when the configuration table's
						// U_BatchCreate value is "Y".
						if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate") == "Y")
						{
							var datasources = itemEvent.CurrentForm.DataSources;
							var dbdatasources = datasources.DBDataSources;
							var dbdatasource = dbdatasources.Item("@DORBEFEN_OBTM");
							planningFormula = dbdatasource.GetValue("U_Template", 0);
							supplementaryFormula = dbdatasource.GetValue("U_SuppTemplate", 0);

							if (planningFormula.Contains("%Classification%") || supplementaryFormula.Contains("%Classification%"))
							{
								// MessageBox returns the 1-based index of the pressed button. A 2
								// ("No") stops the add or update from going ahead.
								if (ConnectionHolder.Application.MessageBox(
										Translation.GetTranslatedMessage("DORBEFEN_batchTemplateClassificationLimitation"),
										1,
										Translation.GetTranslatedMessage("Yes"),
										Translation.GetTranslatedMessage("No"),
										"") == 2)
								{
									SetBubbleEvent(false);
								}
							}

							// These COM references are released only in the branch that acquired
							// them.
							Memory.ReleaseComObject(datasources, dbdatasources, dbdatasource);
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Runs for every pressed item and does nothing unless the item is "Dst" or "Sup".
				SwitchPanel(ref itemEvent);

				switch (itemEvent.ItemUID)
				{
					case ("ValBtn"):
						var frm = itemEvent.CurrentForm;

						IBatchTemplate batchTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_BATCH_TEMPLATE);

						(batchTemplate as UIUDOBean).LoadFromForm(frm);

						var bt = batchTemplate as BatchTemplateDocument;

						// The success message is shown only when both the planning and the
						// supplementary formulas validate.
						bool planningValid = bt.ValidateFormula();

						// ValidateSuppFormula is called even when the planning check failed, so
						// both validations always run.
						if (bt.ValidateSuppFormula() && planningValid)
						{
							ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(@"DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
						}
						break;

					case ("MORBtn"):
						this.AppendString(itemEvent.CurrentForm, "%MORDN%");
						break;

					case ("PICBtn"):
						this.AppendString(itemEvent.CurrentForm, "%PORDN%");
						break;

					case ("ClassBtn"):
						this.AppendString(itemEvent.CurrentForm, "%Classification%");
						break;

					case ("CountBtn"):
						this.AppendString(itemEvent.CurrentForm, "%Counter%");
						break;

					case ("DateBtn"):
						this.AppendString(itemEvent.CurrentForm, "%Date%");
						break;

					case ("ItmBtn"):
						this.AppendString(itemEvent.CurrentForm, "%ItemCode%");
						break;

					case ("1"):
						// After a successful add, resets the date format and counter on the data
						// source for the next new record.
						if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
						{
							var dbdatasource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
							dbdatasource.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
							dbdatasource.SetValue("U_Counter", 0, "0");
						}
						break;
				}
			}
			catch
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemChanged)
				{
					if (ItemsToValidate.Contains(itemEvent.ItemUID))
					{
						var frm = itemEvent.CurrentForm;
						try
						{
							frm.Freeze(true);

							// Loads the form into a document and writes it back, so the form shows
							// the document's view of the data. Errors go to the status bar instead
							// of being thrown.
							BatchTemplateDocument batchTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_BATCH_TEMPLATE) as BatchTemplateDocument;

							batchTemplate.LoadFromForm(frm);
							batchTemplate.LoadToForm(frm);
						}
						catch (System.Exception ex)
						{
							ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
						}
						finally
						{
							frm.Freeze(false);
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				// Menu ID 1282 applies the same date format and counter defaults as the post-add
				// branch in OnItemPressedAfter.
				if (menuEvent.MenuUID == "1282")
				{
					var DBS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
					DBS.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
					DBS.SetValue("U_Counter", 0, "0");
				}
			}
			catch
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Item events are handled only for this form type.
				return (itemEvent.FormTypeEx == "DORBEFEN_BatchTemplate");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// No shared per-event work is done. The override is empty.
		/// </summary>
		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch
			{
				throw;
			}
		}
	}
}
