/*
 * Prepares a newly opened complaint form. With redraw frozen, it fills user fields from a new
 * complaint document, selects the default tab and loads the series combo. It then shows the next
 * complaint number, picks default combo values and sets up the action button and combo display. A
 * background thread later enlarges the form to at least its layout size. Whether or not
 * initialization fails, the finally block shows the form in add mode, writes the default series
 * and number into the header data source, and unfreezes it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Documents.Relations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Factories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint
{
    /// <summary>
    /// Registers the form's XML layout under type "DORBEFEN_CPL"; opening it requires a MANAGER
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/Complaint/DORBEFEN_ComplaintForm.xml", "DORBEFEN_CPL", RequiredLicenceType.MANAGER)]
    class ComplaintForm : AbstractFormInitializer
    {
        /// <summary>
        /// Static, so the flag is shared by every complaint form instance; it is read and set
        /// through IsFileDialogDisplayed.
        /// </summary>
        private static bool isFileDialogDisplayed;

        public ComplaintForm(Application application) : base(application)
        {

        }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The new complaint document is used only for its user field definitions and the
                // next complaint number. The "as" cast gives null if the factory returns another
                // type, and the later calls on it would then throw into the catch.
                IComplaint doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint) as IComplaint;

                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");

                // The form is passed by ref, so the initializer is able to replace the caller's
                // reference.
                API.UI.Tools.UDFInitializator.InitializeUserFields(doc, ref form);

                SelectDefaultFolder(form);

                // The series combo is prepared first and then filled with this form type's series
                // in view mode, before its display style is set further down.
                CylaLia.ProcessForce.UI.Events.Helpers.DocumentSeriesTools.InitializeSeriesComboBox(form, "SeriesCmb", FormTypeEx);
                (form.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);

                (form.Items.Item("CplNoTbx").Specific as SAPbouiCOM.EditText).Value = doc.GetNextComplaintNo().ToString();

                (form.Items.Item("CplTypCmb").Specific as SAPbouiCOM.ComboBox).Select("C", BoSearchKey.psk_ByValue);
                (form.Items.Item("StatusCmb").Specific as SAPbouiCOM.ComboBox).Select("CR", BoSearchKey.psk_ByValue);
                (form.Items.Item("TrsTypCmb").Specific as SAPbouiCOM.ComboBox).Select("PG", BoSearchKey.psk_ByValue);

                // Both helpers do nothing unless the form's TypeEx matches this initializer's
                // FormTypeEx.
                InitializeYouCanAlsoButton(form);
                InitializeComboBoxControls(form);

                ApplicationItemEvent applicationItemEvent = UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent;
                // The resizer reads its starting sizes from the freshly loaded form before the
                // size changes below.
                applicationItemEvent.formresizer.UpdateFromOnLoad(form);

                // Growing the form by one in each direction forces a real size change right after
                // the resizer has been updated.
                form.Resize(form.Width +1,form.Height +1);

                // After 10 ms the thread resizes the form to no less than originalXmlWidth by
                // originalXmlHeight. For example, a 600 by 400 form with an original size of 800
                // by 500 becomes 800 by 500, while a 900 by 600 form keeps its size. Any exception
                // inside the thread is swallowed.
                System.Threading.Thread th = new System.Threading.Thread(() => { try { System.Threading.Thread.Sleep(10); form.Freeze(true); int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height; int w = form.Width < originalXmlWidth ? originalXmlWidth:form.Width; form.Resize(w, h); form.Freeze(false); } catch { } });
                th.Start();
            }
            catch (Exception ex)
            {
                // The error is shown on the status bar and registered, and the finally block still
                // displays the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs on success or failure; passing through OK mode leaves the
                // form in add mode.
                form.Mode = BoFormMode.fm_OK_MODE;
                form.Mode = BoFormMode.fm_ADD_MODE;
                form.VisibleEx = true;
                int docNum = 0;
                // The out parameter receives the next number of the default series. Both values go
                // into row 0 of the header data source, so the new document starts with them.
                int seriesId = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, out docNum);
                DBDataSource ds = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                ds.SetValue("Series", 0, seriesId.ToString());
                ds.SetValue("DocNum", 0, docNum.ToString());
                // Releases the freeze taken at the start of the try block; the background thread
                // freezes and unfreezes on its own.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Makes each of the four combos list only descriptions.
        /// </summary>
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == this.FormTypeEx)
            {
                ((SAPbouiCOM.ComboBox)form.Items.Item("SeriesCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("StatusCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("CplTypCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("TrsTypCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;

            }
        }
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {

            if (form.TypeEx == this.FormTypeEx)
            {
                (form.Items.Item("cplTrsTab").Specific as SAPbouiCOM.Folder).Select();
            }
        }
        /// <summary>
        /// Adds a single "QC" choice to the button combo; its caption and the choice text both come
        /// from translation keys.
        /// </summary>
        private void InitializeYouCanAlsoButton(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                var button = form.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                button.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_YouCanAlso");
                button.ExpandType = BoExpandType.et_DescriptionOnly;

                button.ValidValues.Add("QC", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_CreateQCTest"));

            }
        }
        public static bool IsFileDialogDisplayed { get => isFileDialogDisplayed; set => isFileDialogDisplayed = value; }

        /// <summary>
        /// Groups nested holder classes by area; among them only Attachments declares a member.
        /// </summary>
        internal class Controls
        {
            public class Transaction
            {
                public class Batches
                {
                    public class Columns
                    {

                    }
                }
                public class SerialNumbers
                {
                    public class Columns
                    {

                    }
                }
                public class Reasons
                {
                    public class Columns
                    {

                    }
                }
            }
            public class Action
            {

            }
            public class Notes
            {

            }
            public class Attachments
            {
                /// <summary>
                /// Public static and not readonly, so any code is able to reassign this id.
                /// </summary>
                public static string tabDash = "tabDash";

                public class Columns
                {

                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {

            }
        }
        internal class ChooseFromLists
        {
            public class Header
            {
            }
            public class Transaction
            {
            }
            public class Action
            {
            }
            public class DocumentNoTypes
            {
            }
        }
        internal class ContextMenu
        {
        }
    }
}
