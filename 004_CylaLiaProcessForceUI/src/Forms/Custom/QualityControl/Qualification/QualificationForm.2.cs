/*
 * Opens the qualification form, DORBEFEN_OQCQ, and fills it with saved data while it is hidden and
 * frozen. On open, InitializeForm reads data through QualificationManager, loads it into the form,
 * then adds an empty row. An error during these steps is reported to the user. The form is still
 * shown and unfrozen afterwards. The nested classes are empty constructor-only nodes for data
 * sources, tables, lists, menus and controls.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.TableAndFields;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/Qualification/QualificationForm.xml", new string[] { "DORBEFEN_OQCQ" }, RequiredLicenceType.AdvancedQualityManagement, RequiredLicenceType.Enterprise)]
    class QualificationForm : AbstractFormInitializer
    {
        public QualificationForm(Application application) : base(application)
        { }

        // The try block runs the read, load and empty-row steps in that order. If one of them
        // throws, the steps after it are skipped.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing at each change while rows are loaded. It
                // must be undone in the finally block.
                form.Freeze(true);

                var qualificationData = QualificationManager.GetDatabaseData();
                QualificationManager.LoadData(form, qualificationData);
                QualificationManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // The exception is registered and its message displayed instead of being rethrown,
                // so the form still opens, possibly with partial data.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs on success and on failure, so a form that threw while loading is never
                // left hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        #region DataSources

        internal class DataSources
        {
            public DataSources()
            { }

            internal class UserDataSources
            {
                public UserDataSources()
                { }
            }

            /// <summary>
            /// Data and DeletedData each nest their own Columns class.
            /// </summary>
            internal class DataTables
            {
                public DataTables()
                { }

                internal class Data
                {
                    public Data()
                    { }

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }
                }

                internal class DeletedData
                {
                    public DeletedData()
                    { }

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }
                }
            }
        }
        #endregion DataSources

        #region ChooseFromLists

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            { }
        }
        #endregion ChooseFromLists

        #region ContextMenu

        internal class ContextMenu
        {
            public ContextMenu()
            { }
        }
        #endregion ContextMenu

        #region Controls

        // Controls.Data.Columns repeats the Data-to-Columns nesting found under DataTables.
        internal class Controls
        {
            public Controls()
            { }

            internal class Data
            {
                public Data()
                { }

                internal class Columns
                {
                    public Columns()
                    { }
                }
            }
        }
        #endregion Controls
    }
}
