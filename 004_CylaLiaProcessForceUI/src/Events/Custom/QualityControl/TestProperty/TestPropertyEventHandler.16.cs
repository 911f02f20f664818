/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_TestPrp". Link presses open
 * the related group or word master-data form, choose-from-list picks copy the chosen record into
 * the form, and validation of selected controls refreshes the form. A "Load" user data source
 * counter suppresses matrix loads. Most handlers build a testing-property UDO bean from the
 * factory, load it from the form, read or change it, write it back, and release the COM form
 * object in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SAPbouiCOM;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Forms.Custom;
    using SAPbobsCOM;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API.Documents.Admin;
    
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
    using CylaLia.ProcessForce.UI.Forms.Custom.SO;
    using CylaLia.Core.Exceptions;
	using UI = CylaLia.ProcessForce.API.UI;
	using Database = CylaLia.Core.DI.Database;
	using Factory = CylaLia.ProcessForce.API.Core.Factory;

	[EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler:ApplicationItemEvent
	{
		/// <summary>
		/// Registers the two text boxes and the word matrix whose changes trigger the form refresh
		/// in OnValidateAfter, then sets up form resize info.
		/// </summary>
		public TestPropertyEventHandler():base() {
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");

			InitializeFormResizeInfo();
        }
        
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link is handled; every other item press passes through untouched.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty dBean = (ITestProperty)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestingProperty);
                    (dBean as UIUDOBean).LoadFromForm(form);

                    // Bubbling is turned off before the lookup, so the default link action stays
                    // suppressed even when no group code is found. If loading the bean throws
                    // first, bubbling is left as it was.
                    SetBubbleEvent(false);
                    // Looks up the Code of the group row whose U_TestPrpGrpCode matches the bean's
                    // group code; a null or empty result means no match, and then no form opens.
                    String cd = CylaLia.Core.DI.Database.QueryManager
                      .ExecuteSimpleQuery<String>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", dBean.U_TestPrpGrpCode);

                    if (!String.IsNullOrEmpty(cd))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_50", cd, ObjectTypes.TestingPropertiesGroups, false);
                }
                catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty dBean = (ITestProperty)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestingProperty);
                    (dBean as UIUDOBean).LoadFromForm(form);
                    // Matrix rows in the event are 1-based while bean lines are 0-based, so
                    // clicking row 3 selects line index 2.
                    dBean.Words.SetCurrentLine(itemEvent.Row - 1);
             
                    SetBubbleEvent(false);
                    String cd = CylaLia.Core.DI.Database.QueryManager
                      .ExecuteSimpleQuery<String>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", dBean.Words.U_WordCode);

                    if (!String.IsNullOrEmpty(cd))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", cd, ObjectTypes.ItemParserWord, false);
                }
                catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
            
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Each positive value swallows one matrix load and counts down, so Load=2 cancels
                // the next two loads and then lets later loads through. A value that cannot be
                // converted throws, the empty catch ignores it, and the load proceeds.
                int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                }
            }
            catch { }
            finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			SAPbouiCOM.Form form = itemEvent.CurrentForm;
			// Refreshes only when the item really changed and is one of the registered validating
			// controls.
			if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
			{
				ITestProperty oUDOBean = (ITestProperty)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestingProperty);

				// Round-trips the bean so the form shows the bean's view of the data after the
				// edit. Freezing avoids repeated redraws, and the finally block unfreezes even on
				// error.
				try
				{
					//freeze the form
					form.Freeze(true);
					(oUDOBean as UIUDOBean).LoadFromForm(form);
					(oUDOBean as UIUDOBean).LoadToForm(form);
				}
				catch (Exception exc)
				{
					// Shows the failure in the status bar and also registers it with the exception
					// handler.
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { exc.Message });
					ExceptionHandler.RegisterError(exc.Message, true, exc);
				}
				finally
				{
					form.Freeze(false);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
				}
			}
		}
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable dt = cflEvent.SelectedObjects;

            try
            {
                // A null selection table or zero rows leaves the form unchanged.
                if (dt != null)
                {
                    DataRows rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty oUDOBean = (ITestProperty)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestingProperty);

                                (oUDOBean as UIUDOBean).LoadFromForm(form);
                                // Only the first selected row (index 0) is used, even if several
                                // were picked.
                                oUDOBean.U_TestPrpGrpCode = dt.GetValue("U_TestPrpGrpCode", 0);

                                // These DS_ fields carry the chosen group's table code, name and
                                // remarks, so the form can show them next to the code.
                                oUDOBean.DS_TestPropertyGroupTableCode = dt.GetValue("Code", 0);
                                oUDOBean.DS_TestPropertyGroupName = dt.GetValue("U_TestPrpGrpName", 0);
                                oUDOBean.DS_TestPropertyGroupRemarks = dt.GetValue("U_TestPrpGrpRemarks", 0);

                                (oUDOBean as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode; any other mode switches to
                                // update so the changed values can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty oUDOBean = (ITestProperty)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.TestingProperty);
                                (oUDOBean as UIUDOBean).LoadFromForm(form);
                                // Converts the 1-based matrix row to the 0-based word line before
                                // overwriting that line's code, name and remarks.
                                oUDOBean.Words.SetCurrentLine(itemEvent.Row - 1);

                                oUDOBean.Words.U_WordCode = dt.GetValue("U_WordCode", 0);
                                oUDOBean.Words.DS_WordName = dt.GetValue("U_WordName", 0);
                                oUDOBean.Words.DS_WordRemarks = dt.GetValue("U_WordRemarks", 0);

                                (oUDOBean as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows); }
                }

            }
            catch (Exception e) { ExceptionHandler.RegisterError(e.Message, true, e); }
            finally
            {
                // The rows object is released in the inner finally. The table, event and form are
                // released here, whether or not the pick was applied.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Passes the activation event on to BusinessPartnerRelationsForm.OnParentFormActivate.
			BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
		}
		
		public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
		{
			// Accepts only events from the "DORBEFEN_TestPrp" form type, the same name given in
			// the EnableEvent attribute.
			return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
		}

		public void InitializeFormResizeInfo()
		{
			List<IItemResizeInfo> items = new List<IItemResizeInfo>(1);
			// The resize definition is read from a path relative to the process's current
			// directory. The item list is passed empty, so no item-specific resize rules are
			// registered here.
			formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", items);
		}

	}
}
