/*
 * Handles SAP Business One item events for forms of type DORBEFEN_TestPrp. Most handlers follow
 * one path: take the current form, create an ITestProperty object through the factory, and fill it
 * with LoadFromForm. They then read or change its header or Words fields, and some write it back
 * with LoadToForm. Link presses turn the header group code or a word line code into a key by query
 * and open the related master data form. Choose-from-list results are copied into the object, and
 * non-add forms are switched to update mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
    using SAPbouiCOM;
    using System.Collections.Generic;

    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Only these three items trigger the reload in OnValidateAfter; the list grows past
            // its initial capacity of one as needed.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            // Sets the inherited formresizer field, so it is ready as soon as the handler is
            // constructed.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link is handled here; presses on any other item keep their
            // default behaviour.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty businessObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);

                    (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // The default link action is cancelled before the lookup runs. A failed query
                    // or an empty result therefore still suppresses it, and only errors in
                    // creating or loading the object leave it on.
                    SetBubbleEvent(false);

                    string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", businessObject.U_TestPrpGrpCode);

                    // An empty or null code means no matching record, so nothing opens.
                    if (!string.IsNullOrEmpty(code))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_50", code, API.Core.ObjectTypes.TestingPropertiesGroup, false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, including errors, so the form COM reference is always
                    // released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to the word code column of the words matrix.
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ITestProperty businessObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);

                    (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    businessObject.Words.SetCurrentLine(itemEvent.Row - 1);

                    SetBubbleEvent(false);

                    string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", businessObject.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(code))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, API.Core.ObjectTypes.Words, false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The Load user data source works as a counter of matrix loads to skip. A value
                // that cannot be converted throws into the empty catch, and the load then
                // proceeds.
                int loadFlag = System.Convert.ToInt32((form.DataSources.UserDataSources.Item("Load").Value));
                // Each positive value cancels one load and stores one less. For example, a value
                // of 2 skips the next two loads, and later loads run normally.
                if (loadFlag > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (--loadFlag).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Acts only when the value actually changed and the item is in validatingControls, so
            // unchanged or unlisted items do not trigger a reload.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty businessObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);

                try
                {
                    // Freezing stops the form redrawing while the object is read from it and
                    // written back. The matching unfreeze is in finally, so the form is never left
                    // frozen after an error.
                    form.Freeze(true);

                    (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Shows the error on the status bar and also registers it centrally.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable selTable = cflEvent.SelectedObjects;
            try
            {
                // SelectedObjects is null when nothing was chosen; in that case only the releases
                // in finally run.
                if (selTable != null)
                {
                    DataRows rows = selTable.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            // The list UID decides which fields are filled, and only the first
                            // selected row, index 0, is used.
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty businessObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                                (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                                // The group code, table code, name and remarks are all copied from
                                // the same selected row, so the header group fields stay
                                // consistent.
                                businessObject.U_TestPrpGrpCode = selTable.GetValue("U_TestPrpGrpCode", 0);
                                businessObject.DS_TestPropertyGroupTableCode = selTable.GetValue("Code", 0);
                                businessObject.DS_TestPropertyGroupName = selTable.GetValue("U_TestPrpGrpName", 0);
                                businessObject.DS_TestPropertyGroupRemarks = selTable.GetValue("U_TestPrpGrpRemarks", 0);

                                (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                                // Any mode other than add is moved to update mode, so the changed
                                // record can be saved; add mode is kept for a new record.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty businessObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty);
                                (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                                // The chosen word belongs to the event row, mapped to the 0-based
                                // Words line in the same way as in OnMatrixLinkPressedBefore.
                                businessObject.Words.SetCurrentLine(itemEvent.Row - 1);

                                businessObject.Words.U_WordCode = selTable.GetValue("U_WordCode", 0);
                                businessObject.Words.DS_WordName = selTable.GetValue("U_WordName", 0);
                                businessObject.Words.DS_WordRemarks = selTable.GetValue("U_WordRemarks", 0);

                                (businessObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Releases the rows collection in its own finally, before the table it
                        // came from is released.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the selection table, the list event and the form regardless of which
                // branch ran or whether it failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only events from forms whose FormTypeEx matches the same form type string as
            // the EnableEvent attribute.
            bool result = (itemEvent.FormTypeEx == "DORBEFEN_TestPrp");
            return result;
        }

        public void InitializeFormResizeInfo()
        {
            // No entries are added to resizeInfoList, so FormResizeInfo receives an empty list.
            List<CylaLia.Core.UI.Tools.IItemResizeInfo> resizeInfoList = new List<CylaLia.Core.UI.Tools.IItemResizeInfo>(1);
            // The resource path is built from the process's current working directory with
            // backslash separators, so it depends on where the process was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", resizeInfoList);
        }
    }
}
