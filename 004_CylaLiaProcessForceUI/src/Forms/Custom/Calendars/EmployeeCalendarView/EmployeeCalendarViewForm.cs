/*
 * Prepares the Employee Calendar View form as it loads. It colours four day-type text boxes, loads
 * the previous and next arrow images and hands the form to EmployeeCalendarLayoutManager for the
 * calendar layout. This work runs with the form frozen, and errors go to the status bar and the
 * error register. The form is shown and unfrozen at the end in every case. GetScalingData lists
 * the items that follow resizing.
 */
using CylaLia.Core.DI.Database;
using diui = CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Calendars;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using diex = CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.EmployeeCalendarView
{
    [LoadForm(
        FormBaseName:"DORBEFEN_EmpCalView",
        PostFix:"DORBEFEN_ECVW",
        Path:"UI/Forms/Custom/Calendars/EmployeeCalendarView/DORBEFEN_EmployeeCalendarViewForm.xml",
        LicenceRequired1:PFLicenceTypes.PF_EMPLOYEE_CALENDAR)]
    internal class EmployeeCalendarViewForm : AbstractFormInitializer
    {
        public EmployeeCalendarViewForm(Application application) : 
            base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Each day-type text box beside its label gets its own fixed colour, set before
                // the layout manager runs.
                form.Items.Item("StdDysTbx").BackColor = 0xCCFFFF;
                form.Items.Item("WrkDysTbx").BackColor = 0xE1E1F0;
                form.Items.Item("HldDysTbx").BackColor = 0x95FAFF;
                form.Items.Item("ExcDysTbx").BackColor = 0x9FF4DF;

                (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(System.Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");

                // Runs last, after the colours and images are in place, and still inside the
                // frozen state; the images above are resolved from the process's current
                // directory, so the UI folder must be found there.
                EmployeeCalendarLayoutManager.InitializeForm(form);
            }
            catch (Exception e)
            {
                diui.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                diex.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs even after an error, so the user still gets the form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only the calendar item has both flags true; the four labels and text boxes each have a
        /// single false.
        /// </summary>
        public override List<Control> GetScalingData() => new List<Control>
        {
            new Control("Calendar", true, true),
            new Control("StdDysLbl", false),
            new Control("StdDysTbx", false),
            new Control("WrkDysLbl", false),
            new Control("WrkDysTbx", false),
            new Control("HldDysLbl", false),
            new Control("HldDysTbx", false),
            new Control("ExcDysLbl", false),
            new Control("ExcDysTbx", false),
        };
        #region Properties

        /// <summary>
        /// Empty containers that group names for the calendar item and its data table.
        /// </summary>
        internal class Controls
        {
            internal class Calendar
            {
                internal class Columns
                {}
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Calendar
                {
                    internal class Columns
                    {}
                }
            }

            internal class UserDataSources
            { }
        }
        #endregion
    }
}
