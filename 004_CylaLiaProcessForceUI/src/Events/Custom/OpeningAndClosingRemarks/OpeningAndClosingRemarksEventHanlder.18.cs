/*
 * Drives a dialog of form type "DORBEFEN_OpClRemarks" that edits opening and closing remarks for a
 * parent form, whose UID is kept in the dialog's ParentUID user data source. Key-down and validate
 * events relabel the confirm button once the dialog enters update mode. Clicking that button
 * copies the two remark data sources into the parent's HeaderTbx and FooterTbx edit texts, then
 * closes the dialog. Closing clears the parent's ChildUID data source. Resizing uses a layout
 * description loaded in the constructor, and COM objects fetched along the way are released in
 * finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.FormsConstructors.Generic.Structure;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.IO;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.BatchProductionOrders;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx equals this dialog's type are processed; events from
            // every other form return false and are left alone.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder() : base()
        {
            // The resize layout is built here so that formresizer is already set when the first
            // resize event arrives.
            InitializeFormResizeInfo();
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Item "18" is this form's confirm button; it closes the form unless writing the remarks
            // to the parent fails, and remarks are
            // copied to the parent only when the form is in update mode, so an unedited confirm
            // discards nothing and changes nothing.
            if (itemEvent.ItemUID == "18")
            {
                bool copyFailed = false;
                // In any other mode nothing is copied, and copyFailed stays false, so the dialog
                // just closes.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // The trimmed value is the key used below to find the parent among the
                    // application's open forms.
                    string prodUID = uds.Item("ParentUID").Value.Trim();
                    try
                    {
                        var _formUserDataSources = form.DataSources.UserDataSources;
                        string openRem = _formUserDataSources.Item("OpnRemDs").Value;
                        string closeRem = _formUserDataSources.Item("ClsRemDs").Value;
                        // If the parent form or its HeaderTbx or FooterTbx item cannot be found,
                        // the exception falls to the outer empty catch rather than the inner one,
                        // so copyFailed stays false and the dialog closes without copying.
                        SAPbouiCOM.Form _parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(prodUID);
                        SAPbouiCOM.Item headerItem = _parentForm.Items.Item("HeaderTbx");
                        SAPbouiCOM.EditText oheader = headerItem.Specific;
                        SAPbouiCOM.Item footerItem = _parentForm.Items.Item("FooterTbx");
                        SAPbouiCOM.EditText ofooter = footerItem.Specific;
                        try
                        {
                            // Any failure while writing the parent's fields is reported and keeps the
                            // dialog open, and the finally block still releases every COM
                            // object fetched above.
                            try
                            {
                                oheader.Value = openRem;
                                ofooter.Value = closeRem;
                                // Switching the parent into update mode marks it as changed after
                                // its header and footer text is overwritten.
                                _parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch (Exception ex)
                            {
                                copyFailed = true;
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(oheader);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(ofooter);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(_parentForm);
                            Memory.ReleaseComObject(_formUserDataSources);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                    }
                }
                //close form after, unless writing the remarks to the parent failed
                if (!copyFailed)
                    form.Close();
            }
        }

        [Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Re-checking the caption on every key press lets the label follow the first edit that
            // puts the form into update mode.
            UpdateOkButton(itemEvent);
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation runs the same check, so changes that are not made by typing also relabel
            // the button.
            UpdateOkButton(itemEvent);
        }

        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                SAPbouiCOM.Item okItem = form.Items.Item("18");
                SAPbouiCOM.Button okButton = okItem.Specific;
                try
                {
                    // The caption is compared before it is assigned, so repeated events leave an
                    // unchanged label alone; any failure while translating or setting it is
                    // ignored.
                    var buttonCaption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (okButton.Caption != buttonCaption)
                        okButton.Caption = buttonCaption;
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(okButton);
                    Memory.ReleaseComObject(okItem);
                }
            }
        }

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
            // This is the same ParentUID lookup key that the confirm handler uses.
            var prodUID = uds.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form parentForm = null;
            try
            {
                parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(prodUID);
                // Emptying ChildUID on the parent removes its link to this dialog once the dialog
                // is gone; if the parent is already closed, the failure is ignored.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                // parentForm is still null here when the lookup failed.
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(uds);
            }
        }

        /// <summary>
        /// The layout file path is resolved against the process's current working directory.
        /// </summary>
        [Log]
        public void InitializeFormResizeInfo()
        {
            //initialize the form resizing data

            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
