/*
 * Handles the item events of the test property form, whose form type is "DORBEFEN_TestPrp". Each
 * handler takes the current form from the event, loads a fresh test property document from it, and
 * either opens a linked master data form or writes changed values back to the form. Chosen values
 * from choose-from-list dialogs go into the document before it is pushed back to the form. COM
 * objects taken from the event are released in finally blocks so they are freed even when a step
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The attribute registers the handler under the same form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // These three items are the only ones whose changes make OnValidateAfter reload the
            // form.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Only the "tprGrCLnk" link is handled, and every other pressed item passes through
        /// untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                try
                {
                    ITestProperty testProperty = UdoFactoryClass.CreateDocument(ObjectTypes.tTestProperty);
                    (testProperty as UIUDOBean).LoadFromForm(currentForm);
                    // Default link handling is stopped before the lookup, so if the query throws,
                    // the default action is still suppressed.
                    SetBubbleEvent(false);
                    // The link works from the group's "U_TestPrpGrpCode" value. It looks up the
                    // matching "Code" in "@DORBEFEN_OTPG", and that code is what FormOpener uses
                    // to open the group form.
                    string universalCode = QueryManager.ExecuteSimpleQuery<string>("@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", testProperty.U_TestPrpGrpCode);
                    // If no row matches, nothing opens and the click has no effect.
                    if (!string.IsNullOrEmpty(universalCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", universalCode, ObjectTypes.tTestPropertyGroup);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a link in the "wrdCodCol" column of the words matrix is handled.
            if (itemEvent.ItemUID == "tstWrdMtx")
            {
                if (itemEvent.ColUID == "wrdCodCol")
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    try
                    {
                        ITestProperty testProperty = UdoFactoryClass.CreateDocument(ObjectTypes.tTestProperty);
                        (testProperty as UIUDOBean).LoadFromForm(currentForm);
                        testProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        SetBubbleEvent(false);
                        // The word's own code is mapped to its "Code" in "@DORBEFEN_OWRD", and the
                        // word form opens only if a match is found.
                        string universalCode = QueryManager.ExecuteSimpleQuery<string>("@DORBEFEN_OWRD", "Code", "U_WordCode", testProperty.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(universalCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", universalCode, ObjectTypes.tWord);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(currentForm);
                    }
                }
            }
        }

        /// <summary>
        /// The form's "Load" user data source counts how many matrix loads to skip. With "2", the
        /// next two loads are cancelled and the counter drops to "1" and then to "0", so the third
        /// load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            try
            {
                // The form is refreshed only when one of the listed controls actually changed.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProperty testProperty = UdoFactoryClass.CreateDocument(ObjectTypes.tTestProperty);
                    try
                    {
                        // Freezing stops the form from redrawing during the round trip. The
                        // finally block unfreezes it, so the form is never left frozen after an
                        // error.
                        currentForm.Freeze(true);
                        (testProperty as UIUDOBean).LoadFromForm(currentForm);
                        (testProperty as UIUDOBean).LoadToForm(currentForm);
                    }
                    catch (Exception exc)
                    {
                        // A refresh error is shown on the status bar and also registered, and it
                        // does not reach the caller.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The form is released whether or not a refresh happens.
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // SelectedObjects can be null, for example when nothing was chosen, and then nothing
            // is written.
            SAPbouiCOM.DataTable dataTable = cflEvent.SelectedObjects;
            try
            {
                if (dataTable != null)
                {
                    SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                    try
                    {
                        if (dataRows.Count > 0)
                        {
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                ITestProperty testProperty = UdoFactoryClass.CreateDocument(ObjectTypes.tTestProperty);
                                (testProperty as UIUDOBean).LoadFromForm(currentForm);

                                // Only the first selected row, index 0, is read.
                                testProperty.U_TestPrpGrpCode = dataTable.GetValue("U_TestPrpGrpCode", 0);
                                testProperty.DS_TestPropertyGroupTableCode = dataTable.GetValue("Code", 0);
                                testProperty.DS_TestPropertyGroupName = dataTable.GetValue("U_TestPrpGrpName", 0);
                                testProperty.DS_TestPropertyGroupRemarks = dataTable.GetValue("U_TestPrpGrpRemarks", 0);

                                (testProperty as UIUDOBean).LoadToForm(currentForm);
                                // A form already in add mode stays there. Any other mode is
                                // switched to update so the new values can be saved.
                                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty testProperty = UdoFactoryClass.CreateDocument(ObjectTypes.tTestProperty);
                                (testProperty as UIUDOBean).LoadFromForm(currentForm);
                                // The event row is turned into a Words line the same way as in the
                                // matrix link handler, so the chosen word goes on the row it was
                                // picked from.
                                testProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                                testProperty.Words.U_WordCode = dataTable.GetValue("U_WordCode", 0);
                                testProperty.Words.DS_WordName = dataTable.GetValue("U_WordName", 0);
                                testProperty.Words.DS_WordRemarks = dataTable.GetValue("U_WordRemarks", 0);

                                (testProperty as UIUDOBean).LoadToForm(currentForm);
                                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The rows object is released inside the null check, because it exists
                        // only when the data table does.
                        Memory.ReleaseComObject(dataRows);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to the business partner relations form as its parent form
            // event.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> items = new List<IItemResizeInfo>(1);
            // The resize info is built with an empty item list. Its layout file path is built from
            // the process's current directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", items);
        }
    }
}
