/*
 * Builds the complaint form on load. A complaint document object supplies user-field defaults and
 * the next complaint number. Combos get their series, default selections and description-only
 * display, the default tab is selected, and the button combo gets its caption and one entry. The
 * finally block runs whether or not the try block failed: it switches the form to add mode, shows
 * it, writes the default series and document number into the header data source, unfreezes the
 * form and only then starts the resize thread.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.UI.Events.EventProperties;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.User;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Interfaces.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers;
using CylaLia.ProcessForce.UI.Events.Wizards;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint;
using Attachments = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint.ComplaintForm.Controls.Attachments;
using CylaLia.ProcessForce.UI.Events.Helpers.DocumentAudit;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect;
using CylaLia.ProcessForce.API.Core.MarkerTypes;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixLoader;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixActions;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction;
using System.Threading;
using CylaLia.ProcessForce.Scheduling.UI.CompareWindow;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.Core.ProcessForceErrors.Exceptions;
using CylaLia.Core.Helpers;
using System.Data;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint
{
    /// <summary>
    /// The attribute binds this initializer to the form XML at the given path, to the single form
    /// type in the array and to two licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/Complaint/DORBEFEN_ComplaintForm.xml", new string[] { "DORBEFEN_CPL" }, RequiredLicenceType.CustomerComplaint, RequiredLicenceType.ComplaintProcessing)]
    internal class ComplaintForm : AbstractFormInitializer
    {
        public ComplaintForm(Application application) : base(application)
        {
        }

        // Static, so one flag is shared by every complaint form in the process; it starts false.
        public static bool IsFileDialogDisplayed { get; set; } = false;

        // The form is frozen at the start and unfrozen in finally. Any exception in the try block
        // is shown on the status bar and registered, and the form is still displayed.
        public override void InitializeForm(Form form)
        {
            // Declared outside the try so finally can start it. It stays null when an exception
            // comes before it is created, and the null-conditional start then does nothing.
            Thread thread = null;
            try
            {
                form.Freeze(true);
                //Initialize UDOBean
                IComplaint bean = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                //Get report-type from existing report considering document types
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");
                // Add User fields and Default them to form                
                API.UI.Tools.UDFInitializator.InitializeUserFields(bean, ref form);
                //select detail folder

                SelectDefaultFolder(form);

                // The series combo is first prepared by the shared helper and then filled with the
                // series for this form type in view mode.
                Events.Helpers.DocumentSeriesTools.InitializeSeriesComboBox(form, "SeriesCmb", FormTypeEx);
                (form.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);
                (form.Items.Item("CplNoTbx").Specific as EditText).Value = bean.GetNextComplaintNo().ToString();
                (form.Items.Item("CplTypCmb").Specific as ComboBox).Select("C", BoSearchKey.psk_ByValue);
                (form.Items.Item("StatusCmb").Specific as ComboBox).Select("CR", BoSearchKey.psk_ByValue);
                (form.Items.Item("TrsTypCmb").Specific as ComboBox).Select("PG", BoSearchKey.psk_ByValue);

                // Both helpers act only when the form's type matches this initializer's form type.
                InitializeYouCanAlsoButton(form);
                InitializeComboBoxControls(form);

                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // Width and height are captured before the one-pixel enlargement, and the thread
                // uses these captured values rather than the enlarged ones. Example: a size of 800
                // by 600 with an XML size of 900 by 500 becomes 801 by 601 now, and 900 by 600
                // once the thread runs.
                int width = form.Width;
                int height = form.Height;
                form.Resize(width + 1, height + 1);

                // Runs after a 10 ms pause on another thread, started once the form is shown, so
                // the final size is applied after it; errors there are ignored.
                thread = new Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each side becomes the larger of the captured size and the original XML
                        // size, so the form is never left smaller than its layout file.
                        form.Resize(width < originalXmlWidth ? originalXmlWidth : width, height < originalXmlHeight ? originalXmlHeight : height);
                        form.Freeze(false);
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting OK mode first makes the add-mode assignment a real change of mode, even
                // if the form is already in add mode.
                form.Mode = BoFormMode.fm_OK_MODE;
                form.Mode = BoFormMode.fm_ADD_MODE;
                form.VisibleEx = true;

                int currentSeries = 0;

                // The helper returns the default series and fills currentSeries through the ref
                // argument; that value is stored as DocNum.
                var series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), FormTypeEx, ref currentSeries);

                var dataSouce = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");

                // Both values go into row 0 of the header data source, after the mode change.
                dataSouce.SetValue("Series", 0, series.ToString());
                dataSouce.SetValue("DocNum", 0, currentSeries.ToString());

                form.Freeze(false);
                // Started last, once the form is visible and unfrozen.
                thread?.Start();
            }
        }

        // Switches the four combos to show descriptions only; does nothing for a form of another
        // type.
        private void InitializeComboBoxControls(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ((ComboBox)form.Items.Item("SeriesCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("StatusCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("CplTypCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("TrsTypCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }

        // Selects the tab whose UID is cplTrsTab, only when the form type matches.
        private void SelectDefaultFolder(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("cplTrsTab").Specific as Folder).Select();
            }
        }

        // Sets the button caption from a translation and adds one entry with value QC and a
        // translated description, only for a matching form type.
        private void InitializeYouCanAlsoButton(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ButtonCombo btn = form.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                btn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_YouCanAlso");
                btn.ExpandType = BoExpandType.et_DescriptionOnly;
                btn.ValidValues.Add("QC", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_CreateQCTest"));
            }
        }

        // Empty nested classes with only public constructors. They hold no state apart from
        // Attachments.tabDash, and they give names such as Controls.Attachments, which the alias
        // at the top of the file refers to.
        internal class Controls
        {
            public Controls() { }

            #region Transaction
            public class Transaction
            {
                public Transaction() { }
                #region Batches
                public class Batches
                {
                    public Batches() { }

                    public class Columns
                    {
                        public Columns() { }
                    }
                }
                #endregion
                #region SerialNumbers
                public class SerialNumbers
                {
                    public SerialNumbers() { }

                    public class Columns
                    {
                        public Columns() { }
                    }
                }
                #endregion
                #region Reasons
                public class Reasons
                {
                    public Reasons() { }
                    public class Columns
                    {
                        public Columns() { }
                    }
                }
                #endregion
            }

            #endregion

            #region Action
            public class Action
            {
                public Action() { }
            }
            #endregion

            #region Notes
            public class Notes
            {
                public Notes() { }
            }
            #endregion

            #region Attachments
            public class Attachments
            {
                public Attachments() { }

                /// <summary>
                /// Public and static, so one value is shared and any code can reassign it.
                /// </summary>
                public static  string tabDash = "tabDash";
                public class Columns
                {
                    public Columns() { }
                }

                /// <summary>
                /// Runs once, before the class is first used, and assigns the same value as the
                /// field initializer.
                /// </summary>
                static Attachments()
                {
                    tabDash = "tabDash";
                }
            }
            #endregion
        }
        // Like Controls, these nested classes have only constructors and no members.
        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources { public UserDataSources() { } }
        }
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }

            #region Header
            public class Header
            { public Header() { } }
            #endregion
            #region Transaction
            public class Transaction
            {
                public Transaction() { }
            }
            #endregion
            #region Action

            public class Action
            {
                public Action() { }
            }
            #endregion
            #region DocumentNoTypes

            public class DocumentNoTypes
            {
                public DocumentNoTypes() { }
            }
            #endregion
        }
        #endregion

        #region ContextMenu
        internal class ContextMenu { public ContextMenu() { } }
        #endregion

    }
}
