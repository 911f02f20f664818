/*
 * Handles item events for the "DORBEFEN_OpClRemarks" dialog, which edits an opening and a closing
 * remark for a parent form whose UID is kept in the dialog's "ParentUID" user data source. Key
 * presses and validations relabel item "18" with a translated caption once the dialog is in update
 * mode. A click on "18" then copies both remarks into the parent's "HeaderTbx" and "FooterTbx"
 * fields and puts the parent into update mode. Closing the dialog clears the parent's "ChildUID"
 * value, and the COM objects fetched along the way are released in finally blocks.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events raised by forms of this type reach the overrides below.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The resize layout is loaded here, so formresizer is set before any resize event
            // arrives.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is not visible.
            if (form.Visible == true)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")
            {
                
                // Outside update mode the parent is left untouched and the dialog simply closes.
                if(form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var dataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // The UID is trimmed before it is used to look up the parent among the
                    // application's open forms.
                    var parentFormUID = dataSources.Item("ParentUID").Value.Trim();
                    try
                    {
                        var formDataSources = form.DataSources.UserDataSources;
                        var openingRemark = formDataSources.Item("OpnRemDs").Value;
                        var closingRemark = formDataSources.Item("ClsRemDs").Value;
                        var parent = ConnectionHolder.Application.Forms.Item(parentFormUID);
                        var parentHeaderItem = parent.Items.Item("HeaderTbx");
                        var parentHeaderTextBox = (EditText)parentHeaderItem.Specific;
                        var parentFooterItem = parent.Items.Item("FooterTbx");
                        var parentFooterTextBox = (EditText)parentFooterItem.Specific;
                        try
                        {
                            parentHeaderTextBox.Value = openingRemark;
                            parentFooterTextBox.Value = closingRemark;
                            // Putting the parent into update mode marks the copied remarks as
                            // pending changes there, so they are kept only once the parent itself
                            // is saved.
                            parent.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            // The error text goes to the status bar, and the finally block still
                            // releases the parent's COM objects.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return;
                        }
                        finally
                        {
                            parentHeaderTextBox.ReleaseComObject();
                            parentHeaderItem.ReleaseComObject();
                            parentFooterTextBox.ReleaseComObject();
                            parentFooterItem.ReleaseComObject();
                            parent.ReleaseComObject();
                            formDataSources.ReleaseComObject();
                        }
                    }
                    catch { }
                    finally
                    {
                        // This runs on every path, including when the parent form or its items
                        // cannot be found and the empty catch swallows the failure.
                        dataSources.ReleaseComObject();
                    }
                }
                // The dialog closes on every click of item "18", whether or not anything was
                // edited, unless writing the remarks back fails; remarks are copied back only in update mode.
                form.Close();
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        /// <summary>
        /// Runs after each key press and each validation, but changes nothing until an edit has
        /// moved the form into update mode. The caption is compared first, so the button text is
        /// written only when it actually differs.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var okButtonItem = form.Items.Item("18");
                var okButton = (Button)okButtonItem.Specific;
                try
                {
                    var okButtonCaption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (okButton.Caption != okButtonCaption) { okButton.Caption = okButtonCaption; }
                }
                catch { }
                finally
                {
                    okButton.ReleaseComObject();
                    okButtonItem.ReleaseComObject();
                }
            }
        }

        /// <summary>
        /// Clearing "ChildUID" removes the parent's reference to this dialog. If the parent is
        /// already closed, the lookup throws and the error is ignored.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var dataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            var parentFormUID = dataSources.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form parentForm = null;
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                parentForm.ReleaseComObject();
                dataSources.ReleaseComObject();
            }

        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory, so the XML must exist
            // under that directory at the relative path shown.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
