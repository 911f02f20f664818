/*
 * Prepares the resource calendar view form. InitializeForm freezes the form, gives each legend
 * text box its background colour, loads the previous and next pictures and sets a translated menu
 * caption. It then hands the rest of the layout to ResourceCalendarLayoutManager. Any exception is
 * shown on the status bar and registered, and the finally block then shows and unfreezes the form.
 * GetScalingData tells the resizing logic which items to adjust, using the IDs from the nested
 * Controls class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.ProcessForce.Tools.Main;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarView
{
    /// <summary>
    /// Binds form type DORBEFEN_RscCalView to its XML layout, the DORBEFEN_RCVW entry and the
    /// ResourceCalendar and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_RscCalView", "UI/Forms/Custom/Calendars/ResourceCalendarView/DORBEFEN_ResourceCalendarViewForm.xml", new[] { "DORBEFEN_RCVW" }, RequiredLicenceType.ResourceCalendar, RequiredLicenceType.Standard)]
    internal class ResourceCalendarViewForm : AbstractFormInitializer
    {
        public ResourceCalendarViewForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Each colour text box gets a fixed BackColor integer, so the legend shows one
                // colour each for standard, working, holiday and exception days.
                form.Items.Item(Controls.Calendar.StandardDaysColorTextBox).BackColor = 0xCCFFFF;
                form.Items.Item(Controls.Calendar.WorkingDaysColorTextBox).BackColor = 0xE1E1F0;
                form.Items.Item(Controls.Calendar.HolidaysColorTextBox).BackColor = 0x95FAFF;
                form.Items.Item(Controls.Calendar.ExceptionsDaysColorTextBox).BackColor = 0x9FF4DF;
                (form.Items.Item(Controls.Calendar.PreviousImage).Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                (form.Items.Item(Controls.Calendar.NextImage).Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                // The caption of the ConfStdHours menu entry is replaced with its translated text.
                form.Menu.Item("ConfStdHours").String = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ConfigureStandardHours");
                // Called last and inside the try, so the layout manager works on a frozen form,
                // and any failure it raises is reported like the steps above.
                ResourceCalendarLayoutManager.InitializeForm(form);
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // The calendar container carries two true flags, while each legend label and colour
            // box carries a single false; every ID must exist on the form.
            return new List<Control>
    {
        new Control(Controls.Calendar.Container, true, true),
        new Control(Controls.Calendar.StandardDaysLabelContaner, false),
                    new Control(Controls.Calendar.StandardDaysColorTextBox, false),
                    new Control(Controls.Calendar.WorkingDaysLabelContainer, false),
                    new Control(Controls.Calendar.WorkingDaysColorTextBox, false),
                    new Control(Controls.Calendar.HolidaysLabelContainer, false),
                    new Control(Controls.Calendar.HolidaysColorTextBox, false),
                    new Control(Controls.Calendar.ExceptionsDaysLabelContainer, false),
                    new Control(Controls.Calendar.ExceptionsDaysColorTextBox, false)
    };
        }

        // Item IDs passed to form.Items.Item and to the scaling list; they must match the IDs in
        // the XML layout named in the attribute.
        internal class Controls
        {
            internal class Calendar
            {
                internal const string Container = "Calendar";
                internal const string StandardDaysLabelContaner = "StdDysLbl";
                internal const string StandardDaysColorTextBox = "StdDysTbx";
                internal const string WorkingDaysLabelContainer = "WrkDysLbl";
                internal const string WorkingDaysColorTextBox = "WrkDysTbx";
                internal const string HolidaysLabelContainer = "HldDysLbl";
                internal const string HolidaysColorTextBox = "HldDysTbx";
                internal const string ExceptionsDaysLabelContainer = "ExcDysLbl";
                internal const string ExceptionsDaysColorTextBox = "ExcDysTbx";
                internal const string PreviousImage = "PrevImg";
                internal const string NextImage = "NextImg";

                internal class Columns
                {
                }
            }
        }

        // Grouping classes for data table, user data source and context menu names; none declares
        // a member here.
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

        internal class ContextMenu
        {
        }
    }
}
