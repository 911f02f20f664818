/*
 * Runs the item events of the opening and closing remarks child form, whose type string appears in
 * both the attribute and HandleEvent. The constructor loads a layout description that each later
 * resize reuses, and the OK button's caption changes once edits put the form in update mode. On
 * OK, the two remarks go back into the header and footer text boxes of the parent form named by
 * the ParentUID user data source. On close, the parent's ChildUID is cleared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Operations.OperationOrder;
using SAPbouiCOM;
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for the remarks form type, so only that form's events are accepted.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // Loads the layout once per handler instance; a failure to read the XML escapes the
            // constructor.
            this.InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The resize is applied only while the form is visible.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")//BTN_ok Id
            {
                // Remarks are copied back only after edits have put the form in update mode; in
                // any other mode the click just closes the form.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string parentFormUid = userDataSources.Item("ParentUID").Value.Trim();
                    try
                    {
                        UserDataSources udsForm = form.DataSources.UserDataSources;
                        string opnRem = udsForm.Item("OpnRemDs").Value;
                        string clsRem = udsForm.Item("ClsRemDs").Value;

                        // If the parent form has closed or lacks either text box, the outer catch
                        // shows the error on the status bar and returns before form.Close, so the
                        // remarks form stays open.
                        IForm parentForm = ConnectionHolder.Application.Forms.Item(parentFormUid);
                        IItem openingItem = parentForm.Items.Item("HeaderTbx");
                        EditText openingEdit = openingItem.Specific as EditText;
                        IItem closingItem = parentForm.Items.Item("FooterTbx");
                        EditText closingEdit = closingItem.Specific as EditText;
                        try
                        {
                            openingEdit.Value = opnRem;
                            closingEdit.Value = clsRem;
                            // Puts the parent in update mode so it is marked as holding unsaved
                            // changes after the copied text.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            // The COM references are released whether or not the assignments
                            // succeeded.
                            Memory.ReleaseComObject(openingEdit);
                            Memory.ReleaseComObject(openingItem);
                            Memory.ReleaseComObject(closingEdit);
                            Memory.ReleaseComObject(closingItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(udsForm);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                    }
                }
                form.Close();
            }
        }
        /// <summary>
        /// Key presses and validation both recheck the caption, since either can move the form into
        /// update mode.
        /// </summary>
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
            UserDataSources udsForm = itemEvent.CurrentForm.DataSources.UserDataSources;
            string parentFormUid = udsForm.Item("ParentUID").Value.Trim();
            // Starts as null because the lookup can throw before the parent form is assigned.
            Form parentForm = null;
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(parentFormUid);
                // Clears the parent's link to this child; errors, such as the parent already being
                // closed, are ignored.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(udsForm);
            }

        }


        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The caption changes only in update mode, and it is written only when it differs from
            // the translated text.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                IItem item = form.Items.Item("18");
                Button specific = item.Specific as Button;
                try
                {
                    // If the translation lookup or the caption write fails, the error is ignored
                    // and the caption stays unchanged.
                    string translatedMessage = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (specific.Caption != translatedMessage)
                    {
                        specific.Caption = translatedMessage;
                    }
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(item);
                }
            }
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from Environment.CurrentDirectory, so the layout is found only
                // when the process runs from the folder holding the UI directory.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
