/*
 * Sets up the complaint document form when it opens. While the form is frozen, it creates a new
 * complaint document to initialize user fields and get the next complaint number, fills the series
 * and default combo values, selects the default tab and adds a QC test entry to the You Can Also
 * button. It then grows the form by one pixel and prepares a thread that later resizes it back to
 * at least its XML size. The finally block always sets Add mode, writes the default series and
 * DocNum into the header data source, unfreezes the form and only then starts that thread.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.ProcessForce.API.Licences.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint
{
    [LoadForm("DORBEFEN_Complaint", "UI/Forms/Custom/QualityControl/Complaint/DORBEFEN_ComplaintForm.xml", new[] { "DORBEFEN_CPL" }, (RequiredLicenceType)2, RequiredLicenceType.Engineering)]

    internal partial class ComplaintForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ComplaintForm(Application application) : base(application)
        {
        }

        // Static, so one flag is shared by every complaint form instance; it starts as false.
        public static bool IsFileDialogDisplayed { get; set; } = false;

        public override void InitializeForm(Form form)
        {
            // Local copy because it is passed by ref to InitializeUserFields, which may replace
            // it; every later step and the resize thread use this variable.
            Form oForm = form;
            // Declared outside the try so the finally block can start it; it stays null if setup
            // throws before the thread is created, and the ?. call then skips it.
            System.Threading.Thread resizeThread = null;
            try
            {
                // Frozen so the many control changes below do not redraw one by one; the finally
                // block unfreezes it.
                oForm.Freeze(true);
                // An empty key gives a new complaint document, used here only as the UDF bean and
                // as the source of the next complaint number.
                CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.IComplaint complaintInfo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Complaint) as CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.IComplaint;
                oForm.ReportType = Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, oForm.TypeEx, "ProcessForce");
                UDFInitializator.InitializeUserFields((CylaLia.ProcessForce.API.Core.IUDOBean)complaintInfo, ref oForm);
                SelectDefaultFolder(oForm);
                UI.Events.Helpers.DocumentSeriesTools.InitializeSeriesComboBox(oForm, "SeriesCmb", FormTypeEx);
                ((oForm.Items.Item("SeriesCmb").Specific) as ComboBox).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);
                var cplNoTbx = (oForm.Items.Item("CplNoTbx").Specific as EditText);
                // The next number is shown in CplNoTbx; the combo defaults that follow are chosen
                // by stored value, not by position.
                int _initialValue = complaintInfo.GetNextComplaintNo();
                cplNoTbx.Value = _initialValue.ToString();
                (oForm.Items.Item("CplTypCmb").Specific as ComboBox).Select("C", BoSearchKey.psk_ByValue);
                (oForm.Items.Item("StatusCmb").Specific as ComboBox).Select("CR", BoSearchKey.psk_ByValue);
                (oForm.Items.Item("TrsTypCmb").Specific as ComboBox).Select("PG", BoSearchKey.psk_ByValue);
                InitializeYouCanAlsoButton(oForm);
                InitializeComboBoxControls(oForm);

                // Gets the item event registered for this form type so its formresizer takes the
                // freshly loaded layout.
                var updateWindowsSizeEvent = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent;
                updateWindowsSizeEvent.formresizer.UpdateFromOnLoad(oForm);
                // Size captured before the one-pixel grow, so the thread can restore it.
                int sizeBeforeGrowWidth = oForm.Width;
                int sizeBeforeGrowHeight = oForm.Height;
                // The one-pixel grow makes the form go through a resize right after loading.
                oForm.Resize(oForm.Width + 1, oForm.Height + 1);
                // Created here but started only in the finally block, after the form is visible
                // and unfrozen.
                resizeThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // The short pause lets the one-pixel resize be handled before the final
                        // resize.
                        System.Threading.Thread.Sleep(10);
                        oForm.Freeze(true);
                        // Each side takes the larger of the captured size and the XML size.
                        // Example: 600x400 captured against 800x500 gives 800x500, while 900x400
                        // gives 900x500.
                        int originalHeight = sizeBeforeGrowHeight < originalXmlHeight ? originalXmlHeight : sizeBeforeGrowHeight;
                        int originalWidth = sizeBeforeGrowWidth < originalXmlWidth ? originalXmlWidth : sizeBeforeGrowWidth;
                        oForm.Resize(originalWidth, originalHeight);
                        oForm.Freeze(false);
                    }
                    catch { }
                });
            }
            catch (System.Exception _Ex)
            {
                // Shows the translated init-error message with the exception text; the exception
                // is also registered.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", _Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(_Ex.Message, true, _Ex);
            }
            finally
            {
                // Runs even after an error, so the form always ends in Add mode and visible.
                oForm.Mode = BoFormMode.fm_OK_MODE;
                oForm.Mode = BoFormMode.fm_ADD_MODE;
                oForm.VisibleEx = true;
                // A separate variable from the one in the try block; GetDefaultSeriesForDocument
                // returns the series and writes the next document number into it by ref.
                int _initialValue = 0;
                int series = Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(Core.Connection.ConnectionHolder.GetCompany(), FormTypeEx, ref _initialValue);
                // Row 0 of the header table receives the default series and number.
                DBDataSource dbDataSource = oForm.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                dbDataSource.SetValue("Series", 0, series.ToString());
                dbDataSource.SetValue("DocNum", 0, _initialValue.ToString());
                oForm.Freeze(false);
                // Started last, so its own freeze and resize act on a form that is already shown
                // and unfrozen.
                resizeThread?.Start();
            }
        }

        // Each combo shows only descriptions; the type check limits this to forms of this form's
        // type.
        private void InitializeComboBoxControls(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("SeriesCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                (form.Items.Item("StatusCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                (form.Items.Item("CplTypCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                (form.Items.Item("TrsTypCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }

        // Opens the cplTrsTab folder as the starting tab.
        private void SelectDefaultFolder(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                var item = form.Items.Item("cplTrsTab");
                (item.Specific as Folder).Select();
            }
        }

        // Sets a translated caption and adds a single QC entry for creating a QC test.
        private void InitializeYouCanAlsoButton(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                var buttonCombo = form.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                buttonCombo.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_YouCanAlso");
                buttonCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                buttonCombo.ValidValues.Add("QC", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Complaint_CreateQCTest"));
            }
        }

        internal partial class Controls
        {
            internal class Transaction
            {
                internal class Batches
                {
                    internal class Columns
                    {
                    }
                }

                internal class SerialNumbers
                {
                    internal class Columns
                    {
                    }
                }

                internal class Reasons
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class Action
            {
            }

            internal class Notes
            {
            }

            internal partial class Attachments
            {
                internal class Columns
                {
                }

                /// <summary>
                /// Runs once, before the first use of Attachments, and sets tabDash.
                /// </summary>
                static Attachments()
                {
                    tabDash = "tabDash";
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
            internal class Header
            {
            }

            internal class Transaction
            {
            }

            internal class Action
            {
            }

            internal class DocumentNoTypes
            {
            }
        }

        internal class ContextMenu
        {
        }
    }
}
