/*
 * Handles after-events of the test protocol form's items. On validation, it rebuilds a test
 * protocol document from the form and writes it back. It does this for changed items in
 * validatingControls or the frequency text box, or it toggles the bin field from the chosen
 * warehouse. On resize, it lets the restore helper and resizer adjust the form, then moves items
 * "1" and "2" below the remarks field. Each path freezes the form while editing and releases COM
 * objects in finally blocks.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Linq;
using UDOTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using COMObject = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = itemEvent.CurrentForm;

                // A changed item listed in validatingControls takes this branch first. The two
                // item checks below run only otherwise, and they also run when ItemChanged is
                // false.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", UDOTypes.ptTestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                    try
                    {
                        // Reading the form into the document and writing it straight back pushes
                        // the document's version of the values onto the form, with redraw
                        // suspended meanwhile.
                        form.Freeze(true);
                        (document as API.Core.UIUDOBean).LoadFromForm(form);
                        (document as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception ex)
                    {
                        // Errors are shown and registered but not rethrown, so validation
                        // continues and the finally still unfreezes the form.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "frqTBTTbx")
                {
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", UDOTypes.ptTestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                    (document as API.Core.UIUDOBean).LoadFromForm(form);

                    // An empty frequency leaves the form untouched.
                    if (!string.IsNullOrEmpty(document.U_FrqTimeBtwnTests))
                    {
                        try
                        {
                            form.Freeze(true);
                            string value = document.U_FrqTimeBtwnTests;
                            // Clearing the property and assigning the same value again makes the
                            // setter see a change. For "5", it sees "" then "5", so work tied to
                            // assignment runs before the form is refilled.
                            document.U_FrqTimeBtwnTests = "";
                            document.U_FrqTimeBtwnTests = value;
                            (document as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "tprWhCTbx")
                {
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", UDOTypes.ptTestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                    (document as API.Core.UIUDOBean).LoadFromForm(form);

                    try
                    {
                        form.Freeze(true);
                        // The bin field's enabled state follows CkeckBinEbabledWarehouse for the
                        // warehouse code just read from the form.
                        form.Items.Item("tprBinCTbx").Enabled = CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", document.U_WhsCode);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form is released on every path, including when no branch matched.
                COMObject.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper flags this, the whole resize handling is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;

            this.formRestoreAdjHelper.OnFormResize(sapForm, ref itemEvent);

            // The resizer runs only for a visible form, but the buttons are still repositioned
            // below.
            if (sapForm.Visible) this.formresizer.Resize(ref sapForm);

            SAPbouiCOM.Items items = sapForm.Items;
            SAPbouiCOM.Item remarksField = items.Item("tprRct");
            SAPbouiCOM.Item element1Left = items.Item("1");
            SAPbouiCOM.Item element2Left = items.Item("2");

            try
            {
                // Buttons sit 20 pixels under the remarks field. With Top 300 and Height 80 they
                // move to 400. Positioning errors are swallowed.
                int newTop = remarksField.Top + remarksField.Height + 20;
                element1Left.Top = newTop;
                element2Left.Top = newTop;
            }
            catch { }
            finally
            {
                //Release Items
                COMObject.ReleaseComObject(element2Left);
                // Item wrappers are released before the collection and form they came from.
                COMObject.ReleaseComObject(element1Left);
                COMObject.ReleaseComObject(remarksField);
                COMObject.ReleaseComObject(items);
                COMObject.ReleaseComObject(sapForm);
            }
        }
    }
}
