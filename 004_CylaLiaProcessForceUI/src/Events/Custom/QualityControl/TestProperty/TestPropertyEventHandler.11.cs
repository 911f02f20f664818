/*
 * Handles UI item events for forms of type "DORBEFEN_TestPrp", each test property screen being
 * backed by an ITestProperty document. Most handlers follow one pattern: take the form from the
 * event, create an empty document through the UDO factory, fill it with LoadFromForm, change or
 * read it, write it back with LoadToForm where needed, and release the COM form in a finally
 * block. Link presses turn a group or word code into a record key by query and open that master
 * data form. Choose-from-list results are copied into the document, validating a listed control
 * redraws the form from the document, and matrix loads are skipped while a "Load" counter on the
 * form is above zero.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using CylaLia.Core.DI.Database;
	using CylaLia.Core.DI.Tools;
	using CylaLia.Core.UI.Events;
	using CylaLia.Core.UI.Tools;
	using CylaLia.Core.UI.Utils;
	using CylaLia.ProcessForce.API.Core;
	using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
	using CylaLia.ProcessForce.API.UI;
	using PostSharp.Patterns.Diagnostics;

	/// <summary>
	/// HandleEvent below compares FormTypeEx with this same string, so the two must be changed
	/// together.
	/// </summary>
	[EnableEvent("DORBEFEN_TestPrp")]
	class TestPropertyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {

            // Only these item UIDs trigger the reload in OnValidateAfter; a validated item not in
            // this list is ignored.
            validatingControls = new System.Collections.Generic.List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            // The resize information is set up once, when the handler is constructed.
            InitializeFormResizeInfo();
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the group code link is handled; any other pressed item bubbles normally.
            switch (itemEvent.ItemUID)
            {
                case "tprGrCLnk":
                    {
                        SAPbouiCOM.Form SAPForm = itemEvent.CurrentForm;
                        try
                        {
                            ITestProperty pr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_TestProperty) as ITestProperty;
                            (pr as UIUDOBean).LoadFromForm(SAPForm);
                            // Stopping the bubble comes after LoadFromForm, so if loading throws,
                            // the default link action still runs.
                            SetBubbleEvent(false);
                            // Looks up Code in @DORBEFEN_OTPG where U_TestPrpGrpCode equals the
                            // group code on the form; an empty result opens nothing.
                            string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code","U_TestPrpGrpCode", pr.U_TestPrpGrpCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_50", code, ObjectTypes.pf_TestProperty_Group,false);
                            }
                        }
                        catch (Exception ex)
                        { CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex); }
                        finally
                        {
                            // The form is released in finally so the COM reference is freed even
                            // when the lookup or the opener fails.
                            Memory.ReleaseComObject(SAPForm);
                        }
                    }
                    break;
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "tstWrdMtx":
			        // Within the words matrix, only links in the word code column are handled.
			        switch (itemEvent.ColUID)
		            {
			            case "wrdCodCol":
			            {
				            SAPbouiCOM.Form SAPForm = itemEvent.CurrentForm;
				            try
				            {
					            ITestProperty pr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
						            .CreateDocument("", ObjectTypes.pf_TestProperty) as ITestProperty;
					            (pr as UIUDOBean).LoadFromForm(SAPForm);
					            pr.Words.SetCurrentLine(itemEvent.Row - 1);
					            SetBubbleEvent(false);
					            // The word link works the same way: the word code is turned into
					            // the record key of @DORBEFEN_OWRD before opening.
					            string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code",
						            "U_WordCode", pr.Words.U_WordCode);
					            if (!string.IsNullOrEmpty(code))
					            {
						            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.pf_TestProperty_Words,
							            false);
					            }
				            }
				            catch (Exception ex)
				            {
					            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				            }
				            finally
				            {
					            Memory.ReleaseComObject(SAPForm);
				            }
			            }
				            break;
		            }

		            break;
            }
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form SAPForm = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown of matrix loads to skip: with "2", the first two
                // loads are stopped (the value becomes "1", then "0") and the third proceeds. A
                // non-numeric value makes Convert.ToInt32 throw, the empty catch swallows it, and
                // the load goes ahead.
                int currValue = Convert.ToInt32(SAPForm.DataSources.UserDataSources.Item("Load").Value);
                if (currValue > 0)
                {
                    SetBubbleEvent(false);
                    SAPForm.DataSources.UserDataSources.Item("Load").Value = (currValue - 1).ToString();
                }
            }
            catch
            {

            }
            finally
            {
                Memory.ReleaseComObject(SAPForm);
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form SAPForm = itemEvent.CurrentForm;
            // The refresh needs both a changed value and a listed control; in every other case the
            // form is only released.
            if(itemEvent.ItemChanged == true && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty pr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_TestProperty) as ITestProperty;
                try
                {
                    // Freezing stops redraws while the document is read and written back; the
                    // finally block unfreezes, so the form is not left frozen after an error.
                    SAPForm.Freeze(true);
                    (pr as UIUDOBean).LoadFromForm(SAPForm);
					(pr as UIUDOBean).LoadToForm(SAPForm);
                }
                catch (Exception ex)
                {
                    // The error is shown on the status bar and then registered, so the user sees
                    // it at once.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    SAPForm.Freeze(false);
                    Memory.ReleaseComObject(SAPForm);
                }
            }
            else
            {
                Memory.ReleaseComObject(SAPForm);
            }

        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form SAPForm = itemEvent.CurrentForm;
            // The event and its selection table are taken before the try so the outer finally can
            // release them, together with the form.
            SAPbouiCOM.ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable CFL_Table = CFL_Event.SelectedObjects;
            try
            {
                // A null selection skips all copying, but the objects are still released.
                if (CFL_Table != null)
                {
                    SAPbouiCOM.DataRows rows = CFL_Table.Rows;

                    try
                    {
                        // Only row 0 of the selection is read, even when more than one row is
                        // selected.
                        if (rows.Count > 0)
                        {
                            if (CFL_Event.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty pr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_TestProperty) as ITestProperty;
                                (pr as UIUDOBean).LoadFromForm(SAPForm);
                                // The group code and its DS_ display fields come from the selected
                                // row's columns, so the form shows the group's name and remarks
                                // without a further query.
                                pr.U_TestPrpGrpCode = CFL_Table.GetValue("U_TestPrpGrpCode", 0);
                                pr.DS_TestPropertyGroupTableCode = CFL_Table.GetValue("Code", 0);
                                pr.DS_TestPropertyGroupName = CFL_Table.GetValue("U_TestPrpGrpName", 0);
                                pr.DS_TestPropertyGroupRemarks = CFL_Table.GetValue("U_TestPrpGrpRemarks", 0);
								(pr as UIUDOBean).LoadToForm(SAPForm);
                                // Outside add mode the form is switched to update mode, so the
                                // change counts as an edit to save; a new record stays in add
                                // mode.
                                if (SAPForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    SAPForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                            }

                            if (CFL_Event.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty pr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.pf_TestProperty) as ITestProperty;
                                (pr as UIUDOBean).LoadFromForm(SAPForm);
                                // Matrix rows start at 1 and Words lines at 0, so the chosen word
                                // is written into the line the event came from.
                                pr.Words.SetCurrentLine(itemEvent.Row-1);
                                pr.Words.U_WordCode = CFL_Table.GetValue("U_WordCode", 0);
                                pr.Words.DS_WordName = CFL_Table.GetValue("U_WordName", 0);
                                pr.Words.DS_WordRemarks = CFL_Table.GetValue("U_WordRemarks", 0);
								(pr as UIUDOBean).LoadToForm(SAPForm);
                                if (SAPForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    SAPForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                    }
                    finally
                    {
                        // The rows object is freed in its own finally, before the outer finally
                        // frees the table, the event and the form.
                        Memory.ReleaseComObject(rows);
                    }

                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(CFL_Table);
                Memory.ReleaseComObject(CFL_Event);
                Memory.ReleaseComObject(SAPForm);
            }
        }
        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // On activation the call is handed to BusinessPartnerRelationsForm with the event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only an exact match on the form type lets this handler take the event.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The list stays empty, so no items get their own resize entries.
            List<IItemResizeInfo> fullItems = new List<IItemResizeInfo>(1);
            // The XML path is built from Environment.CurrentDirectory, so it depends on the
            // process's working directory at construction time.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", fullItems);

        }
    }
}
