/*
 * Handles item events for the form whose FormTypeEx is "DORBEFEN_OpClRemarks", a child form that
 * edits opening and closing remarks for a caller form whose UID is kept in the child's "ParentUID"
 * user data source. Clicking item "18" in update mode copies the "OpnRemDs" and "ClsRemDs" values
 * into the caller's "HeaderTbx" and "FooterTbx" edit texts and puts the caller into update mode,
 * then closes the child. Key-down and validate events set item "18" to a translated caption once
 * the form is in update mode. On close, the caller's "ChildUID" user data source is cleared.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Menu.Handlers.Custom.Gantt;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]

    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this exact type are taken by this handler; any other form
            // type returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // Must run before any resize event, since OnFormResizeAfter uses the formresizer
            // created here.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;

            // Resizing is skipped while the form is hidden.
            if (form.Visible == true)
            {
                formresizer.Resize(ref form);
            }

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Item "18" is the same item whose caption UpdateOkButton changes; clicking it closes
            // the form in every mode, but remarks are copied back only in update mode.
            if (itemEvent.ItemUID == "18")
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    SAPbouiCOM.UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // The caller's UID is trimmed before being used to look up the caller form.
                    string caller_formUID = userDataSources.Item("ParentUID").Value.Trim();
                    try
                    {
                        var userDataSourcesss = form.DataSources.UserDataSources;
                        var openingRemarksDataSource = userDataSourcesss.Item("OpnRemDs").Value;
                        var closingRemarksDataSource = userDataSourcesss.Item("ClsRemDs").Value;

                        // If the caller form can no longer be found, the empty catch below
                        // swallows the error and the child form still closes.
                        Form caller_form = ConnectionHolder.Application.Forms.Item(caller_formUID);
                        Item caller_item_opn = caller_form.Items.Item("HeaderTbx");
                        SAPbouiCOM.EditText opntext_control = caller_item_opn.Specific;

                        Item caller_item_cls = caller_form.Items.Item("FooterTbx");
                        SAPbouiCOM.EditText clstext_control = caller_item_cls.Specific;
                        try
                        {
                            opntext_control.Value = openingRemarksDataSource;
                            clstext_control.Value = closingRemarksDataSource;
                            // Puts the caller into update mode so the copied remarks count as a
                            // change to that form.
                            caller_form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(opntext_control);
                            Memory.ReleaseComObject(caller_item_opn);
                            Memory.ReleaseComObject(clstext_control);
                            Memory.ReleaseComObject(caller_item_cls);
                            Memory.ReleaseComObject(caller_form);
                            Memory.ReleaseComObject(userDataSourcesss);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                    }
                }
                // Closing fires OnFormCloseAfter, which clears the caller's link to this child.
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

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            string caller_formUID = userDataSources.Item("ParentUID").Value.Trim();
            Form caller_form = null;
            try
            {
                caller_form = ConnectionHolder.Application.Forms.Item(caller_formUID);
                // Clearing ChildUID removes the caller's reference to this child form; errors from
                // a missing caller are swallowed.
                caller_form.DataSources.UserDataSources.Item(@"ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(caller_form);
                Memory.ReleaseComObject(userDataSources);
            }
        }

        /// <summary>
        /// Runs after each key-down and validate event; in any mode other than update the button
        /// caption is left unchanged.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item item = form.Items.Item("18");
                Button button = item.Specific;
                try
                {
                    string caption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");

                    // The caption is written only when it differs, so repeated keystrokes do not
                    // reset it each time.
                    if (button.Caption != caption)
                    {
                        button.Caption = caption;
                    }
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(button);
                    Memory.ReleaseComObject(item);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from Environment.CurrentDirectory, so the XML file must
            // exist under the working directory when the handler is constructed.
            formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
