/*
 * Handles SAP Business One UI events for forms whose type is "DORBEFEN_Resource", which
 * HandleEvent uses as its filter. The combo handlers load the whole form into a resource document,
 * clear one field, rebuild an SQL variable and write the document back to the form, all while the
 * form is frozen. The click handler refills the account combo before it is used. The menu handler
 * disables items depending on which menu changed the form status. Each method takes the event's
 * current form COM object and releases it with Memory.ReleaseComObject once it is done.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.License.SalesPlatform.Licensing.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Form;
using CylaLia.Core.Common;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.Menu;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Templates.ListForm;
using CylaLia.Core.UI.ViewModel;
using CylaLia.ProcessForce.API.ResourceOperation;
using CylaLia.ProcessForce.API.DocumentPrinting;
using CylaLia.ProcessForce.API.Functions;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.EmailMessages;
using CylaLia.ProcessForce.API.Documents.WarningException;
using CylaLia.ProcessForce.API.Documents.ResourcePlanning;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Events.BaseEventClasses;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.SDK.HelperExtensions;
using CylaLia.Core.UI.WPF;
using CylaLia.ProcessForce.UI.DataProvider;
using Data.AttCustomTypeList;
using PostSharp.Patterns.Diagnostics;
using CylaLia.BaseLayer;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal class ResourceEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnComboSelectAfter(string FormUID,ref PItemEvent itemEvent)
        {
            // When the resource type combo changes, the subcontracting controls are reconfigured.
            // Errors are registered and shown to the user instead of being passed to the caller.
            if (itemEvent.ItemUID == "RscTpCbx")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    SetSubcontractingControls(itemEvent.CurrentForm,true,true);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Because the release is in finally, the COM reference is freed even when
                    // SetSubcontractingControls throws.
                    Memory.ReleaseComObject(oForm);
                }

            }

            // This block reacts only to the Table column of the planning matrix, and only when its
            // value actually changed.
            if (itemEvent.ItemUID == "DORBEFEN_RSC3" && itemEvent.ColUID == "Table" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing during the load-and-write round trip.
                    // There is no catch here, so errors reach the caller after the finally block
                    // unfreezes the form.
                    oForm.Freeze(true);
                    IResource doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    // The event row has 1 subtracted before it is passed on, so matrix row 3
                    // selects line index 2.
                    doc.PlanningInformation.SetCurrentLine(itemEvent.Row - 1);
                    // The field is cleared before SetSqlVariable runs, so the variable is rebuilt
                    // from the changed table with no field set.
                    doc.PlanningInformation.U_Field = "";
                    doc.PlanningInformation.SetSqlVariable();
                    (doc as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }

            }

            // The warning combo uses the same load, clear, rebuild and write-back sequence, but on
            // the document header rather than on a planning line.
            if (itemEvent.ItemUID == "WrnTabCmb" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IResource doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    doc.U_WarningField = "";
                    doc.SetWarningSqlVariable();
                    (doc as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }

            }

        }
        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
            try
            {
                // Only menus 1281 and 1282 change anything here. Status changes from any other
                // menu leave the items unchanged.
                if (menuEvent.MenuUID == "1281")
                {
                    oForm.Items.Item("grpNamBox").Enabled = false;
                    oForm.Items.Item("rscQuTBox").Enabled = false;
                    oForm.Items.Item("rscSeTBox").Enabled = false;
                    oForm.Items.Item("rscRuTBox").Enabled = false;
                    oForm.Items.Item("rscStTBox").Enabled = false;
                    oForm.Items.Item("rscRuRBox").Enabled = false;
                    oForm.Items.Item("rscPrpMtx").Enabled = false;
                    oForm.Items.Item("rscAttMtx").Enabled = false;
                }
                if(menuEvent.MenuUID == "1282")
                {
                    // The empty catch lets a missing or non-checkbox hasCyc item pass silently.
                    // The 'as' cast then yields null and throws, so cyccap is not disabled in that
                    // case.
                    try
                    {
                        (oForm.Items.Item("hasCyc").Specific as SAPbouiCOM.CheckBox).Checked = false;
                        oForm.Items.Item("cyccap").Enabled = false;
                    }
                    catch (Exception) { }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }

        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is an exact, case-sensitive string match on the extended form type.
            return itemEvent.FormTypeEx == "DORBEFEN_Resource";
        }

        [Log]
        public override void OnClickBefore(string FormUID,ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            var uid = itemEvent.ItemUID;
            // Each click on the account combo clears its options and then refills them from
            // GetResourceAccounts. Because failures are swallowed, the combo can be left empty if
            // the refill throws after the clear.
            if (uid == "RscAcctBox")
            {
                try
                {
                    SAPbouiCOM.ComboBox CcBox = oForm.Items.Item("RscAcctBox").Specific as SAPbouiCOM.ComboBox;
                    ClearComboBox(CcBox);
                    GetResourceAccounts(oForm, CcBox);
                }
                catch { }
            }
            // This release is not in a finally block, but the empty catch above means that errors
            // while refilling the combo still reach it.
            Memory.ReleaseComObject(oForm);

        }

        /// <summary>
        /// Maps each tab item to a pane level and sets which matrix the form Settings apply to. The
        /// accounts and dashboard tabs have no matrix, so they turn Settings off.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "rscPrpTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "rscPrpMtx";
                    oForm.PaneLevel = 1;
                    oForm.Freeze(false);

                }
                // This starts a new if chain, but the tab IDs are distinct, so at most one branch
                // still runs per event.
                if (itemEvent.ItemUID == "rscLToTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "rscLToMtx";
                    oForm.PaneLevel = 5;
                    oForm.Freeze(false);

                }
                else if (itemEvent.ItemUID == "rscInfTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "DORBEFEN_RSC3";
                    oForm.PaneLevel = 6;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "rscAttTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "rscAttMtx";
                    oForm.PaneLevel = 2;
                    oForm.Freeze(false);

                }
                else if (itemEvent.ItemUID == "rscAccTab")
                {
                    oForm.Freeze(true);

                    oForm.Settings.Enabled = false;
                    oForm.PaneLevel = 3;
                    oForm.Freeze(false);

                }
                else if (itemEvent.ItemUID == "tabDash")
                {
                    oForm.Freeze(true);

                    oForm.Settings.Enabled = false;
                    // The dashboard uses pane level 21, apart from the lower levels 1, 2, 3, 5 and
                    // 6 that the other tabs use.
                    oForm.PaneLevel = 21;
                    oForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown on the status bar as a long-lived error message and are not
                // rethrown.
                application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }

        }
    }
}
