/*
 * Handles SAP Business One item events for the PDC settings form. It resizes the form from an XML
 * layout and enables the resource code field from a combo box. It opens a data selector for
 * queries or views and writes the chosen or cleared values back to the form. Every write-back uses
 * the same sequence: create a PDC settings document through the factory, LoadFromForm, change
 * fields, then LoadToForm. The form's data sources are therefore the only state, and no document
 * is kept between events.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
	[EnableEvent("DORBEFEN_PDCSettings")]
	internal class PDCSettingsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Loads the resize layout once, when the handler is constructed.
		/// </summary>
		public PDCSettingsEventHandler()
		{
			InitializeFormResizeInfo();
		}

		public void InitializeFormResizeInfo()
		{
			// The path is built from the process's current working directory, so the layout is
			// only found when the application runs from its install folder.
			formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml");
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form oForm = itemEvent.CurrentForm;
			// Resizing is skipped while the form is hidden.
			if (oForm.Visible)
			{
				formresizer.Resize(ref oForm);
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Filters every item event down to this form type, so the overrides below never see
			// events from other forms.
			return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "dftSchCbx")
			{
				var oForm = itemEvent.CurrentForm;
				var Mode = oForm.Items.Item("dftSchCbx");
				ComboBox ModeCbx = Mode.Specific;

				Item itemRscCode = oForm.Items.Item("rscCodeTxB");

				// The resource code field is enabled only when the trimmed combo value is exactly
				// "R". Any other value, including an empty one, disables it.
				if (ModeCbx.Value.Trim() == "R")
				{
					itemRscCode.Enabled = true;
				}
				else
				{
					itemRscCode.Enabled = false;
				}
			}
		}

		public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
		{
			// The case keys match the choose-from-list UIDs that OnChooseFromListBefore passes to
			// DataSelectorForm.OpenForm.
			if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
			{
				switch (evargs.Type)
				{
					case "IC":
						{
							bool ClearValues = false;
							// An empty selection means the user chose nothing, so the task list
							// link is cleared instead of set.
							if (evargs.Values.Count == 0)
							{
								ClearValues = true;
							}
							try
							{
								var oForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
								// Switches to update mode so SAP Business One treats the form as
								// changed and lets the user save the new values.
								if (oForm.Mode == BoFormMode.fm_OK_MODE)
								{
									oForm.Mode = BoFormMode.fm_UPDATE_MODE;
								}
								var PDCSettings =
									UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as
									IPDCSettings;
								(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
								if (ClearValues)
								{
									// -1 together with an empty query name marks "no task list".
									// OnValidateAfter writes the same pair.
									PDCSettings.U_TaskListID = -1;
									PDCSettings.QueryName = "";

								}
								else
								{
									// Only the first row is read, because the selector for this
									// list is opened with MultipleSelection false. The values come
									// from the IntrnalKey and QName columns of the query in
									// OnChooseFromListBefore.
									PDCSettings.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
									PDCSettings.QueryName = (string)evargs.Values.First().Value["QName"];
								}
								(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
							}
							catch (Exception ex)
							{
								// Wraps the error with the same message and keeps the original as
								// the inner exception.
								throw new Exception(ex.Message, ex);
							}
							break;
						}
					case "CFL_MltRsc":
						{
							// Exactly one row is required. With zero rows or several rows, the
							// form is left unchanged.
							if (evargs.Values.Count == 1)
							{
								try
								{
									var oForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
									if (oForm.Mode == BoFormMode.fm_OK_MODE)
									{
										oForm.Mode = BoFormMode.fm_UPDATE_MODE;
									}
									var PDCSettings =
								UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings)
								as
								IPDCSettings;
									(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
									// Stores the Code column of the chosen row.
									PDCSettings.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
									(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
								}
								catch (Exception e)
								{
									throw new Exception(e.Message, e);
								}
							}
							break;
						}
				}
			}
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.ChooseFromListEvent ChooseFromListEvent = itemEvent.CFL_Event;
			switch (ChooseFromListEvent.ChooseFromListUID)
			{
				case "IC":
					{
						DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
						// Selects three columns. GridVisibles hides the third, IntrnalKey, but it
						// stays available to OnDataSelectionAfter.
						DataSelectorForm.DataTable = $@"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";

						DataSelectorForm.MultipleSelection = false;
						DataSelectorForm.InfoMessage = string.Empty;
						DataSelectorForm.FormUid = FormUID;
						DataSelectorForm.GridCaptions = new[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Name") };
						DataSelectorForm.GridVisibles = new[] { true, true, false };
						// Opens the custom selector, then stops bubbling so the standard
						// choose-from-list window does not also open.
						DataSelectorForm.OpenForm(ChooseFromListEvent.ChooseFromListUID, itemEvent, true);
						SetBubbleEvent(false);
						break;
					}

				case "CFL_MltRsc":
					{
						try
						{
							DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");

							string CommandText =
							@"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
							// Runs the query once and disposes the result at once. If the table
							// cannot be queried, the exception reaches the catch below before the
							// selector opens.
							using (var records = new QueryManager() { CommandText = CommandText }.Execute())
							{
							}
							DataSelectorForm.DataTable = CommandText;
							DataSelectorForm.MultipleSelection = false;
							DataSelectorForm.InfoMessage = string.Empty;
							DataSelectorForm.FormUid = FormUID;
							DataSelectorForm.GridCaptions = new[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("CodeColumnDescription"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("NameColumnDescription") };

							DataSelectorForm.GridVisibles = new[]
							{
								true,
								true
							};
							DataSelectorForm.OpenForm(ChooseFromListEvent.ChooseFromListUID, itemEvent, true);
							SetBubbleEvent(false);
						}
						catch (Exception e)
						{
							// Bubbling is also stopped on failure, so the standard list does not
							// open after the error.
							SetBubbleEvent(false);
							// Prefixes the translated message to the underlying error text.
							throw new Exception( string.Format("{0}, {1}",Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled"),e.Message), e);
						}
						break;
					}
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemChanged)
			{
				if (itemEvent.ItemUID == "tsklst")
				{
					var tsklstval = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value;
					// Clearing the task list field by hand resets the ID and query name the same
					// way an empty selection does.
					if (string.IsNullOrEmpty(tsklstval))
					{
						var PDCSettings =
											UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as
											IPDCSettings;
						(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
						PDCSettings.U_TaskListID = -1;
						PDCSettings.QueryName = "";
						(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

					}
				}
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.ChooseFromListEvent oCFLE = itemEvent.CFL_Event;
			// Cancelled or empty selections carry no rows and are ignored.
			if (oCFLE.SelectedObjects != null && oCFLE.SelectedObjects.Rows.Count > 0)
			{
				if (oCFLE.ChooseFromListUID == "CFL_ResCode")
				{
					if(itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
					{
						itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
					}

					var PDCSettings =
							UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as
							IPDCSettings;
					(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					try
					{
						// Reads U_RscCode from the first selected row. If that read throws for any
						// reason, the field is set to an empty string instead.
						PDCSettings.U_RscCode = (string)oCFLE.SelectedObjects.GetValue("U_RscCode", 0);
					}
					catch
					{
						PDCSettings.U_RscCode = string.Empty;
					}
					(PDCSettings as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
				}
			}
		}
	}
}
