/*
 * Shows a numbered list of error messages in a form. The messages live in a static list shared by
 * every instance: AddError appends to it and ClearErrors empties it. When the form is initialized,
 * InitializeForm freezes it and SetErrors joins the list into one text value on the "Errors" user
 * data source. The form is then made visible and unfrozen even if that step fails. The text is
 * built only at initialization, so errors must be added before the form is opened.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SystemTables;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.HeaderInitializer;
using CylaLia.ProcessForce.API.SystemPermissions;
using CylaLia.ProcessForce.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Text;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    [LoadForm("UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml", new string[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.PLANNING, RequiredLicenceType.STANDARD)]
    partial class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
        public OrderRecommendationErrorsForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the text value is written.
                form.Freeze(true);
                SetErrors(form);
            }
            catch (System.Exception ex)
            {
                // The failure is reported here and not rethrown, so the finally block still shows
                // the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetErrors(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var errorsDataSource = userDataSources.Item("Errors");
            try
            {
                // Numbering starts at 1. For example, errors "A" and "B" give "#1: A" and "#2: B"
                // on separate lines, each ending in a newline. An empty list writes an empty
                // string.
                int i = 1;
                StringBuilder sb = new StringBuilder();
                foreach (string error in Errors)
                {
                    sb.AppendLine($"#{i}: {error}");
                    i++;
                }
                errorsDataSource.ValueEx = sb.ToString();
            }
            finally
            {
                // These objects are released in the reverse order they were obtained, and this
                // runs even if writing the value throws.
                Memory.ReleaseComObject(errorsDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        // The list is static, so its entries outlast each form and stay until ClearErrors runs.
        // The capacity of 1 is only a starting size.
        private static readonly List<string> Errors = new List<string>(1);

        [Log]
        public static void ClearErrors()
        {
            Errors.Clear();
        }

        [Log]
        public static void AddError(string error)
        {
            Errors.Add(error);
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }
    }
}
