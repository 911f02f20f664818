/*
 * Handles UI events for forms of type "DORBEFEN_TestPrp", which edit a test property and its
 * matrix of words. Link presses open the master-data form of the linked group or word.
 * Choose-from-list picks copy the chosen values into the form. Edits to the listed controls redraw
 * the form, and a "Load" counter can skip matrix loads. Most handlers build a test property bean
 * from the factory, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm. They release the COM objects taken from the event in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WinForms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Names the controls whose changed value makes OnValidateAfter reload the form from
            // its own data. The list grows past its initial capacity of one to hold all three
            // entries.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            // Resize info is built once per handler instance, in the constructor.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link item is handled here; every other item press keeps its
            // default behaviour.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The bean is filled from the form, so U_TestPrpGrpCode holds the code
                    // currently shown on screen, even if it is unsaved.
                    ITestProperty testPropertyBean = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPrpObjectType);
                    (testPropertyBean as UIUDOBean).LoadFromForm(form);

                    // The default link action is cancelled before the lookup, so it stays
                    // cancelled even when the query finds nothing or throws.
                    SetBubbleEvent(false);

                    // Looks up the group's key by its code. A null or empty result means no form
                    // is opened and nothing is reported.
                    var testPropertyGroupDocEntry = QueryManager.ExecuteSimpleQuery<string>(Documents.QualityControl.TestProperty.TestPropertyGroup.Query.Find.GetByCode, "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", testPropertyBean.U_TestPrpGrpCode);
                    if (!string.IsNullOrEmpty(testPropertyGroupDocEntry))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", testPropertyGroupDocEntry, ObjectTypes.TestPrpGrpObjectType, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is released on success and on error alike.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to links in the word code column of the words matrix.
            if(itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty testPropertyBean = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPrpObjectType);
                    (testPropertyBean as UIUDOBean).LoadFromForm(form);

                    testPropertyBean.Words.SetCurrentLine(itemEvent.Row-1);
                    
                    SetBubbleEvent(false);

                    // Uses the word code of the line chosen above, not the first line.
                    var testPropertyWordDocEntry = QueryManager.ExecuteSimpleQuery<string>(Documents.QualityControl.TestProperty.TestPropertyWord.Query.Find.GetByCode, "@DORBEFEN_OWRD", "Code", "U_WordCode", testPropertyBean.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(testPropertyWordDocEntry))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", testPropertyWordDocEntry, ObjectTypes.TestPrpMasterDataObjectType, false);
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
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads still to be suppressed. A value of "2" blocks this
                // load and stores "1". The next load stores "0", and the third load runs. A value
                // that cannot be converted is swallowed by the empty catch, so the load goes
                // ahead.
                var count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch {}
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }


        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Runs only when the value really changed and the control is one of those listed in
            // the constructor. Otherwise the form is not released here.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty testPropertyBean = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPrpObjectType);
                try
                {
                    // Freezing stops redraws while the whole form is rewritten. The finally block
                    // always unfreezes it.
                    form.Freeze(true);
                    (testPropertyBean as UIUDOBean).LoadFromForm(form);
                    (testPropertyBean as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // A failed refresh is shown on the status bar and also registered.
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

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflE = itemEvent.CFL_Event;
            var table = cflE.SelectedObjects;
            try
            {
                // With no selection object there is nothing to copy, and only the releases in
                // finally run.
                if (table != null)
                {
                    var rows = table.Rows;
                    try
                    {
                        // An empty selection leaves the form unchanged.
                        if (rows.Count > 0)
                        {
                            if (cflE.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty testPropertyBean = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPrpObjectType);
                                (testPropertyBean as UIUDOBean).LoadFromForm(form);

                                // Only the first selected row, index 0, is used, even if several
                                // were picked.
                                testPropertyBean.U_TestPrpGrpCode = table.GetValue("U_TestPrpGrpCode", 0);
                                testPropertyBean.DS_TestPropertyGroupTableCode = table.GetValue("Code", 0);
                                testPropertyBean.DS_TestPropertyGroupName = table.GetValue("U_TestPrpGrpName", 0);
                                testPropertyBean.DS_TestPropertyGroupRemarks = table.GetValue("U_TestPrpGrpRemarks", 0);

                                (testPropertyBean as UIUDOBean).LoadToForm(form);
                                // An existing record is switched to update mode so the copied
                                // values can be saved. A new record stays in add mode.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cflE.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty testPropertyBean = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPrpObjectType);
                                (testPropertyBean as UIUDOBean).LoadFromForm(form);

                                // The 1-based event row is turned into the 0-based line index, so
                                // the chosen word fills the row the list was opened from.
                                testPropertyBean.Words.SetCurrentLine((itemEvent.Row-1));
                                testPropertyBean.Words.U_WordCode = table.GetValue("U_WordCode", 0);
                                testPropertyBean.Words.DS_WordName = table.GetValue("U_WordName", 0);
                                testPropertyBean.Words.DS_WordRemarks = table.GetValue("U_WordRemarks", 0);
                                (testPropertyBean as UIUDOBean).LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Rows are released in the inner finally, before the table that owns them.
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
                // Released whether or not an exception was registered.
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(cflE);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to BusinessPartnerRelationsForm, which receives the whole
            // event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the one form type.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        public void InitializeFormResizeInfo()
        {
            // The list stays empty, so no item resize rules are registered.
            var ItemResizeInfoList = new List<IItemResizeInfo>(1);

            // The resource path is built from the process's current working directory, not from
            // the assembly location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", ItemResizeInfoList);
        }
    }
}
