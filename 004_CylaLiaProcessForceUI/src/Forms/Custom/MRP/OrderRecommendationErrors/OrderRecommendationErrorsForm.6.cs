/*
 * Keeps error messages in a static list shared by every instance and, when the form opens, writes
 * them as one numbered block of text into the form's "Errors" user data source. Callers fill the
 * list through the static ClearErrors and AddError methods before the form is initialized;
 * InitializeForm then fills the form while it is frozen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools.Code;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourceSchedules;
using CylaLia.ProcessForce.API.ObjectTypeAddition;
using CylaLia.Core.Converters;
using CylaLia.ProcessForce.API.ObjectTypeAddition.Interfaces;
using CylaLia.Core;
using CylaLia.Core.ToDo.ArchonSelectDataTransport;
using CylaLia.ProcessForce;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors
{
    [LoadForm("DORBEFEN_OrdRcmErr", "UI/Forms/Custom/MRP/OrderRecommendationErrors/OrderRecommendationErrorsForm.xml", new string[] { "DORBEFEN_OrdRecErrors" }, RequiredLicenceType.PROCESSFORCE_NEXTMRP, RequiredLicenceType.PROCESSFORCE)]
    partial class OrderRecommendationErrorsForm : AbstractFormInitializer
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
                // Freezing holds off redraw while the text is written; the finally block unfreezes
                // and shows the form even when SetErrors throws, so a failure still leaves a
                // visible form.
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

        // Writes one line per message, numbered from 1: messages "A" and "B" give "#1: A" then
        // "#2: B", each ending in a line break; an empty list writes an empty string.
        private void SetErrors(Form form)
        {
            var dataSources = form.DataSources;
            var userSoruces = dataSources.UserDataSources;
            var errorsDataSource = userSoruces.Item("Errors");
            try
            {
                var i = 1;
                StringBuilder sb = new StringBuilder();
                foreach (var error in Errors)
                {
                    sb.AppendLine(string.Format("#{0}: {1}", i, error));
                    i++;
                }
                errorsDataSource.ValueEx = sb.ToString();
            }
            finally
            {
                // The three COM objects are released in the reverse of the order they were
                // fetched, and in finally so they are released even if setting the value fails.
                Memory.ReleaseComObject(errorsDataSource);
                Memory.ReleaseComObject(userSoruces);
                Memory.ReleaseComObject(dataSources);
            }
        }


        static OrderRecommendationErrorsForm()
        {
            // The list is static, so it starts empty once and is shared by all instances.
            Errors = new List<string>(1);
        }

        // SetErrors never empties the list, so messages build up across form openings until this
        // is called.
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
