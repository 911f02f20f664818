/*
 * Handles item events on the preferred-vendors form. Clicking the IsDefault column of the
 * VendorsMtx matrix makes that row the default vendor. Picking vendors from the CflVendors
 * choose-from-list appends one line per chosen vendor. Changing one of three watched controls
 * makes the form be re-read. Each of these handlers reads the form into a new document object and
 * writes it back with LoadToForm while the form is frozen. OnMatrixLoadBefore uses up the Load
 * counter set by the data-event handler and cancels matrix loads while it is above 0.
 */
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Chooser.ChooserTypes;
using CylaLia.ProcessForce.UI.Events.Chooser;
using SBODI = SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.Base;
using CylaLia.ProcessForce.API.Documents.Masterdata.WorkCenters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Chooser.Params;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    internal class PreferredVendorsEventHandler : ApplicationItemEvent
    {
        public PreferredVendorsEventHandler()
        {
            // Item UIDs whose change triggers the round trip in OnValidateAfter. A control not
            // listed here isn't re-read when it changes.
            controlsToValidate = new List<string>(1)
            {
                "CodeTbx","ItemCodTbx", "VendorsMtx"
            };
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rows at or below 0 are ignored, so only data rows of the IsDefault column act.
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "VendorsMtx" && itemEvent.ColUID == "IsDefault")
            {
                SAPbouiCOM.Form form = null;
                try
                {
                    
                    form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    // In view mode the click changes nothing.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                        (preferredVendors as UIUDOBean).LoadFromForm(form);
                        // Matrix rows count from 1 and document lines from 0, so clicking row 3
                        // marks line index 2 as the default.
                        preferredVendors.SetDefaultVendor(itemEvent.Row - 1);
                        (preferredVendors as UIUDOBean).LoadToForm(form);
                    }


                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Adds the vendors chosen in CflVendors as document lines. Nothing happens when the list
        /// returns no selection or the form is in find mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var chooseFromListEvent = itemEvent.CFL_Event;
            var dataTable = chooseFromListEvent.SelectedObjects;

            try
            {
                if (chooseFromListEvent.SelectedObjects == null || form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    return;

                if (chooseFromListEvent.ChooseFromListUID == "CflVendors")
                {
                    var preferConfigUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                    try
                    {
                      
                        form.Freeze(true);
                        (preferConfigUDO as UIUDOBean).LoadFromForm(form);
                        var dataRows = dataTable.Rows;
                        var rowsCount = dataRows.Count;
                        // Each new line gets the company date as its start date and the last day
                        // of that year as its end date. For a company date in March of year Y, the
                        // end date is 31 December of Y.
                        var currentDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("");
                        var endDate  = new DateTime(currentDate.Year,12,31);
                        try
                        {
                            for (int i = 0; i < rowsCount; i++)
                            {
                                // This targets the last line. If it already holds a vendor, a new
                                // empty line is added first; Add() then follows it with a new one.
                                preferConfigUDO.Rows.SetCurrentLine(preferConfigUDO.Rows.Count - 1);
                                if (!string.IsNullOrEmpty(Convert.ToString(preferConfigUDO.Rows.U_VendorCode)))
                                {
                                    preferConfigUDO.Rows.Add();
                                    preferConfigUDO.Rows.SetCurrentLine(preferConfigUDO.Rows.Count - 1);
                                }

                                // Always ItemCode based on udoHeader
                                preferConfigUDO.Rows.U_ItemCode = preferConfigUDO.U_ItemCode;
                                preferConfigUDO.Rows.U_VendorCode = dataTable.GetValue("CardCode", i);
                                // New vendors start as non-default with a percentage of 0. A
                                // default is chosen separately through the IsDefault column.
                                preferConfigUDO.Rows.U_IsDefault = YesNoType.No;
                                preferConfigUDO.Rows.U_Percentage = 0.0;
                                preferConfigUDO.Rows.U_StartDate = currentDate;
                                preferConfigUDO.Rows.U_EndDate = endDate;
                                preferConfigUDO.Rows.Add();
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                        }
                        (preferConfigUDO as UIUDOBean).LoadToForm(form);
                        // Switching from OK mode to update mode lets the user save the added
                        // lines. Add mode is left as it is.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    catch (Exception exc)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The choose-from-list objects and the form are released on every path, including
                // the early return.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromListEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Counts down the Load value set by the data-event handler. While the value is above 0,
        /// each matrix load is cancelled and the value drops by 1; for example, 2 becomes 1 and
        /// then 0, after which loads go ahead. A non-numeric value throws inside the try and is
        /// ignored, so the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var loadUserDataSource = userDataSources.Item("Load");

            try
            {
                int loadValue = Convert.ToInt32(loadUserDataSource.ValueEx);
                if (loadValue > 0)
                {
                    SetBubbleEvent(false);
                    loadUserDataSource.ValueEx = (loadValue - 1).ToString();
                }



            }
            catch
            {

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadUserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Runs only for a changed watched control outside find mode. It writes the form back
        /// through a fresh document object, so the form takes the values the document holds after
        /// reading it.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)SAPbouiCOM.BoFormMode.fm_FIND_MODE)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IPreferredVendors tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    (tempUdo as UIUDOBean).LoadToForm(form);
                }

                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }


        /// <summary>
        /// Limits these handlers to forms of type PreferredVendorsForm.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "PreferredVendorsForm";
        }
    }
}
