/*
 * Handles item events on the pick order form. It sends focus to a linked form while one is open,
 * and opens detail or related forms when a link arrow is pressed in the required items matrix. It
 * uses a counter to cancel matrix loads, and closes the linked form when the pick order form
 * closes. The user data source "AssgForm" holds the unique ID of the linked form: the bin
 * allocation branch writes it, and the activate and close handlers read it. Each link branch
 * builds a pick order document, loads it from the form and selects the clicked row, using the
 * 1-based matrix row minus one as the 0-based line index.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.UI.Forms.Documents.PickOrder.EventHandlers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.EventHandlerHelpers.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
	[EnableEvent("DORBEFEN_PickOrder")]
	class PickOrderEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Marks the form as already resized for initialization and registers the date box and the
		/// required items matrix for validation before the resize and restore helpers are set up.
		/// </summary>
		public PickOrderEventHandler()
		{
			isFormResizedForInitialization = true;
			itemsToValidate = new List<string>();
			itemsToValidate.Add("porDatBox");
			itemsToValidate.Add("porRqIMtx");
			InitializeFormResizeInfo();

			formRestoreAdjHelper = new FormRestoreAdjustHelper();
		}

		/// <summary>
		/// When "AssgForm" names a form, that form is selected and the activation is stopped, so
		/// the user is sent back to the linked form until it closes.
		/// </summary>
		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				string assignmentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value;

				if (!string.IsNullOrEmpty(assignmentFormUID))
				{
					// If the linked form cannot be found or selected, the error is swallowed and
					// activation goes on as normal.
					try
					{
						ConnectionHolder.Application.Forms.Item(assignmentFormUID).Select();
						SetBubbleEvent(false);
					}
					catch
					{ }
				}

			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqrevCCol")
				{
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					API.Documents.PickOrder.IPickOrder pickOrderDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
					(pickOrderDocument as UIUDOBean).LoadFromForm(form);
					pickOrderDocument.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
					FormOpener.OpenItemDetails(pickOrderDocument.RequiredItems.U_ItemCode);
					SetBubbleEvent(false);
				}

				if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIBDECol")
				{
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					API.Documents.PickOrder.IPickOrder pickOrderDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
					(pickOrderDocument as UIUDOBean).LoadFromForm(form);
					// When this returns false, an error is shown in the status bar and the event
					// is not stopped.
					if (ConfigureBaseDocumentEntryColumn(form, pickOrderDocument, itemEvent.Row - 1))
					{ 
					} else
					{
						ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidDocumentTypeForDisplayingError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
					
				}

				if (itemEvent.ColUID.Equals("rqBinAlloc"))
				{
					API.Documents.PickOrder.IPickOrder pickOrderDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;

					var currentForm = itemEvent.CurrentForm;
					(pickOrderDocument as UIUDOBean).LoadFromForm(currentForm, true);
					pickOrderDocument.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

					string itemMangType = ItemUtils.GetItemManageType(string.Empty, pickOrderDocument.RequiredItems.U_ItemCode);

					// A manage type of "B" or "S" goes to the selector. Any other value, including
					// an empty one, opens the bin allocation form with BinManageType.None.
					if (itemMangType == "B" || itemMangType == "S")
					{
						// Selector
						PickOrderHelper.ShowSelector(itemEvent.CurrentForm, pickOrderDocument, itemEvent.Row - 1);
					}
					else
					{
						var form = new PickOrderBinAllocationForm(ConnectionHolder.Application);
						form.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
						var assignF = form.LoadForm(null);

						// The new form's ID is stored so that the activate and close handlers can
						// find it.
						itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = assignF.UniqueID;
						PickOrderBinController.FilBinAllocationForm(assignF, pickOrderDocument, BinManageType.None, currentForm.UniqueID, itemEvent.Row - 1);

					}

					SetBubbleEvent(false);
				}
				else if (itemEvent.ColUID == "oprCdCol")
				{
					CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder pickOrderDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					(pickOrderDocument as UIUDOBean).LoadFromForm(form, true);
					pickOrderDocument.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
					// The operation form opens only when the row has an operation code, but the
					// event is stopped either way.
					if (!string.IsNullOrEmpty(pickOrderDocument.RequiredItems.U_OprCode))
					{
						string operationCode = API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, pickOrderDocument.RequiredItems.U_OprCode);
						FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, ObjectTypes.Operation, false);
					}
					SetBubbleEvent(false);
				}
				else if (itemEvent.ColUID == "rqIItCCol")
				{
					CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder pickOrderDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
					UIUDOBean bean = (pickOrderDocument as UIUDOBean);
					bean.LoadFromForm(itemEvent.CurrentForm);
					pickOrderDocument.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

					// The bill of materials opens only when a BOM code exists for the row's item
					// and revision. The event is stopped only in that case.
					if (!string.IsNullOrEmpty(API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, pickOrderDocument.RequiredItems.U_ItemCode, pickOrderDocument.RequiredItems.U_Revision)))
					{
						FormOpener.OpenBillOfMaterials(pickOrderDocument.RequiredItems.U_ItemCode,
														pickOrderDocument.RequiredItems.U_Revision);
					SetBubbleEvent(false);
					}
				}
				else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
				{
					// The form is looked up again by the event's form UID through the inherited
					// application object.
					var porForm = application.Forms.Item(itemEvent.FormUID);

					SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
					ObjectTypes.PickOrder,
					"porRqIMtx",
					itemEvent.Row,
					porForm,
					itemEvent.CurrentForm.UniqueID,
					Objects.PickOrder.ToString()
					);

					SetBubbleEvent(false, "");
				}


			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// "Load" counts how many upcoming matrix loads to cancel. For example, "2" cancels this
		/// load and stores "1", the next load is cancelled and stores "0", and later loads proceed.
		/// A value that cannot be converted throws, the error is swallowed, and the load proceeds.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form form = itemEvent.CurrentForm;

				try
				{
					int placeHolderValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
					if (placeHolderValue > 0)
					{
						this.SetBubbleEvent(false);
						form.DataSources.UserDataSources.Item("Load").Value = (placeHolderValue - 1).ToString();
					}
				}
				catch (Exception)
				{ }



			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Closes the linked form along with the pick order form. Any failure in reading the ID or
		/// closing the form is ignored, so the close is never blocked.
		/// </summary>
		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				try
				{
					string formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
					ConnectionHolder.Application.Forms.Item(formUID)?.Close();
				}
				catch { }
				

			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
