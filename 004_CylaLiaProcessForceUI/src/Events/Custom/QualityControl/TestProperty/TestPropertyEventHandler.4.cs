/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_TestPrp". Most
 * handlers create a fresh test property document through the UDO factory and fill it from the
 * current form, so it holds the values on screen, including unsaved ones. The handler then either
 * reads a code from it to open a master data form, or changes it and writes it back to the form.
 * Link presses open the group or word master data form, choose-from-list picks copy the chosen row
 * into the document, and validation of the listed controls reloads the form from itself. COM
 * objects taken from the event are released in finally blocks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Handlers;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Variables;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Resource;
using CylaLia.ProcessForce.UI.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.Services;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.Resources.Services;
using CylaLia.ProcessForce.API.Documents.Resources;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Exceptions;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Enums;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyEventHandler : ApplicationItemEvent
    {
        public TestPropertyEventHandler()
        {
            // Only changed values in these item IDs trigger the form refresh in OnValidateAfter;
            // the list grows past its initial capacity as items are added.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprGrCTbx");
            validatingControls.Add("tstWrdMtx");

            // Resize info is built once per handler instance, when it is constructed.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group code link button is handled here; other item presses fall through
            // untouched.
            if (itemEvent.ItemUID == "tprGrCLnk")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                try
                {

                    ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument(string.Empty , API.Core.ObjectTypes.DORBEFEN_TestPrp);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    // Bubbling is cancelled before the lookup, so the default link behaviour stays
                    // suppressed even if the query throws or finds nothing.
                    base.SetBubbleEvent(false);
                    // Looks up Code in @DORBEFEN_OTPG where U_TestPrpGrpCode matches the form's
                    // group code; an empty result opens no form.
                    string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTPG", "Code", "U_TestPrpGrpCode", doc.U_TestPrpGrpCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_50", code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTPG, false);
                    }
                    ;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form object came from the event and is released whether the lookup
                    // succeeded or failed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                };
            };
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tstWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                try
                {
                    ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument(string.Empty , API.Core.ObjectTypes.DORBEFEN_TestPrp);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    ((IUDOChildBean)doc.Words).SetCurrentLine(itemEvent.Row - 1);
                    base.SetBubbleEvent(false);
                    // Same lookup pattern as the group link, against @DORBEFEN_OWRD by U_WordCode;
                    // no match leaves the click with no effect.
                    string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", doc.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OWRD, false);
                    }
                    ;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                };
            };
        }
        /// <summary>
        /// The "Load" user data source acts as a countdown: while it is above zero, each matrix
        /// load is cancelled and the value drops by one. A value of 2 cancels the next two loads
        /// and lets the third through. A missing source or a non-numeric value throws, the empty
        /// catch swallows it, and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            int page;
            try
            {
                page = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (page > 0)
                {
                    base.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (page - 1).ToString();
                };
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            };
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            // Refresh happens only when the value really changed and the item is in
            // validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument(string.Empty , API.Core.ObjectTypes.DORBEFEN_TestPrp);
                try
                {
                    // The form is frozen during the load-from and load-back-to round trip so it is
                    // redrawn once; the finally block unfreezes it even on error.
                    frm.Freeze(true);
                    ((UIUDOBean)doc).LoadFromForm(frm);
                    ((UIUDOBean)doc).LoadToForm(frm);
                }

                catch (Exception exc)
                {
                    // The error is both shown on the status bar and registered with the exception
                    // handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    frm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                };
            };
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            DataTable CFLData = cfl_event.SelectedObjects;
            try
            {
                if (CFLData != null)
                {
                    DataRows rows = CFLData.Rows;
                    try
                    {
                        // Only the first selected row (index 0) is used, even when several were
                        // chosen.
                        if (rows.Count > 0)
                        {
                            if (cfl_event.ChooseFromListUID == "CFL_GroupCode")
                            {

                                ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument(string.Empty , API.Core.ObjectTypes.DORBEFEN_TestPrp);
                                ((UIUDOBean)doc).LoadFromForm(frm);
                                // Group code, table code, name and remarks are copied together so
                                // the form's group fields stay consistent with one another.
                                doc.U_TestPrpGrpCode = CFLData.GetValue("U_TestPrpGrpCode", 0);
                                doc.DS_TestPropertyGroupTableCode = CFLData.GetValue("Code", 0);
                                doc.DS_TestPropertyGroupName = CFLData.GetValue("U_TestPrpGrpName", 0);
                                doc.DS_TestPropertyGroupRemarks = CFLData.GetValue("U_TestPrpGrpRemarks", 0);
                                ((UIUDOBean)doc).LoadToForm(frm);
                                // A pick on an existing record switches it to update mode; add
                                // mode is left as is.
                                if (frm.Mode != BoFormMode.fm_ADD_MODE) { frm.Mode = BoFormMode.fm_UPDATE_MODE; };
                            }
                            else if (cfl_event.ChooseFromListUID == "CFL_WordCode")
                            {
                                ITestProperty doc = (ITestProperty)UdoFactoryClass.CreateDocument(string.Empty , API.Core.ObjectTypes.DORBEFEN_TestPrp);
                                ((UIUDOBean)doc).LoadFromForm(frm);
                                ((IUDOChildBean)doc.Words).SetCurrentLine(itemEvent.Row - 1);
                                doc.Words.U_WordCode = CFLData.GetValue("U_WordCode", 0);
                                doc.Words.DS_WordName = CFLData.GetValue("U_WordName", 0);
                                doc.Words.DS_WordRemarks = CFLData.GetValue("U_WordRemarks", 0);
                                ((UIUDOBean)doc).LoadToForm(frm);
                                if (frm.Mode != BoFormMode.fm_ADD_MODE) { frm.Mode = BoFormMode.fm_UPDATE_MODE; };
                            };
                        };
                    }
                    finally
                    {
                        // Rows are released in the inner finally, before the data table, event and
                        // form are released in the outer one.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    };
                };
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CFLData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl_event);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            };

        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Form activation is passed on to the business partner relations form, which receives
            // the full event.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }
        /// <summary>
        /// Only events from forms of this type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_TestPrp";
    
        public void InitializeFormResizeInfo()
        {
            // No items are registered to move on resize; only the layout file is supplied.
            List<IItemResizeInfo> movingItems = new List<IItemResizeInfo>(1);          
            // The layout XML path is built from the process's current working directory, so it
            // resolves relative to wherever the add-on was started.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", movingItems);
        }
    }
}
