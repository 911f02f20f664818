/*
 * Initializes the resource calendar standard-hours form and provides two static helpers for its
 * stored configuration. InitializeForm only freezes the form and returns. Its finally block still
 * runs, so the form is made visible and unfrozen. CreateConfiguration builds one configuration
 * document with code and name 00000001 and a Monday-to-Friday working day from 8:00 to 17:00, then
 * adds it. IsConfigurationAvailable reads the Code column of the @DORBEFEN_ORSH table and reports
 * whether the first returned row has a non-empty code.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp = global::PostSharp;

    [LoadForm("DORBEFEN_RscCalStdHrs", "UI/Forms/Custom/Calendars/ResourceCalendarStandardHours/ResourceCalendarStandardHoursForm.xml", new string[] { "DORBEFEN_RscCalStdHrs" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce)]
    [PostSharp::Patterns.Diagnostics.Log]
    internal class ResourceCalendarStandardHoursForm : AbstractFormInitializer
    {
        #region Constructors

        public ResourceCalendarStandardHoursForm(SAPbouiCOM.Application application) : base(application)
        {
            return;
        }

        #endregion Constructors

        #region Methods

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // Returning inside try still runs the finally block, so visibility and redraw are
                // restored on this path too.
                return;
            }
            catch (Exception ex)
            {
                // throwError is passed as true. The finally block below still restores visibility
                // and redraw before control leaves this method.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, throwError: true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
            return;
        }

        internal static void CreateConfiguration()
        {
            try
            {
                // The factory is called with an empty first argument and the object type constant,
                // and the result is used through the standard-hours interface.
                API.Documents.Calendars.ResourceCalendar.StandardHours.IResourceCalendarStandardHours document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTO001);
                document.Code = "00000001";
                document.Name = "00000001";

                // Both values share the same day and differ only in the hour. This gives a
                // nine-hour span, from 8 to 17, for each weekday set below.
                var tMorning8 = new DateTime(2018, 5, 1, 8, 0, 0);
                var tAfternoon5 = new DateTime(2018, 5, 1, 17, 0, 0);
                document.U_MondayStart = tMorning8;
                document.U_MondayEnd = tAfternoon5;

                document.U_TuesdayStart = tMorning8;
                document.U_TuesdayEnd = tAfternoon5;

                document.U_WednesdayStart = tMorning8;
                document.U_WednesdayEnd = tAfternoon5;

                document.U_ThursdayStart = tMorning8;
                document.U_ThursdayEnd = tAfternoon5;

                // Saturday and Sunday fields are left unset, so only the five weekdays receive
                // hours here.
                document.U_FridayStart = tMorning8;
                document.U_FridayEnd = tAfternoon5;
                // Add is called once, after every field has been assigned.
                document.Add();
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
            return;
        }

        internal static bool IsConfigurationAvailable()
        {
            try
            {
                CylaLia.Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORSH";
                queryManager.SetSimpleResultFields(new string[] {"Code"});
                CylaLia.Core.DI.Database.CTRecordset resultSet = queryManager.ExecuteSimpleParameters();
                dynamic code;
                // The inner try makes sure the recordset is disposed on every return path,
                // including the two early false results.
                try
                {
                    // An empty result means no configuration exists.
                    if (resultSet.RecordCount == 0) { return false; }

                    // Only the first row's Code is read, so further rows do not affect the result.
                    code = resultSet.Fields.Item("Code").Value;
                    // A null or empty code counts as no configuration, even though a row exists.
                    if (string.IsNullOrEmpty(code)) { return false; }
                    return true;
                }
                finally { if (resultSet != null) (resultSet as IDisposable).Dispose(); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods

        #region Nested Types

        // This class declares no members.
        internal class Controls
        {
            #region Constructors

            public Controls() { }

            #endregion Constructors
        }

        internal class DataSources
        {
            #region Constructors

            public DataSources() { }

            #endregion Constructors

            #region Nested Types

            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources() { }

                #endregion Constructors
            }

            #endregion Nested Types
        }

        #endregion Nested Types
    }
}
