/*
 * Checks and corrects the sample-count and input-quantity fields of the test protocol form when
 * the user edits them, and keeps a few dependent fields in step after validation and resizing.
 * Each handler builds a test protocol document from the form, reads the current values into it
 * with LoadFromForm, changes properties, then writes them back with LoadToForm. Before-validation
 * handlers clamp values, show a translated error and stop the event. After-validation handlers
 * refresh the form under Freeze. The resize handler lays out the buttons.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.MasterData;
using CylaLia.Core.UI.StaticObjects;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.ProcessForce;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        #region OnValidateBefore
        /// <summary>
        /// Runs only when one of the five listed text boxes actually changed. Sample, acceptance
        /// and rejection counts are kept so that acceptance plus rejection equals the number of
        /// samples.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var validatingControls = new List<string>()
            {
                "frqNoSTbx",
                "frqAcNoTbx",
                "frqReNoTbx",
                "frqIQFTbx",
                "frqIQTTbx"
            };

            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                string errorMessage = "";
                var form = itemEvent.CurrentForm;
                // A fresh document with an empty key is used only as a container for the values
                // read from the form.
                var frq = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ttTestProtocol) as ITestProtocol;
                frq.LoadFromForm(form, true);

                switch (itemEvent.ItemUID)
                {
                    case "frqNoSTbx":
                        {
                            // Negative sample counts become 0. Acceptance is then filled up to the
                            // sample count when it is 0 or too large, and rejection is the rest.
                            // Example: samples 10 and acceptance 0 give acceptance 10 and
                            // rejection 0. Samples 10 and acceptance 4 give rejection 6.
                            if (frq.U_FrqNumberOfSamples < 0)
                            {
                                frq.U_FrqNumberOfSamples = 0;
                                errorMessage = "DORBEFEN_TestProtocolNumberOfSamplesError";
                            }

                            if (frq.U_FrqAcceptanceNumber == 0 || frq.U_FrqAcceptanceNumber > frq.U_FrqNumberOfSamples)
                            {
                                frq.U_FrqAcceptanceNumber = frq.U_FrqNumberOfSamples;
                            }

                            frq.U_FrqRejectionNumber = frq.U_FrqNumberOfSamples - frq.U_FrqAcceptanceNumber;
                            break;
                        }
                    case "frqAcNoTbx":
                        {
                            // Acceptance is clamped into 0..samples, then rejection is derived.
                            // Example: samples 10 and acceptance 12 give acceptance 10, rejection
                            // 0, and an error.
                            if (frq.U_FrqAcceptanceNumber < 0)
                            {
                                frq.U_FrqAcceptanceNumber = 0;
                                errorMessage = "DORBEFEN_TestProtocolAcceptanceNumberError";
                            }
                            if (frq.U_FrqAcceptanceNumber > frq.U_FrqNumberOfSamples)
                            {
                                frq.U_FrqAcceptanceNumber = frq.U_FrqNumberOfSamples;
                                errorMessage = "DORBEFEN_TestProtocolAcceptanceNumberError";
                            }
                            frq.U_FrqRejectionNumber = frq.U_FrqNumberOfSamples - frq.U_FrqAcceptanceNumber;
                            break;
                        }
                    case "frqReNoTbx":
                        {
                            // Mirror of the acceptance case: rejection is clamped into 0..samples
                            // and acceptance is derived. Example: samples 10 and rejection 4 give
                            // acceptance 6.
                            if (frq.U_FrqRejectionNumber < 0)
                            {
                                frq.U_FrqRejectionNumber = 0;
                                errorMessage = "DORBEFEN_TestProtocolRejectionNumberError";
                            }

                            if (frq.U_FrqRejectionNumber > frq.U_FrqNumberOfSamples)
                            {
                                frq.U_FrqRejectionNumber = frq.U_FrqNumberOfSamples;
                                errorMessage = "DORBEFEN_TestProtocolRejectionNumberError";
                            }
                            frq.U_FrqAcceptanceNumber = frq.U_FrqNumberOfSamples - frq.U_FrqRejectionNumber;
                            break;
                        }
                    case "frqIQFTbx":
                        {
                            // A To value of 0 means no upper limit, so the From/To order is
                            // checked only when To is positive. If From exceeds a positive To, To
                            // is cleared to 0 rather than From being changed.
                            if (frq.U_FrqInputQuantityFrom < 0)
                            {
                                frq.U_FrqInputQuantityFrom = 0;
                                errorMessage = "DORBEFEN_TestProtocolInputQuantityFromError";
                            }

                            if (frq.U_FrqInputQuantityTo > 0
                             && frq.U_FrqInputQuantityFrom > frq.U_FrqInputQuantityTo)
                            {
                                frq.U_FrqInputQuantityTo = 0;
                                errorMessage = "DORBEFEN_TestProtocolInputQuantityToError";
                            }
                            break;
                        }
                    case "frqIQTTbx":
                        {
                            // To is cleared when it is negative, or when both bounds are positive
                            // and From is larger. Example: From 50 and To 20 give To 0.
                            if (frq.U_FrqInputQuantityTo < 0
                             || (frq.U_FrqInputQuantityTo > 0 && frq.U_FrqInputQuantityFrom > 0 && frq.U_FrqInputQuantityFrom > frq.U_FrqInputQuantityTo))
                            {
                                frq.U_FrqInputQuantityTo = 0;
                                errorMessage = "DORBEFEN_TestProtocolInputQuantityToError";
                            }
                            break;
                        }
                }

                // errorMessage holds a translation key, not display text. A non-empty key shows
                // the message and cancels the validation through SetBubbleEvent(false), which
                // keeps the user on the field.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(errorMessage), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

                // The corrected values are written back even when no error occurred, so derived
                // fields such as the rejection number always reach the form.
                frq.LoadToForm(form);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion
        #region OnValidateAfter
        /// <summary>
        /// The outer try/finally releases the form COM object whichever branch runs.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var frq = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ttTestProtocol) as ITestProtocol;
                    try
                    {
                        // Freezing during the read-and-write round trip avoids repainting while
                        // each field is set. The finally unfreezes even if loading throws.
                        form.Freeze(true);
                        frq.LoadFromForm(form, true);
                        frq.LoadToForm(form);
                    }
                    catch (Exception exception)
                    {
                        // Refresh failures are shown on the status bar and registered, not
                        // rethrown, so the validation event itself completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { exception.Message });
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "frqTBTTbx")
                {
                    var frq = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ttTestProtocol) as ITestProtocol;
                    frq.LoadFromForm(form, true);
                    // An empty time-between-tests value is left as it is.
                    if (!string.IsNullOrEmpty(frq.U_FrqTimeBtwnTests))
                    {
                        try
                        {
                            form.Freeze(true);
                            // The value is cleared and then set again to the same text, so the
                            // property setter runs with that value before it is written back to
                            // the form.
                            var timebtwn = frq.U_FrqTimeBtwnTests;
                            frq.U_FrqTimeBtwnTests = "";
                            frq.U_FrqTimeBtwnTests = timebtwn;
                            frq.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                }
                else if (itemEvent.ItemUID == "tprWhCTbx")
                {
                    var frq = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ttTestProtocol) as ITestProtocol;
                    // Unlike the other branches, LoadFromForm is called here without the second
                    // argument.
                    frq.LoadFromForm(form);
                    try
                    {
                        form.Freeze(true);
                        // The bin code field is enabled only when the helper reports that the
                        // selected warehouse uses bins.
                        form.Items.Item("tprBinCTbx").Enabled = ItemUtils.CkeckBinEbabledWarehouse("", frq.U_WhsCode);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }

        #endregion
        #region OnFormResizeAfter

        /// <summary>
        /// Returns early when the restore helper reports that post-resize handling is disabled.
        /// Otherwise it lets the helper process the resize first.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The general resizer runs only for a visible form.
            if (form.Visible == true)
            {
                formresizer.Resize(ref form);
            }
            var items = form.Items;

            var row = items.Item("tprRct");
            var saveAndQuitButton = items.Item("1");
            var saveButton = items.Item("2");
            try
            {
                // Both buttons "1" and "2" are placed 20 pixels below the bottom of the tprRct
                // item. Example: Top 100 and Height 200 give a button Top of 320.
                int top = row.Top + row.Height + 20;

                saveAndQuitButton.Top = top;

                saveButton.Top = top;
            }
            catch
            {
            }
            finally
            {
                // Each COM object fetched here is released in the finally, whether or not
                // positioning succeeded.
                Memory.ReleaseComObject(saveButton);
                Memory.ReleaseComObject(saveAndQuitButton);
                Memory.ReleaseComObject(row);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion
    }

}
