/*
 * Handles events for the DORBEFEN_OpClRemarks dialog, which edits opening and closing remarks for
 * a host form whose UID is stored in the dialog's ParentUID user data source. A click on item "18"
 * in update mode copies the OpnRemDs and ClsRemDs values into the host's HeaderTbx and FooterTbx
 * and switches the host to update mode. Any click on item "18" then closes the dialog, whatever
 * its mode. Key-down and validate events relabel item "18" once the dialog is in update mode.
 * Closing the dialog clears the host's ChildUID data source, and resizes are driven by layout data
 * loaded from XML in the constructor.
 */
using System;
using CylaLia.Core.UI.Attributes;
using System.IO;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    /// <summary>
    /// Applies only to forms of type DORBEFEN_OpClRemarks; HandleEvent repeats the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the matching form type, which is the same filter the
            // EnableEvent attribute declares.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";

            return result;
        }

        /// <summary>
        /// Assigned once in the constructor and then reused by every resize event.
        /// </summary>
        CylaLia.Core.UI.Tools.FormResizeInfo formresizer = null;

        public OpeningAndClosingRemarksEventHanlder() {
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // The layout is applied only while the form is visible, so resize events on a hidden
            // form are ignored.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "18")
            {
                // Remarks are copied back only in update mode, so in any other mode the click just
                // closes the dialog.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    SAPbouiCOM.UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;

                    // The host form UID is trimmed before the lookup, so surrounding spaces in the
                    // stored value do not affect it.
                    var formUID = userDataSources.Item("ParentUID").Value.Trim();

                    try
                    {
                        SAPbouiCOM.UserDataSources udsHolder = form.DataSources.UserDataSources;

                        string openingStr = udsHolder.Item("OpnRemDs").Value;
                        string closingStr = udsHolder.Item("ClsRemDs").Value;

                        // Any exception from the lookup onward is caught by the outer catch, so
                        // the dialog is still closed below.
                        SAPbouiCOM.Form hostForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);

                        SAPbouiCOM.Item txtHolder = hostForm.Items.Item("HeaderTbx");
                        SAPbouiCOM.EditText openTbx = txtHolder.Specific;
                        SAPbouiCOM.Item txt2Holder = hostForm.Items.Item("FooterTbx");
                        SAPbouiCOM.EditText closeTbx = txt2Holder.Specific;
                        try
                        {
                            try
                            {
                                openTbx.Value = openingStr;
                                closeTbx.Value = closingStr;
                                // After its text boxes change, the host form is switched to update
                                // mode too.
                                hostForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            // The finally block releases these COM references even if the value
                            // assignments throw.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(openTbx);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(txtHolder);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(closeTbx);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(txt2Holder);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(hostForm);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsHolder);
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    }
                }
                // Runs for every click on item "18", whether or not the remarks were copied.
                form.Close();
            }
        }

        /// <summary>
        /// Key-down and validate events both refresh the button caption through the same helper.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent) {
            UpdateOkButton(itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;

            var formUID = userDataSources.Item("ParentUID").Value.Trim();

            // Starts as null so the finally block can still release it if the lookup throws.
            SAPbouiCOM.Form hostForm = null;
            try
            {
                hostForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
                // Emptying ChildUID removes the host's record of this dialog, and any failure here
                // is swallowed.
                hostForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(hostForm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
            }
        }

        /// <summary>
        /// Acts only in update mode: it sets the caption of item "18" to the translated
        /// DORBEFEN_GANTTCharUpdate message. The caption is written only when it differs from the
        /// current one, and both COM references are released afterward.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                SAPbouiCOM.Item itemHolder = form.Items.Item("18");
                SAPbouiCOM.Button i = itemHolder.Specific;
                try
                {
                    var T = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (i.Caption != T)
                    {
                        i.Caption = T;
                    }
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(i);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemHolder);
                }
            }
        }

        #region EventHandlerMethods

        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the XML is found only if the
            // process working directory contains the UI folder when the handler is constructed.
            string formResizeInfoPath = Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml");
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(formResizeInfoPath);
        }

        #endregion EventHandlerMethods
    }
}
