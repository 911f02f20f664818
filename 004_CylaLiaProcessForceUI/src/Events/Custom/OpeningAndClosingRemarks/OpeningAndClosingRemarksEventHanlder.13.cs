/*
 * Handles events for the remarks form of type "DORBEFEN_OpClRemarks", which edits opening and
 * closing remarks for a parent form whose UID is kept in the "ParentUID" user data source. A click
 * on item "18" in update mode copies the two remark data sources into the parent's "HeaderTbx" and
 * "FooterTbx" edit texts and puts the parent into update mode. In any mode, that click then closes
 * the form. Key-down and validate events re-caption the same button, and closing the form clears
 * the parent's "ChildUID" value. Resizing uses a FormResizeInfo built from an XML layout when the
 * handler is constructed.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    using System;
    using System.IO;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OpClRemarks")]
    internal class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type matches this exact string are handled here.
            var result = itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
            return result;
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The resizer must exist before the first resize event, since OnFormResizeAfter uses
            // it without a null check.
            this.InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Hidden forms are not resized.
            if (form.Visible)
            {
                this.formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18")
            {
                // Remarks are written back only in update mode, and in any other mode the click
                // just closes the form.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
                    var parentUID = uds.Item("ParentUID").Value.Trim();
                    try
                    {
                        var sourceds = form.DataSources.UserDataSources;
                        var openrem = sourceds.Item("OpnRemDs").Value;
                        var closerem = sourceds.Item("ClsRemDs").Value;
                        // If the parent form is no longer open, this lookup throws and the outer
                        // catch swallows it, so the form still closes.
                        var currentprocess = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentUID);
                        var hdrItem = currentprocess.Items.Item("HeaderTbx");
                        EditText hdrTbx = hdrItem.Specific;
                        var ftrItem = currentprocess.Items.Item("FooterTbx");
                        EditText ftrTbx = ftrItem.Specific;
                        try
                        {
                            hdrTbx.Value = openrem;
                            ftrTbx.Value = closerem;
                            // The parent is switched to update mode after its header and footer
                            // text boxes are overwritten.
                            currentprocess.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Every COM wrapper taken above is released here, whether or not the
                            // writes succeeded.
                            Memory.ReleaseComObject(hdrTbx);
                            Memory.ReleaseComObject(hdrItem);
                            Memory.ReleaseComObject(ftrTbx);
                            Memory.ReleaseComObject(ftrItem);
                            Memory.ReleaseComObject(currentprocess);
                            Memory.ReleaseComObject(sourceds);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                    }

                }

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
            var uds = itemEvent.CurrentForm.DataSources.UserDataSources;
            var parentUID = uds.Item("ParentUID").Value.Trim();
            Form currentprocess = null;
            try
            {
                currentprocess = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentUID);
                // Any failure, such as the parent already being closed, is ignored, and both COM
                // objects are still released.
                currentprocess.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(currentprocess);
                Memory.ReleaseComObject(uds);
            }
        }

        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // The caption is only changed in update mode, and in other modes key and validate
            // events leave the button untouched.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var updBtnItem = form.Items.Item("18");
                Button updBtn = updBtnItem.Specific;
                try
                {
                    var proposedCaption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // The caption is set only when it differs, so after the first edit, later
                    // keystrokes assign nothing.
                    if (updBtn.Caption != proposedCaption)
                        updBtn.Caption = proposedCaption;

                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(updBtn);
                    Memory.ReleaseComObject(updBtnItem);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved against the current working directory, not the assembly
            // location.
            this.formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
