/*
 * Shows collected error messages in a form: callers reset and fill a static list through
 * ClearErrors and AddError, and on initialization SetErrors writes the list as numbered lines into
 * the "Errors" user data source. All instances share the list, so it must be filled before the
 * form opens, and it keeps its contents until cleared.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models.Custom;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Text;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    [LoadForm("DORBEFEN_OrdRcmErr", "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml", new string[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.MRP, RequiredLicenceType.Basic)]
    internal partial class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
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


        public OrderRecommendationErrorsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form stays frozen while the text is set; the finally block shows and
                // unfreezes it even if setting the errors fails.
                form.Freeze(true);
                SetErrors(form);
            }
            catch (Exception ex)
            {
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
            var errorsCell = userDataSources.Item("Errors");
            try
            {
                var i = 1;
                var sb = new StringBuilder();
                foreach (var error in Errors)
                {
                    // Numbering starts at 1, so two errors "a" and "b" give "#1: a" and "#2: b" on
                    // separate lines; an empty list leaves the cell empty.
                    sb.AppendLine($"#{i}: {error}");
                    i++;
                }
                errorsCell.ValueEx = sb.ToString();
            }
            finally
            {
                // Releases the COM objects in reverse order of retrieval, even when writing the
                // value throws.
                Memory.ReleaseComObject(errorsCell);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        static OrderRecommendationErrorsForm()
        {
            // The capacity of 1 is only a starting size; the list grows as errors are added.
            Errors = new List<string>(1);
        }
        public static void ClearErrors()
        {
            Errors.Clear();
        }

        public static void AddError(string error)
        {
            Errors.Add(error);
        }
    }
}
