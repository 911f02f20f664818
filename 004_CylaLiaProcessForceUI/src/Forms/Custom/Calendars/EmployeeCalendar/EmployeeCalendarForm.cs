/*
 * Sets up the Employee Calendar form when it loads and supplies the item list used for resizing
 * it. InitializeForm runs with the form frozen: it turns off one menu, opens the working-hours
 * tab, fills the option button and adds user fields. Afterwards the form is shown and unfrozen
 * whether or not these steps succeeded. Errors go to the status bar and the error register and are
 * not rethrown.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// The attribute ties this initializer to its form XML and unique-ID postfix, and requires the
    /// employee calendar licence.
    /// </summary>
    [LoadForm("DORBEFEN_EmpCalendar", PostFix: "DORBEFEN_EMCAL", Path: "UI/Forms/Custom/Calendars/EmployeeCalendar/DORBEFEN_EmployeeCalendarForm.xml", LicenceRequired1: PFLicenceTypes.PF_EMPLOYEE_CALENDAR)]
    internal class EmployeeCalendarForm : AbstractFormInitializer
    {
        public EmployeeCalendarForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while several items change; the finally block undoes
                // it, so a failed step cannot leave the form frozen or hidden.
                form.Freeze(true);
                form.EnableMenu("1283",false);
                (form.Items.Item("WrkHrsTab").Specific as Folder).Select();
                (form.Items.Item("WrkHrsMtx").Specific as Matrix).Columns.Item("DayCol").ExpandType = BoExpandType.et_DescriptionOnly;
                // The method itself skips forms whose TypeEx differs from this initializer's.
                InitializeYouCanAlsoButton(form);
                // A new EmployeeCalendar document from the factory supplies the user fields to set
                // up on the form; the form is passed by ref, so the call may replace the
                // reference.
                UDFInitializator.InitializeUserFields((IEmployeeCalendar) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar), ref form);
            }
            catch (Exception e)
            {
                // Failures are reported here rather than thrown, so the finally block still shows
                // the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // Item UIDs with flags for the resizing support: the rectangle and the three matrices
            // have both flags true, while the buttons and the till-date label and text box have a
            // single false.
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("Rectangle", true, true),
                new Control("HolidsMtx", true, true),
                new Control("WrkHrsMtx", true, true),
                new Control("WrkHExMtx", true, true),
                new Control("YouCanBtn", false),
                new Control("TilDatLbl", false),
                new Control("TilDatTbx", false)
            };
        }

        private void InitializeYouCanAlsoButton(Form form)
        {
            // Only the form type this initializer handles gets the option list; other types keep
            // the button as loaded.
            if (form.TypeEx != FormTypeEx) return;
            var btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
            btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton");
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
            // Each entry pairs a two-letter code, which is the value a selection yields, with a
            // translated caption; et_DescriptionOnly shows only the captions.
            btn.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton_CopyHolidays"));
            btn.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton_RemoveOldExceptions"));
            btn.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
        }

        #region Properties

        /// <summary>
        /// Empty containers that group names by matrix: working hours, their exceptions and
        /// holidays.
        /// </summary>
        internal class Controls
        {
            internal class WorkingHours
            {
                internal class Columns
                {
                }
            }

            internal class WorkingHoursExceptions
            {
                internal class Columns
                {
                }
            }

            internal class Holidays
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class WorkingHours
                {
                }

                internal class WorkingHoursExceptions
                {
                }

                internal class Holidays
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }

        #endregion
    }
}
