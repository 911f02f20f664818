/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OpClRemarks", a child dialog
 * for editing opening and closing remarks that is linked to its parent form through the user data
 * source "ParentUID". In update mode, clicking item "18" copies the dialog's "OpnRemDs" and
 * "ClsRemDs" values into the parent's "HeaderTbx" and "FooterTbx", then closes the dialog.
 * Key-down and validate events set that button's translated caption. After the dialog closes, the
 * parent's "ChildUID" is cleared.
 */
using System;
using System.IO;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.CompilerServices;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This type string must stay in step with the one in the EnableEvent attribute above,
            // or events reach the class but are never handled.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form IdLoggerForm = itemEvent.CurrentForm;
            // Item "18" always closes the dialog, but remarks are copied back only in update mode,
            // so a click in any other mode discards edits.
            if (itemEvent.ItemUID == "18")
            {
                if (IdLoggerForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources uds_master = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string ParentUID = uds_master.Item("ParentUID").Value.Trim();

                    try
                    {

                        UserDataSources uds_child = IdLoggerForm.DataSources.UserDataSources;
                        string opRem = uds_child.Item("OpnRemDs").Value;
                        string clsRem = uds_child.Item("ClsRemDs").Value;
                        // The parent is looked up by the UID stored in the dialog. If that form is
                        // gone, the outer catch swallows the failure and the dialog still closes.
                        SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(ParentUID);
                        Item headerItem = parentForm.Items.Item("HeaderTbx");
                        EditText headerTbx = headerItem.Specific;
                        Item footerItem = parentForm.Items.Item("FooterTbx");
                        EditText footerTbx = footerItem.Specific;

                        try
                        {
                            headerTbx.Value = opRem;
                            footerTbx.Value = clsRem;
                            // Putting the parent into update mode marks the copied remarks as
                            // unsaved changes there.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { } //IGNORE
                        finally
                        {
                            // These releases run whether or not the assignments above threw.
                            Memory.ReleaseComObject(headerTbx);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(footerTbx);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(uds_child);
                        }
                    }
                    catch { /*Ignore */; }
                    finally
                    {
                        Memory.ReleaseComObject(uds_master);
                    }
                }
                // The dialog is closed even when copying back failed.
                IdLoggerForm.Close();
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
        /// The caption is written only in update mode and only when it differs from the translated
        /// text, which avoids redundant UI writes on every keystroke.
        /// </summary>
        static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form curForm = itemEvent.CurrentForm;
            if (curForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item btn = curForm.Items.Item("18");
                Button ActButton = btn.Specific;
                try
                {
                    string strr = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (ActButton.Caption != strr)
                    {
                        ActButton.Caption = strr;
                    }
                }
                catch { } //IGNORE
                finally
                {
                    Memory.ReleaseComObject(ActButton);
                    Memory.ReleaseComObject(btn);
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                UserDataSources uds_master = itemEvent.CurrentForm.DataSources.UserDataSources;
                string ParentUID = uds_master.Item("ParentUID").Value.Trim();
                // Declared outside the try so the finally block can release it whether or not the
                // lookup succeeded.
                SAPbouiCOM.Form parentForm = null;

                try
                {
                    parentForm = ConnectionHolder.Application.Forms.Item(ParentUID);
                    // Clearing "ChildUID" removes the parent's link to this dialog once it has
                    // closed.
                    parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
                }
                catch { } //IGNORE
                finally
                {
                    Memory.ReleaseComObject(parentForm);
                    Memory.ReleaseComObject(uds_master);
                }
            }
            catch { /* Ignore */}
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved against Environment.CurrentDirectory, so resizing
            // depends on the process's working directory.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }

    }
}
