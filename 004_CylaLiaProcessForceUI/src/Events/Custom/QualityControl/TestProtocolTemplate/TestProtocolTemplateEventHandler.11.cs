/*
 * Handles SAP Business One UI item events for the test protocol template form, keeping the form
 * and an ITestProtocolTemplate bean in step. Most handlers follow one pattern: build a fresh bean
 * from the factory, fill it with LoadFromForm, change a header or matrix-line field, then push it
 * back with LoadToForm. Link presses resolve a stored code to a table Code by query and open the
 * matching master data form. Every handler fetches its own Form COM object from the event and
 * releases it in a finally block or on each branch.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
			// Items whose changed value makes OnValidateAfter reload the bean from the form and
			// write it back, refreshing derived fields.
			this.validatingControls = new List<string>(1);
			this.validatingControls.Add("codTbx");
			this.validatingControls.Add("tmpCodTbx");
			this.validatingControls.Add("tptGrCTbx");
			this.validatingControls.Add("tptPrpMtx");
			this.InitializeFormResizeInfo();
			this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// The group link button is handled here; other pressed items fall through untouched.
			bool flag = itemEvent.ItemUID == "tptGrCLnk";
			if (flag)
			{
				Form form = itemEvent.CurrentForm;
				try
				{
					ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
					(testProtocolTemplate as UIUDOBean).LoadFromForm(form);
					// Default link handling is cancelled before the lookup, so nothing opens at
					// all when the query returns an empty code.
					this.SetBubbleEvent(false);
					// Looks up the Code of the @DORBEFEN_OTCG row whose U_GrpCode matches the
					// template's group code; that Code is the key the master data form is opened
					// with.
					string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocolTemplate.U_GrpCode);
					bool flag2 = !string.IsNullOrEmpty(code);
					if (flag2)
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_52", code, ObjectTypes.TestProtocolGroup, false);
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

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			bool flag = itemEvent.ItemUID == "tptPrpMtx";
			if (flag)
			{
				Form form = itemEvent.CurrentForm;
				try
				{
					ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
					(testProtocolTemplate as UIUDOBean).LoadFromForm(form);
					((IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
					// Only the property code and reference code columns are redirected; a link in
					// any other column keeps its default behaviour.
					bool flag2 = itemEvent.ColUID == "prpCodCol";
					if (flag2)
					{
						this.SetBubbleEvent(false);
						string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", testProtocolTemplate.Properties.U_PrpCode);
						bool flag3 = !string.IsNullOrEmpty(code);
						if (flag3)
						{
							FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.TestProperty, false);
						}
					}
					else
					{
						bool flag4 = itemEvent.ColUID == "prpRfCCol";
						if (flag4)
						{
							this.SetBubbleEvent(false);
							string code2 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", testProtocolTemplate.Properties.U_RefCode);
							bool flag5 = !string.IsNullOrEmpty(code2);
							if (flag5)
							{
								FormOpener.OpenMasterDataForm("DORBEFEN_34", code2, ObjectTypes.Word, false);
							}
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
			Form form = itemEvent.CurrentForm;
			try
			{
				// A positive counter in the "Load" user data source suppresses that many matrix
				// loads: with value 2, the next two loads are cancelled as the counter drops to 1
				// and then 0. A non-numeric value throws, is swallowed, and the load goes ahead.
				int num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				bool flag = num > 0;
				if (flag)
				{
					this.SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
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
			bool flag = itemEvent.ItemUID == "tptPrpMtx" && itemEvent.ColUID == "prpExpCol";
			if (flag)
			{
				Form form = itemEvent.CurrentForm;
				try
				{
					// The form is frozen while the bean is written back so the user does not see
					// intermediate redraws; the finally block always unfreezes it.
					form.Freeze(true);
					ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
					(testProtocolTemplate as UIUDOBean).LoadFromForm(form);
					((IUDOChildBean)testProtocolTemplate.Properties).SetCurrentLine(itemEvent.Row - 1);
					// Picking a new expression in the combo clears the upper range value on that
					// line, then FormTools decides for that row whether the value-to column can be
					// edited.
					testProtocolTemplate.Properties.U_RangeValueTo = 0.0;
					FormTools.Set_ValueTo_ColumnAsEditable(form, testProtocolTemplate, FormTools.QCMatrixKind.Property, itemEvent.Row);
					(testProtocolTemplate as UIUDOBean).LoadToForm(form);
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
			Form form = itemEvent.CurrentForm;
			// Nothing is reloaded unless the item reports a change and belongs to
			// validatingControls.
			bool flag = itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID);
			if (flag)
			{
				ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
				try
				{
					form.Freeze(true);
					(testProtocolTemplate as UIUDOBean).LoadFromForm(form);
					(testProtocolTemplate as UIUDOBean).LoadToForm(form);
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
					Memory.ReleaseComObject(form);
				}
			}
			else
			{
				// The form is released on this path too, since the try/finally above only runs
				// when a refresh happens.
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
			DataTable selectedObjects = cfl_Event.SelectedObjects;
			try
			{
				bool flag = selectedObjects != null;
				if (flag)
				{
					DataRows rows = selectedObjects.Rows;
					try
					{
						// An empty selection does nothing; otherwise the chooser's UID picks which
						// field is filled.
						bool flag2 = rows.Count > 0;
						if (flag2)
						{
							bool flag3 = cfl_Event.ChooseFromListUID == "CFL_GroupCode";
							if (flag3)
							{
								ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
								(testProtocolTemplate as UIUDOBean).LoadFromForm(form);
								// Only the first selected row is used for the group, even if more
								// were chosen.
								testProtocolTemplate.U_GrpCode = selectedObjects.GetValue("U_GrpCode", 0);
								testProtocolTemplate.DS_TestProtocolGroupName = selectedObjects.GetValue("U_GrpName", 0);
								(testProtocolTemplate as UIUDOBean).LoadToForm(form);
								// Outside add mode the form is put into update mode so the edits
								// count as unsaved changes.
								bool flag4 = form.Mode != BoFormMode.fm_ADD_MODE;
								if (flag4)
								{
									form.Mode = BoFormMode.fm_UPDATE_MODE;
								}
							}
							else
							{
								bool flag5 = cfl_Event.ChooseFromListUID == "CFL_PropertyCode";
								if (flag5)
								{
									DataRows propertyRows = selectedObjects.Rows;
									// Each selected property gets a fresh bean read back from the
									// form. The first selection overwrites the line the user
									// clicked; later ones write to the last line of the reloaded
									// collection, so each pass depends on the form state left by
									// the previous LoadToForm.
									for (int i = 0; i < selectedObjects.Rows.Count; i++)
									{
										ITestProtocolTemplate testProtocolTemplate3 = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
										(testProtocolTemplate3 as UIUDOBean).LoadFromForm(form);
										((IUDOChildBean)testProtocolTemplate3.Properties).SetCurrentLine(itemEvent.Row - 1);
										bool flag6 = i > 0;
										if (flag6)
										{
											((IUDOChildBean)testProtocolTemplate3.Properties).SetCurrentLine(((IUDOChildBean)testProtocolTemplate3.Properties).Count - 1);
										}
										else
										{
											((IUDOChildBean)testProtocolTemplate3.Properties).SetCurrentLine(itemEvent.Row - 1);
										}
										testProtocolTemplate3.Properties.U_PrpCode = selectedObjects.GetValue("U_TestPrpCode", i);
										testProtocolTemplate3.Properties.DS_PropertyTableCode = selectedObjects.GetValue("Code", i);
										testProtocolTemplate3.Properties.DS_PropertyName = selectedObjects.GetValue("U_TestPrpName", i);
										DateTime dateTime = selectedObjects.GetValue("CreateDate", i);
										// A minimum date, or one that formats as 1899-12-30, is
										// treated as no date and shown as an empty string.
										bool flag7 = dateTime == DateTime.MinValue || dateTime.ToString("yyyy-MM-dd") == "1899-12-30";
										if (flag7)
										{
											testProtocolTemplate3.Properties.DS_CreateDate = "";
										}
										else
										{
											testProtocolTemplate3.Properties.DS_CreateDate = dateTime.ToString("yyyy-MM-dd");
										}
										// UpdateDate is read as an object and checked for null
										// before the cast, unlike CreateDate, which is assigned
										// straight to a DateTime.
										object value = selectedObjects.GetValue("UpdateDate", i);
										bool flag8 = value == null;
										if (flag8)
										{
											testProtocolTemplate3.Properties.DS_UpdateDate = "";
										}
										else
										{
											DateTime dateTime2 = (DateTime)value;
											bool flag9 = dateTime2 == DateTime.MinValue || dateTime2.ToString("yyyy-MM-dd") == "1899-12-30";
											if (flag9)
											{
												testProtocolTemplate3.Properties.DS_UpdateDate = "";
											}
											else
											{
												testProtocolTemplate3.Properties.DS_UpdateDate = dateTime2.ToString("yyyy-MM-dd");
											}
										}
										(testProtocolTemplate3 as UIUDOBean).LoadToForm(form);
										bool flag10 = form.Mode != BoFormMode.fm_ADD_MODE;
										if (flag10)
										{
											form.Mode = BoFormMode.fm_UPDATE_MODE;
										}
									}
									// propertyRows points at the same Rows collection as rows,
									// which the outer finally also releases.
									Memory.ReleaseComObject(propertyRows);
								}
								else
								{
									bool flag11 = cfl_Event.ChooseFromListUID == "CFL_ReferenceCode";
									if (flag11)
									{
										ITestProtocolTemplate testProtocolTemplate4 = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
										(testProtocolTemplate4 as UIUDOBean).LoadFromForm(form);
										((IUDOChildBean)testProtocolTemplate4.Properties).SetCurrentLine(itemEvent.Row - 1);
										ITestProtocolTemplateProperties properties = testProtocolTemplate4.Properties;
										// Reference choice copies word code, table Code and name
										// from the first selected row onto the clicked matrix
										// line.
										properties.U_RefCode = selectedObjects.GetValue("U_WordCode", 0);
										ITestProtocolTemplateProperties properties2 = testProtocolTemplate4.Properties;
										properties2.DS_ReferenceTableCode = selectedObjects.GetValue("Code", 0);
										ITestProtocolTemplateProperties properties3 = testProtocolTemplate4.Properties;
										properties3.DS_ReferenceName = selectedObjects.GetValue("U_WordName", 0);
										(testProtocolTemplate4 as UIUDOBean).LoadToForm(form);
										// The font colour for the row is set after LoadToForm,
										// once the row's values are back on the form.
										FormTools.SetFontColorInMatrix(form, testProtocolTemplate4, FormTools.QCMatrixKind.Property, itemEvent.Row);
										bool flag12 = form.Mode != BoFormMode.fm_ADD_MODE;
										if (flag12)
										{
											form.Mode = BoFormMode.fm_UPDATE_MODE;
										}
									}
								}
							}
						}
					}
					finally
					{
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
				// The CFL data table, the event wrapper and the form are released whatever
				// happens, including when an exception was logged.
				Memory.ReleaseComObject(selectedObjects);
				Memory.ReleaseComObject(cfl_Event);
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// While the helper reports that events after a resize are disabled, the whole handler
			// is skipped and no form object is fetched.
			bool disableEventAfterResize = this.formRestoreAdjHelper.DisableEventAfterResize;
			if (!disableEventAfterResize)
			{
				Form form = itemEvent.CurrentForm;
				this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
				bool visible = form.Visible;
				if (visible)
				{
					// The layout resizer only runs on a visible form; the restore helper is still
					// told about every resize.
					this.formresizer.Resize(ref form);
				}
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Form activation is forwarded so the business partner relations form can react when
			// this form, as its parent, gains focus.
			BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// The handler accepts only events whose extended form type is this template form.
			return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
		}

		public void InitializeFormResizeInfo()
		{
			// The resize layout is read from an XML file at a path built from the current working
			// directory, so it depends on where the process was started.
			this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
		}
	}
}
