/*
 * Handles events for the "DORBEFEN_OpClRemarks" form, a child form that edits opening and closing
 * remarks for a parent form whose UID is kept in its ParentUID user data source. Key presses and
 * validations in update mode relabel button "18" with a translated caption. Clicking "18" always
 * closes the child; in update mode it first copies OpnRemDs and ClsRemDs into the parent's
 * HeaderTbx and FooterTbx and switches the parent to update mode. Closing the child clears the
 * parent's ChildUID, and resizing uses layout info loaded from an XML form file in the
 * constructor.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.BusinessLogic.Utils;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.GanttEditor;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // OnFormResizeAfter calls formresizer without a null check, so it must be set before
            // any resize event arrives.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            // A hidden form is not resized.
            if (Form.Visible)
                formresizer.Resize(ref Form);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "18":
                    {
                        // In any other mode nothing is copied, and the click only closes the form.
                        if (Form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        {
                            var UserDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                            // Trimmed before it is used as the key for Forms.Item.
                            string ParentUID = UserDataSources.Item("ParentUID").Value.Trim();
                            try
                            {
                                var UserDataSources1 = Form.DataSources.UserDataSources;
                                string HeaderVal = UserDataSources1.Item("OpnRemDs").Value;
                                string FooterVal = UserDataSources1.Item("ClsRemDs").Value;

                                // If the parent is gone, or lacks the HeaderTbx or FooterTbx edit
                                // texts, the outer catch swallows the error and the child still
                                // closes.
                                var Root = ConnectionHolder.Application.Forms.Item(ParentUID);
                                SAPbouiCOM.Item HeaderItem = Root.Items.Item("HeaderTbx");
                                var Header = (SAPbouiCOM.EditText)HeaderItem.Specific;
                                SAPbouiCOM.Item FooterItem = Root.Items.Item("FooterTbx");
                                var Footer = (SAPbouiCOM.EditText)FooterItem.Specific;
                                try
                                {
                                    try
                                    {
                                        Header.Value = HeaderVal;
                                        Footer.Value = FooterVal;

                                        // Putting the parent in update mode flags it as changed
                                        // now that its remarks have been overwritten.
                                        Root.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                                    }
                                    catch { }
                                }
                                finally
                                {
                                    // The parent's COM objects are released whether or not the
                                    // copy succeeded.
                                    Memory.ReleaseComObject(Header);
                                    Memory.ReleaseComObject(HeaderItem);
                                    Memory.ReleaseComObject(Footer);
                                    Memory.ReleaseComObject(FooterItem);
                                    Memory.ReleaseComObject(Root);
                                    Memory.ReleaseComObject(UserDataSources1);
                                }
                            }
                            catch { }
                            finally
                            {
                                Memory.ReleaseComObject(UserDataSources);
                            }
                        }
                        // Close runs after the copy attempt on every click of "18", whatever the
                        // form mode.
                        Form.Close();
                        break;
                    }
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
            var UserDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            string ParentUID = UserDataSources.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form Root = null;
            try
            {
                Root = ConnectionHolder.Application.Forms.Item(ParentUID);
                // Clearing ChildUID unlinks this child from the parent; any failure, such as the
                // parent already being closed, is ignored.
                Root.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(Root);
                Memory.ReleaseComObject(UserDataSources);
            }
        }

        /// <summary>
        /// Shared by the key-down and validate handlers. It acts only in update mode, and it sets
        /// the caption only when it differs from the translated text, so repeated key presses do
        /// not rewrite it.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            if (Form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                SAPbouiCOM.Item Button1 = Form.Items.Item("18");
                var Button = (SAPbouiCOM.Button)Button1.Specific;
                try
                {
                    String Value = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (Button.Caption != Value)
                    {
                        Button.Caption = Value;
                    }
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(Button);
                    Memory.ReleaseComObject(Button1);
                }
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The XML layout path is resolved against the process's current working directory.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
