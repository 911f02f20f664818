/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_TestPrp". Link presses look up
 * the group or word code shown on the form and open the matching master data form.
 * Choose-from-list selections copy the picked row's values into the form. Changes to selected
 * fields reload the form. Matrix loads are skipped while a "Load" counter is positive. Each
 * handler builds a TestProperty bean and fills it with LoadFromForm; handlers that change data
 * write the bean back with LoadToForm.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Log;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    [Log]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Item IDs whose changed values trigger the reload in OnValidateAfter; the list grows
            // past its initial capacity of one to hold all three.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The bean is filled from the form so that U_TestPrpGrpCode holds the value
                    // currently on screen, which may not be saved yet.
                    ITestProperty treatmentBean = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                    (treatmentBean as UIUDOBean).LoadFromForm(form);
                    // Default link handling is suppressed once the bean has loaded. It stays
                    // suppressed even if the lookup below finds nothing, and then no form opens.
                    base.SetBubbleEvent(false);
                    // Judging by the arguments, this fetches the Code column of @DORBEFEN_OTPG for
                    // the row whose U_TestPrpGrpCode equals the form's value.
                    string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", treatmentBean.U_TestPrpGrpCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", code,  CylaLia.ProcessForce.API.Core.ObjectTypes.FGR, false);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered instead of rethrown, so a failed lookup does not end
                    // the event cycle.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form obtained from the event is a COM object and is released whether or
                    // not the lookup succeeded.
                    Memory.ReleaseComObject(form);
                }
            }

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the word code column of the words matrix opens a linked form; presses on other
            // columns are left to default handling.
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty treatmentBean = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                    (treatmentBean as UIUDOBean).LoadFromForm(form);
                    ((IUDOChildBean)treatmentBean.Words).SetCurrentLine(itemEvent.Row - 1);
                    base.SetBubbleEvent(false);
                    string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", treatmentBean.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code, CylaLia.ProcessForce.API.Core.ObjectTypes.WOR, false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // "Load" counts matrix loads still to skip. If the data source is missing or not
                // numeric, the exception is caught and the load goes ahead.
                int currLimit = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // Each skipped load lowers the counter by one. Starting at "2", the next two loads
                // are suppressed (2→1, 1→0) and the third passes through.
                if (currLimit > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currLimit - 1).ToString();
                }
            }
            catch
            {

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Nothing is reloaded when validation happens without a change.
            if (itemEvent.ItemChanged == true)
            {
                if (this.validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProperty treatmentBean = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                    try
                    {
                        // Freezing avoids repainting during the read and write round trip.
                        // Freeze(false) in finally unfreezes the form even when loading fails.
                        form.Freeze(true);
                        (treatmentBean as UIUDOBean).LoadFromForm(form);
                        (treatmentBean as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The user sees a status bar message, and the error is also registered.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            Form form = itemEvent.CurrentForm;
            var oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;
            try
            {
                if (oDataTable != null)
                {
                    DataRows rows = oDataTable.Rows;
                    try
                    {
                        // Only row 0 of the selection is read, so with a multi-selection only the
                        // first picked object is applied.
                        if (rows.Count > 0)
                        {
                            switch (oCFLEvento.ChooseFromListUID)
                            {

                                // The bean receives the group's code, table code, name and remarks
                                // before it is written back to the form.
                                case "CFL_GroupCode":

                                    ITestProperty building = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                                    (building as UIUDOBean).LoadFromForm(form);
                                    building.U_TestPrpGrpCode = oDataTable.GetValue("U_TestPrpGrpCode", 0);
                                    building.DS_TestPropertyGroupTableCode = oDataTable.GetValue("Code", 0);
                                    building.DS_TestPropertyGroupName = oDataTable.GetValue("U_TestPrpGrpName", 0);
                                    building.DS_TestPropertyGroupRemarks = oDataTable.GetValue("U_TestPrpGrpRemarks", 0);
                                    (building as UIUDOBean).LoadToForm(form);
                                    // A form already in add mode stays there; any other mode
                                    // switches to update so the changed values count as unsaved
                                    // edits.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                // Works like the group case but writes to the words child line for
                                // the event row, again shifted by one to a zero-based index.
                                case "CFL_WordCode":

                                    ITestProperty treatmentBean = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                                    (treatmentBean as UIUDOBean).LoadFromForm(form);
                                    ((IUDOChildBean)treatmentBean.Words).SetCurrentLine(itemEvent.Row - 1);
                                    treatmentBean.Words.U_WordCode = oDataTable.GetValue("U_WordCode", 0);
                                    treatmentBean.Words.DS_WordName = oDataTable.GetValue("U_WordName", 0);
                                    treatmentBean.Words.DS_WordRemarks = oDataTable.GetValue("U_WordRemarks", 0);
                                    (treatmentBean as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        // Rows come from the data table, so they are released here before the data
                        // table itself is released in the outer finally.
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
                // These releases run even when the selection is null or empty.
                Memory.ReleaseComObject(oDataTable);
                Memory.ReleaseComObject(oCFLEvento);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to BusinessPartnerRelationsForm with the whole event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type are handled; all others return false.
            bool resultValue = itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
            return resultValue;
        }

        public void InitializeFormResizeInfo()
        {
            // The list stays empty, so no item-specific resize rules are passed along with the
            // resource file.
            List<IItemResizeInfo> resizeItems = new List<IItemResizeInfo>(1);
            // The resource path is built from the process's current directory, so it resolves
            // against wherever the application was started.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", resizeItems);
        }
    }
}
