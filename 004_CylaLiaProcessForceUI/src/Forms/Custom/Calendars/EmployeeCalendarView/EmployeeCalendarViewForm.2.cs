/*
 * Prepares the employee calendar view form. While the form is frozen, it gives four legend text
 * boxes fixed background colors, loads the previous and next arrow images from files under the
 * process's current directory, and then hands the form to EmployeeCalendarLayoutManager. An
 * exception is shown on the status bar and registered, and the form is still shown and unfrozen in
 * finally. GetScalingData lists the calendar item and the legend labels and boxes for the base
 * resizing logic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.UI.Tools;
using DManager = CylaLia.Core.DocumentsManagement.DocumentsManager;
using Task = System.Threading.Tasks.Task;
using ModelClass = UI.ResourceCalendarChart.Model.WorkingTime;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.EmployeeCalendarView
{
    /// <summary>
    /// Form type "DORBEFEN_ECVW" needs the Resource licence type.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/EmployeeCalendarView/DORBEFEN_EmployeeCalendarViewForm.xml", new string[] { "DORBEFEN_ECVW" }, RequiredLicenceType.Resource)]
    internal class EmployeeCalendarViewForm : AbstractFormInitializer
    {
        public EmployeeCalendarViewForm(Application application) : base(application)
        {

        }
        // Legend colors and images are set before the layout manager runs, so any failure in them
        // means the layout manager is not called.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Paired with the Freeze(false) in finally, which runs even after an exception.
                form.Freeze(true);

                // Each legend box gets its own fixed color value. Those values are used exactly as
                // written.
                form.Items.Item("StdDysTbx").BackColor = 13434879;
                form.Items.Item("WrkDysTbx").BackColor = 14803440;
                form.Items.Item("HldDysTbx").BackColor = 9829119;
                form.Items.Item("ExcDysTbx").BackColor = 10482911;
                (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");

                // Called last, after the legend and arrow images are in place. Any exception it
                // raises is handled by the catch below.
                EmployeeCalendarLayoutManager.InitializeForm(form);
            }
            catch (Exception ex)
            {
                // Reports and registers the error without rethrowing, so finally still displays
                // the form.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Only the Calendar item has two true flags. The four legend label and box pairs each get
        // a single false.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("Calendar", true, true),
                new Control("StdDysLbl", false),
                new Control("StdDysTbx", false),
                new Control("WrkDysLbl", false),
                new Control("WrkDysTbx", false),
                new Control("HldDysLbl", false),
                new Control("HldDysTbx", false),
                new Control("ExcDysLbl", false),
                new Control("ExcDysTbx", false)
            };
        }

        // Nested holders for the calendar item, its data table and user data sources. They hold no
        // members here.
        internal class Controls
        {
            internal class Calendar
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Calendar
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
            }
        }
    }
}
