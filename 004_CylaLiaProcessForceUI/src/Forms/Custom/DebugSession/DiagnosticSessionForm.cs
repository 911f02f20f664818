/*
 * Builds the "DiagSession" form. It shows a translated diagnostic note and lists the JSON
 * configuration files kept in a Diagnostics folder beside the add-on's assembly. Each file becomes
 * a row of the Actions table with a readable name and its full path, and the row named "Standard"
 * is preselected in the grid. Errors while reading the folder or filling the grid are passed to
 * ExceptionHandler, so the form still opens with its note.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DebugSession
{
    [LoadForm("DiagSession", "UI/Forms/Custom/DebugSession/DiagnosticSessionForm.xml", new[] { "CT_Diag" }, RequiredLicenceType.Base)]
    public class DiagnosticSessionForm : AbstractFormInitializer
    {
        #region MyRegion
        public DiagnosticSessionForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The folder is resolved relative to the loaded assembly's location, not the process
            // working directory.
            string dirPath = Path.GetDirectoryName(this.GetType().Assembly.Location);

            string diagNote = Translation.GetTranslatedMessage("DORBEFEN_DiagnosticNote");

            // The note is set before the try block, so it appears even if listing the files fails.
            form.DataSources.UserDataSources.Item("SysInfo").ValueEx = diagNote;

            dirPath = Path.Combine(dirPath, "Diagnostics");

            try
            {
                DirectoryInfo info = new DirectoryInfo(dirPath);
                var configs = new List<Tuple<string,string>>();
                // A missing Diagnostics folder makes GetFiles throw, which lands in the catch
                // below and leaves the Actions table empty.
                foreach (FileInfo file in info.GetFiles("*.json"))
                {                       
                    // Display names swap every underscore for a space and drop ".json". For
                    // example, "Full_Trace.json" becomes "Full Trace", while the second item keeps
                    // the full path.
                    configs.Add(new Tuple<string, string>(file.Name.Replace("_", " ").Replace(".json", ""), file.FullName));
                }

                var actions = form.DataSources.DataTables.Item("Actions");
                int aIndex = 0, activeRow = 0;
                foreach (var config in configs)
                {
                    actions.Rows.Add();
                    actions.SetValue("Name", aIndex, config.Item1);
                    actions.SetValue("Path", aIndex, config.Item2);
                    // The match is exact and case-sensitive. If no file is named "Standard", row 0
                    // stays selected, and if several rows match, the last one wins.
                    if (config.Item1 == "Standard")
                    {
                        activeRow = aIndex;
                    }
                    aIndex++;
                }
                // The grid is only touched when at least one file was listed, since clicking a row
                // header on an empty grid has no row to select.
                if (aIndex > 0)
                {
                    var grid = form.Items.Item("Grid").Specific as SAPbouiCOM.Grid;
                    // Single selection mode is set first, so the click on the header of activeRow
                    // selects exactly that one row.
                    grid.SelectionMode = BoMatrixSelect.ms_Single;
                    grid.Columns.Item("RowsHeader").Click(activeRow);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }
        #endregion MyRegion

        #region MyRegion
        internal class Controls
        {
            #region MyRegion
            public Controls() 
            {
            }

            #endregion MyRegion
        }
        #endregion MyRegion

        #region MyRegion
        public class UserDataSources
        {
            #region MyRegion
            public UserDataSources() 
            {
            }

            #endregion MyRegion
        }
        #endregion MyRegion
    }
}
