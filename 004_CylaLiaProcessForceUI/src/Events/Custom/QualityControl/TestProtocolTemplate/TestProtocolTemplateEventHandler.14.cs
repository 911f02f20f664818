/*
 * Handles UI item events for the test protocol template form, and HandleEvent accepts only events
 * from that form type. Most handlers follow one pattern: they build a fresh ITestProtocolTemplate
 * from UdoFactoryClass, pull the form's current values into it with LoadFromForm, change the
 * header or the current Properties line, and push the result back with LoadToForm, so the form
 * itself is the only state shared between calls. Link presses look up a master-data Code and open
 * that record's form. Choose-from-list results fill header or matrix fields, and resize events
 * apply a layout read from an XML file. Handlers release the COM objects they take from the event.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
	[EnableEvent("DORBEFEN_TestTempl")]
	internal class TestProtocolTemplateEventHandler : ApplicationItemEvent
	{
		public TestProtocolTemplateEventHandler()
		{
			// Only changes in these four items cause OnValidateAfter to rewrite the form.
			validatingControls = new System.Collections.Generic.List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");
            // The layout file is read before the restore helper is created, and OnFormResizeAfter
            // needs both.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
		}

		#region ItemEvent

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// A press on this link replaces the default link action: the group code on the form is
			// resolved to its record Code and that record is opened, and if there is no match
			// nothing opens.
			if (itemEvent.ItemUID == "tptGrCLnk")
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				try
				{
					ITestProtocolTemplate docBean = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
					docBean.LoadFromForm(form);
					// The bubble is cancelled before the lookup, so the default link action stays
					// suppressed even if the query throws or finds nothing.
					SetBubbleEvent(false);
					var code = QueryManager.ExecuteSimpleQuery<string>("@DORBEFEN_OTCG", "Code", "U_GrpCode", docBean.U_GrpCode);
					if (!string.IsNullOrEmpty(code))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.TestProtocolTemplate);
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					// Released in finally so the COM reference is dropped even when loading or the
					// query fails.
					Memory.ReleaseComObject(form);
				}
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "tptPrpMtx")
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;

				try
				{
					ITestProtocolTemplate docBean = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
					docBean.LoadFromForm(form);
					docBean.Properties.SetCurrentLine(itemEvent.Row - 1);
					// Only the property and reference columns are redirected; in any other column
					// the bubble stays on and the default link behaviour runs.
					if (itemEvent.ColUID == "prpCodCol")
					{
						SetBubbleEvent(false);
						var code = QueryManager.ExecuteSimpleQuery<string>("@DORBEFEN_OTPR", "Code", "U_TestPrpCode", docBean.Properties.U_PrpCode);
						if (!string.IsNullOrEmpty(code))
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.TestProperty);
						}
					}
					else if (itemEvent.ColUID == "prpRfCCol")
					{
						SetBubbleEvent(false);
						var code = QueryManager.ExecuteSimpleQuery<string>("@DORBEFEN_OWRD", "Code", "U_WordCode", docBean.Properties.U_RefCode);
						if (!string.IsNullOrEmpty(code))
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ReferenceTable);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					Memory.ReleaseComObject(form);
				}
			}
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.Form form = itemEvent.CurrentForm;
			try
			{
				// The Load user data source counts matrix loads to skip. With a value of 2, the
				// next two loads are cancelled (2 becomes 1, then 0) and the third goes ahead. If
				// the value cannot be converted, the exception is ignored and the load proceeds.
				int currentCnt = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

				if (currentCnt > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (currentCnt - 1).ToString();
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol")
			{
				SAPbouiCOM.Form form = itemEvent.CurrentForm;
				try
				{
					// Freezing stops the matrix redrawing mid-update, and the finally block always
					// unfreezes it.
					form.Freeze(true);
					ITestProtocolTemplate doc = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
					doc.LoadFromForm(form);

					doc.Properties.SetCurrentLine(itemEvent.Row - 1);
					// Choosing a new value in the combo clears that line's upper range value; the
					// helper then sets whether the value-to column is editable for this row, and
					// LoadToForm writes the cleared value to the form.
					doc.Properties.U_RangeValueTo = 0;
					FormTools.Set_ValueTo_ColumnAsEditable(form, doc, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
					doc.LoadToForm(form);
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// The form is refreshed only when the value really changed and the item is in
			// validatingControls; it is rewritten from a document built from its own values, so
			// whatever LoadToForm derives appears right after the edit.
			if (itemEvent.ItemChanged)
			{
				if (validatingControls.Contains(itemEvent.ItemUID))
				{
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					ITestProtocolTemplate doc = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
					try
					{
						form.Freeze(true);
						doc.LoadFromForm(form);
						doc.LoadToForm(form);
					}
					catch (Exception ex)
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
					finally
					{
						form.Freeze(false);
						Memory.ReleaseComObject(form);
					}
				}
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.Form form = itemEvent.CurrentForm;
			ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
			var dataTable = cflEvent.SelectedObjects;
			try
			{
				// When SelectedObjects is null or has no rows, the form is left unchanged.
				if (dataTable != null)
				{
					DataRows rows = dataTable.Rows;
					try
					{
						if (rows.Count > 0)
						{
							if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
							{
								ITestProtocolTemplate doc = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
								doc.LoadFromForm(form);
								// Only the first selected row supplies the group code and its
								// name.
								doc.U_GrpCode = dataTable.GetValue("U_GrpCode", 0);
								doc.DS_TestProtocolGroupName = dataTable.GetValue("U_GrpName", 0);
								doc.LoadToForm(form);
								// Outside add mode the form is switched to update mode so the
								// change is marked for saving; a new record stays in add mode.
								if (form.Mode != BoFormMode.fm_ADD_MODE)
								{
									form.Mode = BoFormMode.fm_UPDATE_MODE;
								}
							}
							else if (cflEvent.ChooseFromListUID == "CFL_PropertyCode")
							{
								DataRows properties = dataTable.Rows;
								for (int idx = 0; idx < dataTable.Rows.Count; idx++)
								{
									ITestProtocolTemplate doc = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
									doc.LoadFromForm(form);

									doc.Properties.SetCurrentLine(itemEvent.Row - 1);
									if (idx > 0)
									{
										doc.Properties.SetCurrentLine(doc.Properties.Count - 1);
									}
									else
									{
										doc.Properties.SetCurrentLine(itemEvent.Row - 1);
									}
									doc.Properties.U_PrpCode = dataTable.GetValue("U_TestPrpCode", idx);
									doc.Properties.DS_PropertyTableCode = dataTable.GetValue("Code", idx);
									doc.Properties.DS_PropertyName = dataTable.GetValue("U_TestPrpName", idx);
									DateTime CreateDate = dataTable.GetValue("CreateDate", idx);
									// A default DateTime or the 1899-12-30 value is treated as no
									// date and shown empty; any other date is written as
									// yyyy-MM-dd.
									if (CreateDate == DateTime.MinValue || CreateDate.ToString("yyyy-MM-dd") == "1899-12-30")
									{
										doc.Properties.DS_CreateDate = "";
									}
									else
									{
										doc.Properties.DS_CreateDate = CreateDate.ToString("yyyy-MM-dd");
									}
									// UpdateDate is read as object and checked for null before the
									// cast, so a missing value becomes an empty string rather than
									// failing the cast to DateTime.
									object objUpdatedDate = dataTable.GetValue("UpdateDate", idx);
									if (objUpdatedDate != null)
									{
										DateTime updatedDate = (DateTime)objUpdatedDate;
										if (updatedDate == DateTime.MinValue || updatedDate.ToString("yyyy-MM-dd") == "1899-12-30")
										{
											doc.Properties.DS_UpdateDate = "";
										}
										else
										{
											doc.Properties.DS_UpdateDate = updatedDate.ToString("yyyy-MM-dd");
										}
									}
									else
									{
										doc.Properties.DS_UpdateDate = "";
									}

									doc.LoadToForm(form);
									if (form.Mode != BoFormMode.fm_ADD_MODE)
									{
										form.Mode = BoFormMode.fm_UPDATE_MODE;
									}
								}
								Memory.ReleaseComObject(properties);
							}
							else if (cflEvent.ChooseFromListUID == "CFL_ReferenceCode")
							{
								ITestProtocolTemplate doc = UdoFactoryClass.CreateDocument(DocumentType.TestTemplate);
								doc.LoadFromForm(form);
								doc.Properties.SetCurrentLine(itemEvent.Row - 1);
								doc.Properties.U_RefCode = dataTable.GetValue("U_WordCode", 0);
								doc.Properties.DS_ReferenceTableCode = dataTable.GetValue("Code", 0);
								doc.Properties.DS_ReferenceName = dataTable.GetValue("U_WordName", 0);
								doc.LoadToForm(form);
								// The font colour of the edited matrix row is set only after the
								// new reference has been written back to the form.
								FormTools.SetFontColorInMatrix(form, doc, FormTools.QCMatrixKind.TestProtocolTemplate, itemEvent.Row);
								if (form.Mode != BoFormMode.fm_ADD_MODE)
								{
									form.Mode = BoFormMode.fm_UPDATE_MODE;
								}
							}
						}
					}
					finally
					{
						// This inner finally releases the rows collection before the outer finally
						// releases the table, the event and the form.
						Memory.ReleaseComObject(rows);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				Memory.ReleaseComObject(dataTable);
				Memory.ReleaseComObject(cflEvent);
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// While the restore helper disables the post-resize event, the handler returns without
			// touching the form.
			if (formRestoreAdjHelper.DisableEventAfterResize)
			{
				return;
			}
			SAPbouiCOM.Form form = itemEvent.CurrentForm;

			formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
			// The restore helper always sees the resize, but the layout is applied only while the
			// form is visible.
			if (form.Visible)
			{
				formresizer.Resize(ref form);
			}
			Memory.ReleaseComObject(form);
		}

		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only events from forms of type DORBEFEN_TestTempl are handled here.
			bool ret = itemEvent.FormTypeEx == "DORBEFEN_TestTempl";

			return ret;
		}

		#endregion ItemEvent

		public void InitializeFormResizeInfo()
		{
			// The layout XML path is built from the process's current directory, so the resize
			// data is found only when the application runs from the folder that holds the UI
			// files.
			formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
	}
}
