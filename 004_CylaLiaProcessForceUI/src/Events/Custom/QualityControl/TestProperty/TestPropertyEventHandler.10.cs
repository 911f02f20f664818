/*
 * Handles UI events for the form type "DORBEFEN_TestPrp", which edits a test property with a
 * header group code and a matrix of words. Most handlers follow one pattern: they read the open
 * form into a fresh test property document from UdoFactoryClass, change or query it, and where
 * values changed write it back with LoadToForm. Link presses look up a key and open the related
 * master data form. Choose-from-list results copy the picked row into the document. Validation
 * re-renders the form. Each handler releases the COM objects it took in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
    using CylaLia.ProcessForce.API.UI;
    using System;
    using System.Collections.Generic;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler() 
        {
            // Item UIDs whose edits trigger the form refresh in OnValidateAfter.
            this.validatingControls = new List<string>(1);
            this.validatingControls.Add("tprCodTbx");
            this.validatingControls.Add("tprGrCTbx");
            this.validatingControls.Add("tstWrdMtx");

            // Resize info is built once, when the handler is constructed.
            this.InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link is handled here; presses on other items pass through
            // unchanged.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                Form psForm = itemEvent.CurrentForm;

                try
                {
                    // Reading the live form rather than stored data means the lookup uses the
                    // group code as currently typed, even if not yet saved.
                    ITestProperty uiDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.TEST_PROPERTY);
                    (uiDoc as UIUDOBean).LoadFromForm(psForm);

                    // Default link processing is cancelled before the lookup, so it stays
                    // cancelled even if the query throws or finds nothing.
                    this.SetBubbleEvent(false);

                    string docEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", uiDoc.U_TestPrpGrpCode);

                    // An empty result opens no form, and because bubbling is already off, the
                    // press then does nothing.
                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", docEntry, ObjectTypes.TEST_PROPERTY_GROUP, false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, exception: ex);
                }
                finally
                {
                    // The form reference is released on every path, including after a caught
                    // exception.
                    Memory.ReleaseComObject(psForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                Form psForm = itemEvent.CurrentForm;

                try
                {
                    ITestProperty uiDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.TEST_PROPERTY);
                    (uiDoc as UIUDOBean).LoadFromForm(psForm);
                    uiDoc.Words.SetCurrentLine(itemEvent.Row - 1);

                    this.SetBubbleEvent(false);

                    string docEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", uiDoc.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", docEntry, ObjectTypes.WORD, false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, exception: ex);
                }
                finally
                {
                    Memory.ReleaseComObject(psForm);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form psForm = itemEvent.CurrentForm;

            try
            {
                // "Load" holds a countdown. While it is positive, each matrix load is cancelled
                // and the count drops by one, so a value of 2 suppresses the next two loads. A
                // value that fails to convert is swallowed by the empty catch and the load
                // proceeds.
                int cnt = Convert.ToInt32(psForm.DataSources.UserDataSources.Item("Load").Value);

                if (cnt > 0)
                {
                    SetBubbleEvent(false);

                    psForm.DataSources.UserDataSources.Item("Load").Value = (cnt - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(psForm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Refresh runs only when the value really changed and the item is one of the tracked
            // controls.
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty itm = UdoFactoryClass.CreateDocument("", ObjectTypes.TEST_PROPERTY);

                try
                {
                    // Freezing hides the intermediate redraws of the read-then-write round trip.
                    // The finally block unfreezes the form even when loading fails.
                    form.Freeze(true);

                    (itm as UIUDOBean).LoadFromForm(form);
                    (itm as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception err)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { err.Message });
                    ExceptionHandler.RegisterError(err.Message, exception: err);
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
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable dtResult = cflEvent.SelectedObjects;

            try
            {
                // A null result set, or an empty one checked below, leaves the form untouched.
                if (dtResult != null)
                {
                    SAPbouiCOM.DataRows dr = dtResult.Rows;

                    try
                    {
                        if (dr.Count > 0)
                        {
                            // Only the first selected row, index 0, is used even if several were
                            // picked.
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty uiDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.TEST_PROPERTY);
                                (uiDoc as UIUDOBean).LoadFromForm(form);

                                // The picked group's code, table key, name and remarks are copied
                                // into the header fields, and LoadToForm then shows them all at
                                // once.
                                uiDoc.U_TestPrpGrpCode = dtResult.GetValue("U_TestPrpGrpCode", 0);
                                uiDoc.DS_TestPropertyGroupTableCode = dtResult.GetValue("Code", 0);
                                uiDoc.DS_TestPropertyGroupName = dtResult.GetValue("U_TestPrpGrpName", 0);
                                uiDoc.DS_TestPropertyGroupRemarks = dtResult.GetValue("U_TestPrpGrpRemarks", 0);

                                (uiDoc as UIUDOBean).LoadToForm(form);

                                // A form in add mode stays in add mode. Any other mode is switched
                                // to update so the choice counts as an unsaved edit.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty uiDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.TEST_PROPERTY);
                                (uiDoc as UIUDOBean).LoadFromForm(form);

                                // The same 1-based row to 0-based line mapping as the link
                                // handler, so the picked word lands on the row that raised the
                                // list.
                                uiDoc.Words.SetCurrentLine(itemEvent.Row - 1);

                                uiDoc.Words.U_WordCode = dtResult.GetValue("U_WordCode", 0);
                                uiDoc.Words.DS_WordName = dtResult.GetValue("U_WordName", 0);
                                uiDoc.Words.DS_WordRemarks = dtResult.GetValue("U_WordRemarks", 0);

                                (uiDoc as UIUDOBean).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The rows object is released in the inner finally, before the outer block
                        // releases the table it came from.
                        Memory.ReleaseComObject(dr);
                    }
                }
            }
            catch (System.Exception err)
            {
                ExceptionHandler.RegisterError(err.Message, exception: err);
            }
            finally
            {
                // Released in reverse order of acquisition: result table, event, then form.
                Memory.ReleaseComObject(dtResult);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is forwarded to the business partner relations form's static handler
            // along with this event.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the same form type named in its EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> objects = new List<IItemResizeInfo>(1);
            // The layout path is resolved from the process's current working directory. The list
            // passed in is empty, so no per-item resize entries are registered.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", objects);
        }
    }
}
