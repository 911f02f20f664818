/*
 * Opens the inspection method form. While the form is frozen, MethodManager fetches database data,
 * loads it into the form and adds an empty row. An exception from any of these steps is registered
 * and displayed instead of thrown, and the finally block makes the form visible and unfreezes it.
 * The nested classes declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Records.PLanMaintenance.Inspection;
    using SAPbobsCOM;
    using SAPbouiCOM;
    /// <summary>
    /// Loaded for the DORBEFEN_InsMethod object and only when both ProcessForce and PlantMaintenance
    /// licences are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Method/MethodForm.xml", new string[] { "DORBEFEN_InsMethod" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.PlantMaintenance)]
    partial class MethodForm : AbstractFormInitializer
    {
        public MethodForm(Application application)
            : base(application)
        { }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing keeps the form from redrawing mid-load; only the finally block
                // unfreezes it.
                form.Freeze(true);
                var data = MethodManager.GetDatabaseData();
                MethodManager.LoadData(form, data);

                // Skipped when GetDatabaseData or LoadData throws, so a failed load leaves no
                // empty row.
                MethodManager.AddEmptyRow(form);
            }
            catch (Exception e)
            {
                // Not rethrown; the form is still shown after the message.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Shown before unfreezing, whether or not loading succeeded.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {

            internal class Data
            {

                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {

            internal class UserDataSources
            {
            }

            internal class DataTables
            {

                internal class Data
                {

                    internal class Columns
                    {
                    }
                }

                internal class DeletedData
                {

                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
