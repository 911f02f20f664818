/*
 * Gathers error messages in a static Errors list that is shared by every instance and shows them
 * on the form as numbered lines. Callers use ClearErrors and AddError to fill the list before the
 * form opens. InitializeForm then freezes the form and writes the text into the "Errors" user data
 * source. If that fails, it reports the exception, and in every case it still shows and unfreezes
 * the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using CylaLia.Core.Attributes;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    [LoadForm("DORBEFEN_OrdRcmErr", "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml",
              new[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.MRP, RequiredLicenceType.Standard)]
    internal partial class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
        public OrderRecommendationErrorsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing holds off redraws while the data source is filled; the finally block
                // undoes it.
                form.Freeze(true);

                SetErrors(form);
            }
            catch (Exception ex)
            {
                // On failure the form still opens, but the text may be empty.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an exception, so the form is never left hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Two errors "a" and "b" give "#1: a", then "#2: b", each on its own line; an empty list
        // gives an empty string.
        private void SetErrors(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var errorsDataSource = userDataSources.Item("Errors");

            try
            {
                var i = 1;
                var errors = new StringBuilder();
                
                foreach(var error in Errors)
                {
                    errors.AppendLine($"#{i}: {error}");
                    i++;
                }

                errorsDataSource.ValueEx = errors.ToString();
            }
            finally
            {
                // Released in reverse order of retrieval, even if building the text throws.
                Core.DI.Tools.Memory.ReleaseComObject(errorsDataSource);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }

        // Because Errors is static, clear it before each new batch, or old messages carry over.
        public static void ClearErrors()
        {
            Errors.Clear();
        }

        public static void AddError(string error)
        {
            // No null or duplicate check is made, so repeated messages each get their own number.
            Errors.Add(error);
        }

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

        static OrderRecommendationErrorsForm()
        {
            // A capacity of 1 is only the starting size; the list grows as errors are added.
            Errors = new List<string>(1);
        }
    }
}
