/*
 * Handles item events for the form type "DORBEFEN_OpClRemarks", a child form that edits opening
 * and closing remarks for a parent form whose UID it keeps in the "ParentUID" user data source.
 * Clicking item "18" in update mode copies both remarks into the parent's "HeaderTbx" and
 * "FooterTbx" fields and puts the parent in update mode; the child then closes. Key presses and
 * validations relabel button "18" while in update mode. Closing the child clears the parent's
 * "ChildUID" value.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the overrides below.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }
        public OpeningAndClosingRemarksEventHanlder()
        {
            // Must run in the constructor because OnFormResizeAfter uses formresizer with no null
            // check.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Hidden forms are skipped, so a resize fired while the form is not shown leaves its
            // layout unchanged.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Item "18" closes the form in every mode, but only update mode copies the remarks to
            // the parent first.
            if (itemEvent.ItemUID == "18")
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources uf1 = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string parentUID = uf1.Item("ParentUID").Value.Trim();
                    try
                    {
                        UserDataSources uf2 = form.DataSources.UserDataSources;
                        string openRemarks = uf2.Item("OpnRemDs").Value;
                        string closeRemarks = uf2.Item("ClsRemDs").Value;

                        // If the parent form is no longer open, Forms.Item throws, the outer catch
                        // swallows it and nothing is copied, yet the child form still closes.
                        Form parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                        Item parentOpenRemarkItem = parentForm.Items.Item("HeaderTbx");
                        EditText parentOpenRemark = parentOpenRemarkItem.Specific;
                        Item parentCloseRemarkItem = parentForm.Items.Item("FooterTbx");
                        EditText parentCloseRemark = parentCloseRemarkItem.Specific;
                        try
                        {
                            parentOpenRemark.Value = openRemarks;
                            parentCloseRemark.Value = closeRemarks;
                            // Switching the parent to update mode marks it as changed, so the
                            // copied remarks are kept only once the user saves the parent.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { /* We must somehow catch exception if another form is opened*/ }
                        finally
                        {
                            // These releases sit in finally so the COM references are freed even
                            // when writing to the parent fails.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentOpenRemark);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentOpenRemarkItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentCloseRemark);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentCloseRemarkItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uf2);
                        }
                    }
                    catch { }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uf1); }


                }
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
            UserDataSources uf1 = itemEvent.CurrentForm.DataSources.UserDataSources;
            string parentUID = uf1.Item("ParentUID").Value.Trim();
            Form parentForm = null;
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                // Emptying ChildUID drops the parent's record of this child form. A missing parent
                // makes Forms.Item throw, which the empty catch swallows.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                // parentForm is still null here when Forms.Item threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uf1);
            }

        }

        static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // In any other mode the button caption is left unchanged.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item buttonItem = form.Items.Item("18");
                Button button = buttonItem.Specific;
                try
                {
                    string expectedCaption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    string currentCaption = button.Caption;
                    // The caption is written only when it differs, so repeated key presses do not
                    // rewrite it each time.
                    if (currentCaption != expectedCaption)
                        button.Caption = expectedCaption;
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(button);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(buttonItem);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is resolved against the process's current directory when the handler is
            // constructed, not against the assembly's location.
            formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, $@"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
