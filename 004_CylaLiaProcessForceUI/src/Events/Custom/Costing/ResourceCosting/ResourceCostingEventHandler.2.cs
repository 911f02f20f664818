/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_RscCost", which HandleEvent
 * filters on. Link buttons open the related resource or cost category record, and a find-mode
 * choose-from-list is replaced by a data-selector list built from GetSqlQuery. Choose-from-list
 * picks and validations reload the form through an IResourceCosting bean: LoadFromForm, change a
 * field, LoadToForm. OnChooseFromListBefore fills the static DataSelectorForm settings, and
 * OnDataSelectionAfter consumes and disposes them once the user picks a row.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
	[EnableEvent("DORBEFEN_RscCost")]
	internal class ResourceCostingEventHandler : ApplicationItemEvent
	{
		public ResourceCostingEventHandler()
		{
			InitializeFormResizeInfo();
			// Only changes to the resource code textbox or the costs matrix trigger the form
			// refresh in OnValidateAfter.
			this.validatingControls = new List<string>
			{
				"RscCodTbx",
				"RctCstMtx"
			};
		}
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "RscCodLnk")
			{
				try
				{
					Form currentForm = itemEvent.CurrentForm;
					// The bean starts empty and is filled from the form, so the link uses the
					// value currently on screen, saved or not.
					IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtDocument);
					(resourceCosting as UIUDOBean).LoadFromForm(currentForm);
					// Bubbling is stopped before the empty check, so the default link action never
					// runs; with no code set, nothing opens.
					base.SetBubbleEvent(false);
					if (!string.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, ObjectTypes.udrMasterData, false);
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.RegisterError(exception.Message, true, exception);
				}
			}
			else if (itemEvent.ItemUID == "CstCatLnk")
			{
				try
				{
					Form currentForm2 = itemEvent.CurrentForm;
					// Same flow as the resource link, but it reads the cost category code and
					// opens it as a settings record.
					IResourceCosting resourceCosting2 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtDocument);
					(resourceCosting2 as UIUDOBean).LoadFromForm(currentForm2);
					base.SetBubbleEvent(false);
					if (!string.IsNullOrEmpty(resourceCosting2.DS_CostCategoryTableCode))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting2.DS_CostCategoryTableCode, ObjectTypes.udrSettings, false);
					}
				}
				catch (Exception exception2)
				{
					ExceptionHandler.RegisterError(exception2.Message, true, exception2);
				}
			}
		}
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form currentForm = itemEvent.CurrentForm;
			try
			{
				// The "Load" user data source counts matrix loads to skip. For example, 2
				// suppresses the next two loads (2→1→0), then loads pass through. A missing or
				// non-numeric value throws, and the empty catch lets the load go ahead.
				int num = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
				if (num > 0)
				{
					base.SetBubbleEvent(false);
					currentForm.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
				}
			}
			catch (Exception)
			{
			}
		}
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
				// The UID "-1" is handled the same way as the header resource-code list.
				if (cFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode" || cFL_Event.ChooseFromListUID == "-1")
				{
					Form currentForm = itemEvent.CurrentForm;
					// Only find mode swaps in the data selector; in other modes the standard
					// choose-from-list opens unchanged.
					if (currentForm.Mode == BoFormMode.fm_FIND_MODE)
					{
						DataSelectorForm.FormUid = FormUID;
						// All selector settings must be set before Dispatch loads the selector
						// form. The captions follow the query's column order: Code, U_RscCode,
						// U_RscName, U_CostCategoryCode, U_CostName.
						DataSelectorForm.DataTable = this.GetSqlQuery(currentForm);
						DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting", new object[0]);
						DataSelectorForm.GridVisibles = new bool[1];
						DataSelectorForm.GridCaptions = new string[]
						{
							Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn", new object[0]),
							Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn", new object[0]),
							Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn", new object[0]),
							Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn", new object[0]),
							Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn", new object[0])
						};
						FormDispatcher.Dispatch("DataSelector").LoadForm(null);
						base.SetBubbleEvent(false);
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
		}
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			// ItemChanged skips validations where the value did not change, avoiding a needless
			// full reload.
			if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
			{
				IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtDocument) as IResourceCosting;
				try
				{
					// The freeze hides redraws during the read-and-write round trip, and the
					// finally block unfreezes even when loading fails.
					form.Freeze(true);
					(resourceCosting as UIUDOBean).LoadFromForm(form);
					(resourceCosting as UIUDOBean).LoadToForm(form);
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[]
					{
						ex.Message
					});
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
				}
			}
		}
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form currentForm = itemEvent.CurrentForm;
			Items items = currentForm.Items;
			Item item = items.Item("Rectangle");
			Item item2 = items.Item("RctCstMtx");
			try
			{
				// The frame is kept 12 pixels larger than the matrix in both dimensions; for
				// example, a 500×200 matrix gives a 512×212 rectangle.
				item.Width = item2.Width + 12;
				item.Height = item2.Height + 12;
			}
			finally
			{
				// All four COM references are released in the finally block, including the form,
				// so nothing here may use them afterwards.
				Memory.ReleaseComObject(item2);
				Memory.ReleaseComObject(item);
				Memory.ReleaseComObject(items);
				Memory.ReleaseComObject(currentForm);
			}
		}
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
				// Only the first selected row is used when several are returned.
				if (cFL_Event.SelectedObjects != null && cFL_Event.SelectedObjects.Rows.Count > 0)
				{
					if (cFL_Event.ChooseFromListUID == "CFL_Hdr_RscCode")
					{
						Form currentForm = itemEvent.CurrentForm;
						IResourceCosting resourceCosting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtDocument);
						(resourceCosting as UIUDOBean).LoadFromForm(currentForm);
						resourceCosting.U_RscCode = cFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
						(resourceCosting as UIUDOBean).LoadToForm(currentForm);
						// Any mode other than add, including find, switches to update mode here.
						if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
						{
							currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
					else if (cFL_Event.ChooseFromListUID == "CFL_Hdr_CostCatCode")
					{
						Form currentForm2 = itemEvent.CurrentForm;
						IResourceCosting resourceCosting2 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udtDocument);
						(resourceCosting2 as UIUDOBean).LoadFromForm(currentForm2);
						// The list's U_CostCode column supplies the document's U_CostCategoryCode.
						resourceCosting2.U_CostCategoryCode = cFL_Event.SelectedObjects.GetValue("U_CostCode", 0);
						(resourceCosting2 as UIUDOBean).LoadToForm(currentForm2);
						// Unlike the resource branch, find mode is also left unchanged here.
						if (currentForm2.Mode != BoFormMode.fm_ADD_MODE && currentForm2.Mode != BoFormMode.fm_FIND_MODE)
						{
							currentForm2.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
		}
		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				// Clears the displayed resource name on each form status change. Errors, such as a
				// missing data source, are ignored.
				menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
			}
			catch
			{
			}
		}
		public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
		{
			// Acts only while a selection is pending (holder FormUid set) and the target form is a
			// resource costing form.
			if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
			{
				Form form = ConnectionHolder.Application.Forms.Item(FormUid);
				try
				{
					form.Freeze(true);
					// Uses the first entry in key order, and then only if that row has any
					// columns.
					if (data.Count > 0 && data[data.Keys[0]].Count > 0)
					{
						string text = (string)data[data.Keys[0]]["Code"];
						if (!string.IsNullOrEmpty(text))
						{
							// Opens the record with the selected Code in the existing form before
							// the matrix editability is set.
							FormOpener.OpenMasterDataForm(form, text, ObjectTypes.udtDocument);
							Item item = form.Items.Item("RctCstMtx");
							// Cost category "000" makes the costs matrix read-only in every mode
							// (mask -1) unless ResourceCostingGuiTools reports that editing is
							// enabled. Any other category leaves it editable.
							if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
							{
								item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
								ResourceCostingGuiTools.SetCostsMatrix(form, false);
							}
							else
							{
								item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
								ResourceCostingGuiTools.SetCostsMatrix(form, true);
							}
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
					StatusBarTools.DisplayErrorMessage(ex.Message);
				}
				finally
				{
					// The selector state is always disposed, even after an error, so a failed open
					// does not leave a stale selection pending.
					form.Freeze(false);
					DataSelectorForm.Dispose();
					DataSelectorHolder.Dispose();
				}
			}
		}
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
		}
		public void InitializeFormResizeInfo()
		{
			// The resize layout is read from an XML file relative to the current working
			// directory.
			this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Costing\\ResourceCosting\\DORBEFEN_ResourceCostingForm.xml");
		}
		private string GetSqlQuery(Form form)
		{
			if (form != null && form.TypeEx == "DORBEFEN_RscCost")
			{
				// Asterisks are stripped and single quotes doubled before the text goes into the
				// LIKE prefix. For example, "R*1'" becomes "R1''", giving LIKE 'R1''%'. Empty text
				// gives LIKE '%', which matches every resource costing row.
				string text = (form.Items.Item("RscCodTbx").Specific as EditText).Value;
				if (!string.IsNullOrEmpty(text))
				{
					text = text.Replace("*", "");
					text = text.Replace("'", "''");
				}
				// SQL Server uses bracketed identifiers; every other database type gets the same
				// query with double-quoted identifiers.
				if (ConnectionHolder.DbType == DatabaseType.dt_MSSQL)
				{
					return string.Format("SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'", text);
				}
				return string.Format("SELECT RscCost.\"Code\", RscCost.\"U_RscCode\", Rsc.\"U_RscName\", RscCost.\"U_CostCategoryCode\", CostCat.\"U_CostName\" FROM \"@DORBEFEN_ORCT\" RscCost INNER JOIN \"@DORBEFEN_ORSC\" Rsc ON RscCost.\"U_RscCode\" = Rsc.\"U_RscCode\" INNER JOIN \"@DORBEFEN_OCCT\" CostCat ON RscCost.\"U_CostCategoryCode\" = CostCat.\"U_CostCode\" WHERE RscCost.\"U_RscCode\" LIKE '{0}%'", text);
			}
			// Any other form, or a null form, yields an empty query string.
			return "";
		}
	}
}
