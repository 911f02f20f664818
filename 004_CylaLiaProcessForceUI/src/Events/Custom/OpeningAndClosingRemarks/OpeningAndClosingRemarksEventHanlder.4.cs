/*
 * Handles item events for a custom remarks form of type "DORBEFEN_OpClRemarks", which edits
 * opening and closing remarks for a parent form whose UID is kept in this form's "ParentUID" user
 * data source. While the form is in update mode, key presses and validation give button "18" a
 * translated caption. Clicking that button copies the "OpnRemDs" and "ClsRemDs" values into the
 * parent's "HeaderTbx" and "FooterTbx" edit texts, puts the parent into update mode and closes
 * this form. Closing then clears the parent's "ChildUID" data source, and COM objects are released
 * in finally blocks.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    [EnableEvent("DORBEFEN_OpClRemarks")]
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the overrides below.
            return itemEvent.FormTypeEx == "DORBEFEN_OpClRemarks";
        }

        public OpeningAndClosingRemarksEventHanlder()
        {
            // The layout is read from an XML path relative to the current directory, and
            // OnFormResizeAfter depends on formresizer being set here.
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
                // Remarks are copied only in update mode; in any other mode the button just closes
                // the form.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UserDataSources dataSources_form = itemEvent.CurrentForm.DataSources.UserDataSources;
                    string UID = dataSources_form.Item("ParentUID").Value.Trim();

                    try
                    {
                        var dataSources = form.DataSources.UserDataSources;
                        string opnVal = dataSources.Item("OpnRemDs").Value;
                        string clsVal = dataSources.Item("ClsRemDs").Value;

                        var frm = ConnectionHolder.Application.Forms.Item(UID);
                        Item headerItem = frm.Items.Item("HeaderTbx");
                        EditText opnText = headerItem.Specific;
                        Item footerItem = frm.Items.Item("FooterTbx");
                        EditText clsText = footerItem.Specific;

                        try
                        {
                            opnText.Value = opnVal;
                            clsText.Value = clsVal;

                            // The parent is switched to update mode because the edit texts were
                            // changed in code.
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch { }
                        finally {
                            Memory.ReleaseComObject(opnText);
                            Memory.ReleaseComObject(headerItem);
                            Memory.ReleaseComObject(clsText);
                            Memory.ReleaseComObject(footerItem);
                            Memory.ReleaseComObject(frm);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(dataSources_form);
                    }
                }
                // Closing raises OnFormCloseAfter, which clears the parent's ChildUID. Any failure
                // while copying is swallowed, so the form closes either way.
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
            UserDataSources dataSources_form = itemEvent.CurrentForm.DataSources.UserDataSources;
            string UID = dataSources_form.Item("ParentUID").Value.Trim();

            Form form = null;
            try
            {
                // If no form has this UID, Forms.Item throws, the empty catch ignores it, and form
                // is still null when it is released.
                form = ConnectionHolder.Application.Forms.Item(UID);
                form.DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            { }
            finally {
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(dataSources_form);
            }
        }


        static void UpdateOkButton(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // The caption is set only in update mode, so in other modes the button keeps its
            // current caption.
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var okBTn = form.Items.Item("18");
                Button button = okBTn.Specific;

                try
                {
                    var translatedUPD = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate");

                    // The caption is written only when it differs, so repeated key presses do not
                    // rewrite it.
                    if (button.Caption != translatedUPD)
                        button.Caption = translatedUPD;
                }
                catch { }
                finally {
                    Memory.ReleaseComObject(button);
                    Memory.ReleaseComObject(okBTn);
                }
               
            }
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory,@"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
