/*
 * Handles SAP Business One UI item events for DORBEFEN_TestPrp forms, which hold a test property
 * with its group and a matrix of words. Each handler builds a fresh ITestProperty document from
 * the form's data with LoadFromForm, then either reads a code from it to open a related
 * master-data form, or changes it and writes it back with LoadToForm. Link handlers cancel the
 * default behaviour with SetBubbleEvent(false) before the lookup. A "Load" user data source counts
 * matrix load events that should be swallowed.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The form type given here is the same string HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the item IDs that trigger a form refresh in OnValidateAfter, then builds the
        /// resize information.
        /// </summary>
        public TestPropertyEventHandler()
        {
            // Capacity 1 is only an initial size; the list grows to hold the three IDs added
            // below.
            validatingControls = new List<string>(1); // DO NOT CHANGE THIS VALUE.
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");

            InitializeFormResizeInfo();
        }

        #region Methods
        /// <summary>
        /// Handles a press on the group link item tprGrCLnk by opening the matching test property
        /// group record in form DORBEFEN_50; presses on other items fall through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // The document is rebuilt from the form so the group code read below is
                    // whatever the user currently sees, saved or not.
                    ITestProperty testProperty = UdoFactoryClass.CreateDocument(strTableName.ProcessForceDocument);
                    (testProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // Bubbling is cancelled before the lookup, so even when the query finds
                    // nothing or throws, the default link action does not run.
                    SetBubbleEvent(false);

                    // Looks up a Code in @DORBEFEN_OTPG using U_TestPrpGrpCode and the document's
                    // group code; an empty or null result means no form is opened.
                    string strCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(CylaLia.ProcessForce.Infrastructure.Queries.Scripts.GetQueryScript.GetScript(CylaLia.ProcessForce.Infrastructure.Queries.Scripts.QueriesLocationEnum.TestPropertyMD, CylaLia.ProcessForce.Infrastructure.Queries.Scripts.FileNameEnum.GetOTPGcodeByCode), "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", testProperty.U_TestPrpGrpCode);
                    if (!string.IsNullOrEmpty(strCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", strCode, CylaLia.ProcessForce.API.Core.ObjectTypes.strTestPrpGrpMD);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered rather than rethrown, so a failed lookup leaves the
                    // form as it was.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Same pattern as the group link, but for the wrdCodCol link column of the words matrix,
        /// opening the word record in form DORBEFEN_34.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    ITestProperty testProperty = UdoFactoryClass.CreateDocument(strTableName.ProcessForceDocument);
                    (testProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    testProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                    SetBubbleEvent(false);

                    string strCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(CylaLia.ProcessForce.Infrastructure.Queries.Scripts.GetQueryScript.GetScript(CylaLia.ProcessForce.Infrastructure.Queries.Scripts.QueriesLocationEnum.TestPropertyMD, CylaLia.ProcessForce.Infrastructure.Queries.Scripts.FileNameEnum.GetOWRDcodeByCode), "@DORBEFEN_OWRD", "Code", "U_WordCode", testProperty.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(strCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", strCode, CylaLia.ProcessForce.API.Core.ObjectTypes.strWord);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Swallows matrix load events while the "Load" counter is positive: with a value of 2 the
        /// next two loads are cancelled and the counter drops to 1, then 0, and the third load
        /// proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // If the data source is missing or its value is not numeric, the exception lands
                // in the empty catch and the load is not cancelled.
                var loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loads > 0)
                {
                    SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (--loads).ToString();
                }
            }
            catch
            {
                // ignore
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a watched control changes, reloads the document from the form and writes it back,
        /// so values derived from the edited field are shown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Validate events with no change, or from items not listed in the constructor, do
            // nothing.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty oDocument = UdoFactoryClass.CreateDocument(strTableName.ProcessForceDocument);

                try
                {
                    // Freezing stops the form redrawing during the round trip; the finally block
                    // unfreezes it even if loading fails.
                    form.Freeze(true);

                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // The failure is shown in the status bar and also registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Copies values from a choose-from-list selection into the document: the group fields for
        /// CFL_GroupCode, or the word fields of the event's matrix row for CFL_WordCode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
                Form form = itemEvent.CurrentForm;

                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                DataTable OSelections = cfl.SelectedObjects;

                try
                {
                    // A closed list with no choice gives no rows, and nothing is changed.
                    if (OSelections != null)
                    {
                        DataRows OROIs = OSelections.Rows;
                        try
                        {
                            if (OROIs.Count > 0)
                            {
                                if (cfl.ChooseFromListUID == "CFL_GroupCode")
                                {
                                   
                                    ITestProperty oDocument = UdoFactoryClass.CreateDocument(strTableName.ProcessForceDocument);
                                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                                    // Only the first selected row, index 0, is used, even if
                                    // several were picked.
                                    oDocument.U_TestPrpGrpCode = OSelections.GetValue("U_TestPrpGrpCode", 0);
                                    oDocument.DS_TestPropertyGroupTableCode = OSelections.GetValue("Code", 0);
                                    oDocument.DS_TestPropertyGroupName = OSelections.GetValue("U_TestPrpGrpName", 0);
                                    oDocument.DS_TestPropertyGroupRemarks = OSelections.GetValue("U_TestPrpGrpRemarks", 0);

                                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                                    // Outside add mode the form is switched to update mode so the
                                    // new values can be saved.
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }

                                else if (cfl.ChooseFromListUID == "CFL_WordCode")
                                {
                                
                                    ITestProperty oDocument = UdoFactoryClass.CreateDocument(strTableName.ProcessForceDocument);
                                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                                    // Targets the matrix line the list was opened from, using the
                                    // same one-down shift as the link handler.
                                    oDocument.Words.SetCurrentLine(itemEvent.Row - 1);
                                    oDocument.Words.U_WordCode = OSelections.GetValue("U_WordCode", 0);
                                    oDocument.Words.DS_WordName = OSelections.GetValue("U_WordName", 0);
                                    oDocument.Words.DS_WordRemarks = OSelections.GetValue("U_WordRemarks", 0);                                                               
                                    
                                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                                
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The rows object is released in its own finally before the outer one
                            // releases the table, list event and form.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(OROIs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(OSelections);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
        }


        /// <summary>
        /// Passes form activation on to BusinessPartnerRelationsForm.OnParentFormActivate.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }



        /// <summary>
        /// Claims only events from forms of type DORBEFEN_TestPrp.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
        }

        /// <summary>
        /// Builds resize information from a resource XML file resolved against the process's
        /// current directory, so the file is found only if the add-on runs from its install folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The list stays empty, so no per-item resize rules are passed in.
            var itemResizerInfoList = new List<IItemResizeInfo>(1); // DO NOT CHANGE THIS VALUE.

            formresizer = new FormResizeInfo((Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml"), itemResizerInfoList);
        }

        #endregion Methods
    }

}
