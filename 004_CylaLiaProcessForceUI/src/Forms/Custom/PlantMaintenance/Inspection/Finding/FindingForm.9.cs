/*
 * Opens the inspection finding form. With the form frozen, FindingManager fetches database data
 * once, loads the header rows and all child data from that same result, then appends an empty
 * header row. Exceptions are registered and displayed instead of propagating, and the form is made
 * visible and unfrozen in the finally block. The nested Controls and DataSources classes group
 * Header, Classes, AllClasses and DeletedData names but declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Records.PLanMaintenance.Inspection;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Tools;
    using SAPbobsCOM;
    using SAPbouiCOM;
    /// <summary>
    /// Loaded for the DORBEFEN_InsFind object and only when both ProcessForce and PlantMaintenance
    /// licences are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new string[] { "DORBEFEN_InsFind" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.PlantMaintenance)]
    class FindingForm : AbstractFormInitializer
    {
        public FindingForm(SAPbouiCOM.Application application)
            : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // Fetched once and shared by both loaders below, so header and child data come
                // from the same read.
                var data = FindingManager.GetDatabaseData();
                FindingManager.LoadHeaderData(form, data);
                // Runs after LoadHeaderData; if header loading throws, child data is not loaded.
                FindingManager.LoadAllChildData(form, data);
               
                // Only a header row is added; no empty child row is appended here.
                FindingManager.AddEmptyHeaderRow(form);

            }
            catch (Exception e)
            {
                // Reported and not rethrown, so the form still opens with whatever loaded before
                // the failure.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                // Unfreezing in finally keeps a loading failure from leaving the form frozen.
                form.Freeze(false);
            }
        }
        internal class Controls
        {

            internal class Header
            {
                internal class Columns
                { }
            }
            internal class Classes
            {
                internal class Columns
                { }
            }
        }

        internal class DataSources
        {

            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class Header
                {

                    internal class Columns
                    {
                    }
                }
                internal class Classes
                {

                    internal class Columns
                    {
                    }
                }
                internal class AllClasses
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
