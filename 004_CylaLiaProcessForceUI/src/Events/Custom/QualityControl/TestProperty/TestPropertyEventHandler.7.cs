/*
 * Handles SAP Business One item events for the test property form. It opens the linked group and
 * word master-data forms, redraws the form after edits to watched controls, copies chosen group or
 * word values from choose-from-list results, and skips matrix loads while a "Load" counter is
 * above zero. Each handler gets a new test property document from UdoFactoryClass, fills it from
 * the form with LoadFromForm, changes it, and writes it back with LoadToForm, so the form itself
 * is the only state carried between events. COM objects taken from the event are released in
 * finally blocks. Errors in the inner work are registered with ExceptionHandler rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using CylaLia.ClientAOP.PostSharp;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CT_SAP_Templates.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // OnValidateAfter redraws the form only when one of these three item IDs reports a
            // changed value.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");

            // Runs last in the constructor so that formresizer is set before any event arrives.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group link reacts here; every other pressed item passes through with
                // bubbling left as it was.
                if (itemEvent.ItemUID == "tprGrCLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        var activeSheetDocument = (ITestProperty)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otTestProperty);
                        activeSheetDocument.LoadFromForm(form);
                        // Bubbling is turned off before the lookup, so the standard link action is
                        // cancelled even when the lookup finds nothing or throws.
                        SetBubbleEvent(false);
                        // The form holds the group's own code, but the master-data form is opened
                        // by the table's Code key, so the key is looked up in @DORBEFEN_OTPG by
                        // matching U_TestPrpGrpCode.
                        string testPrpGrpUDOCode = QueryManager.ExecuteSimpleQuery<string>(String.Empty,
                            "@DORBEFEN_OTPG", //Table name
                            "Code", //Return column
                            "U_TestPrpGrpCode", //Condition column
                            activeSheetDocument.U_TestPrpGrpCode //Value for above condition
                            );

                        // An empty or null result opens nothing, and since bubbling is already off
                        // the click then has no visible effect.
                        if (!String.IsNullOrEmpty(testPrpGrpUDOCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_50", testPrpGrpUDOCode, ObjectTypes.otTestPropertyGroup,false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        // The form is released whether or not the lookup or the form opening
                        // failed.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the word code column of the words matrix opens a form; other matrix links
                // are left alone.
                if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        var activeSheetDocument = (ITestProperty)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otTestProperty);
                        activeSheetDocument.LoadFromForm(form);
                        activeSheetDocument.Words.SetCurrentLine(itemEvent.Row - 1);
                        SetBubbleEvent(false);
                        // The word code on the line is mapped to the Code key of @DORBEFEN_OWRD,
                        // as is done for the group above.
                        string wordUDOCode = QueryManager.ExecuteSimpleQuery<string>(String.Empty,
                            "@DORBEFEN_OWRD", //Table name
                            "Code", //Return column
                            "U_WordCode", //Condition column
                            activeSheetDocument.Words.U_WordCode //Value for above condition
                            );
                        if (!String.IsNullOrEmpty(wordUDOCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordUDOCode, ObjectTypes.otWord,false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a skip counter: with "2", this load is
                    // cancelled and the value set to "1", the next load is cancelled and set to
                    // "0", and the third load goes ahead. A missing or non-numeric value makes the
                    // conversion throw, and the empty catch lets the load go ahead.
                    int loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadValue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Both conditions are needed: an unchanged value or an unwatched item only
                // releases the form in the else branch.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var activeSheetDocument = (ITestProperty)
                                              UdoFactoryClass.CreateDocument(String.Empty,
                                                                             ObjectTypes.otTestProperty);
                    try
                    {
                        // Freezing stops the form from repainting while the document is read and
                        // written back; the finally block always unfreezes it.
                        form.Freeze(true);
                        activeSheetDocument.LoadFromForm(form, true);
                        // Writing the document straight back shows on the form any values the
                        // document sets while loading.
                        activeSheetDocument.LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // A failed refresh is both shown on the status bar and registered, and the
                        // form stays as it was.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                else
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                DataTable chooseResult = oCFLEvent.SelectedObjects;
                try
                {
                    // With no selected objects or zero rows nothing changes, but the result
                    // objects are still released below.
                    if (chooseResult != null)
                    {
                        DataRows r = chooseResult.Rows;
                        try
                        {
                            if (r.Count > 0)
                            {
                                if (oCFLEvent.ChooseFromListUID == "CFL_GroupCode")
                                {
                                    var activeSheetDocument = (ITestProperty)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otTestProperty);
                                    activeSheetDocument.LoadFromForm(form, true);
                                    // Only row 0 of the selection is used, so a multi-row choice
                                    // takes just its first entry.
                                    activeSheetDocument.U_TestPrpGrpCode = chooseResult.GetValue("U_TestPrpGrpCode", 0);
                                    // Besides the group code, the Code key, name and remarks are
                                    // stored in the DS_ fields so the form can show the group's
                                    // details.
                                    activeSheetDocument.DS_TestPropertyGroupTableCode = chooseResult.GetValue("Code", 0);
                                    activeSheetDocument.DS_TestPropertyGroupName = chooseResult.GetValue("U_TestPrpGrpName", 0);
                                    activeSheetDocument.DS_TestPropertyGroupRemarks = chooseResult.GetValue("U_TestPrpGrpRemarks", 0);
                                    activeSheetDocument.LoadToForm(form);

                                    // Add mode is kept so a new record stays new; a record already
                                    // saved is switched to update mode so the change can be saved.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (oCFLEvent.ChooseFromListUID == "CFL_WordCode")
                                {
                                    var activeSheetDocument = (ITestProperty)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otTestProperty);
                                    activeSheetDocument.LoadFromForm(form, true);
                                    // Targets the matrix row the list was opened from, using the
                                    // same 1-based to 0-based shift as the link handler.
                                    activeSheetDocument.Words.SetCurrentLine(itemEvent.Row - 1);
                                    activeSheetDocument.Words.U_WordCode = chooseResult.GetValue("U_WordCode", 0);
                                    activeSheetDocument.Words.DS_WordName = chooseResult.GetValue("U_WordName", 0);
                                    activeSheetDocument.Words.DS_WordRemarks = chooseResult.GetValue("U_WordRemarks", 0);
                                    activeSheetDocument.LoadToForm(form);

                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                
                            }
                        }
                        finally
                        {
                            // The rows collection is released in its own finally, before the table
                            // it came from.
                            Memory.ReleaseComObject(r);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Released in the reverse of the order obtained, whether or not the copy
                    // succeeded.
                    Memory.ReleaseComObject(chooseResult);
                    Memory.ReleaseComObject(oCFLEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // On activation, the work is handed to
                // BusinessPartnerRelationsForm.OnParentFormActivate with the whole event.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler responds only to events from forms of type "DORBEFEN_TestPrp".
        /// </summary>
        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The form type compared here is the same one named in the EnableEvent attribute
                // on the class.
                return  itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The list stays empty, so the resize info names no items.
                List<IItemResizeInfo> info = new List<IItemResizeInfo>(1);
                // The XML path is built from the process's current working directory, so it
                // resolves to a different file if the add-on is started from another folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml",
                                                 info);
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }

    
}
