/*
 * Handles SAP Business One item events for a remarks dialog with form type "DORBEFEN_OpClRemarks",
 * which edits two remark texts on behalf of a parent form. The dialog finds its parent through the
 * UID stored in its own "ParentUID" user data source. Key-down and validate events relabel item
 * "18" while the dialog is in update mode. Clicking "18" copies both remarks into the parent's
 * header and footer boxes, then closes the dialog. Closing clears the parent's "ChildUID". COM
 * objects are wrapped in Memory.DisposableObject or released in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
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

            // Only events from forms of this type reach the handlers below.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";

        }



        public OpeningAndClosingRemarksEventHanlder()
        {
            // The resize layout is loaded once per handler instance, so every dialog it serves
            // shares the same layout.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // A hidden form is not resized.
            if (form.Visible)
                formresizer.Resize(ref form);
        }



        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Item "18" works as the dialog's confirm button. Any click closes the form, but
            // values go back to the parent only in update mode.
            if (itemEvent.ItemUID == "18")
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    using (Memory.DisposableObject(itemEvent.CurrentForm.DataSources.UserDataSources, out UserDataSources userDs))
                    {



                        // The parent UID is trimmed before lookup, because Forms.Item matches the
                        // UID as given.
                        string mesParentFormUID = userDs.Item("ParentUID").Value.Trim();
                        Form mesParentForm = null;
                        try
                        {
                            using (Memory.DisposableObject(form.DataSources.UserDataSources, out UserDataSources formDS))
                            {
                                string ReminedToFinish = formDS.Item("OpnRemDs").Value;
                                string Finishon = formDS.Item("ClsRemDs").Value;

                                // If the parent form is no longer open, Forms.Item throws. The
                                // outer empty catch swallows this, and the dialog still closes
                                // below.
                                mesParentForm = ConnectionHolder.Application.Forms.Item(mesParentFormUID);

                                using (Memory.DisposableObject(mesParentForm.Items.Item("HeaderTbx").Specific, out EditText mesParentHeader))
                                using (Memory.DisposableObject(mesParentForm.Items.Item("FooterTbx").Specific, out EditText mesParentFooter))
                                {
                                    // An error here is swallowed, so the parent can end up partly
                                    // updated, for example with the header set but the footer
                                    // unchanged.
                                    try
                                    {
                                        mesParentHeader.Value = ReminedToFinish;
                                        mesParentFooter.Value = Finishon;
                                        // Switching the parent to update mode marks it as modified
                                        // after its boxes were overwritten.
                                        mesParentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    catch { }


                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            // This runs even when the lookup failed, in which case mesParentForm
                            // is still null.
                            Memory.ReleaseComObject(mesParentForm);

                        }

                    }

                }
                form.Close();
                return;
            }

        }





        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The caption is checked after every keystroke as well as after validation.
            UpdateOkButton(itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UpdateOkButton(itemEvent);
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (Memory.DisposableObject(itemEvent.CurrentForm.DataSources.UserDataSources, out UserDataSources userDs))
            {
                string mesParentFormUID = userDs.Item("ParentUID").Value.Trim();
                Form mesParentForm = null;
                try
                {
                    mesParentForm = ConnectionHolder.Application.Forms.Item(mesParentFormUID);
                    // Clearing ChildUID detaches this dialog from its parent. If the parent is
                    // already gone, the error is ignored.
                    mesParentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(mesParentForm);

                }
            }
        }

        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            // In other modes the button keeps its current caption.
            if (oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                using (Memory.DisposableObject(oForm.Items.Item("18"), out Item button18))
                using (Memory.DisposableObject(button18.Specific, out Button button18Specific))
                    try
                    {
                        string targetCaption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                        // Comparing first avoids rewriting the caption on each key press when it
                        // already matches.
                        if (button18Specific.Caption != targetCaption)
                            button18Specific.Caption = targetCaption;
                    }
                    catch { }
        }
        public void InitializeFormResizeInfo()
        {

            // The path depends on the process working directory, not on the assembly's location.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
