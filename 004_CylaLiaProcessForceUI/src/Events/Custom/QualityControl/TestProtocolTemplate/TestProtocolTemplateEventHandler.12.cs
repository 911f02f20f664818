/*
 * Handles UI events for the test protocol template form. Link clicks open related master data,
 * choose-from-list picks write the chosen group, property or reference into the template, and
 * combo changes and validations refresh the form. Most handlers follow one cycle: get a template
 * document from the factory, copy the form's data into it with LoadFromForm, change fields on it,
 * then write it back with LoadToForm. Each form COM object is released in a finally block. The
 * constructor fills the validated-control list and sets up the resize layout and the
 * restore/adjust helper that OnFormResizeAfter depends on.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
	[EnableEvent("DORBEFEN_TestTempl")]
	class TestProtocolTemplateEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Builds the per-handler state used later: the item IDs that OnValidateAfter reacts to,
		/// the layout for the resizer and the restore/adjust helper.
		/// </summary>
		public TestProtocolTemplateEventHandler()
		{
			// Initializes validating controls list
			validatingControls = new List<string>(1);

			// OnValidateAfter only refreshes the form when one of these four items changes, so a
			// control added here also triggers that refresh.
			validatingControls.Add("codTbx");
			validatingControls.Add("tmpCodTbx");
			validatingControls.Add("tptGrCTbx");
			validatingControls.Add("tptPrpMtx");

			// Initializes form's resize information
			InitializeFormResizeInfo();

			// Initializes form's restore / adjust helper
			formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
		}

		#region -= Implementation =-

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Only the group code link is handled. Other item presses fall through with
				// bubbling untouched.
				if (itemEvent.ItemUID == "tptGrCLnk")
				{
					var oForm = itemEvent.CurrentForm;
					try
					{
						ITestProtocolTemplate oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
						(oUdo as UIUDOBean).LoadFromForm(oForm);

						// Bubbling is cancelled before the lookup, so the default link action is
						// suppressed even when no group matches and nothing opens.
						SetBubbleEvent(false);

						// Reads the Code column of the group table row whose U_GrpCode equals the
						// code on the form, and opens the group form by that key.
						string groupCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", oUdo.U_GrpCode);
						if (!String.IsNullOrEmpty(groupCode))
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_52", groupCode, ObjectTypes.TestProtocolGroup, false);
						}
					}
					catch (Exception ex)
					{
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						// The form object taken from the event is released whether or not the
						// lookup or opening failed.
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
					}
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
				if (itemEvent.ItemUID == "tptPrpMtx")
				{
					var oForm = itemEvent.CurrentForm;
					try
					{
						ITestProtocolTemplate oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
						(oUdo as UIUDOBean).LoadFromForm(oForm);
						// Event rows are 1-based while the document's property lines are 0-based,
						// so matrix row 3 selects line index 2.
						oUdo.Properties.SetCurrentLine(itemEvent.Row - 1);

						// Only the property code and reference code columns are handled. Link
						// clicks in other columns keep their default behaviour.
						if (itemEvent.ColUID == "prpCodCol")
						{
							SetBubbleEvent(false);

							// Maps the property code in the clicked line to the property table's
							// Code before opening its master data form.
							string prpCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", oUdo.Properties.U_PrpCode);
							if (!String.IsNullOrEmpty(prpCode))
							{
								FormOpener.OpenMasterDataForm("DORBEFEN_49", prpCode, ObjectTypes.TestProtocolProperties, false);
							}
						}
						else if (itemEvent.ColUID == "prpRfCCol")
						{
							SetBubbleEvent(false);

							// The reference column is resolved the same way, through the word
							// table's U_WordCode.
							string rfCCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", oUdo.Properties.U_RefCode);
							if (!String.IsNullOrEmpty(rfCCode))
							{
								FormOpener.OpenMasterDataForm("DORBEFEN_34", rfCCode, ObjectTypes.TestProtocolReferences, false);
							}
						}
					}
					catch (Exception ex)
					{
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var oForm = itemEvent.CurrentForm;
				try
				{
					// "Load" works as a countdown of matrix loads to cancel. With value 2, the
					// next two loads are cancelled and the counter drops to 1 and then 0, after
					// which loads proceed. A missing or non-numeric value throws and the load just
					// proceeds.
					int ChangingValueFlag = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
					if (ChangingValueFlag > 0)
					{
						SetBubbleEvent(false);
						oForm.DataSources.UserDataSources.Item("Load").Value = (ChangingValueFlag - 1).ToString();
					}
				}
				catch (Exception ex)
				{
					// There is no need to handle exceptions here because only procedure is ommitted.
				}
				finally
				{
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
				{
					var oForm = itemEvent.CurrentForm;
					try
					{
						// Freezing stops redraws during the load and write-back, and the finally
						// block unfreezes the form even on error.
						oForm.Freeze(true);

						ITestProtocolTemplate oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
						(oUdo as UIUDOBean).LoadFromForm(oForm);
						oUdo.Properties.SetCurrentLine(itemEvent.Row - 1);

						// Changing the expression combo resets the upper range value to zero.
						// Set_ValueTo_ColumnAsEditable then sets that row's value-to column, and
						// the reset reaches the form through the LoadToForm that follows.
						oUdo.Properties.U_RangeValueTo = 0.0;

						FormTools.Set_ValueTo_ColumnAsEditable(oForm, oUdo, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);

						(oUdo as UIUDOBean).LoadToForm(oForm);
					}
					catch (Exception ex)
					{
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						oForm.Freeze(false);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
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
				var oForm = itemEvent.CurrentForm;
				// An item must both have changed and be in validatingControls. Everything else
				// passes through untouched.
				if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
				{
					ITestProtocolTemplate oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);

					try
					{
						// Reading the form into the document and straight back rewrites the form
						// from the document's view of its own data.
						oForm.Freeze(true);

						(oUDO as UIUDOBean).LoadFromForm(oForm);
						(oUDO as UIUDOBean).LoadToForm(oForm);
					}
					catch (Exception ex)
					{
						// A failed refresh is shown on the status bar as well as registered.
						Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						oForm.Freeze(false);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var oForm = itemEvent.CurrentForm;
				var cflEvent = itemEvent.CFL_Event;
				var cflEventDataTable = cflEvent.SelectedObjects;

				try
				{
					// Without a selection table nothing is written, and only the COM releases in
					// the finally block run.
					if (cflEventDataTable != null)
					{
						var Rows = cflEventDataTable.Rows;

						try
						{
							// Validation for Main tab page
							if (Rows.Count > 0)
							{
								// Only the first selected group is used. Its code and name go into
								// the header.
								if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
								{
									ITestProtocolTemplate oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
									(oUDO as UIUDOBean).LoadFromForm(oForm);

									oUDO.U_GrpCode = (string)cflEventDataTable.GetValue("U_GrpCode", 0);
									oUDO.DS_TestProtocolGroupName = (string)cflEventDataTable.GetValue("U_GrpName", 0);

									(oUDO as UIUDOBean).LoadToForm(oForm);

									// Outside add mode the form is switched to update mode so the
									// change is saved. In add mode it stays as is.
									if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
									{
										oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
									}
								}

								// Validation for Properties matrix
								else if (cflEvent.ChooseFromListUID == "CFL_PropertyCode")
								{
									var _Rows = cflEventDataTable.Rows;
									// With several properties picked, the first fills the clicked
									// row and each later one goes into the last line of the
									// document reloaded from the form after the previous
									// write-back.
									for (int row = 0; row < cflEventDataTable.Rows.Count; row++)
									{
										ITestProtocolTemplate oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
										(oUDO as UIUDOBean).LoadFromForm(oForm);
										oUDO.Properties.SetCurrentLine(itemEvent.Row - 1);

										if (row > 0)
										{
											oUDO.Properties.SetCurrentLine(oUDO.Properties.Count - 1);
										}
										else
										{
											oUDO.Properties.SetCurrentLine(itemEvent.Row - 1);
										}

										oUDO.Properties.U_PrpCode = (string)cflEventDataTable.GetValue("U_TestPrpCode", row);
										oUDO.Properties.DS_PropertyTableCode = (string)cflEventDataTable.GetValue("Code", row);
										oUDO.Properties.DS_PropertyName = (string)cflEventDataTable.GetValue("U_TestPrpName", row);

										// A creation date equal to DateTime.MinValue or 1899-12-30
										// counts as no date and shows empty. Any other date is
										// shown as yyyy-MM-dd.
										DateTime CrDate = (DateTime)cflEventDataTable.GetValue("CreateDate", row);
										if (CrDate == DateTime.MinValue || CrDate.ToString("yyyy-MM-dd") == "1899-12-30")
										{
											oUDO.Properties.DS_CreateDate = "";
										}
										else
										{
											oUDO.Properties.DS_CreateDate = CrDate.ToString("yyyy-MM-dd");
										}

										// UpdateDate is checked for null before the cast, while
										// CreateDate is cast directly.
										object UdDate = cflEventDataTable.GetValue("UpdateDate", row);
										if (UdDate == null)
										{
											oUDO.Properties.DS_UpdateDate = "";
										}
										else
										{
											DateTime Udd = (DateTime)UdDate;
											if (Udd == DateTime.MinValue || Udd.ToString("yyyy-MM-dd") == "1899-12-30")
											{
												oUDO.Properties.DS_UpdateDate = "";
											}
											else
											{
												oUDO.Properties.DS_UpdateDate = Udd.ToString("yyyy-MM-dd");
											}
										}

										(oUDO as UIUDOBean).LoadToForm(oForm);

										// Update mode is set again after each picked property's
										// write-back, with the same add-mode exception.
										if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
										{
											oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
										}
									}

									Memory.ReleaseComObject(_Rows);
								}

								// Validation for References matrix
								else if (cflEvent.ChooseFromListUID == "CFL_ReferenceCode")
								{
									ITestProtocolTemplate oUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
									(oUDO as UIUDOBean).LoadFromForm(oForm);
									oUDO.Properties.SetCurrentLine(itemEvent.Row - 1);

									// Only the first selected reference is used. It is written
									// into the Properties line of the clicked row, where the
									// reference fields live.
									oUDO.Properties.U_RefCode = (string)cflEventDataTable.GetValue("U_WordCode", 0);
									oUDO.Properties.DS_ReferenceTableCode = (string)cflEventDataTable.GetValue("Code", 0);
									oUDO.Properties.DS_ReferenceName = (string)cflEventDataTable.GetValue("U_WordName", 0);

									(oUDO as UIUDOBean).LoadToForm(oForm);

									// Font colouring runs on the event's matrix row after the
									// reference has been written back to the form.
									FormTools.SetFontColorInMatrix(oForm, oUDO, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);

									if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
									{
										oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
									}
								}
							}
						}
						finally
						{
							// Rows is released here, and the data table, event and form are
							// released by the outer finally block.
							Memory.ReleaseComObject(Rows);
						}
					}
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					Memory.ReleaseComObject(cflEventDataTable);
					Memory.ReleaseComObject(cflEvent);
					Memory.ReleaseComObject(oForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// When the helper's DisableEventAfterResize flag is set, the handler returns at
				// once, skipping both the helper and the resizer.
				if (formRestoreAdjHelper.DisableEventAfterResize)
					return;

				var oForm = itemEvent.CurrentForm;

				// The helper sees the resize first. The layout resizer then runs only while the
				// form is visible.
				formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);

				if (oForm.Visible)
				{
					formresizer.Resize(ref oForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Activation is handed to the business partner relations form's static handler
				// together with the event.
				CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		#endregion

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Claims only events from this form type, the same string the class attribute
				// uses.
				return (itemEvent.FormTypeEx == "DORBEFEN_TestTempl");
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#region -= Code for Form Resizer =-

		/// <summary>
		/// The layout XML path starts from the process's current directory at construction time, so
		/// a different working directory points to a different file.
		/// </summary>
		public void InitializeFormResizeInfo()
		{
			// Initializes resize information class instance
			base.formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
		}

		#endregion
	}
}
