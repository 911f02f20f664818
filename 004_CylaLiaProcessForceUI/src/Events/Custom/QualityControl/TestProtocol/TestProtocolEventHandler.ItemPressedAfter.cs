/*
 * Reacts after an item on the test protocol form is pressed, keeping the enabled state of
 * dependent fields in step with the checkbox and combo values just changed. Most cases create an
 * empty test protocol document through the factory, fill it from the form with LoadFromForm, and
 * read its Yes/No fields to decide what to enable. That work runs between Freeze(true) and
 * Freeze(false). Frequency-related items and form status changes instead pass the form to
 * TestProtocolForm.SetControlsEnabled, and the form reference is released in an outer finally
 * whichever case ran.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// Binds this handler to form type "DORBEFEN_TestPrcl"; item events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchFolder runs for every pressed item, before the item switch and outside the try
            // that releases the form.
            SwitchFolder(itemEvent);

            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "trsGRPOChk":
                    case "trsApIChk":
                    case "trsCplChk":
                        // The document is read after the press, so its U_ fields already hold the
                        // checkbox's new value.
                        ITestProtocol trf = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                        trf.LoadFromForm(form);
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("tprCodTbx").Specific as EditText).Active = true;
                            // The partner field is enabled if either the AP invoice flag or the
                            // goods receipt PO flag is Yes; with both No it is disabled.
                            form.Items.Item("trsBPCTbx").Enabled = trf.U_TrsPurApInv == YesNoType.yntYes || trf.U_TrsPurGdsRcptPo == YesNoType.yntYes;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        break;

                    case "trsPRcChk":
                    case "trsMGRChk":
                    case "trsMOrChk":
                        ITestProtocol mbc = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                        mbc.LoadFromForm(form);
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("tprCodTbx").Specific as EditText).Active = true;
                            form.Items.Item("trsMBPTbx").Enabled = mbc.U_TrsMnfPickRcpt == YesNoType.yntYes || mbc.U_TrsMnfGdsRcpt == YesNoType.yntYes;
                            form.Items.Item("trsOprCmb").Enabled = mbc.U_TrsMnfOrder == YesNoType.yntYes;
                            // Find mode always enables this item. Otherwise the order flag must be
                            // Yes and U_TrsOprCode non-empty, so order Yes with an empty code
                            // leaves it disabled.
                            form.Items.Item("trsMWOOChk").Enabled = form.Mode == BoFormMode.fm_FIND_MODE || (mbc.U_TrsMnfOrder == YesNoType.yntYes && !string.IsNullOrEmpty(mbc.U_TrsOprCode));
                            // Find mode always enables this item. Otherwise it is enabled if
                            // either the order flag or the pick receipt flag is Yes.
                            form.Items.Item("trsSnBtCbx").Enabled = form.Mode == BoFormMode.fm_FIND_MODE || mbc.U_TrsMnfOrder == YesNoType.yntYes || mbc.U_TrsMnfPickRcpt == YesNoType.yntYes;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        break;

                    case "trsBRTChk":
                    case "trsSRTChk":
                    case "stTranChk":
                        // These three checkboxes only move focus to tprCodTbx and change no
                        // enabled state.
                        ITestProtocol prc = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                        prc.LoadFromForm(form);
                        try
                        {
                            form.Freeze(true);
                            (form.Items.Item("tprCodTbx").Specific as EditText).Active = true;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        break;

                    case "frqACCbx":
                    case "frqQCTPCbx":
                    case "ParFrQPCbx":
                        // No document is loaded here, because the enabling logic for these items
                        // lives in TestProtocolForm.
                        TestProtocolForm.SetControlsEnabled(form);

                        break;

                    case "UseFRCbx":
                        ITestProtocol frc = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                        frc.LoadFromForm(form);
                        try
                        {
                            form.Freeze(true);
                            // Auto-create is forced on only when frequency rules are Yes and
                            // auto-create is not already Yes. Otherwise nothing is written back to
                            // the form.
                            if (frc.U_UseFreqRules == YesNoType.yntYes && frc.U_FrqAutoCreate != YesNoType.yntYes)
                            {
                                frc.U_FrqAutoCreate = YesNoType.yntYes;
                                frc.LoadToForm(form);
                                // LoadToForm changed form data, so a form in OK mode is switched
                                // to update mode. Any other mode is left unchanged.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        break;
                }
            }
            finally
            {
                // Runs even if a case throws, so the form reference is released on every path.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // A form status change reapplies the same enabling rules used for the frequency items.
            TestProtocolForm.SetControlsEnabled(menuEvent.CurrentForm);
        }
    }
}
