/*
 * Handles item events on the test protocol form: the constructor sets the starting size, sort
 * orders and the controls to validate, and the handlers act on button, link and double-click
 * events before the platform processes them. Each handler builds a fresh test protocol document
 * from the form's current values, reads or changes it, and in some paths writes it back to the
 * form. The isDisplayAttachment flag connects the display and browse buttons to the press check on
 * the attachment matrix. Every handler releases the form's COM reference when it finishes.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
	[EnableEvent("DORBEFEN_TestPrcl")]
	internal class TestProtocolEventHandler : ApplicationItemEvent
	{
		#region Constructors

		public TestProtocolEventHandler()
		{
			#region Set form size for resizing mechanism

			defaultFormHeight = 510;
			defaultFormWidth = 725;

			currentFormHeight = 510;
			currentFormWidth = 725;

			TestPropertiesSortType = BoGridSortType.gst_Ascending;
			ItemPropertiesSortType = BoGridSortType.gst_Ascending;

			#endregion

			#region Setup form items validity

			// The capacity of 1 only sizes the first allocation; the list grows as the fifteen
			// control names below are added.
			validatingControls = new List<string>(1);
			validatingControls.Add("tprCodTbx");
			validatingControls.Add("tprItCTbx");
			validatingControls.Add("tprRvCTbx");
			validatingControls.Add("tprWhCTbx");
			validatingControls.Add("tprBinCTbx");
			validatingControls.Add("tprPrjTbx");
			validatingControls.Add("tprTCdTbx");
			validatingControls.Add("trsBPCTbx");
			validatingControls.Add("trsMBPTbx");

			validatingControls.Add("tprPrpMtx");
			validatingControls.Add("tprIPrMtx");
			validatingControls.Add("tprRscMtx");
			validatingControls.Add("tprItmMtx");
			validatingControls.Add("tprAttMtx");
			validatingControls.Add("DORBEFEN_TCL9");

			#endregion

			InitializeFormResizeInfo();

			formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
		}

		#endregion

		#region Overrides

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			try
			{
				// A press on the attachment matrix is cancelled unless the display button has just
				// set the flag.
				if (itemEvent.ItemUID == "tprAttMtx" && !isDisplayAttachment)
					SetBubbleEvent(false);

				switch (itemEvent.ItemUID)
				{
					case "attBrwBtn":
						// The document is loaded from the form only to read the current attachment
						// count.
						ITestProtocol testProtocol20 = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol);
						((UIUDOBean) testProtocol20).LoadFromForm(form);

						var matrix = form.Items.Item("tprAttMtx").Specific as Matrix;
						isDisplayAttachment = false;
						// Matrix rows are 1-based, so with 3 attachments focus goes to row 3, the
						// last attachment, in column 5. The double click that follows is then seen
						// by the double-click handler below.
						matrix.SetCellFocus(testProtocol20.Attachments.Count, 5);
						(matrix.Columns.Item(5).Cells.Item(testProtocol20.Attachments.Count) as Cell).Click(BoCellClickType.ct_Double);
						break;
					case "attDspBtn":
						ITestProtocol testProtocol2 = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol);
						((UIUDOBean) testProtocol2).LoadFromForm(form);

						var selectedRow = GetSelectedRow(form, "tprAttMtx");
						// GetSelectedRow gives -1 when no row is selected; otherwise row n maps to
						// attachment index n-1. With 2 attachments, row 3 gives index 2, which is
						// not below 2, so nothing is shown.
						if (selectedRow == -1 || (selectedRow - 1) >= testProtocol2.Attachments.Count)
							break;
						testProtocol2.Attachments.SetCurrentLine(selectedRow - 1);
						if (string.IsNullOrEmpty(testProtocol2.Attachments.U_FullPath))
							break;
						// The flag is set just before the programmatic click so the check at the
						// top does not cancel it.
						isDisplayAttachment = true;
						(form.Items.Item("tprAttMtx").Specific as Matrix).Columns.Item(5).Cells.Item(selectedRow).Click();
						break;
					case "attDelBtn":
						try
						{
							// The form stays frozen while the document is reloaded, and the
							// finally block unfreezes it even if a step throws.
							form.Freeze(true);

							ITestProtocol temp = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol);
							((UIUDOBean) temp).LoadFromForm(form);

							int selectedRow2 = GetSelectedRow(form, "tprAttMtx");
							if (selectedRow2 != -1 && (selectedRow2 - 1) < temp.Attachments.Count)
							{
								temp.Attachments.SetCurrentLine(selectedRow2 - 1);
								if (!string.IsNullOrEmpty(temp.Attachments.U_FullPath))
								{
									// The same 0-based index is deleted, and LoadToForm writes the
									// shortened attachment list back to the matrix.
									temp.Attachments.DelRowAtPos(selectedRow2 - 1);
									((UIUDOBean) temp).LoadToForm(form);
									// A saved document is marked as changed after a deletion.
									if (form.Mode == BoFormMode.fm_OK_MODE)
										form.Mode = BoFormMode.fm_UPDATE_MODE;
								}
							}
						}
						finally
						{
							form.Freeze(false);
						}
						break;
					
					case "tprRvCLnk":
						{
							var testProtocol = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol) as ITestProtocol;
							((UIUDOBean)testProtocol).LoadFromForm(form);

							// The default link handling is cancelled before any check, so it stays
							// cancelled even when no form is opened.
							SetBubbleEvent(false);

							if (string.IsNullOrEmpty(testProtocol.U_ItemCode))
								break;

							API.Documents.ItemDetails.IItemDetails itemDetails = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oItemDetails);
							// The form opens only if item details exist for the item code and have
							// a non-empty Code.
							if (itemDetails.GetByItemCode(testProtocol.U_ItemCode) == false)
								break;

							if (string.IsNullOrEmpty(itemDetails.Code))
								break;

							API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, API.Core.ObjectTypes.oItemDetails, false);
						}
						break;

					case "tprTCdLnk":
						{
							var testProtocol = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol) as ITestProtocol;
							((UIUDOBean)testProtocol).LoadFromForm(form);

							SetBubbleEvent(false);

							// The record Code in @DORBEFEN_OTPT is found through its
							// U_TemplateCode. An empty result opens nothing.
							var code = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OTPT", "Code", "U_TemplateCode", testProtocol.U_TemplateCode);
							if (string.IsNullOrEmpty(code))
								break;

							API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_60", code, API.Core.ObjectTypes.oCharactTemplate, false);
						}
						break;
					case "tprGrNLnk":
						{
							var testProtocol = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol) as ITestProtocol;
							((UIUDOBean)testProtocol).LoadFromForm(form);

							SetBubbleEvent(false);

							// Same lookup, in @DORBEFEN_OTCG by U_GrpCode.
							var code = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocol.U_GrpCode);
							if (string.IsNullOrEmpty(code))
								break;

							API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_52", code, API.Core.ObjectTypes.oCharacteristicGroup, false);
						}
						break;
					case "trsOprLnk":
						{
							var testProtocol = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol) as ITestProtocol;
							((UIUDOBean) testProtocol).LoadFromForm(form);

							SetBubbleEvent(false);

							// Same lookup, in @DORBEFEN_OOPR by U_OprCode, using the document's
							// U_TrsOprCode.
							var code = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", testProtocol.U_TrsOprCode);
							if(!string.IsNullOrEmpty(code))
								API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", code, API.Core.ObjectTypes.oOperation, false);
						}
						break;

				}
			}
			catch (Exception ex)
			{
				// Errors are registered, not rethrown, so a failing press does not escape the
				// event handler.
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// The form's COM reference is released on every path, including early breaks and
				// exceptions.
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// Only double-clicks on the file path column of the attachment matrix are handled.
				if (itemEvent.ItemUID == "tprAttMtx" && itemEvent.ColUID == "fpathCol")
				{
					try
					{
						form.Freeze(true);
						ITestProtocol testProtocol = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oTestProtocol);
						((UIUDOBean) testProtocol).LoadFromForm(form);
						// Row is 1-based. A row outside 1..Count returns early, and the finally
						// blocks still unfreeze the form and release it.
						if (itemEvent.Row < 1 || itemEvent.Row > testProtocol.Attachments.Count)
							return;
						testProtocol.Attachments.SetCurrentLine(itemEvent.Row - 1);


						// A filled path reloads the document into the form. An empty path instead
						// sets the form's IsFileDialogDisplayed flag.
						if (!string.IsNullOrEmpty(testProtocol.Attachments.U_FullPath))
							((UIUDOBean) testProtocol).LoadToForm(form);
						else
							TestProtocolForm.IsFileDialogDisplayed = true;
					}
					finally
					{
						form.Freeze(false);
					}
				}
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}

		#endregion
	}
}
