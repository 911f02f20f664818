/*
 * Handles item events for the remarks child form of type "DORBEFEN_OpClRemarks". Clicking item
 * "18" in update mode copies the opening and closing remark data sources into the parent form's
 * header and footer text boxes, then closes the child. The parent is found through the child's
 * "ParentUID" user data source, and on close the parent's "ChildUID" data source is blanked, so
 * the link between the two forms lasts only while the child is open. Key-down and validate events
 * relabel the OK button once the form is in update mode, and resizing uses layout info loaded from
 * an XML form file at construction.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks

{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events for the same form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // Loads the resize layout once per handler instance so that OnFormResizeAfter has a
            // formresizer to use.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")
            {
                // Remarks are copied back only in update mode, after an edit; in any other mode
                // the click just closes the child and leaves the parent untouched.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string uId = userDataSources.Item("ParentUID").Value.Trim();
                    try
                    {
                        #region getForminfo

                        var openningDs = form.DataSources.UserDataSources;
                        var openiningVal = openningDs.Item("OpnRemDs").Value;
                        var closingVal = openningDs.Item("ClsRemDs").Value;
                        // If no open form has the stored UID, this lookup throws, the outer catch
                        // swallows the error, and the child still closes below.
                        var parentForm = ConnectionHolder.Application.Forms.Item(uId);
                        var headerItem = parentForm.Items.Item("HeaderTbx");
                        EditText headerEditText = headerItem.Specific;

                        var footerItem = parentForm.Items.Item("FooterTbx");
                        EditText footerEditText = footerItem.Specific;

                        #endregion getForminfo

                        try
                        {
                            headerEditText.Value = openiningVal;
                            footerEditText.Value = closingVal;
                            // Setting the parent to update mode marks it as changed, so the new
                            // header and footer text can be saved with the parent.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            // The COM wrappers are released in the finally so they are freed even
                            // when assigning the values fails.
                            Memory.ReleaseComObject(headerEditText);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(footerEditText);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(openningDs);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                    }
                }

                // Closing raises the form-close event handled by OnFormCloseAfter, which unlinks
                // the parent.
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
            var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            var uId = userDataSources.Item("ParentUID").Value.Trim();
            Form parentForm = null;
            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(uId);
                var parentDataSources = parentForm.DataSources.UserDataSources;
                // Blanking ChildUID clears the parent's record of an open remarks child.
                parentDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(userDataSources);
            }
        }

        /// <summary>
        /// Key-down and validate both call this, so the OK button's caption switches to the
        /// translated update caption as soon as an edit puts the form in update mode.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item okItem = form.Items.Item("18");
                Button okButton = okItem.Specific;

                try
                {
                    var caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is compared first, so repeated key presses don't rewrite an
                    // unchanged caption.
                    if (okButton.Caption != caption) okButton.Caption = caption;
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(okButton);
                    Memory.ReleaseComObject(okItem);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process's current directory, so finding the layout
            // file depends on the working directory.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
