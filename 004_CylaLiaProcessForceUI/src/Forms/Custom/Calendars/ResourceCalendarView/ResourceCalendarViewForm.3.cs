/*
 * Prepares the resource calendar view form. While the form is frozen, it colors four legend text
 * boxes, loads the previous and next arrow images from files relative to the process's current
 * directory, sets the translated text of the ConfStdHours form menu entry, and then hands the form
 * to ResourceCalendarLayoutManager. Exceptions are shown on the status bar and registered, and the
 * form is still made visible and unfrozen in finally. GetScalingData lists the calendar and legend
 * items for the base resizing logic.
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
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI.Tools;
using DManager = CylaLia.Core.DocumentsManagement.DocumentsManager;
using Task = System.Threading.Tasks.Task;
using ModelClass = UI.ResourceCalendarChart.Model.WorkingTime;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarView
{
    /// <summary>
    /// Form type "DORBEFEN_RCVW" needs the Resource licence type.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/ResourceCalendarView/DORBEFEN_ResourceCalendarViewForm.xml", new string[] { "DORBEFEN_RCVW" }, RequiredLicenceType.Resource)]
    internal class ResourceCalendarViewForm : AbstractFormInitializer
    {
        public ResourceCalendarViewForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // The steps run in order. A failure in the colors, images or menu text means the layout
        // manager is never called.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The finally block calls Freeze(false), even after an exception.
                form.Freeze(true);

                // Each legend box gets one fixed color value, used as written.
                form.Items.Item("StdDysTbx").BackColor = 13434879;
                form.Items.Item("WrkDysTbx").BackColor = 14803440;
                form.Items.Item("HldDysTbx").BackColor = 9829119;
                form.Items.Item("ExcDysTbx").BackColor = 10482911;
                (form.Items.Item("PrevImg").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                (form.Items.Item("NextImg").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                // The form's menu must already hold an item with ID ConfStdHours. If it does not,
                // Item throws and the catch below handles it.
                form.Menu.Item("ConfStdHours").String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ConfigureStandardHours");

                // Called after the legend, images and menu text are set.
                ResourceCalendarLayoutManager.InitializeForm(form);
            }
            catch (Exception ex)
            {
                // Shows and registers the error but does not rethrow, so finally still shows the
                // form.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The Calendar has two true flags. Each of the four legend label and box pairs gets a
        // single false.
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

        // Nested holders for the calendar item, its data table and user data sources. They declare
        // no members here.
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

        // Empty holder for context menu names.
        internal class ContextMenu
        {
        }
    }

}
