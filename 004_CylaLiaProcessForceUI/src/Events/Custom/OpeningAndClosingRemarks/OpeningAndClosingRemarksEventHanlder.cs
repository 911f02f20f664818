/*
 * Runs the remarks dialog (form type DORBEFEN_OpClRemarks), whose user data sources hold opening
 * and closing remarks and the UID of the parent form that opened it. Clicking item 18 while the
 * dialog is in update mode copies both remarks into the parent's HeaderTbx and FooterTbx and
 * switches the parent to update mode; the dialog then closes. Key-down and validate events relabel
 * that button once edits have put the form into update mode. Closing the dialog blanks the
 * parent's ChildUID, and resizing reuses one static layout loaded from XML.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Resources;
using CylaLia.Core.DI.Tools;
using System;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [LogAttribute]
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Only events whose FormTypeEx equals the dialog's type are claimed, so other forms never
        /// reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
            return result;
        }
        public OpeningAndClosingRemarksEventHanlder()
        {
            // Assigns the static formresizer, so each new instance replaces the layout shared by
            // all instances.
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
            // Item 18 is the same button UpdateOkButton relabels; outside update mode a click only
            // closes the form and copies nothing.
            if (itemEvent.ItemUID == "18")
            {

                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    var sourceForm = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // ParentUID identifies the form whose text boxes receive the remarks.
                    var parentUID = sourceForm.Item("ParentUID").Value.Trim();
                    try
                    {
                        var myDataSources = form.DataSources.UserDataSources;
                        var openingRemarks = myDataSources.Item("OpnRemDs").Value;
                        var closingRemarks = myDataSources.Item("ClsRemDs").Value;

                        // If the parent form is gone this lookup throws, the outer catch ignores
                        // it, and the dialog still closes below.
                        var targetForm = ConnectionHolder.Application.Forms.Item(parentUID);
                        var openingItem = targetForm.Items.Item("HeaderTbx");
                        SAPbouiCOM.EditText openingTbx = openingItem.Specific;
                        var closingItem = targetForm.Items.Item("FooterTbx");
                        SAPbouiCOM.EditText closingtbx = closingItem.Specific;
                        try
                        {
                            openingTbx.Value = openingRemarks;
                            closingtbx.Value = closingRemarks;
                            // Putting the parent in update mode marks it as changed after its text
                            // boxes were written.
                            targetForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            // Every COM wrapper taken in the try block is released whether or not
                            // the writes succeeded.
                            Memory.ReleaseComObject(openingTbx);
                            Memory.ReleaseComObject(openingItem);
                            Memory.ReleaseComObject(closingtbx);
                            Memory.ReleaseComObject(closingItem);
                            Memory.ReleaseComObject(targetForm);
                            Memory.ReleaseComObject(myDataSources);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(sourceForm);
                    }
                }
                form.Close();
                
            }
        }
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            // Key-down and validate share one routine so the caption follows the form mode after
            // either kind of edit.
            UpdateOkButton(itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }
        static void UpdateOkButton(PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // In any other mode the caption is left as it is.
            if (currentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                var okItem = currentForm.Items.Item("18");
                SAPbouiCOM.Button okBtn = okItem.Specific;
                try
                {
                    var label = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is written only when it differs, avoiding a UI update on every
                    // keystroke.
                    if (okBtn.Caption != label)
                        okBtn.Caption = label;
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(okBtn);
                    Memory.ReleaseComObject(okItem);
                }
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            //clear data ds'
            var sourceForm = itemEvent.CurrentForm.DataSources.UserDataSources;
            // ParentUID is read before the try, so a failure here is not caught by it.
            var parentUID = sourceForm.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form posForm = null;
            try
            {
                posForm = ConnectionHolder.Application.Forms.Item(parentUID);
                // Blanking ChildUID tells the parent this dialog is closed; errors when the parent
                // no longer exists are ignored.
                posForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(posForm);
                Memory.ReleaseComObject(sourceForm);
            }
        }

        /// <summary>
        /// Static, so every handler instance resizes with the same layout.
        /// </summary>
        static FormResizeInfo formresizer;
        /// <summary>
        /// The layout XML path is resolved against the process's current directory.
        /// </summary>
        public void InitializeFormResizeInfo() => formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
    }
}
