/*
 * Handles item events for the "DORBEFEN_OpClRemarks" form, a child form that edits opening and
 * closing remarks for a parent form whose UID is stored in the child's "ParentUID" user data
 * source. Clicking item "18" in update mode copies the "OpnRemDs" and "ClsRemDs" values into the
 * parent's "HeaderTbx" and "FooterTbx" edit texts and puts the parent into update mode. Item "18"
 * closes the child in every mode. Closing the child clears the parent's "ChildUID" data source.
 * Key presses and validations recaption item "18" while the form is in update mode, and resizes
 * use a layout file loaded in the constructor.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Accepts only events whose FormTypeEx matches the type named in the EnableEvent attribute
        /// and returns false for every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // formresizer is set here, before any resize event arrives, because OnFormResizeAfter
            // uses it without a null check.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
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
                // In any other mode nothing is copied back, and the form only closes.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources UDSs = itemEvent.CurrentForm.DataSources.UserDataSources;
                    String ParentUID = UDSs.Item("ParentUID").Value.Trim();

                    try
                    {
                        UserDataSources FormUDS = form.DataSources.UserDataSources;
                        string OpnRem = FormUDS.Item("OpnRemDs").Value;
                        string ClsRem = FormUDS.Item("ClsRemDs").Value;

                        Form parentForm = ConnectionHolder.Application.Forms.Item(ParentUID);
                        var hdrItem = parentForm.Items.Item("HeaderTbx");
                        EditText eTHdr = (EditText)hdrItem.Specific;
                        var ftrItem = parentForm.Items.Item("FooterTbx");
                        EditText eTFtr = (EditText)ftrItem.Specific;
                        // If setting the values fails, the error is swallowed and the finally
                        // block still releases the COM references. The outer catch also swallows
                        // failures to find the parent form or its items.
                        try
                        {
                            eTHdr.Value = OpnRem;
                            eTFtr.Value = ClsRem;
                            // Putting the parent into update mode marks it as having unsaved
                            // changes after its text fields are written.
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(eTHdr);
                            Memory.ReleaseComObject(hdrItem);
                            Memory.ReleaseComObject(eTFtr);
                            Memory.ReleaseComObject(ftrItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(FormUDS);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                    finally
                    {
                        Memory.ReleaseComObject(UDSs);
                    }

                }

                // Runs whether or not the copy succeeded, so an error never keeps the remarks form
                // open.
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
            UserDataSources UDSs = itemEvent.CurrentForm.DataSources.UserDataSources;
            String ParentUID = UDSs.Item("ParentUID").Value.Trim();
            // Starts as null so the finally block has a value to pass even when the lookup throws
            // before assignment.
            Form parentForm = null;

            try
            {
                parentForm = ConnectionHolder.Application.Forms.Item(ParentUID);
                // Clearing ChildUID removes the parent's link to this child after the child
                // closes.
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
                // ignored
            }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(UDSs);
            }

        }


        /// <summary>
        /// Both key-down and validate call this, so the button caption is refreshed after each edit
        /// made in update mode.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var item = form.Items.Item("18");
                Button btn = (Button)item.Specific;
                try
                {
                    var updateLabel = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is written only when it differs from the translated label, which
                    // avoids a needless COM property set on every keystroke.
                    if (btn.Caption != updateLabel)
                        btn.Caption = updateLabel;
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    Memory.ReleaseComObject(btn);
                    Memory.ReleaseComObject(item);
                }
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved against the process's current working directory, not
            // against the assembly location.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
