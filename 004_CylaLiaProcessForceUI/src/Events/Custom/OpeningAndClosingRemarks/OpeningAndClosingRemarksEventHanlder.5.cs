/*
 * Handles item events for the "DORBEFEN_OpClRemarks" form, a child dialog that edits opening and
 * closing remarks for a parent form whose UID is stored in the child's "ParentUID" user data
 * source. When item "18" is clicked in update mode, the two remark values are copied into the
 * parent's "HeaderTbx" and "FooterTbx" edit texts and the parent is put into update mode. Any
 * click on "18" then closes the dialog, and closing clears the parent's "ChildUID" data source.
 * Key presses and validations relabel button "18" in update mode, and resizing uses layout info
 * loaded at construction.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events whose FormTypeEx equals this dialog's form type.
            return (itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks");
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The resizer is built here so it already exists when OnFormResizeAfter first runs.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Hidden forms are skipped.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Outside update mode a click on "18" copies nothing and only closes the dialog.
            if ((itemEvent.ItemUID == "18"))
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    var userDs = itemEvent.CurrentForm.DataSources.UserDataSources;
                    var parentUID = userDs.Item("ParentUID").Value.Trim();

                    try
                    {
                        var userDataSources = form.DataSources.UserDataSources;
                        string openingRemarks = userDataSources.Item("OpnRemDs").Value;
                        string closingRemarks = userDataSources.Item("ClsRemDs").Value;

                        // Looking up the parent by UID can throw if that form is no longer open;
                        // the outer catch swallows it and the dialog still closes.
                        var parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                        var headerItem = parentForm.Items.Item("HeaderTbx");
                        var header = (SAPbouiCOM.EditText)headerItem.Specific;
                        var footerItem = parentForm.Items.Item("FooterTbx");
                        var footer = (SAPbouiCOM.EditText)footerItem.Specific;

                        try
                        {
                            header.Value = openingRemarks;
                            footer.Value = closingRemarks;
                            // Putting the parent into update mode marks it as modified after its
                            // header and footer change.
                            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            // Releasing in finally frees these COM references even when an
                            // assignment above throws.
                            Memory.ReleaseComObject(header);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(footer);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(userDataSources);
                        }
                    }
                    catch { }
                    finally { Memory.ReleaseComObject(userDs); }
                }
                // Runs for every click on "18", whether or not the remarks were copied.
                form.Close();
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var userDs = itemEvent.CurrentForm.DataSources.UserDataSources;
            var parentUID = userDs.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form parentForm = null;
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                // Clearing "ChildUID" removes the parent's record of this dialog; if the parent is
                // gone, the error is swallowed.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(userDs);
            }
        }

        /// <summary>
        /// In update mode, sets button "18" to the translated text for "DORBEFEN_GANTTCharUpdate";
        /// in any other mode the caption is left alone.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                var _item = form.Items.Item("18");
                var _buttonOk = (SAPbouiCOM.Button)_item.Specific;
                try
                {
                    const string btnTxt = "DORBEFEN_GANTTCharUpdate";
                    var _name = Translation.GetTranslatedMessage(btnTxt);
                    // Comparing first skips writing a caption that already matches.
                    if (_buttonOk.Caption != _name)
                        _buttonOk.Caption = _name;
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(_buttonOk);
                    Memory.ReleaseComObject(_item);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is relative to the process's current directory, so it depends on
            // the working directory when the handler is constructed.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
