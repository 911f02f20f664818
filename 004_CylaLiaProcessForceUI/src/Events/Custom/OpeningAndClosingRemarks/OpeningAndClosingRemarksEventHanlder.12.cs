/*
 * Handles item events for the remarks form of type DORBEFEN_OpClRemarks, a child form whose
 * parent's UID is held in its ParentUID user data source. When item "18" is clicked in update
 * mode, the opening and closing remark values are copied into the parent's HeaderTbx and
 * FooterTbx, the parent is put into update mode, and the child form closes. Key-down and validate
 * events retitle "18" while the form is in update mode. On close, the parent's ChildUID is
 * cleared, and resizing follows a layout read from an XML file.
 */
using System;
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder: ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the event's form type equals the same string given in the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The layout file is read once, when the handler is constructed, and the resulting
            // resizer is reused for every resize event.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            if (currentForm.Visible)            
                formresizer.Resize(ref currentForm);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Item "18" is the button that UpdateOkButton retitles. In any mode other than update,
            // the click only closes the form and nothing is copied.
            if (itemEvent.ItemUID == "18")
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string parentUID = userDataSources.Item("ParentUID").Value.Trim();
                    try
                    {                            
                        UserDataSources activeUserDataSources = form.DataSources.UserDataSources;
                        string opnVal = activeUserDataSources.Item("OpnRemDs").Value;
                        string clsVal = activeUserDataSources.Item("ClsRemDs").Value;
                        // If the parent form can no longer be found, this lookup throws. The outer
                        // catch swallows the exception, so the form still closes without copying.
                        Form frm = ConnectionHolder.Application.Forms.Item(parentUID);
                        Item opItem = frm.Items.Item("HeaderTbx");
                        EditText opTbx = opItem.Specific;
                        Item clsItem = frm.Items.Item("FooterTbx");
                        EditText clsTbx = clsItem.Specific;
                        // Errors while writing to the parent are ignored, but the finally block
                        // still releases every COM handle taken above.
                        try
                        {
                            opTbx.Value = opnVal;
                            clsTbx.Value = clsVal;
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {
                            // IGNORE                                
                        }
                        finally
                        {
                            Memory.ReleaseComObject(opTbx);
                            Memory.ReleaseComObject(opItem);
                            Memory.ReleaseComObject(clsTbx);
                            Memory.ReleaseComObject(clsItem);
                            Memory.ReleaseComObject(frm);
                            Memory.ReleaseComObject(activeUserDataSources);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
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
            // If the parent form is gone, the lookup or the write throws and the exception is
            // swallowed. frm can then still be null when it is released.
            UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
            string parentUID = userDataSources.Item("ParentUID").Value.Trim();
            Form frm = null;
            try
            {
                frm = ConnectionHolder.Application.Forms.Item(parentUID);
                frm.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(frm);
                Memory.ReleaseComObject(userDataSources);
            }
        }
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // The caption is only changed in update mode. Comparing it first skips writing a
            // caption that already matches the translated text.
            if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item ok = frm.Items.Item("18");
                var updateBtn = (Button)ok.Specific;
                try
                {
                    string chTitle = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");
                    if (updateBtn.Caption != chTitle)
                        updateBtn.Caption = chTitle;
                }
                catch
                {
                    // IGNORE
                }
                finally
                {
                    Memory.ReleaseComObject(updateBtn);
                    Memory.ReleaseComObject(ok);
                }
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file is only
            // found if the working directory is the application folder.
            formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory,
                @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
