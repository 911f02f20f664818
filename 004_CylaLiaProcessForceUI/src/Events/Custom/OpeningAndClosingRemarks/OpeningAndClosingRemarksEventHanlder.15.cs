/*
 * Handles item events for a remarks dialog that edits an opening and a closing remark and writes
 * them into the header and footer text boxes of a parent form. The dialog finds its parent through
 * the ParentUID user data source, and on close it clears the parent's ChildUID value to unlink the
 * two forms. Key-down and validate events relabel the confirm button while the dialog is in update
 * mode. A click on item 18 copies the remarks and closes the dialog. Fetched items, data sources
 * and the parent form are released in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts an event only when its form type equals the one named in the class
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }
        public OpeningAndClosingRemarksEventHanlder()
        {
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizes only a visible form, using the layout built by the constructor.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")
            {
                // Starts true, so outside update mode the dialog still closes. Only an exception
                // during the copy sets it false.
                bool remarksCopied = true;
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;

                    // ParentUID is trimmed before lookup; an unknown or empty UID makes Forms.Item
                    // throw, and the outer catch reports that and keeps the dialog open.
                    string parentFormUID = userDataSources.Item("ParentUID").Value.Trim();

                    try
                    {
                        UserDataSources sourceUserDataSources = form.DataSources.UserDataSources;

                        string openingRemark = sourceUserDataSources.Item("OpnRemDs").Value;
                        string closingRemark = sourceUserDataSources.Item("ClsRemDs").Value;

                        Form parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                        Item openingItem = parentForm.Items.Item("HeaderTbx");
                        EditText openingEditTexBox = openingItem.Specific;
                        Item closingItem = parentForm.Items.Item("FooterTbx");
                        EditText closingEditTexBox = closingItem.Specific;

                        try
                        {
                            // Both remarks are written before the parent's mode changes. If the
                            // first write throws, neither the second write nor the mode change
                            // happens.
                            openingEditTexBox.Value = openingRemark;
                            closingEditTexBox.Value = closingRemark;

                            // Switching the parent to update mode after the writes marks it as
                            // changed.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            remarksCopied = false;
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            // Runs whether or not the writes succeeded, releasing every wrapper
                            // fetched before the inner try.
                            Tools.Memory.ReleaseComObject(openingEditTexBox);
                            Tools.Memory.ReleaseComObject(openingItem);
                            Tools.Memory.ReleaseComObject(closingEditTexBox);
                            Tools.Memory.ReleaseComObject(closingItem);
                            Tools.Memory.ReleaseComObject(parentForm);
                            Tools.Memory.ReleaseComObject(sourceUserDataSources);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures before the writes, such as a parent form or a HeaderTbx
                        // or FooterTbx item that cannot be found. Those failures skip the inner
                        // finally.
                        remarksCopied = false;
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(userDataSources);
                    }
                }
                // Skipped only when the copy above failed, so confirming in any other mode
                // closes the dialog without touching the parent form.
                if (remarksCopied)
                    form.Close();
            }
        }
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Key-down and validate both route here, so the caption follows the mode as soon as
            // the user edits.
            UpdateOkButton(itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;

            string parentFormUID = userDataSources.Item("ParentUID").Value.Trim();
            Form parentForm = null;
            // Any failure in this block is swallowed, for example when the parent form no longer
            // exists, so closing the dialog never raises from here.
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                // Emptying ChildUID on the parent removes its reference to this dialog.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Tools.Memory.ReleaseComObject(parentForm);
                Tools.Memory.ReleaseComObject(userDataSources);
            }
        }

        #region HelperMethods
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Outside update mode the button caption is left as it is.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item okItem = form.Items.Item("18");
                Button AddButton = okItem.Specific;
                try
                {
                    string newText = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is assigned only when it differs, so repeated key presses don't
                    // reassign the same text. A failing translation or assignment is ignored.
                    if (AddButton.Caption != newText)
                        AddButton.Caption = newText;
                }
                catch { }
                finally
                {
                    Tools.Memory.ReleaseComObject(AddButton);
                    Tools.Memory.ReleaseComObject(okItem);
                }
            }

        }
        public void InitializeFormResizeInfo()
        {
            // The layout file is resolved against the process's current directory, not the
            // assembly's location, so the path depends on the directory the process runs in.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
        #endregion
    }
}
