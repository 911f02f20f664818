/*
 * Handles item events on the DORBEFEN_OBOMCode form. A click on item 59 loads the header, lists
 * revisions for its item code in the shared DataSelector form, and opens it. OnDataSelectionAfter
 * later receives the chosen row and writes its code into the header revision. Double-clicks open
 * the attachment dialog, open the master data form for the header code, or toggle the sort of a
 * grid or matrix column. The static DataSelectorForm properties must be set before the selector is
 * dispatched, and they are disposed once a selection has been applied.
 */
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.UDO.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools.Attachments;
using CylaLia.ProcessForce.API.Tools.DIConnector;
using CylaLia.ProcessForce.UI.Events.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
				if (itemEvent.ItemUID.Equals("59")) //ChooseItemRev
				{
					var form = itemEvent.CurrentForm;

					// The header is read into a new bean only to get its item code; nothing opens
					// when that code is empty.
					var instance = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document) as IBillOfMaterial;
					((UIUDOBean)instance).LoadFromForm(form, "header");

					var itemCode = instance.U_ItemCode;

					if (!string.IsNullOrEmpty(itemCode))
					{
						var title = Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_CFL_Title");

						var codeColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorCodeColumn");
						var descriptionColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorDescriptionColumn");
						var statusColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorStatusColumn");
						var validFromColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidFromColumn");
						var validToColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidToColumn");

						// LoadForm is called with null, so the selector takes its owner form,
						// title, data and captions from these static properties, which must all be
						// set before the dispatch.
						DataSelectorForm.FormUid = form.UniqueID;
						DataSelectorForm.Title = title;
						DataSelectorForm.InfoMessage = string.Empty;
						DataSelectorForm.MultipleSelection = false;

						// The item details code for the item, not the item code itself, is bound
						// as the Code parameter of the revision query.
						var itemDetail = ItemDetails.GetItemDetailCode(string.Empty, itemCode);

						// The four translated status labels are passed as query parameters, so the
						// query receives text in the user's language.
						var act = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT");
						var bpo = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO");
						var eng = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG");
						var obs = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS");

						var queryManager = new QueryManager
						{
							CommandText = itemActiveRevisionsQuery
						};
						queryManager.AddParameter("Code", itemDetail);
						queryManager.AddParameter("ACT", act);
						queryManager.AddParameter("BPO", bpo);
						queryManager.AddParameter("ENG", eng);
						queryManager.AddParameter("OBS", obs);
						DataSelectorForm.DataTable = queryManager.GetPreparedSQL();

						// The five captions are given to the grid in this order: code,
						// description, status, valid from and valid to.
						DataSelectorForm.GridCaptions = new string[] {
							codeColumn,
							descriptionColumn,
							statusColumn,
							validFromColumn,
							validToColumn
						};
						FormDispatcher.Dispatch("DataSelector").LoadForm(null);
					}
				}
				else if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
				{
					try
					{
						// The form is frozen while the bean is rebuilt and written back, and the
						// finally block unfreezes it even if loading fails.
						itemEvent.CurrentForm.Freeze(true);
						IBillOfMaterial instance = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document);
						((UIUDOBean)instance).LoadFromForm(itemEvent.CurrentForm);
						((CylaLia.ProcessForce.API.Core.IUDOChildBean)instance.Items).SetCurrentLine(itemEvent.Row - 1);

						if (instance.Items.U_SubRecepitItem == API.Enumerators.YesNoType.tYES)
						{
							// The flag ends as yes, but it is assigned no and then yes before the
							// bean is written back to the form.
							instance.Items.U_SubRecepitItem = API.Enumerators.YesNoType.tNO;
							instance.Items.U_SubRecepitItem = API.Enumerators.YesNoType.tYES;
						}

						((UIUDOBean)instance).LoadToForm(itemEvent.CurrentForm);
					}
					finally
					{
						itemEvent.CurrentForm.Freeze(false);
					}
				}
			}
			catch (Exception e)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
				// The selection is applied only while a selector is registered and the target form
				// has this form type.
				if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_OBOMCode")
				{
					var form = ConnectionHolder.Application.Forms.Item(FormUid);

					try
					{
						if (data.Count > 0)
						{
							// SortedList keys are ordered, so Keys[0] is the lowest selected row;
							// only that row is used.
							if (data[data.Keys[0]].Count > 0)
							{
								var row = data[data.Keys[0]];
								// The selected row's Code becomes the header revision.
								var code = (string)row["Code"];
								var status = (string)row["Description"];

								var instance = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document) as IBillOfMaterial;

								form.Freeze(true);
								try
								{
									((UIUDOBean)instance).LoadFromForm(form);
									instance.U_Revision = code;
									((UIUDOBean)instance).LoadToForm(form);
								}
								finally
								{
									form.Freeze(false);
								}

								// The selector form and holder are disposed only after a row has
								// been applied; an empty selection leaves them open.
								DataSelectorForm.Dispose();
								DataSelectorHolder.Dispose();
							}
						}
					}
					catch (Exception e)
					{
						// Failures while applying the selection are reported to the user through
						// ExceptionHandler and are not rethrown.
						ExceptionHandler.RegisterError(e.Message, true, e);
					}
				}
			}
			catch (Exception e)
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
				if (itemEvent.ItemUID == "Attachment")
				{
					// The static dialog flag is copied into a local so it can be passed by ref,
					// then stored back.
					bool x = BillOfMaterialsForm.IsFileDialogDisplayed;
					Helpers.Attachments.AttachmentsMatrixOnDoubleClickAfter("Attachment", "fpathCol", API.Core.ObjectTypes.Document, itemEvent, ref x);
					BillOfMaterialsForm.IsFileDialogDisplayed = x;
				}
				if (itemEvent.ItemUID == "14")
				{
					// Row 0 of the header data source holds the document Code used to open form
					// DORBEFEN_81.
					var dbDs = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
					FormOpener.OpenMasterDataForm("DORBEFEN_81", dbDs.GetValue("Code", 0), API.Core.ObjectTypes.Document, false);
				}
				if ("DORBEFEN_OBOMCode".Equals(itemEvent.FormTypeEx))
				{
					// The form is stored in a member, so it stays available outside this method.
					form = GetApplication().Forms.Item(FormUID);
					if(form.Items.Item(itemEvent.ItemUID).Type == BoFormItemTypes.it_GRID || form.Items.Item(itemEvent.ItemUID).Type == BoFormItemTypes.it_MATRIX)
					{
						// A row of -1 is the column title, so only header double-clicks sort.
						if (itemEvent.Row == -1)
						{
							var Grid_Matrix = form.Items.Item(itemEvent.ItemUID);
							SAPbouiCOM.ColumnTitle _col = null;
							switch (Grid_Matrix.Type)
							{
								case BoFormItemTypes.it_MATRIX:
									_col = ((SAPbouiCOM.Matrix)Grid_Matrix.Specific).Columns.Item(itemEvent.ColUID).TitleObject;
									break;
								case BoFormItemTypes.it_GRID:
									_col = ((SAPbouiCOM.Grid)Grid_Matrix.Specific).Columns.Item(itemEvent.ColUID).TitleObject;
									break;
							}
							// Columns with these captions are never made sortable.
							if (!_col.Caption.Equals("Revision") 
								&& !_col.Caption.Equals("Type") 
								&& !_col.Caption.Equals("Formula") 
								&& !_col.Caption.Equals("#") 
								&& !_col.Caption.Equals("FactorDescription") 
								&& !_col.Caption.Equals("InventoryUoM") 
								&& !_col.Caption.Equals("Remarks") 
								&& !_col.Caption.Equals("SetupTime") 
								&& !_col.Caption.Equals("RunTime") 
								&& !_col.Caption.Equals("RunRate") 
								&& itemEvent.Row == -1)
							{
								_col.Sortable = true;
								// SortType is shared between calls and alternates on each header
								// double-click: after an ascending sort the next one is
								// descending, and after any other value it is ascending.
								SortType = (SortType == SAPbouiCOM.BoGridSortType.gst_Ascending) ? SAPbouiCOM.BoGridSortType.gst_Descending : SAPbouiCOM.BoGridSortType.gst_Ascending;
								_col.Sort(SortType);
							} 
						}
					}
				}
			}
			catch(Exception e)
            {
				throw;
            }
			
		}
	}
}
