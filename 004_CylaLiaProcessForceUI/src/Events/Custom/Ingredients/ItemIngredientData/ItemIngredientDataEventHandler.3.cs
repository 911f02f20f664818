/*
 * Handles UI events for the item ingredient data form: switching tab panes, running a rollup
 * calculation, filling matrix lines from choose-from-list picks, opening linked master data forms
 * and managing certificate attachments. Most handlers make the same round trip: create an empty
 * IItemIngredientData through UdoFactoryClass, LoadFromForm to read the form's data sources into
 * it, change it, then LoadToForm to write it back, with the form frozen in between and unfrozen in
 * a finally block. After a change the form is moved to update mode unless it is in add mode.
 * Before-handlers that do the work themselves call SetBubbleEvent(false) to stop the default
 * processing. The revision picker takes two steps: OnChooseFromListBefore fills and opens the
 * DataSelector form, and OnDataSelectionAfter applies the chosen row.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.Core.DI.Tools;
using System.IO;
using System.Threading;
using System.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.ProcessForce.UI.Forms.Common;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using System.Windows.Input;
using CylaLia.ProcessForce.API.Documents.MasterData;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
	/// <summary>
	/// The attribute and HandleEvent both use the same form type string, so the two must be kept
	/// equal for events to reach this class.
	/// </summary>
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {      
		#region constructors
        /// <summary>
        /// Fills validatingControls with the item UIDs whose changed values make OnValidateAfter
        /// rebuild the whole form; the list is only checked with Contains.
        /// </summary>
        public ItemIngredientDataEventHandler()
		{
			validatingControls = new List<string>();
			validatingControls.Add("tbxItmCde");
			validatingControls.Add("mtxAlg");
			validatingControls.Add("mtxClass");
			validatingControls.Add("mtxSpec");
			validatingControls.Add("mtxNut");
			validatingControls.Add("mtxNut");
			validatingControls.Add("tbxKCal");
		}
		#endregion

        #region methods
        /// <summary>
        /// Returns true only for events whose FormTypeEx is exactly the ingredient data form type,
        /// so events from other forms are left alone.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ItmIgdData");
        }
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Each tab maps to a fixed pane level: tabIgd 1, tabNut 2, tabAlg 3, tabCert 4,
			// tabSpec 5.
			if (itemEvent.ItemUID == "tabIgd") {
				ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
			}
			if (itemEvent.ItemUID == "tabNut") {
				ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
			}
			if (itemEvent.ItemUID == "tabAlg") {
				ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
			}
			if (itemEvent.ItemUID == "tabCert") {
				ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 4, true);
			}
			if (itemEvent.ItemUID == "tabSpec") {
				ItemIngredientDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 5, true);
			}
			// Reads the form into a fresh document and runs Rollup on it; the form is rewritten
			// only when Rollup returns true.
			if (itemEvent.ItemUID == "btnCalc")
			{
				//Calculate
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				try
				{
					((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
					// On a false result the method returns before Freeze(true), yet the finally
					// block still calls Freeze(false).
					if (!currentObject.Rollup())
					{
						return;
					}
					// Freezing happens only after a successful rollup, so the rewrite of all
					// controls is shown once instead of control by control.
					itemEvent.CurrentForm.Freeze(true);
					((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
					// A record still being added keeps add mode; any other mode becomes update
					// mode to mark the recalculated values as changed.
					if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
					{
						itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
					}
				}
				finally
				{
					itemEvent.CurrentForm.Freeze(false);
				}
			}
		}
		/// <summary>
		/// For CFL_REV the standard list is replaced by the DataSelector form, filled with the
		/// revisions of the item in the header.
		/// </summary>
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_REV")
			{
				// The item code is read from row 0 of the header data source, which holds the
				// single header record.
				String itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").GetValue("U_ItemCode", 0);
				if (String.IsNullOrEmpty(itemCode))
				{
					// Please specify the item code
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemIgdData_ItemCode_Empty");
					// With no item code the list is cancelled and the error shown, so no revision
					// can be picked before an item.
					SetBubbleEvent(false);
					return;
				}
				// The form UID is handed to the selector so the chosen row can be routed back to
				// this form in OnDataSelectionAfter.
				DataSelectorForm.FormUid = FormUID;
				QueryManager qManager = new QueryManager();
				// The query text comes from the GetItemRevisions resource with the item code bound
				// as the ItemCode parameter; the prepared result becomes the selector's data.
				qManager.CommandText = QueryResourceManager.GetResurce("GetItemRevisions");
				qManager.AddParameter("ItemCode", itemCode);
				DataSelectorForm.DataTable = qManager.GetPreparedSQL();
				CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
				// Cancelling here too keeps the standard list from opening on top of the
				// DataSelector form.
				SetBubbleEvent(false);
			}
		}
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// In find mode selections are not applied, so the user's search criteria are left as
			// typed.
			if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE) {
				return;
			}
			// The "is" test is false for null, so when nothing came back as a DataTable none of
			// the branches below run.
			if (itemEvent.CFL_Event.SelectedObjects is SAPbouiCOM.DataTable) {
				SAPbouiCOM.DataTable recordSet = itemEvent.CFL_Event.SelectedObjects;
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_ITM") {
					//Get value from selected row
					string itemCode = recordSet.GetValue("ItemCode", 0);
					string itemName = recordSet.GetValue("ItemName", 0);

					//Get default Revision
					string revisionName = String.Empty;
					// The default revision of the chosen item goes into U_Revision; the revision
					// name returned through the out parameter is not used.
					string revisionCode = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetDefaultRevisionForItem(String.Empty, itemCode, out revisionName);

					//Update form
					itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_ItemCode", 0, itemCode);
					itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, revisionCode);
					// Name and inventory unit are looked up in OITM by item code and placed in the
					// user data sources ItmNme and ItmUoM.
					itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNme").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "ItemName", "ItemCode", itemCode);
					itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItmUoM").ValueEx = MasterDataHelper.GetMasterDataSingleValue("", "OITM", "InvntryUom", "ItemCode", itemCode);

					if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
						itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
					}
					// RefreshForm makes a round trip through the document so the rest of the form
					// matches the new item and revision.
					RefreshForm(itemEvent.CurrentForm);
				}
				// CFL_Event.Row is 1-based, so Row - 1 gives the document line index; each
				// selected code is then assigned to U_IgdCode and Add is called. Example: picking
				// two codes from matrix row 4 starts at line index 3 and runs assign-and-Add
				// twice.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IGD")
				{
					//IItemIngredientData de-serialization
					IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
					try {
						itemEvent.CurrentForm.Freeze(true);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
						currentObject.Ingredients.SetCurrentLine(itemEvent.CFL_Event.Row - 1);

						for (int i = 0; i < itemEvent.CFL_Event.SelectedObjects.Rows.Count; i++) {
							string ingredientsCode = recordSet.GetValue("U_Code", i);

							currentObject.Ingredients.U_IgdCode = ingredientsCode;
							currentObject.Ingredients.Add();
						}

						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
						if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
							itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					} catch (Exception ex) {
						// Any failure in the round trip is shown on the status bar and registered,
						// and the finally block still unfreezes the form.
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] {
							ex.Message
						});
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					} finally {
						itemEvent.CurrentForm.Freeze(false);
					}
				}
				// Same pattern as CFL_IGD for allergens, writing each selected U_Code into
				// U_AlgCode.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_ALG") {
					IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
					try {
						itemEvent.CurrentForm.Freeze(true);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
						currentObject.Allergens.SetCurrentLine(itemEvent.CFL_Event.Row - 1);

						for (int i = 0; i < recordSet.Rows.Count; i++) {
							string ingredientsCode = recordSet.GetValue("U_Code", i);

							currentObject.Allergens.U_AlgCode = ingredientsCode;
							currentObject.Allergens.Add();
						}

						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
						if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
							itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					} catch (Exception ex) {
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] {
							ex.Message
						});
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					} finally {
						itemEvent.CurrentForm.Freeze(false);
					}
				}
				// Same pattern for nutrients, writing each selected U_Code into U_NutCode.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_NUT") {
					IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
					try {
						itemEvent.CurrentForm.Freeze(true);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
						currentObject.Nutrients.SetCurrentLine(itemEvent.CFL_Event.Row - 1);

						for (int i = 0; i < recordSet.Rows.Count; i++) {
							string ingredientsCode = recordSet.GetValue("U_Code", i);

							currentObject.Nutrients.U_NutCode = ingredientsCode;
							currentObject.Nutrients.Add();
						}

						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
						if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
							itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					} catch (Exception ex) {
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] {
							ex.Message
						});
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					} finally {
						itemEvent.CurrentForm.Freeze(false);
					}
				}
				// Business partner codes from the CardCode column go into U_BPCode of
				// specification lines; this branch has no freeze and no try, so an exception
				// reaches the caller.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_SPEC_BP_CODE")
				{
					SAPbouiCOM.Form parent = itemEvent.CurrentForm;

					//IItemIngredientData de-serialization
					IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
					((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(parent);
					currentObject.Specifications.SetCurrentLine(itemEvent.CFL_Event.Row - 1);

					for (int i = 0; i < itemEvent.CFL_Event.SelectedObjects.Rows.Count; i++) {
						string code = itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", i).ToString();
						currentObject.Specifications.U_BPCode = code;
						currentObject.Specifications.Add();
					}

					((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(parent);
					if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
						parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
					}
				}
				// The first selected code overwrites the clicked line; each later code goes to the
				// last line, and Add is called first only when that line already holds a code, so
				// an empty trailing line is filled instead of skipped.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_ClassCode") {
					SAPbouiCOM.Form parent = itemEvent.CurrentForm;
					try {
						// The selection count is read once before the loop, so the loop bound does
						// not depend on later changes to the event.
						int selectedCount = itemEvent.CFL_Event.SelectedObjects.Rows.Count;
						parent.Freeze(true);
						//IItemIngredientData de-serialization
						IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(parent);

						for (int i = 0; i < selectedCount; i++) {
							if (i == 0) {
								currentObject.Classifications.SetCurrentLine(itemEvent.CFL_Event.Row - 1);
							} else {
								currentObject.Classifications.SetCurrentLine(currentObject.Classifications.Count - 1);
								if (!string.IsNullOrEmpty(currentObject.Classifications.U_ClassCode)) {
									currentObject.Classifications.Add();
								}
							}
							currentObject.Classifications.U_ClassCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_Code", i);
						}

						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(parent);
						// After writing back, the certificates for the clicked classification line
						// are loaded into the certificate grid.
						ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(currentObject, itemEvent.CurrentForm, itemEvent.Row - 1, false);
						if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
							parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					} finally {
						parent.Freeze(false);
					}
				}
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IgdCategory") {
					// Only the first row's U_Code is used; an empty code leaves the header and the
					// form mode unchanged.
					string value = recordSet.GetValue("U_Code", 0).ToString();
					if (!string.IsNullOrEmpty(value)) {
						SAPbouiCOM.Form parent = itemEvent.CurrentForm;
						parent.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Category", 0, value);

						if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) {
							parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_IgdTmpl")
				{
					string value = recordSet.GetValue("U_Code", 0).ToString();
					if (!string.IsNullOrEmpty(value))
					{
						SAPbouiCOM.Form parent = itemEvent.CurrentForm;
						// The template is looked up by its code; the header then gets U_IgdTmpl
						// through a document round trip.
						IIngredientTemplate ingredientsTemplate = (IIngredientTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientTemplate);
						ingredientsTemplate.GetByTmplCode(value);
						//IItemIngredientData de-serialization
						IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(parent);
						currentObject.U_IgdTmpl = value;
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(parent);

						if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
						{
							parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
						if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
						{
							parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CERT_BP_CODE")
				{
					SAPbouiCOM.Form parent = itemEvent.CurrentForm;

					// Only the first selected partner is used; its name is read from OCRD by card
					// code.
					string code = itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", 0).ToString();
					if (!string.IsNullOrEmpty(code)){
						string name = MasterDataHelper.GetMasterDataSingleValue(String.Empty, "OCRD", "CardName", "CardCode", code);
						SAPbouiCOM.DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
						// The grid row index is itemEvent.Row as is, unlike the matrix branches,
						// which subtract 1.
						dataTable.SetValue("colBpCode", itemEvent.Row, code);
						dataTable.SetValue("colBpName", itemEvent.Row, name);

						if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
						{
							parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
			}
		}
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// The form is rebuilt only when the value really changed and the item is in
			// validatingControls, while AddNewCertificateLine runs after every validate event.
			SAPbouiCOM.Form form = itemEvent.CurrentForm; 
			if ((itemEvent.ItemChanged) && (validatingControls.Contains(itemEvent.ItemUID)))
			{
				RefreshForm(form);
			}
			ItemIngredientDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
		}
		/// <summary>
		/// Rebuilds the form from its own data with no change between LoadFromForm and LoadToForm;
		/// errors are shown and registered rather than thrown, so callers go on.
		/// </summary>
		static void RefreshForm(SAPbouiCOM.Form form)
		{
			global::CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData _currentObject = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ItemIngredientData) as global::CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
			try
			{
				form.Freeze(true);
				((global::CylaLia.ProcessForce.API.Core.UIUDOBean)_currentObject).LoadFromForm(form);
				//Refresh form
				((global::CylaLia.ProcessForce.API.Core.UIUDOBean)_currentObject).LoadToForm(form);
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		/// <summary>
		/// The "Load" user data source works as a counter of matrix loads to skip: a value of 2
		/// cancels this load and stores 1, the next load is cancelled and stores 0, and the third
		/// runs. A value that cannot be converted, such as an empty string, throws inside the try
		/// and the load goes ahead.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.Form form = itemEvent.CurrentForm;
			try
			{
				int currentQuantity = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (currentQuantity > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (currentQuantity - 1).ToString();
				}
				return;
			}
			catch (Exception)
			{
				return;
			}
		}
		/// <summary>
		/// Applies the row picked in the DataSelector form as the header revision, but only when a
		/// form UID is held, the target is the ingredient data form and exactly one row was chosen.
		/// </summary>
		public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
		{
			if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
			{
				SAPbouiCOM.Form parent = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
				if (parent.TypeEx == "DORBEFEN_ItmIgdData" && data.Count == 1)
				{
					// data.Keys[0] is the lowest key of the sorted list, and the revision is read
					// from that row's U_Code entry.
					string revisionCode = data[data.Keys[0]]["U_Code"].ToString();
					parent.DataSources.DBDataSources.Item("@DORBEFEN_OIID").SetValue("U_Revision", 0, revisionCode);
					if (parent.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
					{
						parent.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
					}

					// Both selector objects are disposed only on this successful path; with zero
					// or several rows they stay in place.
					DataSelectorForm.Dispose();
					DataSelectorHolder.Dispose();
				}
			}
		}
		/// <summary>
		/// A link arrow in one of four matrix columns opens the master data form for the code on
		/// that row; default processing is cancelled only when the row holds a code.
		/// </summary>
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ColUID == "colIgdCode")
			{
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
				// Row is 1-based in the matrix and 0-based in the document, hence Row - 1.
				currentObject.Ingredients.SetCurrentLine(itemEvent.Row - 1);

				if (!string.IsNullOrEmpty(currentObject.Ingredients.U_IgdCode))
				{
					// The code stored on the line is turned into the master data record's key by
					// matching U_Code in @DORBEFEN_OIMD.
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTIMD", MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIMD", "U_Code", currentObject.Ingredients.U_IgdCode), ObjectTypes.COIMD, false);
					SetBubbleEvent(false);
				}
			}
			if (itemEvent.ColUID == "colAlgCde")
			{
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
				currentObject.Allergens.SetCurrentLine(itemEvent.Row - 1);

				if (!string.IsNullOrEmpty(currentObject.Allergens.U_AlgCode))
				{
					// Same lookup for allergens, matching U_Code in @DORBEFEN_OALG.
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OALG", "U_Code", currentObject.Allergens.U_AlgCode), ObjectTypes.Allergen, false);
					SetBubbleEvent(false);
				}
			}
			if (itemEvent.ColUID == "colNutCde")
			{
				//IItemIngredientData de-serialization
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
				currentObject.Nutrients.SetCurrentLine(itemEvent.Row - 1);

				if (!string.IsNullOrEmpty(currentObject.Nutrients.U_NutCode))
				{
					// Same lookup for nutrients in @DORBEFEN_ONUT.
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTNUT", MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_ONUT", "U_Code", currentObject.Nutrients.U_NutCode), ObjectTypes.Nutrient, false);
					SetBubbleEvent(false);
				}
			}
			if (itemEvent.ColUID == "colClsCde")
			{
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
				currentObject.Classifications.SetCurrentLine(itemEvent.Row - 1);

				if (!string.IsNullOrEmpty(currentObject.Classifications.U_ClassCode))
				{
					// Same lookup for classifications in @DORBEFEN_OICS.
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OICS", "U_Code", currentObject.Classifications.U_ClassCode), ObjectTypes.COICS, false);
					SetBubbleEvent(false);
				}
			}
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{ 
			// A non-empty choice in cmbDayInt triggers a document round trip so values that depend
			// on it are shown again; failures are reported and the form is unfrozen.
			if(itemEvent.ItemUID == "cmbDayInt")
			{
				if(!string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("cmbDayInt").Specific as SAPbouiCOM.ComboBox).Selected.Value))
				{

					IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData);
					try
					{
						itemEvent.CurrentForm.Freeze(true);
						(currentObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
						(currentObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					}
					catch (Exception ex)
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object [] { ex.Message });
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						itemEvent.CurrentForm.Freeze(false);
					}
				}
			}
		}
		public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// A double-click on the attachment column of the certificate grid either attaches a
			// new file or opens the existing one.
			if (itemEvent.ItemUID == "grdCerts")
			{
				if (itemEvent.ColUID == "colCerAtt")
				{
					// The company's attachment folder is required; when it is not set an error is
					// shown and the event is not cancelled.
					string attachmentPath = ConnectionHolder.Company.AttachMentPath;
					if (string.IsNullOrEmpty(attachmentPath))
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
						return;
					}
					SAPbouiCOM.DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
					string filePath = dataTable.GetValue("colCerAtt", itemEvent.Row);

					//Empty file or ctrl+dlbClick occured
					if (string.IsNullOrEmpty(filePath) || CylaLia.Core.UI.Tools.Keyboard.isKeyPressed(Key.LeftCtrl))
					{
						string pickedFilePath = FileDialog.ShowFileDialog();
						if (!string.IsNullOrEmpty(pickedFilePath))
						{
							//Copy file to attachment folder
							string destinationPath = Path.Combine(attachmentPath, Path.GetFileName(pickedFilePath));
							File.Copy(pickedFilePath, destinationPath, true);
							ItemIngredientDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destinationPath);
							// Default processing is cancelled only when a file was picked and
							// attached.
							SetBubbleEvent(false);
						}

						// The mode change runs even when the dialog was cancelled, so the record
						// is then in update mode with no data changed.
						SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
						if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
						{
							currentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
						}
					}
					//Open current file
					else if (File.Exists(filePath))
					{
						// The file path itself is started as the process, so the system's handler
						// for that file type opens it; it runs from a new thread and the handler
						// does not wait for it.
						ProcessStartInfo procSI = new ProcessStartInfo(filePath);
						Process pr = new Process();
						pr.StartInfo = procSI;
						Thread thrd = new Thread(delegate () { pr.Start(); });
						thrd.Start();
					}
				}
			}
		}
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "mtxClass")
			{
				// Row 0 is the column header, so only presses on data rows are handled.
				if (itemEvent.Row >= 1)
				{
					try
					{
						itemEvent.CurrentForm.Freeze(true);
						IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty,
						ObjectTypes.ItemIngredientData);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
						// SaveCertificates is called before LoadCertificatesForSelectedLines, so
						// the grid's current contents go into the document before the grid is
						// loaded for the pressed line.
						ItemIngredientDataFormHelper.SaveCertificates(currentObject, itemEvent.CurrentForm, false);
						ItemIngredientDataFormHelper.LoadCertificatesForSelectedLines(currentObject, itemEvent.CurrentForm, itemEvent.Row - 1, false);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
					}
					finally
					{
						itemEvent.CurrentForm.Freeze(false);
					}
				}
			}
			if (itemEvent.ItemUID == "1")
			{
				// Before the form's default button "1" acts in add or update mode, the certificate
				// grid is saved into the document and written back; the event is not cancelled, so
				// the default action then continues.
				if ((itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE) ||
				(itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE))
				{
					try
					{
						itemEvent.CurrentForm.Freeze(true);
						IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty,
						ObjectTypes.ItemIngredientData);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(itemEvent.CurrentForm);
						ItemIngredientDataFormHelper.SaveCertificates(currentObject, itemEvent.CurrentForm, true);
						((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadToForm(itemEvent.CurrentForm);
					}
					finally
					{
						itemEvent.CurrentForm.Freeze(false);
					}
				}
			}
			if (itemEvent.ItemUID.Equals("lnkItmCde"))
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(form, "header");
				string itemCode = currentObject.U_ItemCode;
				string revisionCode = currentObject.U_Revision;
				// The bill of materials form opens only when one exists for this item and
				// revision; otherwise the event is not cancelled and the default link action runs.
				if (!string.IsNullOrEmpty(itemCode) && CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.BillOfMaterialExists(String.Empty, itemCode, revisionCode))
				{
					string bomCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode(String.Empty, itemCode, revisionCode);
					FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterial, false);
					this.SetBubbleEvent(false);
				}
			}
			if (itemEvent.ItemUID.Equals("lnkRev"))
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(form, "header");
				string itemCode = currentObject.U_ItemCode;
				if (!string.IsNullOrEmpty(itemCode))
				{
					// The item details record is found by matching U_ItemCode in @DORBEFEN_OIDT.
					string casCode = MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIDT", "U_ItemCode", itemCode);
					FormOpener.OpenMasterDataForm("DORBEFEN_1", casCode, ObjectTypes.ItemDetails, false);
				}
				// Unlike lnkItmCde, the default link action is cancelled even when the item code
				// is empty.
				this.SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID.Equals("lnkTmpl"))
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(form, "header");
				string itemCode = currentObject.U_IgdTmpl;
				if (!string.IsNullOrEmpty(itemCode))
				{
					// The template record is found by its code in @DORBEFEN_OIGT; the default
					// action is always cancelled.
					string casCode = MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIGT", "U_Code", itemCode);
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGT", casCode, ObjectTypes.IngredientTemplate, false);
				}
				this.SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID.Equals("lnkCat"))
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				IItemIngredientData currentObject = (IItemIngredientData)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)currentObject).LoadFromForm(form, "header");
				string itemCode = currentObject.U_Category;
				if (!string.IsNullOrEmpty(itemCode))
				{
					// The category record is found by its code in @DORBEFEN_OIGC; the default
					// action is always cancelled.
					string casCode = MasterDataHelper.GetMasterDataCode(String.Empty, "@DORBEFEN_OIGC", "U_Code", itemCode);
					FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", casCode, ObjectTypes.IngredientCategory, false);
				}
				this.SetBubbleEvent(false);
			}
		}
		public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// The certificate grid is emptied after each data load; in this class it is filled
			// again by the CFL_ClassCode branch and by presses on mtxClass rows.
			ItemIngredientDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
		}
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion
	}
}
