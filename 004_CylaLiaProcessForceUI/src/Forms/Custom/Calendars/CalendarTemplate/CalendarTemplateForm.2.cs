/*
 * Prepares the calendar template form when it opens. While the form is frozen, it selects the
 * working-hours tab, makes the day column of the working-hours matrix show descriptions, fills the
 * action combo button with three translated choices, and adds user-defined fields taken from a
 * calendar template document. Any exception is shown on the status bar and registered, not
 * rethrown, so the finally block always makes the form visible and unfreezes it. GetScalingData
 * gives the base class the item IDs to include when resizing.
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
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using DManager = CylaLia.Core.DocumentsManagement.DocumentsManager;
using Task = System.Threading.Tasks.Task;
using ModelClass = UI.ResourceCalendarChart.Model.WorkingTime;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.CalendarTemplate
{
    /// <summary>
    /// Form type "DORBEFEN_CLTMP" needs the Resource licence type.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/CalendarTemplate/DORBEFEN_CalendarTemplateForm.xml", new string[] { "DORBEFEN_CLTMP" }, RequiredLicenceType.Resource)]
    internal class CalendarTemplateForm : AbstractFormInitializer
    {
        public CalendarTemplateForm(Application application) : base(application)
        {

        }
        // All setup runs inside one try block. A failure at any step skips the steps after it, but
        // the form is still shown.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while several items change. The matching
                // Freeze(false) sits in finally, so it runs even after an exception.
                form.Freeze(true);
                (form.Items.Item("WrkHrsTab").Specific as Folder).Select();
                (form.Items.Item("WrkHrsMtx").Specific as Matrix).Columns.Item("DayCol").ExpandType = BoExpandType.et_DescriptionOnly;
                // If this call fails, control jumps to catch and the document and user-field steps
                // below are skipped.
                this.InitializeYouCanAlsoButton(form);

                // The document is created with an empty string as its first argument and is used
                // only as input to InitializeUserFields. The as-cast gives null if the created
                // object is not an ICalendarTemplate.
                ICalendarTemplate document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oCalendarTemplate) as ICalendarTemplate;

                // form is passed by ref, so this call may replace the reference. The finally block
                // then works on whatever form refers to afterwards.
                UDFInitializator.InitializeUserFields(document, ref form);
            }
            catch (Exception ex)
            {
                // The exception is swallowed here. The user sees the translated init-error message
                // together with ex.Message, and the error is also registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after both success and failure, so a partly initialized form is still
                // displayed.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Lists the item IDs the base class scales. The Rectangle and the three matrices get two
        // true flags, while the buttons, label and text box get a single false.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1",    false),
                new Control("2",    false),
                new Control("Rectangle"
                                ,true
                                ,true),
                new Control("HolidsMtx"
                                ,true
                                ,true),
                new Control("WrkHrsMtx"
                                ,true
                                ,true),
                new Control("WrkHExMtx"
                                ,true
                                ,true),
                new Control("YouCanBtn" ,false),
                new Control("TilDatLbl" ,false),
                new Control("TilDatTbx" ,false)
            };
        }

        // Fills the action combo button. Each entry pairs a short value code with a translated
        // description.
        private void InitializeYouCanAlsoButton(Form form)
        {
            // The combo is set up only when the form's TypeEx equals this initializer's
            // FormTypeEx. For any other form type, nothing is added.
            if (form.TypeEx == FormTypeEx)
            {
                ButtonCombo btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                // With description-only expansion, the user sees the translated texts rather than
                // the value codes CH, RE and CW.
                btn.ExpandType = BoExpandType.et_DescriptionOnly;
                // The three entries are added in a fixed order, which is also the order they
                // appear in the dropdown.
                btn.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_CopyHolidays"));
                btn.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_RemoveOldExceptions"));
                btn.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
            }
        }

        // Nested holders grouped by matrix: working hours, working-hour exceptions and holidays.
        // As written here, they declare no members.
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

        // Groups user data source holders by the header and each of the three matrices. They hold
        // no members here.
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

        // Empty holder kept alongside the other nested groupings.
        internal class ContextMenus
        {
        }
    }

}
