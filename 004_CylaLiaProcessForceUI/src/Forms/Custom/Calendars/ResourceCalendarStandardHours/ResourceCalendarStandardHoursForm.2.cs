/*
 * Initializes the resource calendar standard hours form and provides two helpers for its
 * configuration record. IsConfigurationAvailable checks whether the "@DORBEFEN_ORSH" table holds a
 * row with a non-empty Code. CreateConfiguration adds a record with code and name "00000001" that
 * sets a working day from 08:00 to 17:00 for Monday through Friday.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours;

using System;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours
{
    using CylaLia.Core.DI.Database;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    /// <summary>
    /// Opened for the DORBEFEN_RscCalStdHrs form type, gated by the StandardHours and Administrator
    /// licence types.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/ResourceCalendarStandardHours/ResourceCalendarStandardHoursForm.xml", new string[] { "DORBEFEN_RscCalStdHrs" }, RequiredLicenceType.StandardHours, RequiredLicenceType.Administrator)]
    internal class ResourceCalendarStandardHoursForm : AbstractFormInitializer
    {
        public ResourceCalendarStandardHoursForm(Application application)
            : base(application)
        {

        }

        // The form stays frozen while it is set up; the finally block always makes it visible
        // through VisibleEx and unfreezes it.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal static void CreateConfiguration()
        {
            // Creates a new, unsaved document of object type DORBEFEN_MIORSH; nothing is stored
            // until Add is called.
            IResourceCalendarStandardHours userFriendlyStandardHoursConfiguration = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_MIORSH);
            userFriendlyStandardHoursConfiguration.Code = "00000001";
            userFriendlyStandardHoursConfiguration.Name = "00000001";

            // The start and end fall on the same day, 08:00 and 17:00, a nine-hour span. Every
            // weekday reuses the same pair.
            var startDate = new DateTime(2018, 05, 01, 08, 00, 00);
            var endDate = new DateTime(2018, 05, 01, 17, 00, 00);
            userFriendlyStandardHoursConfiguration.U_MondayStart = startDate;
            userFriendlyStandardHoursConfiguration.U_MondayEnd = endDate;
            userFriendlyStandardHoursConfiguration.U_TuesdayStart = startDate;
            userFriendlyStandardHoursConfiguration.U_TuesdayEnd = endDate;
            userFriendlyStandardHoursConfiguration.U_WednesdayStart = startDate;
            userFriendlyStandardHoursConfiguration.U_WednesdayEnd = endDate;
            userFriendlyStandardHoursConfiguration.U_ThursdayStart = startDate;
            userFriendlyStandardHoursConfiguration.U_ThursdayEnd = endDate;
            userFriendlyStandardHoursConfiguration.U_FridayStart = startDate;
            userFriendlyStandardHoursConfiguration.U_FridayEnd = endDate;
            // Saturday and Sunday fields are not assigned before the record is added.
            userFriendlyStandardHoursConfiguration.Add();
        }

        internal static bool IsConfigurationAvailable()
        {
            var recordset = new QueryManager();
            recordset.SimpleTableName = "@DORBEFEN_ORSH";
            recordset.SetSimpleResultFields(new[] { "Code" });
            // The using block disposes the recordset on every return path.
            using (var queryRecordset = recordset.ExecuteSimpleParameters(""))
            {
                // Returns true only when at least one row exists and the first row's Code is
                // non-empty; later rows are not read.
                if (queryRecordset.RecordCount == 0)
                {
                    return false;
                }

                var value = queryRecordset.Fields.Item("Code").Value;
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }

                return true;
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
    }
}
