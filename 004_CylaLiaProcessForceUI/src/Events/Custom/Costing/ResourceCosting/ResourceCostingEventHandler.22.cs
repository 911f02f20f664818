/*
 * Handles item, menu and data-selector events for forms of type "DORBEFEN_RscCost". Link buttons,
 * choose-from-list picks and validation of listed controls each build an empty resource costing
 * document, fill it with LoadFromForm, and where needed change it and push it back with
 * LoadToForm. In find mode the resource choose-from-list is replaced by a data selector window
 * filled from GetSqlQuery. That selection comes back through OnDataSelectionAfter, which opens the
 * chosen record and sets whether the cost matrix is editable. A "Load" user data source counts
 * matrix load events still to be cancelled, and resizing keeps a rectangle framing the cost
 * matrix.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCost")]
	class ResourceCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		/// <summary>
		/// Loads the resize layout from the form XML and lists the controls whose changed values
		/// make OnValidateAfter refresh the form.
		/// </summary>
		public ResourceCostingEventHandler()
		{
			this.InitializeFormResizeInfo();
			this.validatingControls = new List<string>();
			this.validatingControls.Add("RscCodTbx");
			this.validatingControls.Add("RctCstMtx");
		}
		#region IApplicationEvents Members

		public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				// Each link branch reads the code from the form's current values, not from a saved
				// record, and cancels bubbling before checking it, so with an empty code nothing
				// opens at all.
				if (itemEvent.ItemUID == "RscCodLnk")
				{
					try
					{
						SAPbouiCOM.Form form = itemEvent.CurrentForm;
						IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNKNOWN);
						(resourceCosting as UIUDOBean).LoadFromForm(form);
						this.SetBubbleEvent(false);
						if (!string.IsNullOrEmpty(resourceCosting.DS_ResourceTableCode))
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCosting.DS_ResourceTableCode, ObjectTypes.Resource);
						}
					}
					catch (Exception ex)
					{
						// The error is registered rather than rethrown, so a failed link press
						// stops here.
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
				}
				else if (itemEvent.ItemUID == "CstCatLnk")
				{
					try
					{
						SAPbouiCOM.Form form = itemEvent.CurrentForm;
						IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNKNOWN);
						(resourceCosting as UIUDOBean).LoadFromForm(form);
						this.SetBubbleEvent(false);
						if (!string.IsNullOrEmpty(resourceCosting.DS_CostCategoryTableCode))
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", resourceCosting.DS_CostCategoryTableCode, ObjectTypes.CostCategory);
						}
					}
					catch (Exception ex)
					{
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
				}
			}
			catch (Exception ex)
			{
				// Rethrows with the original stack trace; the catch adds nothing else.
				throw;
			}

		}

		public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				// Decrement a Load counter with every Matrix Load event in case where Form is created and no button relating Load occurs

				try
				{
					// The counter is kept as text; with "2" this event is cancelled and the value
					// set to "1", the next one also cancelled and set to "0", and the third goes
					// through.
					int matrixLoadEventCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
					// A missing "Load" source or non-numeric text lands in the empty catch below,
					// so the matrix load simply proceeds.
					if (matrixLoadEventCount > 0)
					{
						this.SetBubbleEvent(false);
						form.DataSources.UserDataSources.Item("Load").Value = (matrixLoadEventCount - 1).ToString();
					}
				}
				catch (Exception ex)
				{
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				try
				{
					SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
					// The ID "-1" is handled the same way as the resource list; outside find mode
					// neither is intercepted and the standard list runs.
					if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode" || cflEvent.ChooseFromListUID == "-1")
					{
						SAPbouiCOM.Form form = itemEvent.CurrentForm;
						if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
						{
							DataSelectorForm.FormUid = FormUID;
							// GetSqlQuery returns SQL text, or an empty string when the form is
							// not of this type.
							DataSelectorForm.DataTable = GetSqlQuery(form);
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_ListOfResourceCosting");
							DataSelectorForm.GridVisibles = new bool[] { false };
							// Five captions, one for each column GetSqlQuery selects, in the same
							// order: code, resource code and name, cost category code and name.
							DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_ResourceNameColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryCodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_DataSelector_CostCategoryNameColumn") };
							FormDispatcher.Dispatch("DataSelector").LoadForm(null);
							// The selector form is opened before bubbling is cancelled, replacing
							// the standard list.
							this.SetBubbleEvent(false);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				// Only changed values in the two controls named in the constructor trigger the
				// refresh.
				if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
				{
					IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNKNOWN) as IResourceCosting;
					try
					{
						// Freezing hides the intermediate redraws while the form is read into the
						// document and written straight back; the finally unfreezes even after a
						// failure.
						form.Freeze(true);
						(resourceCosting as UIUDOBean).LoadFromForm(form);
						(resourceCosting as UIUDOBean).LoadToForm(form);
					}
					catch (Exception ex)
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						form.Freeze(false);
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				SAPbouiCOM.Items lItems = form.Items;
				SAPbouiCOM.Item lRectItem = lItems.Item("Rectangle");
				SAPbouiCOM.Item lMtxItem = lItems.Item("RctCstMtx");
				try
				{
					// Example: a matrix 400 wide and 200 high gives a rectangle 412 by 212; the
					// rectangle's position is not changed here.
					lRectItem.Width = lMtxItem.Width + 6 + 6; //set width and heigth of rectangle surrounding matrix to matrix dimentions + 6 margin for every direction
					lRectItem.Height = lMtxItem.Height + 6 + 6;
				}
				finally
				{
					// Releases the COM wrappers in reverse order of acquisition, the form
					// included, whether or not the resize succeeded.
					Memory.ReleaseComObject(lMtxItem);
					Memory.ReleaseComObject(lRectItem);
					Memory.ReleaseComObject(lItems);
					Memory.ReleaseComObject(form);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				try
				{
					SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
					// An empty or missing selection leaves the form unchanged.
					if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
					{
						if (cflEvent.ChooseFromListUID == "CFL_Hdr_RscCode")
						{
							SAPbouiCOM.Form form = itemEvent.CurrentForm;
							IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNKNOWN);
							(resourceCosting as UIUDOBean).LoadFromForm(form);
							// Only the first selected row is used; its "U_RscCode" column becomes
							// the document's resource code.
							resourceCosting.U_RscCode = cflEvent.SelectedObjects.GetValue("U_RscCode", 0);
							(resourceCosting as UIUDOBean).LoadToForm(form);
							// The resource branch switches any mode other than add to update, find
							// mode included, while the cost category branch below also leaves find
							// mode alone.
							if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
							{
								form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
							}
						}
						else if (cflEvent.ChooseFromListUID == "CFL_Hdr_CostCatCode")
						{
							SAPbouiCOM.Form form = itemEvent.CurrentForm;
							IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNKNOWN);
							(resourceCosting as UIUDOBean).LoadFromForm(form);
							// The selected row's "U_CostCode" column is stored as the document's
							// cost category code.
							resourceCosting.U_CostCategoryCode = cflEvent.SelectedObjects.GetValue("U_CostCode", 0);
							(resourceCosting as UIUDOBean).LoadToForm(form);
							if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
							{
								form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
							}
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
		{
			try
			{
				// Clears the "ORCTRscNm" user data source on a status change; if it is missing,
				// the error is ignored.
				try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty; }
				catch { }
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
		{
			try
			{
				// The holder's FormUid must be set, but the form that is looked up is the one
				// named by the FormUid parameter.
				if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCost")
				{
					SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
					try
					{
						form.Freeze(true);
						// Only the entry with the lowest key is used, and only if it has at least
						// one field.
						if (data.Count > 0 && data[data.Keys[0]].Count > 0)
						{
							string code = (string)data[data.Keys[0]]["Code"];
							if (!string.IsNullOrEmpty(code))
							{
								// Opens the selected record in this same form, then picks the cost
								// matrix's editability from its cost category.
								FormOpener.OpenMasterDataForm(form, code, CylaLia.ProcessForce.API.Core.ObjectTypes.UNKNOWN);
								SAPbouiCOM.Item mtxItem = form.Items.Item("RctCstMtx");
								// Category "000" with editing not enabled makes the matrix
								// read-only; any other category, or editing enabled, makes it
								// editable.
								if ((string)data[data.Keys[0]]["U_CostCategoryCode"] == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
								{
									mtxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
									ResourceCostingGuiTools.SetCostsMatrix(form, false);
								}
								else
								{
									mtxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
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
						// Whether or not opening succeeded, the form is unfrozen and both the
						// selector form and its holder are disposed.
						form.Freeze(false);
						DataSelectorForm.Dispose();
						DataSelectorHolder.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override System.Boolean HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				// Claims only events from forms of this type.
				return itemEvent.FormTypeEx == "DORBEFEN_RscCost";
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#endregion

		#region Private methods

		public void InitializeFormResizeInfo()
		{
			try
			{
				// The layout path is built from the process's current working directory, so it
				// depends on where the application was started.
				this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Costing\ResourceCosting\DORBEFEN_ResourceCostingForm.xml");
			}
			catch (Exception e)
			{
				throw;
			}
		}

		private string GetSqlQuery(SAPbouiCOM.Form form)
		{
			string result = "";
			string resCode;
			// Any other form type, or a null form, yields an empty query string.
			if (form != null && form.TypeEx == "DORBEFEN_RscCost")
			{
				resCode = (string)(form.Items.Item("RscCodTbx").Specific as SAPbouiCOM.EditText).Value;
				if (!string.IsNullOrEmpty(resCode))
				{
					// Asterisks are removed and single quotes doubled so the value fits inside the
					// SQL literal; the "%" appended by the query makes it a prefix match. Example:
					// R*'A becomes R''A, giving LIKE 'R''A%', while an empty box gives LIKE '%'
					// and lists every record.
					resCode = resCode.Replace("*", "");
					resCode = resCode.Replace("'", "''");
				}
				string selectQueryMS = @"SELECT RscCost.Code, RscCost.U_RscCode, Rsc.U_RscName, RscCost.U_CostCategoryCode, CostCat.U_CostName FROM [@DORBEFEN_ORCT] [RscCost] INNER JOIN [@DORBEFEN_ORSC] [Rsc] ON RscCost.U_RscCode = Rsc.U_RscCode INNER JOIN [@DORBEFEN_OCCT] [CostCat] ON RscCost.U_CostCategoryCode = CostCat.U_CostCode WHERE RscCost.U_RscCode LIKE '{0}%'";
				string selectQueryHANA = @"SELECT RscCost.""Code"", RscCost.""U_RscCode"", Rsc.""U_RscName"", RscCost.""U_CostCategoryCode"", CostCat.""U_CostName"" FROM ""@DORBEFEN_ORCT"" RscCost INNER JOIN ""@DORBEFEN_ORSC"" Rsc ON RscCost.""U_RscCode"" = Rsc.""U_RscCode"" INNER JOIN ""@DORBEFEN_OCCT"" CostCat ON RscCost.""U_CostCategoryCode"" = CostCat.""U_CostCode"" WHERE RscCost.""U_RscCode"" LIKE '{0}%'";
				// MSSQL gets the bracket-quoted form; any other database type gets the
				// double-quoted HANA form.
				result = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? string.Format(selectQueryMS, resCode) : string.Format(selectQueryHANA, resCode);
			}
			return result;
		}
		#endregion
	}
}
