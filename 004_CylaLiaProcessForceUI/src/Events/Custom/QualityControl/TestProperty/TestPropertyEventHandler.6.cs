/*
 * Handles UI events for forms of type "DORBEFEN_TestPrp", keeping the form's fields and the test
 * property document in step. Each handler builds a fresh ITestProperty, fills it from the form's
 * current, possibly unsaved, contents with LoadFromForm, and for edits writes it back with
 * LoadToForm. Link presses look up a group or word code and open its master data form,
 * choose-from-list picks copy the chosen record's fields in, and validation of listed controls
 * rewrites the form from the document. A "Load" user data source counts matrix loads to cancel,
 * and each COM object a handler takes is released in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;



using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Item UIDs whose changed value makes OnValidateAfter rewrite the form from the
            // document; other items validate without it.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link item is handled; every other item press passes through
            // untouched.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                var _form = itemEvent.CurrentForm;

                try
                {
                    ITestProperty _testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTPR);
                    (_testProperty as UIUDOBean).LoadFromForm(_form);
                    // Default link handling is cancelled before the lookup, so it stays cancelled
                    // even when the query throws or finds no row.
                    SetBubbleEvent(false);
                    // Finds the Code key in "@DORBEFEN_OTPG" whose U_TestPrpGrpCode equals the
                    // group code typed on the form; the master data form is opened by that key.
                    var _code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", _testProperty.U_TestPrpGrpCode);
                    // An empty result opens nothing, and with bubbling already off the click has
                    // no effect.
                    if (!string.IsNullOrEmpty(_code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", _code, ObjectTypes.DORBEFEN_OTPG, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(_form);
                }
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the word code column of the words matrix opens a word record.
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {

                var _form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty _testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTPR);
                    (_testProperty as UIUDOBean).LoadFromForm(_form);
                    // Matrix rows are 1-based while the document's lines are 0-based: clicking row
                    // 3 selects line index 2 before its U_WordCode is read.
                    _testProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                    SetBubbleEvent(false);
                    var _code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", _testProperty.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(_code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", _code, ObjectTypes.DORBEFEN_OWRD, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(_form);
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var _form = itemEvent.CurrentForm;
            try
            {
                // "Load" holds how many upcoming matrix loads to swallow: with "2" the next load
                // is cancelled and "1" stored, then the following one leaves "0", after which
                // loads proceed; if the value cannot be read or converted, the empty catch lets
                // the load proceed.
                int load = Convert.ToInt32(_form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    _form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(_form);
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            // Runs only when the value really changed, so merely leaving a listed field does not
            // reload the form.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty _testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTPR);
                try
                {
                    // The form is frozen while LoadToForm rewrites every field, and unfrozen in
                    // the finally block even when loading fails.
                    _form.Freeze(true);
                    (_testProperty as UIUDOBean).LoadFromForm(_form);
                    (_testProperty as UIUDOBean).LoadToForm(_form);

                }
                catch (Exception ex)
                {
                    // The user sees the error on the status bar and it is also registered through
                    // the exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    _form.Freeze(false);
                    Memory.ReleaseComObject(_form);
                }
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent _itemEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dt = _itemEvent.SelectedObjects;
            try
            {
                // With no selection table, or no rows in it, the form is left unchanged.
                if (dt != null)
                {
                    var rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            if (_itemEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty _testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTPR);
                                (_testProperty as UIUDOBean).LoadFromForm(_form);
                                // Only the first selected row (index 0) is used, even if several
                                // were chosen.
                                _testProperty.U_TestPrpGrpCode = dt.GetValue("U_TestPrpGrpCode", 0);
                                // The table key and display-only DS_ fields are set together with
                                // the group code so the form shows the chosen group's name and
                                // remarks.
                                _testProperty.DS_TestPropertyGroupTableCode = dt.GetValue("Code", 0);
                                _testProperty.DS_TestPropertyGroupName = dt.GetValue("U_TestPrpGrpName", 0);
                                _testProperty.DS_TestPropertyGroupRemarks = dt.GetValue("U_TestPrpGrpRemarks", 0);
                                (_testProperty as UIUDOBean).LoadToForm(_form);
                                // A form being added stays in add mode; otherwise it switches to
                                // update mode so the change can be saved.
                                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    _form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (_itemEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty _testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTPR);
                                (_testProperty as UIUDOBean).LoadFromForm(_form);
                                // Same 1-based to 0-based row mapping as the link handler, so the
                                // picked word lands on the matrix row the picker was opened from.
                                _testProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                                _testProperty.Words.U_WordCode = dt.GetValue("U_WordCode", 0);
                                _testProperty.Words.DS_WordName = dt.GetValue("U_WordName", 0);
                                _testProperty.Words.DS_WordRemarks = dt.GetValue("U_WordRemarks", 0);
                                (_testProperty as UIUDOBean).LoadToForm(_form);
                                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    _form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released inside, before the data table it came
                        // from is released in the outer finally.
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
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(_itemEvent);
                Memory.ReleaseComObject(_form);
            }
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is forwarded so the business partner relations form can react to its
            // parent form being activated.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms whose FormTypeEx matches exactly.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }
        public void InitializeFormResizeInfo()
        {
            // The list stays empty, so the resize info carries no per-item rules; the XML path is
            // built from the process's current working directory.
            var _items = new List<IItemResizeInfo>(1);
            this.formresizer = new FormResizeInfo(String.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml"), _items);
        }
    }
}
