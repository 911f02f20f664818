/*
 * Handles item events for the remarks child form "DORBEFEN_OpClRemarks", which edits opening and
 * closing remarks for a parent form. The parent is found through the UID stored in the child's
 * "ParentUID" user data source. When OK (item "18") is clicked in update mode, the two remark
 * values are copied into the parent's HeaderTbx and FooterTbx edit texts and the parent is put
 * into update mode. The child then closes whatever its mode. On close, the parent's "ChildUID"
 * value is emptied, key-down and validate events relabel the OK button in update mode, and resize
 * events reflow the layout from an XML description.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for events from forms whose FormTypeEx equals the same string given in
        /// the attribute, so every other form's events are skipped.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder() : base()
        {
            // The resizer is built at construction so it exists before the first resize event
            // arrives.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The layout is resized only while the form is visible.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")//OK button
            {
                // In any other mode nothing is copied and the form only closes, so the parent and
                // its mode stay untouched.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources formDs = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string parent = formDs.Item("ParentUID").Value.Trim();
                    try
                    {
                        UserDataSources uds = form.DataSources.UserDataSources;
                        string openingRmk = uds.Item("OpnRemDs").Value;
                        string closingRmk = uds.Item("ClsRemDs").Value;
                        // Forms.Item throws when no open form has this UID; the outer empty catch
                        // swallows that, and the child still closes.
                        Form parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parent);

                        Item headerItem = parentForm.Items.Item("HeaderTbx");
                        EditText header = headerItem.Specific as EditText;
                        Item footerItem = parentForm.Items.Item("FooterTbx");
                        EditText footer = footerItem.Specific as EditText;

                        try
                        {
                            header.Value = openingRmk;
                            footer.Value = closingRmk;

                            // Putting the parent in update mode marks the copied remarks as
                            // pending changes on that form.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            // Releasing in finally frees these COM references even when setting a
                            // value or the mode fails.
                            Memory.ReleaseComObject(header);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(footer);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(uds);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(formDs);
                    }
                }
                // Closing follows the copy in every mode, so OK also works as a plain close
                // button.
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
            UserDataSources formDs = itemEvent.CurrentForm.DataSources.UserDataSources;
            string parent = formDs.Item("ParentUID").Value.Trim();
            Form parentForm=null;
            try
            {
                parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parent);
                // If the parent is already gone, Item throws here and the empty catch ignores it,
                // while finally still releases both references.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";               
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(formDs);
            }
        }

        /// <summary>
        /// Gives the OK button the translated "DORBEFEN_GANTTCharUpdate" caption in update mode,
        /// and writes it only when the current caption differs, so repeated key-downs do not reset
        /// it each time.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if(form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item okButton = form.Items.Item("18");
                Button but = okButton.Specific as Button;
                try
                {
                    string caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (but.Caption != caption)
                        but.Caption = caption;
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(but);
                    Memory.ReleaseComObject(okButton);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory at construction,
            // so a different working directory changes which file is read.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }

    }
}
