/*
 * Gathers error messages in a static list shared by every instance, then writes them as one
 * numbered text block into the form's "Errors" user data source when the form initializes. Callers
 * fill the list with ClearErrors and AddError before the form opens, because InitializeForm only
 * reads it. The form stays frozen while it is filled.
 */
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    [LoadForm(
        "DORBEFEN_OrdRcmErr",
        "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml",
        new[] { "DORBEFEN_OrdRecErrors" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.Basic)]
    internal class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
        public OrderRecommendationErrorsForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                SetErrors(form);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs in finally, so the form is shown and unfrozen even when filling the errors
                // fails.
                form.VisibleEx = true;

                form.Freeze(false);
            }

        }

        private void SetErrors(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource UD = userDataSources.Item("Errors");

            try
            {
                // Numbering starts at 1, so errors "a" and "b" become "#1: a" and "#2: b", each on
                // its own line.
                int i = 1;
                StringBuilder sb = new StringBuilder();

                foreach (string error in Errors)
                {
                    sb.AppendLine($"#{i}: {error}");
                    i++;
                }

                // With no errors this is an empty string.
                UD.ValueEx = sb.ToString();
            }
            finally
            {
                // Released in finally so these COM references are freed even if the assignment
                // throws.
                Memory.ReleaseComObject(UD);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        #region Internal members

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }

        #endregion

        #region static members

        // Being static, entries persist across form openings until ClearErrors runs.
        private static List<string> Errors = new List<string>(1);

        public static void ClearErrors()
        {
            Errors.Clear();
        }
        public static void AddError(string error)
        {
            Errors.Add(error);
        }

        #endregion
    }
}
