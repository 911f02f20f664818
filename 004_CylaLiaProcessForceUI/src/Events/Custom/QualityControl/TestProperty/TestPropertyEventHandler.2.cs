/*
 * Handles item events for forms of type "DORBEFEN_TestPrp". Most handlers rebuild a test-property
 * bean from the current form with LoadFromForm, act on it, and write it back with LoadToForm where
 * values change. Link presses look up a record code from a field value and open the matching
 * master-data form. Choose-from-list picks copy the chosen row into the bean and move a form that
 * is not in add mode into update mode. Handlers that take the form, CFL or data table from the
 * event release them as COM objects in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System;
    using System.Collections.Generic;
    using API.Documents.QualityControl.TestProperty;
    using API.UI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Exceptions;
    using SAPbouiCOM;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group-code link item is handled here; presses on any other item pass
            // through untouched.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                var uuid = itemEvent.CurrentForm;
                try
                {
                    ITestProperty bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TEST_PROPERTY);
                    (bean as API.Core.UIUDOBean).LoadFromForm(uuid);
                    // The bubble flag is cleared before the lookup, so it stays cleared even when
                    // the query returns nothing or throws.
                    SetBubbleEvent(false);
                    // Finds the Code of the @DORBEFEN_OTPG row whose U_TestPrpGrpCode equals the
                    // form's group code; the form opens only when a code is found.
                    var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", (object)bean.U_TestPrpGrpCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", code, API.Core.ObjectTypes.TEST_PROPERTY_GROUP, false);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uuid);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to the word-code column of the word matrix, so links in other columns
            // keep their default behaviour.
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")

            {
                var uuid = itemEvent.CurrentForm;
                try
                {
                    ITestProperty bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TEST_PROPERTY);
                    (bean as API.Core.UIUDOBean).LoadFromForm(uuid);
                    ((API.Core.IUDOChildBean)bean.Words).SetCurrentLine(itemEvent.Row - 1);
                    SetBubbleEvent(false);
                    // Looks up the @DORBEFEN_OWRD Code for the word on the pressed line, then
                    // opens the word master-data form for it.
                    var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", (object)bean.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code, API.Core.ObjectTypes.WORD, false);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uuid);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            var uuid = itemEvent.CurrentForm;
            try
            {

                // "Load" acts as a countdown of matrix loads to suppress; a missing, empty or
                // non-numeric value throws here and is swallowed below, so loading proceeds
                // normally.
                int result = Convert.ToInt32(uuid.DataSources.UserDataSources.Item("Load").Value);

                // With a value of 2, the next two loads are cancelled and the counter steps 2 → 1
                // → 0; at 0 the loads pass through.
                if (result > 0)
                {
                    SetBubbleEvent(false);
                    uuid.DataSources.UserDataSources.Item("Load").Value = (result - 1).ToString();
                }
            }
            catch
            {
                // pass
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uuid);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var uuid = itemEvent.CurrentForm;
            // The refresh runs only when the item's value actually changed and the item is one of
            // the UIDs registered in the constructor.
            if (itemEvent.ItemChanged
                && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TEST_PROPERTY);
                try
                {
                    // Freezing keeps the form from redrawing between the read and the write-back;
                    // the finally block unfreezes it even when the round trip fails.
                    uuid.Freeze(true);
                    (bean as API.Core.UIUDOBean).LoadFromForm(uuid);
                    (bean as API.Core.UIUDOBean).LoadToForm(uuid);
                    
                }
                catch (Exception exc)
                {
                    // The user sees a status-bar message, and the error is also registered with
                    // the exception handler.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    uuid.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uuid);
                }

            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var uuid = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            var dataTable = cfl.SelectedObjects;
            
            try
            {
                if (dataTable != null)
                {
                    DataRows dataRows = dataTable.Rows;
                    try
                    {
                        // Only the first selected row (index 0) is used, even if the list returned
                        // several.
                        if (dataRows.Count > 0)
                        {
                            if (cfl.ChooseFromListUID == "CFL_GroupCode")
                            { 
                                  ITestProperty bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TEST_PROPERTY);
                                  (bean as API.Core.UIUDOBean).LoadFromForm(uuid);
                                  // The group's code, table code, name and remarks are all copied,
                                  // so the form's group display fields stay in step with the
                                  // chosen group.
                                  bean.U_TestPrpGrpCode = dataTable.GetValue("U_TestPrpGrpCode", 0);
                                  bean.DS_TestPropertyGroupTableCode = dataTable.GetValue("Code", 0);
                                  bean.DS_TestPropertyGroupName = dataTable.GetValue("U_TestPrpGrpName", 0);
                                  bean.DS_TestPropertyGroupRemarks = dataTable.GetValue("U_TestPrpGrpRemarks", 0);
                                  (bean as API.Core.UIUDOBean).LoadToForm(uuid);
                                  

                                

                                // Changing data on a form in OK mode needs update mode so it can
                                // be saved; a form in add mode is left in add mode.
                                if (uuid.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    uuid.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            else if (cfl.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty bean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TEST_PROPERTY);
                                (bean as API.Core.UIUDOBean).LoadFromForm(uuid);
                                ((API.Core.IUDOChildBean)bean.Words).SetCurrentLine(itemEvent.Row - 1);
                                bean.Words.U_WordCode = dataTable.GetValue("U_WordCode", 0);
                                bean.Words.DS_WordName = dataTable.GetValue("U_WordName", 0);
                                bean.Words.DS_WordRemarks = dataTable.GetValue("U_WordRemarks", 0);
                                (bean as API.Core.UIUDOBean).LoadToForm(uuid);
                                

                                if (uuid.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    uuid.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released in its own finally, before the data
                        // table it came from is released below.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            { 
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uuid);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is forwarded to the business-partner-relations form's static handler
            // along with the event.
            Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are processed only for the "DORBEFEN_TestPrp" form type.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
            
        }

        public void InitializeFormResizeInfo()
        {
            System.Collections.Generic.List<CylaLia.Core.UI.Tools.IItemResizeInfo> list = new System.Collections.Generic.List<CylaLia.Core.UI.Tools.IItemResizeInfo>(1);
            
            // The resize info is built from an XML file under the process's current directory,
            // with an empty list of item resize entries.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", list);

           
        }

        public TestPropertyEventHandler()
        {
            // These three item UIDs are the ones whose changes OnValidateAfter answers with a form
            // refresh.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }
    }
}
