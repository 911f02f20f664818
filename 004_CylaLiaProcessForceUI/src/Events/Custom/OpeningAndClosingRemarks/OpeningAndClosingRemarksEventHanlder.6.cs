/*
 * Handles item events for a remarks form that edits an opening and a closing remark for a parent
 * form, whose UID is kept in the form's "ParentUID" user data source. Clicking item "18" closes
 * the form. If the form is in update mode, the click first copies the OpnRemDs and ClsRemDs values
 * into the parent's HeaderTbx and FooterTbx and sets the parent to update mode. Key-down and
 * validate events give button "18" a translated caption once the form is in update mode. Closing
 * the form clears the parent's "ChildUID" data source. Resizing uses a layout loaded in the
 * constructor from an XML file.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Base;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : Core.UI.Events.ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
                // The comparison is exact and case-sensitive, so events from every other form type
                // are ignored.
                var result = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
                return result;
        }
        public OpeningAndClosingRemarksEventHanlder()
        {
            // The layout is built at construction, so formresizer is set before the first resize
            // event reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
                Form form = itemEvent.CurrentForm;
                // Hidden forms are not resized.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "18")
                {
                    // Outside update mode nothing is copied, and the click only closes the form.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        var userDefaultSources = itemEvent.CurrentForm.DataSources.UserDataSources;


                        // The value is trimmed so that padding in the data source does not break
                        // the lookup in Forms.Item.
                        var ganttFormUID = userDefaultSources.Item("ParentUID").Value.Trim();
                        try
                        {
                            var thisUserDefaultSources = form.DataSources.UserDataSources;
                            var newOpenningRemark = thisUserDefaultSources.Item("OpnRemDs").Value;
                            var newClosingRemark = thisUserDefaultSources.Item("ClsRemDs").Value;

                            // If the parent form is no longer open, this lookup throws. The outer
                            // catch swallows the error, and the form still closes.
                            var ganttForm = ConnectionHolder.Application.Forms.Item(ganttFormUID);
                            Item headerItem = ganttForm.Items.Item("HeaderTbx");
                            EditText remarkForm_ganttTextBox = headerItem.Specific;
                            Item footerItem = ganttForm.Items.Item("FooterTbx");
                            EditText remarkForm_ganttFooterTextBox = footerItem.Specific;
                            try
                            {
                                remarkForm_ganttTextBox.Value = newOpenningRemark;
                                remarkForm_ganttFooterTextBox.Value = newClosingRemark;
                                // Putting the parent into update mode marks the copied remarks as
                                // unsaved changes there.
                                ganttForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch
                            {
                            }
                            finally
                            {
                                // The COM objects are released in finally, so they are freed even
                                // when writing the values fails.
                                Memory.ReleaseComObject(remarkForm_ganttTextBox);
                                Memory.ReleaseComObject(headerItem);
                                Memory.ReleaseComObject(remarkForm_ganttFooterTextBox);
                                Memory.ReleaseComObject(footerItem);
                                Memory.ReleaseComObject(ganttForm);
                                Memory.ReleaseComObject(thisUserDefaultSources);
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDefaultSources);
                        }
 
                    }
                    // This runs after the copy whatever its outcome, and also when the form was
                    // not in update mode.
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
            var userDefaultSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            // This reads the same "ParentUID" link that OnClickAfter uses to find the parent.
            var ganttFormUID = userDefaultSources.Item("ParentUID").Value.Trim();
            Form ganttForm = null;
            try
            {
                ganttForm = ConnectionHolder.Application.Forms.Item(ganttFormUID);
                // Clearing ChildUID removes the parent's reference to this form. Errors, such as
                // the parent already being closed, are ignored.
                ganttForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(ganttForm);
                Memory.ReleaseComObject(userDefaultSources);
                 
            }
        }

        /// <summary>
        /// The key-down and validate handlers both call this. It changes nothing unless the form is
        /// in update mode.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item buttonItem = form.Items.Item("18");
                Button button = buttonItem.Specific;
                try
                {
                    var updateButtonText = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is only written when it differs, so repeated key-downs do not
                    // reset it each time.
                    if (button.Caption != updateButtonText)
                        button.Caption = updateButtonText;
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(button);
                    Memory.ReleaseComObject(buttonItem);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
                // The path is resolved against the process's current directory, not the assembly's
                // location.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
