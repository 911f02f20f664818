/*
 * Builds the qualification form when it opens. The initializer reads qualification entries through
 * QualificationManager, loads them into the form and then adds an empty row, all while the form is
 * frozen. Any exception goes to the shared handler instead of propagating, and the form is made
 * visible and unfrozen whether or not the load succeeds.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using CylaLia.ProcessForce.Code;
    using CylaLia.Core.UI.Attributes;
    using SAPbouiCOM;

    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Registers this initializer for the "DORBEFEN_Qualifctn" form type, bound to the "DORBEFEN_Qual"
    /// object. It needs both the PlantMaintenance and Standard licences.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_Qualifctn", "UI/Forms/Custom/PlantMaintenance/Qualification/QualificationForm.xml", new[] { "DORBEFEN_Qual" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    class QualificationForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Only hands the application to the base initializer; this class keeps no state of its
        // own.
        public QualificationForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        // The three QualificationManager calls run in order: the list read from the database is
        // passed straight to LoadData, and AddEmptyRow is called only after LoadData has returned.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while rows are written. The finally block
                // always pairs it with Freeze(false).
                form.Freeze(true);
                List<QualificationEntry> qualifications = QualificationManager.GetDatabaseData();
                QualificationManager.LoadData(form, qualifications);
                QualificationManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // The exception is reported rather than rethrown. If the read or load fails, the
                // form still opens, with whatever was filled before the failure.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs on both paths, so a failed load never leaves the form
                // hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Controls.Data.Columns and the Data and DeletedData groups under DataSources.DataTables
        // follow the same nesting. As shown, each declares only a public parameterless
        // constructor.
        internal class Controls
        {
            public Controls() { }
            internal class Data
            {
                public Data() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        internal class DataSources
        {
            public DataSources() { }
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
            internal class DataTables
            {
                public DataTables() { }
                internal class Data
                {
                    public Data() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
                internal class DeletedData
                {
                    public DeletedData() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }
    }
}
