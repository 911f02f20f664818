/*
 * Prepares the resource calendar form when it opens. While the form is frozen, it disables menu
 * 1283, selects the working-hours tab, sets the working-hours day column to show descriptions,
 * fills the action combo button, and adds user-defined fields from a resource calendar document.
 * It then resizes the form so it is never smaller than the base-class values originalXmlWidth and
 * originalXmlHeight. Exceptions are shown and registered but not rethrown, and finally always
 * shows and unfreezes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI.Tools;
using DManager = CylaLia.Core.DocumentsManagement.DocumentsManager;
using Task = System.Threading.Tasks.Task;
using ModelClass = UI.ResourceCalendarChart.Model.WorkingTime;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Calendars.TimesheetLogin;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// Binds the form XML to form type "DORBEFEN_RSCAL"; the form is only offered when the Resource
    /// licence type is held.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml", new string[] { "DORBEFEN_RSCAL" }, RequiredLicenceType.Resource)]
    internal class ResourceCalendarForm : AbstractFormInitializer
    {
        public ResourceCalendarForm(Application application) : base(application)
        {

        }
        // All steps share one try block. The resize runs only if every earlier step succeeded.
        public override void InitializeForm(Form form)
        {
            try
            {
                // The finally block holds the matching Freeze(false), so it runs on every path.
                form.Freeze(true);
                // Disabled first, so the menu stays off even when a later step fails.
                form.EnableMenu("1283", false);
                (form.Items.Item("WrkHrsTab").Specific as Folder).Select();
                (form.Items.Item("WrkHrsMtx").Specific as Matrix).Columns.Item("DayCol").ExpandType = BoExpandType.et_DescriptionOnly;
                // Has an effect only when the form's TypeEx equals this initializer's FormTypeEx.
                this.InitializeYouCanAlsoButton(form);

                // The document is created with an empty string as its first argument and only
                // feeds InitializeUserFields.
                IResourceCalendar document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oResourceCalendar);

                // Passed by ref, so later lines, including the resize and finally, use whatever
                // form refers to after this call.
                UDFInitializator.InitializeUserFields(document, ref form);

                // Wraps the resize in its own freeze and unfreeze pair, on top of the freeze taken
                // at the start.
                form.Freeze(true);
                // Takes the larger of the current size and the stored size. For example, a height
                // of 400 with originalXmlHeight 520 gives 520, while a height of 600 stays 600.
                int requiredHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int requiredWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                // The form can only grow here, never shrink, because each dimension is at least
                // its current value.
                form.Resize(requiredWidth, requiredHeight);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                // Reports and registers the error without rethrowing, so the resize is skipped but
                // the form is still shown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after success and failure alike.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The matrices and the Rectangle get two true flags. The buttons, label and text box get
        // one false.
        public override List<Control> GetScalingData()
        {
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

        // Adds the CH, RE and CW entries with translated descriptions, but only for a form of this
        // initializer's own type.
        private void InitializeYouCanAlsoButton(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ButtonCombo btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                // Description-only expansion shows the user the translated texts instead of the
                // codes.
                btn.ExpandType = BoExpandType.et_DescriptionOnly;
                btn.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyHolidays"));
                btn.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_RemoveOldExceptions"));
                btn.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
            }
        }

        // Per-matrix nested holders with no members in this code.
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

        // Empty holder for header choose-from-list names.
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }
    }

}
