/*
 * Handles item events of the opening/closing remarks form, a child form that edits two remark
 * texts for a parent form. When the OK button (item "18") is clicked in update mode, the two user
 * data source values are copied into the parent's HeaderTbx and FooterTbx edit texts and the
 * parent is put into update mode; the child form is then closed. On close, the parent is found
 * through the ParentUID stored in the child's data sources and its ChildUID data source is
 * cleared. Key-down and validate events set a translated caption on the OK button once the form is
 * in update mode. Resize events rescale the form, if visible, using an XML layout loaded in the
 * constructor.
 */
using System;
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OpeningAndClosingRemarks
{
    /// <summary>
    /// Only events from forms of type DORBEFEN_OpClRemarks reach this handler; HandleEvent repeats the
    /// same check on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_OpClRemarks")]
   
    class OpeningAndClosingRemarksEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only on an exact, case-sensitive match of the form type, with no trimming.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool rslt = itemEvent.FormTypeEx =="DORBEFEN_OpClRemarks";
            return rslt;
        }
        public OpeningAndClosingRemarksEventHanlder()
        {
            // The layout must be loaded here, before any resize event reaches OnFormResizeAfter,
            // which uses formresizer.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (form.Visible) //Resize only visible
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form remarksForm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "18") //Ok button - we Need change DS values on order form!!!
            {
                // Outside update mode nothing is copied and the click only closes the form, so
                // unchanged remarks never switch the parent into update mode.
                if (remarksForm.Mode==BoFormMode.fm_UPDATE_MODE)
                {
                    SAPbouiCOM.UserDataSources remarksUDS = itemEvent.CurrentForm.DataSources.UserDataSources;
                    // If no open form has this trimmed UID, Forms.Item throws; the outer catch
                    // swallows it and the form is still closed below.
                    string parentFormUID = remarksUDS.Item("ParentUID").Value.Trim();
                    try
                    {
                        SAPbouiCOM.UserDataSources uds = remarksForm.DataSources.UserDataSources;
                        string openRemDs = uds.Item("OpnRemDs").Value;
                        string closeRemDs = uds.Item("ClsRemDs").Value;
                        SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                        SAPbouiCOM.Item openRemItem = parentForm.Items.Item("HeaderTbx");
                        EditText openRemTbx = openRemItem.Specific;
                        SAPbouiCOM.Item closeRemItem = parentForm.Items.Item("FooterTbx");
                        EditText closeRemTbx = closeRemItem.Specific;
                        // Every COM wrapper obtained above is released in the finally block,
                        // whether or not the assignments succeed.
                        try
                        {
                            openRemTbx.Value = openRemDs;
                            closeRemTbx.Value = closeRemDs;
                            // Switching the parent to update mode marks it as changed after its
                            // two texts are overwritten.
                            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        catch
                        {

                        }
                        finally
                        {
                            Memory.ReleaseComObject(openRemTbx);
                            Memory.ReleaseComObject(openRemItem);
                            Memory.ReleaseComObject(closeRemTbx);
                            Memory.ReleaseComObject(closeRemItem);
                            Memory.ReleaseComObject(parentForm);
                            Memory.ReleaseComObject(uds);
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        Memory.ReleaseComObject(remarksUDS);
                    }
                }
                // Runs for any OK click, including when copying to the parent failed.
                remarksForm.Close();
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
            SAPbouiCOM.UserDataSources uds = itemEvent.CurrentForm.DataSources.UserDataSources;
            string parentFormUID = uds.Item("ParentUID").Value.Trim();
            SAPbouiCOM.Form pForm = null;
            // If the parent can no longer be found, the exception is swallowed and pForm stays
            // null when passed to ReleaseComObject.
            try
            {
                pForm = ConnectionHolder.Application.Forms.Item(parentFormUID); //Get Opening/Closing Parent Form
                pForm.DataSources.UserDataSources.Item("ChildUID").Value = ""; //clear child UID
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(pForm);
                Memory.ReleaseComObject(uds);
            }
        }

        /// <summary>
        /// Shared by the key-down and validate handlers; the caption is written only when it
        /// differs from the translated text, so repeated events do not reassign it.
        /// </summary>
        private static void UpdateOkButton(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form fm = itemEvent.CurrentForm;
            if (fm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                // "18" is the same OK button handled in OnClickAfter.
                SAPbouiCOM.Item okButon = fm.Items.Item("18");
                SAPbouiCOM.Button btn = okButon.Specific;
                try
                {
                    string uCaption = Translation.GetTranslatedMessage("DORBEFEN_GANTTCharUpdate"); //Update button caption
                    if (btn.Caption != uCaption)
                    {
                        btn.Caption = uCaption;
                    }
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(btn);
                    Memory.ReleaseComObject(okButon);
                }
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved against the process's current working directory, so the
            // XML file must exist under that directory.
            formresizer = new FormResizeInfo(Path.Combine(System.Environment.CurrentDirectory, "UI\\Forms\\Custom\\OpeningAndClosingRemarks\\DORBEFEN_OpeningAndClosingRemarks.xml"));
        }
    }
}
