/*
 * Handles the user interface events of the form whose type is "DORBEFEN_TestPrp". Link presses
 * look up a stored Code and open the matching master data form. Choose-from-list picks are copied
 * into a document read from the form and then written back. Validation of selected fields reloads
 * the form the same way, and a counter kept on the form can suppress matrix loads. Each handler
 * gets the form from itemEvent.CurrentForm and releases that COM object in a finally block or an
 * else branch, so every path frees it.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The attribute's form type is the same string HandleEvent checks, so both must change
    /// together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Only these three item IDs trigger the form reload in OnValidateAfter; the initial
            // capacity is just a starting size, and the list grows to hold all three.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }

        
        #region ControlEvents
        /// <summary>
        /// Opens the test property group master data form when the group link button next to the
        /// group code is pressed.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tprGrCLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The document is filled from the form's current values, so the group code
                        // used is the one on screen, including unsaved edits.
                        ITestProperty testPropertyDocument =   CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                        (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(form);
                        // The default link action is cancelled before the lookup, so it stays
                        // cancelled even when the lookup returns nothing or throws.
                        SetBubbleEvent(false);
                        // Going by its arguments, the query returns the Code of the group row
                        // whose U_TestPrpGrpCode matches the form's value.
                        string code = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", testPropertyDocument.U_TestPrpGrpCode);
                        // A null or empty result means no matching group, and nothing opens.
                        if (!string.IsNullOrEmpty(code))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_50", code, API.Core.ObjectTypes.U_TestPrpGrp, false);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged here and not rethrown, so the outer catch only sees
                        // failures from outside this block.
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }

                }
            }
            catch (Exception ex)
            {

                throw ;
            }
        }

        /// <summary>
        /// Opens the Words master data form for the row whose word code link was pressed in the
        /// words matrix.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        ITestProperty testPropertyDocument =   CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                        (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(form);
                        ((API.Core.IUDOChildBean)testPropertyDocument.Words).SetCurrentLine(itemEvent.Row - 1);
                        SetBubbleEvent(false);
                        // The lookup uses the word code from the selected child line, not from the
                        // first line.
                        string code = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", testPropertyDocument.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, API.Core.ObjectTypes.Words, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }



                }
            }
            catch (Exception ex)
            {

                throw ;
            }
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown that cancels matrix loads while it is
        /// positive.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // With "Load" at "2", the first load is cancelled and the value becomes "1",
                    // the second is cancelled and it becomes "0", and the third goes ahead. A
                    // non-numeric value throws, the empty catch swallows it, and the load
                    // proceeds.
                    var matrixDisplayRows = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (matrixDisplayRows > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (matrixDisplayRows - 1).ToString();
                    }
                }
                catch 
                {
                    
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch 
            {
                throw ;
            }
        }

        /// <summary>
        /// Rebuilds the form from its own data after one of the validating controls changes.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Unchanged fields and fields outside validatingControls skip the reload; the else
                // branch still releases the form.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProperty testPropertyDocument =   CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                    try
                    {
                        // Freezing stops the form from redrawing while LoadToForm rewrites it; the
                        // finally block always unfreezes it, even after an error.
                        form.Freeze(true);
                        (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(form);
                        (testPropertyDocument as API.Core.UIUDOBean).LoadToForm(form);


                    }
                    catch (Exception ex)
                    {

                        // The user sees a status bar message, and the error is also registered
                        // with its exception.
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",ex.Message);
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        
                    }
                    finally
                    {
                        form.Freeze(false);
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else
                {
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch 
            {

                throw ;
            }
        }
        #endregion
        #region Forms Events
        /// <summary>
        /// Copies the first object picked in a choose-from-list into the document and writes the
        /// document back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dt = CFLEvent.SelectedObjects;
                try
                {
                    // The selection table can be null, and an empty one has no rows; in both cases
                    // nothing changes.
                    if (dt != null)
                    {
                        SAPbouiCOM.DataRows rows = dt.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {

                                // Only the group and word choose-from-lists are handled; any other
                                // list ID is ignored.
                                if (CFLEvent.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    ITestProperty testPropertyDocument =   CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                                    (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(form);
                                    // Only row 0 is read, so when several objects are picked, only
                                    // the first is used.
                                    testPropertyDocument.U_TestPrpGrpCode = dt.GetValue("U_TestPrpGrpCode", 0);
                                    testPropertyDocument.DS_TestPropertyGroupTableCode = dt.GetValue("Code", 0);
                                    testPropertyDocument.DS_TestPropertyGroupName = dt.GetValue("U_TestPrpGrpName", 0);
                                    testPropertyDocument.DS_TestPropertyGroupRemarks = dt.GetValue("U_TestPrpGrpRemarks", 0);

                                    (testPropertyDocument as API.Core.UIUDOBean).LoadToForm(form);
                                    // Switching to update mode lets the change be saved; a form in
                                    // add mode stays in add mode.
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                else if (CFLEvent.ChooseFromListUID == "CFL_WordCode")
                                {
                                    // The picked word goes into the matrix row the event came
                                    // from, with the same 1-based to 0-based shift as the link
                                    // handler.
                                    ITestProperty testPropertyDocument =   CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProperty);
                                    (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(form);
                                    ((API.Core.IUDOChildBean)testPropertyDocument.Words).SetCurrentLine(itemEvent.Row - 1);

                                    testPropertyDocument.Words.U_WordCode = dt.GetValue("U_WordCode", 0);
                                    testPropertyDocument.Words.DS_WordName = dt.GetValue("U_WordName", 0);
                                    testPropertyDocument.Words.DS_WordRemarks = dt.GetValue("U_WordRemarks", 0);
                                    (testPropertyDocument as API.Core.UIUDOBean).LoadToForm(form);
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // Rows come from dt, so they are released in this inner finally,
                            // before dt itself is released.
                            Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The COM objects are released from the most derived to the form itself:
                    // table, then event, then form.
                    Core.DI.Tools.Memory.ReleaseComObject(dt);
                    Core.DI.Tools.Memory.ReleaseComObject(CFLEvent);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch 
            {

                throw ;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Activation is passed on to the business partner relations form's handler with
                // the full event.
                CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
                
            }
            catch 
            {

                throw ;
            }
        }

        
        #endregion
        #region HelpMethods
        /// <summary>
        /// Only events from forms of type "DORBEFEN_TestPrp" reach the other handlers of this
        /// class.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        public void InitializeFormResizeInfo()
        {
            // The list of item resize rules is left empty, so no per-item rules are registered.
            var arrList = new List<Core.UI.Tools.IItemResizeInfo>(1);
            // The XML path is built from the process's current working directory, so the file is
            // found only if that directory is the one holding the UI folder.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", arrList);
        }
        #endregion
    }
}
