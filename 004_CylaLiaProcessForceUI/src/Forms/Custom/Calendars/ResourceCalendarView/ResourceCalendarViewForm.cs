/*
 * Sets up the resource calendar view form. The LoadForm attribute ties it to its XML layout, menu
 * id and licence types. InitializeForm freezes the form and colours the four legend textboxes for
 * standard, working, holiday and exception days. It also loads the previous and next arrow images
 * and translates the configure-standard-hours menu entry. Building the calendar layout is left to
 * ResourceCalendarLayoutManager. Errors go to the status bar and the exception handler, and the
 * finally block always shows and unfreezes the form.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API;
using System.Globalization;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.DailyRow;
using CylaLia.Core.UI.Forms;
using System.IO;
using CylaLia.ProcessForce.API.UI.Menus;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Calendars.Daily;
using WinDraw = System.Drawing;
using CylaLia.ProcessForce.API.UI.Forms.CustomForms.Others.Calendars.DateWithType;
using CylaLia.ProcessForce.API.Codes;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Tools.Calendars;



namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarView
{
    [LoadForm("DORBEFEN_RscCalView", "UI/Forms/Custom/Calendars/ResourceCalendarView/DORBEFEN_ResourceCalendarViewForm.xml", new string[] { "DORBEFEN_RCVW" }, RequiredLicenceType.ResourceCalendarView, RequiredLicenceType.Standard)]
    internal class ResourceCalendarViewForm : AbstractFormInitializer
    {
        public ResourceCalendarViewForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The BackColor values are plain integers. They must match the colours the layout
                // manager uses for each day type, or the legend no longer explains the calendar.
                form.Items.Item("StdDysTbx").BackColor = 13434879;
                form.Items.Item("WrkDysTbx").BackColor = 14803440;
                form.Items.Item("HldDysTbx").BackColor = 9829119;
                form.Items.Item("ExcDysTbx").BackColor = 10482911;
                (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");

                // Assumes the form's XML defines a menu item with id ConfStdHours; otherwise
                // Menu.Item throws and the catch block reports a form init error.
                form.Menu.Item("ConfStdHours").String = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ConfigureStandardHours");
                
                // Runs last, after colours, images and menu text are set, and while the form is
                // still frozen.
                ResourceCalendarLayoutManager.InitializeForm(form);
            }
            catch (Exception e)
            {
                // Reports and registers the error without rethrowing, so the finally block still
                // shows the form.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Only the Calendar item stretches in both directions. Every legend label and textbox is
        // passed false, so those items keep their size as the form is resized.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<CylaLia.Core.UI.Resizing.Control> {
                new CylaLia.Core.UI.Resizing.Control("Calendar",  true,true),
                new CylaLia.Core.UI.Resizing.Control("StdDysLbl",  false),
                new CylaLia.Core.UI.Resizing.Control("StdDysTbx",  false),
                new CylaLia.Core.UI.Resizing.Control("WrkDysLbl",  false),
                new CylaLia.Core.UI.Resizing.Control("WrkDysTbx",  false),
                new CylaLia.Core.UI.Resizing.Control("HldDysLbl",  false),
                new CylaLia.Core.UI.Resizing.Control("HldDysTbx",  false),
                new CylaLia.Core.UI.Resizing.Control("ExcDysLbl",  false),
                new CylaLia.Core.UI.Resizing.Control("ExcDysTbx",  false)
            };
        }

        // The nested classes are empty. They exist only as name holders for the form's controls,
        // data tables, user data sources and context menu.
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

        internal class ContextMenu
        {
        }
    }
}
