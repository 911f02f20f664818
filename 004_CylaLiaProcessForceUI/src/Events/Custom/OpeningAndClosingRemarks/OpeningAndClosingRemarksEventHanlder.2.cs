/*
 * Handles UI events for the opening and closing remarks form, which is a child of another form
 * whose UID it keeps in its "ParentUID" user data source. Once the user edits, key-down and
 * validate events change the caption of button "18" to a translated text. Clicking that button in
 * update mode copies the "OpnRemDs" and "ClsRemDs" values into the parent's "HeaderTbx" and
 * "FooterTbx" fields and puts the parent into update mode. Closing the form clears the parent's
 * "ChildUID" data source. Resize events reuse a layout loaded from the form's XML definition.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Tables;
using CylaLia.ProcessForce.UI;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Claims only the events whose extended form type matches the same string given to the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var ok = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
            return ok;
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The layout info is built once per handler instance, before any resize event can use
            // it.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18") //Ok Button
            {
                // Outside update mode nothing has been edited, so the button only closes the form
                // and leaves the parent untouched.
                if (frm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
                    var ParentUID = uds.Item("ParentUID").Value.Trim();

                    try
                    {
                        var UDSs = frm.DataSources.UserDataSources;

                        var opnRemDs = UDSs.Item("OpnRemDs").Value;
                        var clsRemDs = UDSs.Item("ClsRemDs").Value;

                        // The parent is looked up by the UID stored when this form was opened; if
                        // it no longer exists, the outer catch swallows the failure and the form
                        // still closes.
                        var frmz = ConnectionHolder.Application.Forms.Item(ParentUID);
                        var grr1 = frmz.Items.Item("HeaderTbx");
                        var headerTbx = ((SAPbouiCOM.EditText)grr1.Specific);
                        var grr2 = frmz.Items.Item("FooterTbx");
                        var footerTbx = ((SAPbouiCOM.EditText)grr2.Specific);
                        // Failures while writing the parent's fields or switching its mode are
                        // ignored, but the finally block still releases every COM object obtained
                        // above.
                        try
                        {
                            try
                            {
                                headerTbx.Value = opnRemDs;
                                footerTbx.Value = clsRemDs;
                                frmz.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            headerTbx.ReleaseComObject();
                            grr1.ReleaseComObject();
                            footerTbx.ReleaseComObject();
                            grr2.ReleaseComObject();
                            frmz.ReleaseComObject();
                            UDSs.ReleaseComObject();
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        uds.ReleaseComObject();
                    }
                }
                frm.Close();
            }
        }
        public override void OnKeyDownAfter(String FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }
        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The parent UID is read from this closing form's own data source, because that is the
            // only link back to the parent.
            var datasources = itemEvent.CurrentForm.DataSources.UserDataSources;
            var parentUID = datasources.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form frm = null;
            try
            {
                frm = ConnectionHolder.Application.Forms.Item(parentUID);
                // Emptying ChildUID removes the parent's reference to this form; if the parent
                // lookup fails, the error is ignored.
                frm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
                //Do Nothing
            }
            finally
            {
                frm.ReleaseComObject();
                datasources.ReleaseComObject();
            }
        }

        static void UpdateOkButton(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // The caption is changed only once the form is in update mode, which means after an
            // edit; the comparison skips rewriting a caption that already matches.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                var gtr = frm.Items.Item("18");
                var btn = ((SAPbouiCOM.Button)gtr.Specific);
                try
                {
                    var caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (btn.Caption != caption)
                        btn.Caption = caption;
                }
                catch
                {
                }
                finally
                {
                    btn.ReleaseComObject();
                    gtr.ReleaseComObject();
                }
            }
        }



        public void InitializeFormResizeInfo()
        {
            // The XML path is resolved against the process's current directory, so the layout file
            // is found only when the working directory contains the UI\Forms folder.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
