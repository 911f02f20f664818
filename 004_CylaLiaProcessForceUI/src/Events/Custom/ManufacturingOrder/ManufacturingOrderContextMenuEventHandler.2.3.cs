/*
 * Handles clicks on context and form menus of the manufacturing order form once the application
 * has processed them, choosing what to do by comparing menuEvent.MenuUID with fixed IDs and
 * prefixes. Most branches rebuild a manufacturing order object from the form with LoadFromForm.
 * That object, or its DocEntry, is then passed to a helper on this class, to
 * ManufacturingOrderEventHandler, or to another form, which receives it through static properties
 * set before LoadForm or through FormDataHolder. The branches are mostly separate if checks rather
 * than one else chain. Exceptions are handled by the nearest enclosing block, each in its own way,
 * and the form's COM reference is released when the method ends.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.ProcessForce.API.Common.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.OperationRelations;
using CylaLia.ProcessForce.UI.Events.Custom.OperationRelationsHelpers;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationHoldSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationsIssueSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationsReceiptSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
	[Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
	partial class ManufacturingOrderContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
	{
		/// <summary>
		/// Runs after the menu action has been carried out. The series reset and the matrix row
		/// handling are tried first, and then every UID check below is evaluated in turn for the
		/// same click.
		/// </summary>
		public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
		{
			// The form reference is taken once here and released in the outermost finally.
			// Branches that need other items fetch them from it or from menuEvent.CurrentForm.
			Form form = menuEvent.CurrentForm;
			// For menu "1282" the series combo is reloaded in add mode, and the default series and
			// its next number are written into the header. This branch does not return, so the
			// general dispatch below still runs for the same click.
			if (menuEvent.MenuUID == "1282")
			{
				// Freeze is paired with Freeze(false) in the finally, so the form is unfrozen even
				// if loading the series or clearing the tables throws.
				form.Freeze(true);
				try
				{
					(menuEvent.CurrentForm.Items.Item("Series").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
					int DocNumber = 0;
					// The helper returns the default series and hands back the next document
					// number through the ref argument, which starts at 0.
					var DefaultSerie = Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref DocNumber);
					DBDataSource DBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
					// Row 0 is written because the header data source holds a single record.
					DBDataSource.SetValue("Series", 0, DefaultSerie.ToString());
					DBDataSource.SetValue("DocNum", 0, DocNumber.ToString());
					// The form's data tables are cleared here, so grid content from the previously
					// shown order is not kept on the reset form.
					ManufacturingOrderEventHandler.ClearAllDataTables(form);
				}
				finally
				{
					form.Freeze(false);
				}
			}
			try
			{
				try
				{
					// MatrixContextMenuManager classifies the event. Only AddBefore and Delete are
					// acted on; any other type skips this block.
					var ContextMenuType = Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
					if (ContextMenuType == Helpers.MatrixContextMenuManager.ContextMenuEventType.AddBefore)
					{
						string matrixUid = Helpers.MatrixContextMenuManager.GetMatrixUid(menuEvent);
						// No row is added for the "SalesOrd" matrix, but the context menu is still
						// disposed. Sales order rows are removed by the "del|…" UID branch further
						// down.
						if (matrixUid != "SalesOrd")
						{
							IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
							// After the row is added, revision controls are enabled or disabled
							// according to the U_Status of the object passed in.
							Helpers.MatrixContextMenuManager.AddRow(menuEvent, manufacturingOrderUdo);
							(manufacturingOrderUdo as IUIManufacturingOrder).EnableDisableRevisions(menuEvent.CurrentForm, manufacturingOrderUdo.U_Status);
						}
						// The context menu is disposed after the row has been handled.
						Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
					}
					else if (ContextMenuType == Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
					{
						Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder);
						Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
					}
				}
				catch (UDOException UDOException)
				{
					// Only UDOException is caught here and shown briefly on the status bar.
					// Processing then continues with InvokeUIActions and the UID checks.
					ConnectionHolder.Application.StatusBar.SetText(UDOException.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
				// Called for every click, whatever the UID, and before any of the UID-specific
				// branches below.
				InvokeUIActions(menuEvent);

				// Loads the whole order from the form and opens the PERT form, whose chart is
				// built from that order's operations. Any exception is displayed rather than
				// passed up, and the form is unfrozen in every case.
				if (menuEvent.MenuUID == "DORBEFEN_OpOperRel")
				{
					form.Freeze(true);

					try
					{
						IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						Form PertForm = FormDispatcher.Dispatch("DORBEFEN_OpRlPrt").LoadForm();
						var items = PertForm.DataSources.UserDataSources;
						Forms.Custom.OperationRelationPert.OperationRelationPertForm.InitializePertChartOperations(PertForm, manufacturingOrderUdo);
					}
					catch (Exception ex) { Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false); }
					finally { form.Freeze(false); }
				}

				// Opens the choose-from-list picker of the hidden box "HidCQTTbx". The box is
				// moved into view, its picker is opened, then it is moved back and hidden again.
				// The three branches after this one follow the same pattern for other hidden
				// boxes, with different Left values.
				if (menuEvent.MenuUID == "DORBEFEN_MOR_CreateQCT")
				{
					Items Items = form.Items;
					Item ItemToLeft = Items.Item("HidCQTTbx");
					Item ItemToHide = Items.Item("HidOQTTbx");
					EditText ItemToLeftSpecific = ItemToLeft.Specific as EditText;
					string ActiveItemUID = form.ActiveItem;
					try
					{
						form.Freeze(true);
						var MainItem = Items.Item("11");
						// When the other hidden box "HidOQTTbx" holds focus, item "11" is clicked
						// first. Focus moves there before that box is hidden.
						if (ActiveItemUID == "HidOQTTbx")
							MainItem.Click();
						ItemToHide.Visible = false;
						// Left 11 places the box inside the visible area while its picker is used.
						// Later it is set back to 1.
						ItemToLeft.Left = 11;
						ItemToLeft.Visible = true;
						// The form is unfrozen before ClickPicker so the picker opens on a redrawn
						// form. The finally unfreezes it again in case an earlier step threw.
						form.Freeze(false);
						// The picker is opened only when application menu "15883" is checked.
						// Otherwise a translated warning is shown and SetBubbleEvent(false) is
						// called.
						if (ConnectionHolder.Application.Menus.Item("15883").Checked)
							ItemToLeftSpecific.ClickPicker();
						else
						{
							ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
							SetBubbleEvent(false);
						}
						// Focus and position are restored only if the active form is still a
						// manufacturing order form. Otherwise the box is left visible where it was
						// moved.
						if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
						{
							try
							{
								// The previously active item may not accept focus again. In that
								// case focus falls back to item "1".
								form.ActiveItem = ActiveItemUID;
							}
							catch
							{
								form.ActiveItem = "1";
							}
							ItemToLeft.Left = 1;
							var SpecificItem = MainItem.Specific as EditText;
							// TrySetVisible is given item "11"'s edit text along with the box to
							// hide.
							FormTools.TrySetVisible(ItemToLeft, false, SpecificItem);
							Core.DI.Tools.Memory.ReleaseComObject(SpecificItem, MainItem);
						}
					}
					finally
					{
						form.Freeze(false);
						// COM wrappers obtained in this branch are released in the finally, so
						// they are freed even when a step throws.
						Core.DI.Tools.Memory.ReleaseComObject(ItemToLeftSpecific);
						Core.DI.Tools.Memory.ReleaseComObject(ItemToLeft);
						Core.DI.Tools.Memory.ReleaseComObject(Items);
					}
				}

				// Same pattern for "HidOQTTbx" at Left 10. There is no step that moves focus away
				// from another box first, and the form is frozen before the try.
				if (menuEvent.MenuUID == "DORBEFEN_MOR_OpenQCTest")
				{
					Items Items = form.Items;
					Item ItemToOpen = Items.Item("HidOQTTbx");
					EditText ItemToOpenSpecific = ItemToOpen.Specific as EditText;
					string ActiveItemUID = form.ActiveItem;
					form.Freeze(true);
					try
					{
						ItemToOpen.Left = 10;
						ItemToOpen.Visible = true;
						form.Freeze(false);
						if (ConnectionHolder.Application.Menus.Item("15883").Checked)
							ItemToOpenSpecific.ClickPicker();
						else
						{
							ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
							SetBubbleEvent(false);
						}
						if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
						{
							try
							{
								form.ActiveItem = ActiveItemUID;
							}
							catch
							{
								form.ActiveItem = "1";
							}
							ItemToOpen.Left = 1;
							var Item11 = Items.Item("11");
							var SpecificItem = Item11.Specific as EditText;
							FormTools.TrySetVisible(ItemToOpen, false, SpecificItem);
							Core.DI.Tools.Memory.ReleaseComObject(SpecificItem, Item11);
						}
					}
					finally
					{
						Core.DI.Tools.Memory.ReleaseComObject(ItemToOpenSpecific);
						Core.DI.Tools.Memory.ReleaseComObject(ItemToOpen);
						Core.DI.Tools.Memory.ReleaseComObject(Items);
					}
				}

				// Same pattern for the operation-level box "HidCQOTbx", placed at Left 5 while its
				// picker is used.
				if (menuEvent.MenuUID == "DORBEFEN_MOR_CreateQCTOper")
				{
					Items Items = form.Items;
					Item ItemToLeft = Items.Item("HidCQOTbx");
					EditText ItemToLeftSpecific = ItemToLeft.Specific as EditText;
					string ActiveItemUID = form.ActiveItem;
					form.Freeze(true);
					try
					{
						ItemToLeft.Left = 5;
						ItemToLeft.Visible = true;
						form.Freeze(false);
						if (ConnectionHolder.Application.Menus.Item("15883").Checked)
							ItemToLeftSpecific.ClickPicker();
						else
						{
							ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
							SetBubbleEvent(false);
						}
						if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
						{
							try
							{
								form.ActiveItem = ActiveItemUID;
							}
							catch
							{
								form.ActiveItem = "1";
							}
							ItemToLeft.Left = 1;
							var Item11 = Items.Item("11");
							var SpecificItem = Item11.Specific as EditText;
							FormTools.TrySetVisible(ItemToLeft, false, SpecificItem);
							Core.DI.Tools.Memory.ReleaseComObject(SpecificItem, Item11);
						}
					}
					finally
					{
						Core.DI.Tools.Memory.ReleaseComObject(ItemToLeftSpecific);
						Core.DI.Tools.Memory.ReleaseComObject(ItemToLeft);
						Core.DI.Tools.Memory.ReleaseComObject(Items);
					}
				}

				// Same pattern for "HidOQOTbx" at Left 10.
				if (menuEvent.MenuUID == "DORBEFEN_MOR_OpenQCTestOperation")
				{
					var Items = form.Items;
					Item ItemToOpen = Items.Item("HidOQOTbx");
					var ItemToOpenSpecific = ItemToOpen.Specific as EditText;
					string ActiveItemUID = form.ActiveItem;
					form.Freeze(true);
					try
					{
						ItemToOpen.Left = 10;
						ItemToOpen.Visible = true;
						form.Freeze(false);
						if (ConnectionHolder.Application.Menus.Item("15883").Checked)
							ItemToOpenSpecific.ClickPicker();
						else
						{
							ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
							SetBubbleEvent(false);
						}
						if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
						{
							try
							{
								form.ActiveItem = ActiveItemUID;
							}
							catch
							{
								form.ActiveItem = "1";
							}
							ItemToOpen.Left = 1;
							var Item11 = Items.Item("11");
							EditText SpecificItem = Item11.Specific as EditText;
							FormTools.TrySetVisible(ItemToOpen, false, SpecificItem);
							Core.DI.Tools.Memory.ReleaseComObject(SpecificItem, Item11);
						}
					}
					finally
					{
						Core.DI.Tools.Memory.ReleaseComObject(ItemToOpenSpecific);
						Core.DI.Tools.Memory.ReleaseComObject(ItemToOpen);
						Core.DI.Tools.Memory.ReleaseComObject(Items);
					}
				}
				// Every UID with this prefix goes to ExplodeItem, which receives the full event
				// and can read the suffix from it.
				if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_ITEMeXPLODE"))
				{
					ExplodeItem(menuEvent);
				}
				if (menuEvent.MenuUID.Equals("DORBEFEN_MORAddActVty"))
				{
					CreateActivity(menuEvent.CurrentForm);
				}
				if (menuEvent.MenuUID.Equals("DORBEFEN_MORActRpt"))
				{
					OpenActivityReport(menuEvent.CurrentForm);
				}
				// Loads only the header of the order, then drives standard screens in sequence.
				// Menu "1763" is activated, item "9" and item "11" are set to the item code, and
				// item "1" is clicked. Value "7" is selected in combo "10000053", and row 1 of
				// matrix "6" is double-clicked. After each action the code reads Forms.ActiveForm,
				// so it relies on each action making the new form active straight away.
				if (menuEvent.MenuUID.Equals("DORBEFEN_AvailableToPromise"))
				{
					var manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, "header");
					string ItemCode = manufacturingOrderUdo.U_ItemCode;
					string Revision = manufacturingOrderUdo.U_Revision;
					ConnectionHolder.Application.Menus.Item("1763").Activate();
					SAPbouiCOM.Form AvailableToPromiseForm = ConnectionHolder.Application.Forms.ActiveForm;

					(AvailableToPromiseForm.Items.Item("9").Specific as EditText).Value = ItemCode;
					(AvailableToPromiseForm.Items.Item("11").Specific as EditText).Value = ItemCode;
					AvailableToPromiseForm.Items.Item("1").Click();
					AvailableToPromiseForm.Freeze(true);
					SAPbouiCOM.Form InventoryStatusForm = ConnectionHolder.Application.Forms.ActiveForm;
					InventoryStatusForm.Freeze(true);
					(InventoryStatusForm.Items.Item("10000053").Specific as ComboBox).Select("7", BoSearchKey.psk_ByValue);
					(InventoryStatusForm.Items.Item("6").Specific as Matrix).Columns.Item("1").Cells.Item(1).Click(BoCellClickType.ct_Double);
					SAPbouiCOM.Form ItemDetailsForm = ConnectionHolder.Application.Forms.ActiveForm;
					// The order's revision is stored under "revision", keyed by the item details
					// form's UniqueID, for code that later looks up that form's resources.
					Core.UI.Tools.FormDataHolder.SetResource(ItemDetailsForm.UniqueID, "revision", Revision);
					ItemDetailsForm.Freeze(true);
					ItemDetailsForm.Items.Item("9").Visible = false;
					ControlReplaceManager.Load(ItemDetailsForm);
					// All three forms are frozen while being adjusted and are unfrozen together
					// only after ControlReplaceManager.Load has run on the last one.
					AvailableToPromiseForm.Freeze(false);
					InventoryStatusForm.Freeze(false);
					ItemDetailsForm.Freeze(false);
				}
				// Opens the operation-linking form and links the two forms both ways through user
				// data sources: ChildForm on the order form and FatherUID on the new form. The
				// loaded order is stored under "udo" for the new form's UniqueID, then its
				// operations are filled into that form's data table and combo box.
				if (menuEvent.MenuUID == "DORBEFEN_MOR_OPRBindOpen")
				{
					IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
					Form OprDetLinkingForm = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();

					try
					{
						// Freeze is paired with Freeze(false) in the finally, so the linking form
						// is unfrozen even if filling the table or combo box throws.
						OprDetLinkingForm.Freeze(true);
						menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = OprDetLinkingForm.UniqueID;
						OprDetLinkingForm.DataSources.UserDataSources.Item("FatherUID").Value = menuEvent.CurrentForm.UniqueID;
						Core.UI.Tools.FormDataHolder.SetResource(OprDetLinkingForm.UniqueID, "udo", manufacturingOrderUdo);
						(manufacturingOrderUdo as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadOperationsToDataTable(OprDetLinkingForm);
						(manufacturingOrderUdo as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadOperationsToComboBox(OprDetLinkingForm);
					}
					finally
					{
						OprDetLinkingForm.Freeze(false);
					}
				}
				// The text after "_MOROPERReL" is the operation index. For example, "_MOROPERReL3"
				// selects Childs[3] of "Operation", used directly without subtracting one. A
				// suffix that does not parse leaves the index at 0, because TryParse overwrites
				// the initial 1.
				if (menuEvent.MenuUID.StartsWith("_MOROPERReL"))
				{
					try
					{
						form.Freeze(true);
						var manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
						RoutingOperationRelationManager OperationRelationManager = new RoutingOperationRelationManager();
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
						string operationLineId = menuEvent.MenuUID.Replace("_MOROPERReL", "");
						int OperationLineNum = 1;
						int.TryParse(operationLineId, out OperationLineNum);
						var operation = (manufacturingOrderUdo as UDOBean).Childs["Operation"].Childs[OperationLineNum] as API.Common.RoutingOperationRelations.IBaseOperationRelation;
						// The manager's UDO, operation, relation holder and both form UIDs are all
						// assigned before Initialize is called on the modal form.
						OperationRelationManager.UDO = manufacturingOrderUdo as UDOBean ;
						OperationRelationManager.Operation = operation;
						OperationRelationManager.RelationHolder = (manufacturingOrderUdo.RoutingOperationRelations as API.Common.RoutingOperationRelations.IRoutingOperationRelationsHelper);
						var ModalForm = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();
						OperationRelationManager.ParentForm = form.UniqueID;
						OperationRelationManager.U_FormUID = ModalForm.UniqueID;
						OperationRelationManager.Initialize(ModalForm);
					}
					finally
					{
						form.Freeze(false);
					}
				}
				// The text after the "DORBEFEN_MOR_MATERIALS_SHORTAGE" prefix is written as
				// FatherUID on the shortage form. ItemCode and udo are static and set before
				// LoadForm so the form can use them while loading. The new form's UniqueID is
				// stored in "msFormUid" on the order form.
				if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_MATERIALS_SHORTAGE"))
				{
					string oUIDPrev = menuEvent.MenuUID.Replace("DORBEFEN_MOR_MATERIALS_SHORTAGE", string.Empty);
					var manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					MaterialsShortageForm.ItemCode = manufacturingOrderUdo.U_ItemCode;
					MaterialsShortageForm.udo = manufacturingOrderUdo;
					Form ShortageForm = FormDispatcher.Dispatch("MaterialsShortage").LoadForm();
					ShortageForm.DataSources.UserDataSources.Item("FatherUID").Value = oUIDPrev;
					menuEvent.CurrentForm.DataSources.UserDataSources.Item("msFormUid").Value = ShortageForm.UniqueID;
				}
				if (menuEvent.MenuUID == "SubCntrCrtPO")
				{
					CreatePurchaseOrderForService(menuEvent);
				}
				if (menuEvent.MenuUID == "SubCntrCrtPR")
				{
					CreatePurchaseRequestForService(menuEvent);
				}

				// Recalculation runs only when U_RequiredDate differs from DateTime.MinValue.
				// Otherwise a translated warning is shown and nothing is recalculated.
				if (menuEvent.MenuUID == "DORBEFEN_ReclcOperations")
				{
					IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					var RequiredDate = manufacturingOrderUdo.U_RequiredDate;
					if (manufacturingOrderUdo.U_RequiredDate != DateTime.MinValue)
					{
						CrealculateOperaitionTimes(menuEvent.CurrentForm);
					}
					else
					{
						ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredTimeIsNeeded"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
					}
				}
				else if (menuEvent.MenuUID == "del|DORBEFEN_ManufacOrd|SalesOrd|@DORBEFEN_MOR6")
				{
					// Deletes the selected sales order rows one at a time.
					Matrix SalesOrderMatrix = menuEvent.CurrentForm.Items.Item("SalesOrd").Specific as Matrix;
					// Selected rows are taken first and removed from the last one up, so earlier positions stay valid.
					foreach (int i in Enumerable.Range(0, SalesOrderMatrix.RowCount).Where(r => SalesOrderMatrix.IsRowSelected(r + 1)).Reverse().ToList())
					{
						{
							// Each pass reloads the order from the form, because the previous pass
							// wrote its result back with LoadToForm. Matrix rows are one-based and
							// DelRowAtPos is zero-based. For example, with rows 2 and 4 selected,
							// i takes 3 and then 1.
							var manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
							(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
							// When only one sales order line exists, an empty row is added first.
							// The count goes 1 → 2 → 1, so one row remains after the deletion.
							if (manufacturingOrderUdo.SalesOrders.Count == 1)
								manufacturingOrderUdo.SalesOrders.Add();
							manufacturingOrderUdo.SalesOrders.DelRowAtPos(i);
							(manufacturingOrderUdo as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							// A form in OK mode is switched to update mode so that the deletion
							// can be saved.
							if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
								menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
				if (menuEvent.MenuUID == "morCopyMn")
				{
					menuEvent.CurrentForm.Freeze(true);
					try
					{
					IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					// Grid data tables are saved into the order before it is read, so their edits
					// are part of the copy. The form is then switched to add mode and set up for
					// Released status, and the cloned order is loaded with
					// LoadToFormWithDuplicate.
					ManufacturingOrderEventHandler.SaveAllDataTables(menuEvent.CurrentForm, true);
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
					menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;
					API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Released, true);
					manufacturingOrderUdo.Clone();
					(manufacturingOrderUdo as UIUDOBean).LoadToFormWithDuplicate(menuEvent.CurrentForm);
					Items oitms = form.Items;
					Item oitm = oitms.Item("Series");
					ComboBox ocbx = oitm.Specific as ComboBox;
					int DocNumber = 0;
					// As in the "1282" branch, the series combo is reloaded and the default series
					// and next number are written into the header. This way the copy gets its own
					// number.
					var DefaultSerie = Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref DocNumber);
					DataSource odbdss = form.DataSources;
					DBDataSources odbds = odbdss.DBDataSources;
					DBDataSource odbs = odbds.Item("@DORBEFEN_OMOR");
					try
					{
						ocbx.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
						odbs.SetValue("Series", 0, DefaultSerie.ToString());
						odbs.SetValue("DocNum", 0, DocNumber.ToString());
					}
					finally
					{
						// These COM objects are released in the reverse order in which they were
						// obtained.
						Core.DI.Tools.Memory.ReleaseComObject(odbs);
						Core.DI.Tools.Memory.ReleaseComObject(odbds);
						Core.DI.Tools.Memory.ReleaseComObject(odbdss);
						Core.DI.Tools.Memory.ReleaseComObject(ocbx);
						Core.DI.Tools.Memory.ReleaseComObject(oitm);
						Core.DI.Tools.Memory.ReleaseComObject(oitms);
					}
					}
					finally
					{
						// The unfreeze runs on every path, including when an exception occurs.
						menuEvent.CurrentForm.Freeze(false);
					}
				}
				// These time recording, report and semi-product UIDs form one else-if chain. At
				// most one of them runs per click.
				if (menuEvent.MenuUID == "DORBEFEN_M_TIMEREC")
				{
					CreateTimeReocrding(menuEvent.CurrentForm);
				}
				else if (menuEvent.MenuUID == "DORBEFEN_M_TR_RSC")
				{
					CreateTimeRecordingResource(menuEvent.CurrentForm);
				}
				else if (menuEvent.MenuUID == "DORBEFEN_M_TR_OPR")
				{
					CreateTimeRecordingOper(menuEvent.CurrentForm);
				}
				else if (menuEvent.MenuUID == "SubCntrMatReports")
				{
					IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					// DocEntry is static and is set before the report form is loaded so the form
					// can read it.
					SubcontractingMaterialReportForm.DocEntry = manufacturingOrderUdo.DocEntry;
					FormDispatcher.Dispatch("DORBEFEN_SUBCMRpt").LoadForm();
				}
				else if (menuEvent.MenuUID == "DORBEFEN_MOR_SemiProducts")
				{
					IManufacturingOrder manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
					(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					CreateSemiMor(manufacturingOrderUdo, menuEvent.CurrentForm);

				}
				else if (menuEvent.MenuUID == "DORBEFEN_ReclcTree")
				{
					CalculateOperationTimesTree(menuEvent.CurrentForm);
				}
				// Within this block COMException is only displayed. Any other exception is
				// rethrown with a shorter message.
				try
				{
					if (menuEvent.MenuUID == "DORBEFEN_MORATReport")
					{
						// DocEntry is read as text from row 0 of the first DB data source.
						// Convert.ToInt32 throws FormatException on an empty value, which ends up
						// in the generic catch below.
						ManufacturingActualTaskProgressReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
						FormDispatcher.Dispatch("DORBEFEN_MORATRpt").LoadForm();
					}
					if (menuEvent.MenuUID == "DORBEFEN_MORTRRpt")
					{
						ManufacturingTimeBookingReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
						FormDispatcher.Dispatch("DORBEFEN_MORTimeRep").LoadForm();
					}
					if (menuEvent.MenuUID == "DORBEFEN_MORQTRRpt")
					{
						// RowNr selects the row of "OprRscGrdDT" whose line number, operation code
						// and resource code are passed on. The codes are trimmed of padding. All
						// four static fields are set before the form loads.
						int Row = ManufacturingOrderContextMenuInitializer.RowNr;
						DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
						int DocEntry = Convert.ToInt32(form.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
						int LineNum = Convert.ToInt32(OprRscGrdDT.GetValue("U_LineNum", Row));
						string OperationCode = (OprRscGrdDT.GetValue("U_OprCode", Row)).Trim();
						string ResourceCode = (OprRscGrdDT.GetValue("U_RscCode", Row)).Trim();
						ManufacturingTimeQuantityRegistrationForm.DocEntry = DocEntry;
						ManufacturingTimeQuantityRegistrationForm.LineNum = LineNum;
						ManufacturingTimeQuantityRegistrationForm.OperationCode = OperationCode;
						ManufacturingTimeQuantityRegistrationForm.ResourceCode = ResourceCode;
						FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm();
					}
					if (menuEvent.MenuUID == "DORBEFEN_forProd")
					{
						CreateInventoryGenExit(menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID == "SubCntrReports")
					{
						SubcontractingProcurmentReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
						FormDispatcher.Dispatch("DORBEFEN_SUBCRpt").LoadForm();
					}
					if (menuEvent.MenuUID == "DORBEFEN_fromProd")
					{
						CreaeInventoryGenEntry(menuEvent.CurrentForm, menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID == "DORBEFEN_forProdRwrk")
					{
						CreateInventoryGenExitRework(menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID == "DORBEFEN_fromProdAll")
					{
						CreateInventoryGenAntryAll(menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID == "DORBEFEN_fromProdCoproduct")
					{
						CreateInventoryGenEntryCoproducts(menuEvent.CurrentForm, menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID == "DORBEFEN_fromProdScrap")
					{
						CreateInventoryGenEntryScrpas(menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
					{
						// The row comes from the last right-click. The order is read from the form
						// only to get its DocEntry, then fetched again with GetByKey, so the
						// adjustment works on the stored document. SetDocumentsLine(LineId) picks
						// the Documents line whose values are read.
						var LineId = Core.UI.Events.Helpers.RightClickMenuInfo.Instance.Row;
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						int LoadedDocEntry = manufacturingOrderUdo.DocEntry;
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
						manufacturingOrderUdo.GetByKey(LoadedDocEntry.ToString());
						SetDocumentsLine(LineId);
						var ItemCode = manufacturingOrderUdo.Documents.U_ItemCode;
						var OperEntry = manufacturingOrderUdo.Documents.U_OperEntry;
						var OperLine = manufacturingOrderUdo.Documents.U_OperLine;
						var OperType = manufacturingOrderUdo.Documents.U_OperType;
						ICreateAdjustment ca = API.Core.Factory.UdoFactoryClass.CreateAction("", API.Core.ActionType.CreateAdjustments);
						ca.ManufacturingOrder = manufacturingOrderUdo;
						ca.ItemCode = ItemCode;
						ca.OperEntry = OperEntry;
						ca.OperLine = OperLine;
						// OperType "59" maps to a production time variance and "60" to a
						// production result variance. Any other value leaves AdjustmentType as set
						// by CreateAction.
						if (OperType == "59")
							ca.AdjustmentType = AdjustmentEnums.AdjustmentType.ProductionTimeVariance;
						else if (OperType == "60")
							ca.AdjustmentType = AdjustmentEnums.AdjustmentType.ProductionResultVariance;
						object result;
						// When DoAction succeeds, the order's form is opened again for its
						// DocEntry. When it fails, a translated error is shown.
						if (ca.DoAction(out result))
						{
							FormOpener.OpenDocumentForm(menuEvent.CurrentForm, manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
						}
						else
						{
							Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_PROCEED");
						}
					}
					if (menuEvent.MenuUID.Equals("DORBEFEN_MOROprHead"))
					{
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						int LoadedDocEntry = manufacturingOrderUdo.DocEntry;
						// The selector receives a one-element array holding this order's DocEntry.
						OpenOperationsIssueSelector(new int[] { LoadedDocEntry }, menuEvent);
					}
					if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOROprRow"))
					{
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						// The suffix is one-based: "DORBEFEN_MOROprRow2" sets the current
						// operation to index 1. An unparsable suffix leaves id at 0, so -1 is
						// passed.
						string operationLineId = menuEvent.MenuUID.Replace("DORBEFEN_MOROprRow", "");
						int id = 1;
						int.TryParse(operationLineId, out id);
						(manufacturingOrderUdo.RoutingOperations as IUDOChildBean).SetCurrentLine(id - 1);
						var LoadedDocEntry = manufacturingOrderUdo.DocEntry;
						// Only the U_LineNum of the operation just made current is passed, in a
						// one-element array, together with the loaded order and the form.
						ManufacturingOrderEventHandler.CreateOperationsIssue(LoadedDocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID.StartsWith("DORBEFEN_MORRcptOprRow"))
					{
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						string operationLineId = menuEvent.MenuUID.Replace("DORBEFEN_MORRcptOprRow", "");
						int id = 1;
						// The same one-based suffix rule applies here: "DORBEFEN_MORRcptOprRow4"
						// positions the operations collection on index 3 before its U_LineNum is
						// read.
						int.TryParse(operationLineId, out id);
						(manufacturingOrderUdo.RoutingOperations as IUDOChildBean).SetCurrentLine(id - 1);
						var LoadedDocEntry = manufacturingOrderUdo.DocEntry;

						// Passes the single U_LineNum of the current operation, the loaded order
						// and the form to CreateOperationsReceipt.
						ManufacturingOrderEventHandler.CreateOperationsReceipt(LoadedDocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);
					}
					if (menuEvent.MenuUID.Equals("DORBEFEN_MORRcptOprHead"))
					{
						manufacturingOrderUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder);
						(manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
						int LoadedDocEntry = manufacturingOrderUdo.DocEntry;
						// The selector receives a one-element array holding this order's DocEntry.
						OpenOperationsReceiptSelector(new int[] { LoadedDocEntry }, menuEvent);
					}
				}
				catch (COMException COMException)
				{
					// COMException is displayed without being rethrown, so the method finishes
					// normally.
					Core.Exceptions.ExceptionHandler.DisplayException(COMException.Message, COMException, false);
				}
				catch (Exception Exception)
				{
					// Takes the message from at most two levels of InnerException. For an outer
					// exception wrapping A, which wraps B, B's message is used. The original
					// exception is kept as InnerException of the new one.
					string ExMessage = string.Empty;
					if (Exception.InnerException == null)
					{
						ExMessage = Exception.Message;
					}
					else if (Exception.InnerException.InnerException == null)
					{
						ExMessage = Exception.InnerException.Message;
					}
					else
					{
						ExMessage = Exception.InnerException.InnerException.Message;
					}
					throw new Exception(ExMessage, Exception);
				}
			}
			finally
			{
				// The form's COM reference is released on every path, including when an exception
				// is rethrown.
				Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
	}
}
