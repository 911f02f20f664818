/*
 * Collects error messages in a static list and shows them in a form that this initializer
 * prepares. Callers use ClearErrors and AddError before the form opens. When it opens,
 * InitializeForm freezes the form, SetErrors writes the messages as one numbered text into the
 * "Errors" user data source, and the form is then shown and unfrozen. The list stays filled after
 * display until ClearErrors runs.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using BoDataType = SAPbouiCOM.BoDataType;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    using Core.DI.Tools;
    using System.Text;
    using CylaLia.Core;
    using CylaLia.Core.DI.Tools;

    [LoadForm("DORBEFEN_OrdRcmErr", "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml", new[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.MRP, RequiredLicenceType.GUI)]
    internal class OrderRecommendationErrorsForm : AbstractFormInitializer
    {
        public OrderRecommendationErrorsForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds off redraws while the text is set; the finally block unfreezes
                // and shows the form even if SetErrors throws, so the form still appears after the
                // error is reported.
                form.Freeze(true);
                SetErrors(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Numbers messages from 1, one per line, e.g. "A" and "B" become "#1: A" and "#2: B"; an
        // empty list writes an empty string.
        private void SetErrors(Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource errors = userDataSources.Item("Errors");

            try
            {
                int i = 1;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (string error in Errors)
                {
                    sb.AppendLine(String.Format("#{0}: {1}", i, error));
                    i++;
                }
                errors.ValueEx = sb.ToString();
            }
            finally
            {
                // The three COM objects fetched above are released here, whether or not the value
                // was written.
                Memory.ReleaseComObject(errors);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
        // Static, so every instance of this form reads the same list.
        private static List<string> Errors = new List<string>(1);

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

        public static void ClearErrors()
        {
            Errors.Clear();
        }
        // No null or duplicate check: a repeated message is listed again under its own number.
        public static void AddError(string error)
        {
            Errors.Add(error);
        }

        static OrderRecommendationErrorsForm()
        {
            Errors = new List<string>(1);
        }
    }
}
