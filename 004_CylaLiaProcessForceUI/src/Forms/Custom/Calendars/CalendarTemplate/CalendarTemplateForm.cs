/*
 * Sets up the calendar template form when it opens. Inside a freeze it selects the working-hours
 * tab, makes the day column show descriptions, fills the "you can also" button combo, and attaches
 * user-defined fields based on a newly created calendar template document. A failure during setup
 * is reported on the status bar and registered, yet the form is still made visible and unfrozen.
 * GetScalingData gives the base class item UIDs with their resize flags, and the nested classes
 * mirror the form's item and data source layout.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;

using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

using CylaLia.Core.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;

using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.CalendarTemplate {
    /// <summary>
    /// SAP B1 Form Class
    /// </summary>
    [LoadForm("DORBEFEN_CalTemplate", "UI/Forms/Custom/Calendars/CalendarTemplate/DORBEFEN_CalendarTemplateForm.xml", new[] { "DORBEFEN_CLTMP" }, RequiredLicenceType.CalendarTemplate, RequiredLicenceType.ResourceCalendar)]
    class CalendarTemplateForm : Core.UI.Forms.AbstractFormInitializer {
        #region ctor
        public CalendarTemplateForm(SAPbouiCOM.Application application) : base(application) { }
        #endregion

        #region OnInitializeForm
        // Errors are caught here rather than rethrown, so a partly initialised form is still
        // shown. The finally block runs on both paths, so the form never stays frozen after an
        // exception.
        public override void InitializeForm(SAPbouiCOM.Form form) {
            try {
                form.Freeze(true);

                (form.Items.Item("WrkHrsTab").Specific as Folder).Select();
                (form.Items.Item("WrkHrsMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("DayCol").ExpandType = BoExpandType.et_DescriptionOnly;

                InitializeYouCanAlsoButton(form);
                // The document is created with String.Empty as its first argument. Because the
                // cast uses "as", a returned object of another type would reach the initializer as
                // null rather than throwing here.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate, ref form);
            } catch (Exception e) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion

        #region GetScalingData
        // Lists, by UID, the items the base class handles when scaling. The rectangle and the
        // three matrices use the three-argument Control with both flags true, while the buttons,
        // the label and the text box pass false. What each flag means is defined by Control.
        public override List<Control> GetScalingData() {
            return new List<Control> {
                new Control("1",false),
                new Control("2",false),
                new Control("Rectangle",true,true),
                new Control("HolidsMtx",true,true),
                new Control("WrkHrsMtx",true,true),
                new Control("WrkHExMtx",true,true),
                new Control("YouCanBtn",false),
                new Control("TilDatLbl",false),
                new Control("TilDatTbx",false)
            };
        }
        #endregion

        #region InitializeYouCanAlsoButton
        private void InitializeYouCanAlsoButton(SAPbouiCOM.Form form) {
            // The combo is filled only when the form's type matches this initializer's FormTypeEx,
            // so forms of any other type leave the button untouched.
            if (form.TypeEx == FormTypeEx) {
                var bc = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                bc.Caption = Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                bc.ExpandType = BoExpandType.et_DescriptionOnly;
                // The short codes CH, RE and CW are stored as values. With et_DescriptionOnly set
                // above, users see only the translated descriptions.
                bc.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_CopyHolidays"));
                bc.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_RemoveOldExceptions"));
                bc.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
            }
        }
        #endregion

        #region Item UIDs

        // Nested classes follow the form's layout: one class per matrix (working hours,
        // exceptions, holidays), each with a Columns class, beside groups for data sources and
        // context menus. As shown, they hold only constructors.
        internal class Controls {
            public Controls() { }

            internal class WorkingHours {
                public WorkingHours() { }

                internal class Columns {
                    public Columns() { }
                }
            }
            internal class WorkingHoursExceptions {
                public WorkingHoursExceptions() { }

                internal class Columns {
                    public Columns() { }
                }
            }
            internal class Holidays {
                public Holidays() { }

                internal class Columns {
                    public Columns() { }
                }
            }
        }
        internal class DataSources {
            public DataSources() { }

            internal class UserDataSources {
                public UserDataSources() { }

                internal class Header {
                    public Header() { }
                }
                internal class WorkingHours {
                    public WorkingHours() { }
                }
                internal class WorkingHoursExceptions {
                    public WorkingHoursExceptions() { }
                }
                internal class Holidays {
                    public Holidays() { }
                }
            }
        }
        internal class ContextMenus {
            public ContextMenus() { }
        }

        #endregion
    }
}
