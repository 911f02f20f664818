/*
 * Handles item events for a child form that edits the opening and closing remarks of a parent
 * form. Clicking item "18" in update mode copies the two remark values from the child's user data
 * sources into the parent's header and footer text boxes and puts the parent into update mode; the
 * child form then closes. Closing the child clears the parent's "ChildUID" data source. Key-down
 * and validate events set item "18" to a translated caption while in update mode, and resizes go
 * through a FormResizeInfo built from an XML layout file.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using System.IO;
using PostSharp.Patterns.Diagnostics;
using System.Runtime.CompilerServices;

[assembly: Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks.*")]
namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Accepts only events whose FormTypeEx matches this handler's own, so events from other
        /// form types are not processed here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return FormTypeEx == itemEvent.FormTypeEx;
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The resizer is built in the constructor so it already exists when the first resize
            // event arrives.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Hidden forms are skipped, so layout is applied only to a form that is shown.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Item "18" closes the form in every mode, but the remarks are copied to the parent
            // only in update mode.
            if (itemEvent.ItemUID == "18")
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources ParentUidDS = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // The trimmed "ParentUID" value selects the parent form below.
                    var ParentUID = ParentUidDS.Item("ParentUID").Value.Trim();

                    try
                    {
                        var userDataSources = form.DataSources.UserDataSources;
                        String OpnRemDs = userDataSources.Item("OpnRemDs").Value;
                        String ClsRemDs = userDataSources.Item("ClsRemDs").Value;


                        // If the parent form can no longer be found, the outer catch swallows the
                        // error and the child form still closes.
                        var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(ParentUID);
                        var olValue = parentForm.Items.Item("HeaderTbx");
                        EditText opClText1 = olValue.Specific;

                        var footerItem = parentForm.Items.Item("FooterTbx");
                        EditText opClText2 = footerItem.Specific;
                        try
                        {
                            // If writing either value fails, the parent's mode is left unchanged,
                            // and the finally block still releases every COM object obtained
                            // above.
                            opClText1.Value = OpnRemDs;
                            opClText2.Value = ClsRemDs;
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(opClText1);
                            Memory.ReleaseComObject(olValue);
                            Memory.ReleaseComObject(opClText2);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(userDataSources);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(ParentUidDS);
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
            var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            var ParentUID = userDataSources.Item("ParentUID").Value.Trim();
            // Starts as null so the finally block has a defined value even when the parent lookup
            // throws.
            SAPbouiCOM.Form parentForm = null;

            try
            {
                parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(ParentUID);
                parentForm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(userDataSources);
            }
        }


        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // The caption is changed only in update mode; in other modes the button keeps its
            // current caption.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var item = form.Items.Item("18");
                Button okButton = item.Specific;
                try
                {
                    var message = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    // Comparing first avoids rewriting the caption on every key press once it
                    // already matches.
                    if (okButton.Caption != message)
                        okButton.Caption = message;
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(okButton);
                    Memory.ReleaseComObject(item);
                }
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved against the process's current directory, not the
            // assembly's location.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
