/*
 * Refreshes the test protocol form after its fields are validated, and lays out its buttons after
 * a resize. Each validation branch builds an empty test protocol document, loads it from the form
 * and, where needed, writes it back so that dependent fields update. All form changes happen
 * inside a Freeze(true)/Freeze(false) pair, and the COM objects taken from the event are released
 * in finally blocks.
 */
using System;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Items;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.SystemCompanyConfiguration;
using CylaLia.ProcessForce.History;
using CylaLia.ProcessForce.UI.Events.Custom.Address;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal class TestProtocolEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;

            try
            {
                // Only changed items listed in validatingControls get the full round trip. Loading
                // from the form and straight back to it lets the document recompute values shown
                // on the form.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ITestProtocol testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol;
                    try
                    {
                        currentForm.Freeze(true);
                        (testProtocol as UIUDOBean).LoadFromForm(currentForm);
                        (testProtocol as UIUDOBean).LoadToForm(currentForm);
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure is shown on the status bar and registered, not
                        // rethrown, and the finally still unfreezes the form.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally { currentForm.Freeze(false); }
                }
                else if (itemEvent.ItemUID == "frqTBTTbx")
                {
                    ITestProtocol testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol;
                    (testProtocol as UIUDOBean).LoadFromForm(currentForm);
                    // An empty frequency skips the refresh, so nothing is written back to the
                    // form.
                    if (!string.IsNullOrEmpty(testProtocol.U_FrqTimeBtwnTests))
                    {
                        try
                        {
                            currentForm.Freeze(true);
                            String s = testProtocol.U_FrqTimeBtwnTests;
                            // The property is set to empty and then back to the saved text, so its
                            // setter is given the value again before the document is written to
                            // the form.
                            testProtocol.U_FrqTimeBtwnTests = "";
                            testProtocol.U_FrqTimeBtwnTests = s;
                            (testProtocol as UIUDOBean).LoadToForm(currentForm);
                        }
                        finally { currentForm.Freeze(false); }
                    }
                }
                else if (itemEvent.ItemUID == "tprWhCTbx")
                {
                    ITestProtocol testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol;
                    (testProtocol as UIUDOBean).LoadFromForm(currentForm);
                    try
                    {
                        currentForm.Freeze(true);
                        // The bin field is enabled from the result of CkeckBinEbabledWarehouse for
                        // the warehouse code just read from the form.
                        currentForm.Items.Item("tprBinCTbx").Enabled = Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", testProtocol.U_WhsCode);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }                        
                }
            }
            finally
            {
                // The outer finally releases the form on every path, including when no branch
                // matched.
                Memory.ReleaseComObject(currentForm);
            }            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper sets this flag, the handler returns before it takes the form, so
            // there is nothing to release.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // formresizer runs only when the form is visible.
            if (form.Visible)
                formresizer.Resize(ref form);
            Items items = form.Items;
            Item Reg = items.Item("tprRct"), b1 = items.Item("1"), b2 = items.Item("2");
            try
            {
                // Both buttons go 20 below the bottom of tprRct, e.g. Top 300 and Height 50 give
                // 370. Any error here is swallowed, so a resize never fails on layout.
                int pos = Reg.Top + Reg.Height + 20;
                b1.Top = pos;
                b2.Top = pos;
            }
            catch { }
            finally
            {
                // Objects are released in reverse order of how they were taken, with the form
                // last.
                Memory.ReleaseComObject(b2);
                Memory.ReleaseComObject(b1);
                Memory.ReleaseComObject(Reg);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
