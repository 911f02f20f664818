/*
 * Handles the opening and closing remarks form, which a parent form opens and whose "ParentUID"
 * user data source names that parent. In update mode, key presses and validations set the caption
 * of item "18" to a translated message. Clicking item "18" copies the opening and closing remarks
 * into the parent's HeaderTbx and FooterTbx edit texts, puts the parent into update mode, then
 * closes this form. After this form closes, the parent's "ChildUID" user data source is cleared.
 * The constructor loads resize layout from an XML file, which OnFormResizeAfter applies to visible
 * forms.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Submission;
using CylaLia.Core.DI.Database.Submission.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    /// <summary>
    /// Together with HandleEvent, this limits the handler to forms of type DORBEFEN_OpClRemarks.
    /// </summary>
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only when FormTypeEx matches exactly; the comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
            }
            catch
            {
                throw;
            }
        }

        // Creates new FormResizeInfo object for later use during resize
        public OpeningAndClosingRemarksEventHanlder()
        {
            // Runs once per handler instance, so OnFormResizeAfter always finds formresizer set;
            // if the XML cannot be loaded, the constructor throws.
            InitializeFormResizeInfo();
        }

        // This function resizes form
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so layout is only applied to a form the user can see.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Item "18" is the same button whose caption UpdateOkButton changes.
                if (itemEvent.ItemUID == "18")
                {
                    // Remarks are copied back only in update mode; in any other mode the click
                    // just closes the form.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        var dataSource = itemEvent.CurrentForm.DataSources.UserDataSources;
                        // Trimmed so padding in the data source value does not break the lookup of
                        // the parent by UID.
                        var parentUid = dataSource.Item("ParentUID").Value.Trim();
                        try
                        {
                            var userDataSourceCollection = form.DataSources.UserDataSources;
                            var openingRemarks = userDataSourceCollection.Item("OpnRemDs").Value;
                            var closingRemarks = userDataSourceCollection.Item("ClsRemDs").Value;
                            // Forms.Item throws when no form has this UID; the empty catch below
                            // swallows that, so the remarks form still closes.
                            var callingForm = ConnectionHolder.Application.Forms.Item(parentUid);
                            var headerTextBoxItem = callingForm.Items.Item("HeaderTbx");
                            var headerTextBox = (SAPbouiCOM.EditText)headerTextBoxItem.Specific;
                            var footerTextBoxItem = callingForm.Items.Item("FooterTbx");
                            var footerTextBox = (SAPbouiCOM.EditText)footerTextBoxItem.Specific;
                            try
                            {
                                // Any failure while writing to the parent is ignored, and the
                                // finally block still releases all six COM objects.
                                try
                                {
                                    headerTextBox.Value = openingRemarks;
                                    footerTextBox.Value = closingRemarks;
                                    // Set after both values are written, so the parent shows as
                                    // changed only once the remarks are in place.
                                    callingForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                catch { }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(headerTextBox);
                                Memory.ReleaseComObject(headerTextBoxItem);
                                Memory.ReleaseComObject(footerTextBox);
                                Memory.ReleaseComObject(footerTextBoxItem);
                                Memory.ReleaseComObject(callingForm);
                                Memory.ReleaseComObject(userDataSourceCollection);
                            }
                        }
                        catch { }
                        finally
                        {
                            // Released in the outer finally, so it is freed whether or not the
                            // parent lookup succeeded.
                            Memory.ReleaseComObject(dataSource);
                        }
                    }

                    // Runs in every form mode once item "18" is clicked, whether or not the
                    // remarks were copied.
                    form.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each key press in update mode re-checks the button caption.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                UpdateOkButton(itemEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validation goes through the same caption update, so the button is also correct after the
        /// value is committed.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                UpdateOkButton(itemEvent);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var userDataSource = itemEvent.CurrentForm.DataSources.UserDataSources;
                var parentUid = userDataSource.Item("ParentUID").Value.Trim();
                SAPbouiCOM.Form callingForm = null;
                try
                {
                    // If the parent is gone, this throws and callingForm stays null for the
                    // release in the finally block.
                    callingForm = ConnectionHolder.Application.Forms.Item(parentUid);
                    // Emptying ChildUID removes the parent's record of this child form; any
                    // failure here is swallowed.
                    callingForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(callingForm);
                    Memory.ReleaseComObject(userDataSource);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing unless the form is in update mode; in update mode the caption of item "18"
        /// becomes the translated "DORBEFEN_GANTTCharUpdate" message.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var okButtonItem = form.Items.Item("18");
                var okButton = (SAPbouiCOM.Button)okButtonItem.Specific;
                try
                {
                    var isCharUpdateAllowed = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is written only when it differs, so repeated events leave an
                    // already updated button untouched.
                    if (okButton.Caption != isCharUpdateAllowed)
                    {
                        okButton.Caption = isCharUpdateAllowed;
                    }
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(okButton);
                    Memory.ReleaseComObject(okButtonItem);
                }
            }
        }

        // This function initializes FormResizeInfo object
        public void InitializeFormResizeInfo()
        {
            try
            {
                // Initialize resize abilities for 'DORBEFEN_OpeningAndClosingRemarks' form
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
            }
            catch
            {
                throw;
            }
        }
    }
}
