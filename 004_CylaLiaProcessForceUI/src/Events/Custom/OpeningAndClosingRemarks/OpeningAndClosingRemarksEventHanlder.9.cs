/*
 * Drives the remarks dialog of form type DORBEFEN_OpClRemarks. It resizes the form from an XML
 * layout and, when button 18 is clicked, copies the dialog's two remark values into the form whose
 * UID is stored in the dialog's ParentUID data source. While the dialog is in update mode, key
 * presses and validations relabel that button with a translated caption. On close, the caller's
 * ChildUID data source is emptied. The caller is looked up again by its stored UID on each click
 * and each close, so a caller closed in the meantime gives a status bar error on click and is
 * ignored on close.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Template;
using System;
using SAPbouiCOM;
using System.IO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.DynamicView;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only when the event's FormTypeEx equals DORBEFEN_OpClRemarks; events from
        /// every other form type return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool successfulHandle = false;
            try
            {
                successfulHandle = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
            }
            catch (Exception ex)
            {
                throw;
            }

            return successfulHandle;
        }

        /// <summary>
        /// The layout file is read once per handler instance, and every later resize reuses it; any
        /// exception while loading it is rethrown, so construction fails.
        /// </summary>
        public OpeningAndClosingRemarksEventHanlder()
        {
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {

                // Resizing runs only while the form is visible.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "18") // OK Button
                {
                    // Values are copied back to the caller only while this dialog is in update
                    // mode.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;

                        // Trimming removes padding from the stored UID so that the Forms lookup
                        // below gets the caller's UID exactly.
                        string parentUID = userDataSources.Item("ParentUID").Value.Trim();
                        // If the caller with ParentUID can no longer be found, nothing is copied,
                        // the error is shown and the dialog stays open.
                        try
                        {
                            var dataSources = form.DataSources.UserDataSources;
                            string opnRem = dataSources.Item("OpnRemDs").Value;
                            string clsRem = dataSources.Item("ClsRemDs").Value;
                            // Forms.Item throws when no open form has this UID, and the outer
                            // catch turns that into the status bar error.
                            var parentForm = ConnectionHolder.Application.Forms.Item(parentUID);

                            var headerItem = parentForm.Items.Item("HeaderTbx");
                            var opnRemField = (EditText)headerItem.Specific;
                            var footerItem = parentForm.Items.Item("FooterTbx");
                            var clsRemField = (EditText)footerItem.Specific;

                            // Any failure while writing into the caller, such as a missing field
                            // or a closed caller, is passed on to be shown; the COM handles are
                            // released either way.
                            try
                            {
                                opnRemField.Value = opnRem;
                                clsRemField.Value = clsRem;
                                // Putting the caller into update mode marks the copied remarks as
                                // unsaved changes on it; nothing is saved here.
                                parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch
                            {
                                throw;
                            }
                            finally
                            {
                                // Each field wrapper is released before the item it came from, and
                                // the form and data source wrappers are released last.
                                Memory.ReleaseComObject(opnRemField);
                                Memory.ReleaseComObject(headerItem);
                                Memory.ReleaseComObject(clsRemField);
                                Memory.ReleaseComObject(footerItem);
                                Memory.ReleaseComObject(parentForm);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message is shown briefly as an error, and returning here skips
                            // the Close call that ends the success path.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return;
                        }
                        finally
                        {
                            // This finally block still runs after the return above, so the user
                            // data source collection is released on success and on error alike.
                            Memory.ReleaseComObject(userDataSources);
                        }
                    }


                    // Reached in every mode unless the copy failed, so outside update mode the
                    // OK button only closes the dialog without touching the caller.
                    form.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Both key presses and validation refresh the caption, so that it changes as soon as an
        /// edit puts the form into update mode.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                UpdateOkButton(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                UpdateOkButton(itemEvent);
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var dataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                string parentUID = dataSources.Item("ParentUID").Value.Trim();
                Form parentForm = null;
                // The caller may already be closed, so any failure while finding it or emptying
                // its ChildUID is swallowed, and the dialog still closes.
                try
                {
                    parentForm = ConnectionHolder.Application.Forms.Item(parentUID);
                    parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";

                }
                catch
                {

                }
                finally
                {
                    // Both wrappers are released whether or not the lookup succeeded.
                    Memory.ReleaseComObject(parentForm);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Outside update mode this does nothing, and it never sets the caption back. The
        /// comparison avoids rewriting a caption that already matches. Errors from the translation
        /// lookup or from reading or setting the caption are ignored.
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
                    string caption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (okButton.Caption != caption)
                        okButton.Caption = caption;
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(okButton);
                    Memory.ReleaseComObject(okButtonItem);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is resolved against the process's current directory, so the XML must
                // sit under UI\Forms\Custom\OpeningAndClosingRemarks there.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
