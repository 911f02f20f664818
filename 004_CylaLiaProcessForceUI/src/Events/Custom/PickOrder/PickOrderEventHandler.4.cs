/*
 * Handles item events on the pick order form registered as "DORBEFEN_PickOrder": combo selections,
 * Ctrl+Tab in the required-items matrix, and validation of edited fields. Most branches build a
 * pick order document through the UDO factory and fill it from the form with LoadFromForm. They
 * then change the document and write it back with LoadToForm. The form is frozen during that round
 * trip and unfrozen in a finally block. Errors inside the frozen blocks go to the status bar,
 * while the outer catches rethrow.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FormsManager;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
	[EnableEvent("DORBEFEN_PickOrder")]
	internal partial class PickOrderEventHandler : ApplicationItemEvent
	{
		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
                var form = itemEvent.CurrentForm;
                // The copy-from combo stores the chosen source type in user data source CpyFrmTp.
                // It then attaches the matching choose-from-list to the hidden edit text HidCFLBtn
                // and opens its picker.
                if (itemEvent.ItemUID == "CpyFrom" && itemEvent.ItemChanged)
                {
                    ButtonCombo buttonCombo = form.Items.Item("CpyFrom").Specific;
                    string value = buttonCombo.Selected.Value.Trim();
					EditText editText = form.Items.Item("HidCFLBtn").Specific;
					form.DataSources.UserDataSources.Item("CpyFrmTp").Value = value;
					string text = null;
					// The four MOR values map to MORCFL and the two PMMO values map to CFL_PMMO.
					// Any other value leaves text null, so no list is attached and only the
					// copy-to button is reloaded.
					switch (value)
					{
					case "MOR":
					case "MORItm":
					case "MOROpr":
					case "MORRW":
						text = "MORCFL";
						break;

                    case "PMMO":
                    case "PMMOMat":
						text = "CFL_PMMO";
						break;
					}
					if (!string.IsNullOrEmpty(text))
					{
						editText.ChooseFromListUID = text;
						editText.ChooseFromListAlias = "DocEntry";
						// The picker is clicked only when menu item 15883 is checked; otherwise a
						// translated warning is shown and SetBubbleEvent(false) is called.
						if (ConnectionHolder.Application.Menus.Item("15883").Checked)
						{
							FormTools.ClickPicker(form, "HidCFLBtn");
						}
						else
						{
							ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
							SetBubbleEvent(false);
						}
					}
					// Runs for every copy-from selection, whether or not a list was attached.
					ReloadCopyToButton(buttonCombo);
				}
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "porStCb")
                {
                    // Changing the status combo while in view mode moves the form to update mode.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_VIEW_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (itemEvent.ItemUID == "porSrsCbx")
                {
                    var frm = itemEvent.CurrentForm;
                    var cbx = frm.Items.Item("porSrsCbx").Specific as ComboBox;
                    // With nothing selected the handler returns before freezing the form.
                    if (cbx.Selected == null) return;
                    try
                    {
                        frm.Freeze(true);
                        var doc =
                        (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as
                            IPickOrder);
                        if (!string.IsNullOrEmpty(cbx.Selected.Value))
                        {
                            var tbDocNum = frm.Items.Item("porDNmBox").Specific as EditText;
                            var tbDocEntry = frm.Items.Item("porDcEBox").Specific as EditText;
                            // Reads NextNumber from NNM1 for the selected series, so a selected
                            // value of "12" queries series 12. A non-numeric value makes int.Parse
                            // throw, which the inner catch reports on the status bar.
                            var nextDocNum = QueryManager.ExecuteSimpleQuery<int>(
                                   string.Empty, "NNM1", "NextNumber", "Series", int.Parse(cbx.Selected.Value));
                            tbDocNum.Value = nextDocNum.ToString();
                            
                            // The DocEntry comes from the newly created document, not from the
                            // form.
                            var nextDocEntry = doc.DocEntry;
                            tbDocEntry.Value = nextDocEntry.ToString();
                        }
                        (doc as API.Core.UIUDOBean).LoadFromForm(frm);
                        (doc as API.Core.UIUDOBean).LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
			{
				// A bare throw rethrows with the original stack trace intact.
				throw;
			}
		}


		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// CharPressed 9 is the Tab key, so this fires on Ctrl+Tab in the picked quantity
				// column. It first clicks the UoM cell of the same row.
				if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIPiQCol" && itemEvent.CharPressed == 9 && itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
				{
					((itemEvent.CurrentForm.Items.Item("porRqIMtx").Specific as Matrix).Columns.Item("rqIUoMCol").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Regular);
					IPickOrder pickOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
					(pickOrder as UIUDOBean).LoadFromForm(itemEvent.CurrentForm, true);
					(pickOrder.RequiredItems as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
					// Items whose manage type is "N" get a warning instead of the selector.
					if (ItemUtils.GetItemManageType(string.Empty, pickOrder.RequiredItems.U_ItemCode) == "N")
					{
						ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_NotManagedByBatchNeitherSerials"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
					}
					else
					{
						// The selector receives the 0-based line index of the row.
						PickOrderHelper.ShowSelector(itemEvent.CurrentForm, pickOrder, itemEvent.Row - 1);
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Only changed items listed in itemsToValidate are handled, and forms in find mode
				// are skipped.
				if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    if (frm.Mode != BoFormMode.fm_FIND_MODE)
					{
						var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
						try
						{
							frm.Freeze(true);
							(doc as UIUDOBean).LoadFromForm(frm);
							if (itemEvent.ColUID == "rqIPiQCol")
							{
								(doc.RequiredItems as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
								// Assigning -1 and then the saved quantity re-runs the U_PickedQty
								// setter with the original value before bin allocations are
								// recalculated.
								var qty = doc.RequiredItems.U_PickedQty; doc.RequiredItems.U_PickedQty = -1; doc.RequiredItems.U_PickedQty = qty;
								(doc.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
							}
							else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
							{
                                // This form is fetched again from application.Forms by FormUID
                                // instead of reusing frm.
                                var form = application.Forms.Item(itemEvent.FormUID);
								Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, form);
							}
							else if (itemEvent.ColUID.Equals("rqISWCCol"))
							{
								(doc.RequiredItems as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
								(doc.RequiredItems as PickOrderRequiredItems).SetWhsQty();
							}
							(doc as UIUDOBean).LoadToForm(frm);
						}
						catch (Exception ex)
						{
							// The error is shown on the status bar and the finally block still
							// unfreezes the form, so the edited values are not written back.
							ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
						}
						finally
						{
							frm.Freeze(false);
						}
					}
                }
				
			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
