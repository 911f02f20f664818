/*
 * Shows collected order recommendation error messages in a form. AddError and ClearErrors fill a
 * static list shared by every instance, and InitializeForm reads that list once through SetErrors,
 * writing it as numbered text into the "Errors" user data source, so only errors added before the
 * form opens appear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    [LoadForm("DORBEFEN_OrdRcmErr", "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml", new[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.ProcessForceMrp, RequiredLicenceType.ProcessForceBasic)]
    partial class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
        public OrderRecommendationErrorsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The form is frozen while filling; the finally block unfreezes and shows it even
                // if filling fails.
                form.Freeze(true);
                SetErrors(form);
            }
            catch (Exception ex)
            {
                // Errors are reported to the user instead of being rethrown.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetErrors(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var errorsUserDataSeSource = userDataSources.Item("Errors");

            try
            {
                // Errors "A" and "B" give "#1: A" and "#2: B", each on its own line; an empty list
                // gives empty text.
                var errorCounter = 1;
                var sb = new StringBuilder();
                foreach (var error in Errors)
                {
                    sb.AppendLine($"#{errorCounter}: {error}");
                    errorCounter++;
                }

                errorsUserDataSeSource.ValueEx = sb.ToString();
            }
            finally
            {
                // COM objects are released in reverse order of acquisition, even if the assignment
                // throws.
                Memory.ReleaseComObject(errorsUserDataSeSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        public static void ClearErrors()
        {
            // Without clearing, errors from earlier runs stay in the static list and are shown
            // again.
            Errors.Clear();
        }

        public static void AddError(string error)
        {
            Errors.Add(error);
        }

        static OrderRecommendationErrorsForm()
        {
            // The capacity of 1 is only the starting size; the list grows as errors are added.
            Errors = new List<string>(1);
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
    }
}
