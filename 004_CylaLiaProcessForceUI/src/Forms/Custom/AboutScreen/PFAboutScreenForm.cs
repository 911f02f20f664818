/*
 * Sets up an SAP Business One About screen. InitializeForm runs on the loaded form, fills its user
 * data sources with add-on, database, server, licence and trial values, and changes which items
 * show and where they sit. The form is frozen during this, and the outer finally always makes it
 * visible and unfrozen, so a failure still leaves a screen showing whatever was filled. The build
 * query, hardware key and trial days each have their own catch, so one failure there does not stop
 * the rest. COM wrappers taken from the form are released in finally blocks, and GetServerTypeName
 * supplies the server text.
 */
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen
{
    [CylaLia.Core.UI.Attributes.LoadForm("AboutScreen", "UI/Forms/Custom/AboutScreen/PFAboutScreenForm.xml", new string[] { "DORBEFEN_AboutScreen"}, RequiredLicenceType.Department, RequiredLicenceType.Department)]
    partial class PFAboutScreenForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Only hands the application to the base initializer; all form setup happens in
        // InitializeForm.
        public PFAboutScreenForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // Masks the raw key state with KEY_PRESSED; Convert.ToBoolean returns true for any nonzero
        // result, so the key counts as pressed whenever that bit is set.
        bool isPressed(short keyState)
        {
            return Convert.ToBoolean(keyState & KEY_PRESSED);
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            try
            {
                form.Freeze(true);
                // Key states are sampled once, while the form initializes, so the modifiers must
                // be held down as the screen opens.
                short virtCodeDebug = PostSharp.ImplementationDetails.Logging.KeyStateQueries.GetKeyStateLogged((int)Interop.User32.VirtualKeys.VK_CONTROL);
                short virtCodeCrash = PostSharp.ImplementationDetails.Logging.KeyStateQueries.GetKeyStateLogged((int)Interop.User32.VirtualKeys.VK_SHIFT);

                bool ctrlPres = isPressed(virtCodeDebug);
                bool shiftPres = isPressed(virtCodeCrash);

                // The Debug item is only ever made visible here, when Ctrl and Shift are both held
                // or a debug session is active; otherwise it keeps the state set by the form XML.
                if ((ctrlPres && shiftPres) || CylaLia.Core.Diagnostics.DiagnosticManager.IsDebugSessionActive(string.Empty))
                {
                    items.Item("Debug").Visible = true;
                }

                // Resolved against Environment.CurrentDirectory, so the image must sit under
                // UI\Images in the working directory that is current when the form opens.
                var imagePath = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\processforce-logo.jpg");
                (items.Item("imgBanner").Specific as SAPbouiCOM.PictureBox).Picture = imagePath;

                // In a hosted environment the build label and box are hidden and the version label
                // and box move 20 units further down; each Item wrapper is released right after
                // use.
                if (Core.Connection.ConnectionHolder.Application.IsHostedEnvironment)
                {
                    SAPbouiCOM.Item lblPFBld = items.Item("lblPFBld");
                    lblPFBld.Visible = false;
                    Core.DI.Tools.Memory.ReleaseComObject(lblPFBld);

                    SAPbouiCOM.Item tbxPFBld = items.Item("tbxPFBld");
                    tbxPFBld.Visible = false;
                    Core.DI.Tools.Memory.ReleaseComObject(tbxPFBld);

                    SAPbouiCOM.Item lblverNum = items.Item("lblverNum");
                    lblverNum.Top = lblverNum.Top + 20;
                    Core.DI.Tools.Memory.ReleaseComObject(lblverNum);

                    SAPbouiCOM.Item tbxverNum = items.Item("tbxverNum");
                    tbxverNum.Top = tbxverNum.Top + 20;
                    Core.DI.Tools.Memory.ReleaseComObject(tbxverNum);
                }

                // These wrappers are released together in the finally below, whether or not the
                // value lookups succeed.
                SAPbouiCOM.DataSource formDatasources = form.DataSources;
                SAPbouiCOM.UserDataSources udss = formDatasources.UserDataSources;
                SAPbouiCOM.UserDataSource PFVer = udss.Item("PFVer");
                SAPbouiCOM.UserDataSource instNum = udss.Item("instNum");
                SAPbouiCOM.UserDataSource SAPVer = udss.Item("SAPVer");
                SAPbouiCOM.UserDataSource DbSer = udss.Item("DbSer");
                SAPbouiCOM.UserDataSource ReqAdnVer = udss.Item("ReqAdnVer");
                SAPbouiCOM.UserDataSource CurrAdnVer = udss.Item("CurrAdnVer");
                SAPbouiCOM.UserDataSource Loc = udss.Item("Loc");
                SAPbouiCOM.UserDataSource HrdKey = udss.Item("HrdKey");
                SAPbouiCOM.UserDataSource TrialDays = udss.Item("TrialDays");
                SAPbouiCOM.UserDataSource PFBuild = udss.Item("PFBuild");

                try
                {
                    // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the suffix
                    // shows the running bitness; the same test picks the setup executable name
                    // below.
                    if (IntPtr.Size == 4)
                        PFVer.Value = ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.AddonVersion + string.Format(" (32-bit)");
                    else
                        PFVer.Value = ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.AddonVersion + string.Format(" (64-bit)");
                    instNum.ValueEx = Core.Connection.ConnectionHolder.Application.Company.InstallationId;
                    // Read now but only formatted into SAPVer after the build lookup.
                    string version = ((Core.Connection.IDIConnection)Core.Connection.ConnectionHolder.UIDIConnection).GetCompany().Version.ToString();

                    string execFile = IntPtr.Size == 4 ? "CylaLia.ProcessForce.Setup.exe" : "CylaLia.ProcessForce.Setup.x64.exe";
                    var sqlCommandPFBuild = "";

                    // The SQL differs by database. HANA uses quoted identifiers and the SBOCOMMON
                    // schema, while SQL Server uses the bracketed SBO-COMMON database. Both read
                    // the SARI row whose InstName equals execFile.
                    if(Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.DST_HANADB) 
                    {
                        sqlCommandPFBuild = String.Format(@"SELECT ""AddOnVer"" FROM ""SBOCOMMON"".SARI WHERE ""InstName"" = '{0}'", execFile);
                    }
                    else
                    {
                        sqlCommandPFBuild = String.Format(@"SELECT AddOnVer FROM [SBO-COMMON].[dbo].[SARI] WHERE InstName = '{0}'", execFile);
                    }
                    
                    var rs = Core.DI.Database.QueryManager.CreateRecordset();
                    try
                    {
                        // Set when SARI has no matching row or an empty AddOnVer; the Extensions
                        // table is then tried, and if it has no row either, PFBuild keeps its
                        // previous value.
                        bool queryBuildVersions = false;
                        rs.DoQuery(sqlCommandPFBuild);
                        if (rs.RecordCount > 0)
                        {
                            PFBuild.ValueEx = rs.Fields.Item(0).Value.ToString();
                            if (string.IsNullOrEmpty(PFBuild.ValueEx))
                                queryBuildVersions = true;
                        }
                        else
                            queryBuildVersions = true;

                        if (queryBuildVersions)
                        {
                            var sqlCommand = Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.DST_HANADB ?
                                @"SELECT ""Version"" FROM ""SLDDATA"".Extensions WHERE ""NAME"" = 'CylaLia ProcessForce'" :
                                @"SELECT Version FROM [SLDModel.SLDData].[dbo].[Extensions] WHERE Name = 'CylaLia ProcessForce'";
                            rs.DoQuery(sqlCommand);
                            if (rs.RecordCount > 0)
                                PFBuild.ValueEx = rs.Fields.Item(0).Value.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A query failure is only registered, so the screen still opens without a
                        // build number; if the first query throws, the fallback query is never
                        // tried.
                        Core.Exceptions.ExceptionHandler.RegisterError("Trouble querying AddOnVer on SBOCOMMON DB", true, ex);
                    }
                    finally
                    {
                        // The recordset is disposed whether or not a query failed.
                        rs.Dispose();
                    }

                    // Splits the version string into a two-digit part, a second two-digit part and
                    // the rest; for example "1000230" becomes "10.00.230". A string shorter than
                    // four characters makes Substring throw, which skips the remaining fields and
                    // reaches the outer catch.
                    SAPVer.ValueEx = string.Format("{0}.{1}.{2}", version.Substring(0, 2), version.Substring(2, 2), version.Substring(4));
                    DbSer.ValueEx = GetServerTypeName(((Core.Connection.IDIConnection)Core.Connection.ConnectionHolder.UIDIConnection).GetCompany().DbServerType);

                    // Four decimals in invariant culture, so 1.5 shows as "1.5000" whatever
                    // decimal separator the user has.
                    ReqAdnVer.ValueEx = ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);

                    // Shown exactly as returned, without the fixed four-decimal format applied to
                    // ReqAdnVer.
                    CurrAdnVer.ValueEx = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DbVer");
                    Loc.ValueEx = Core.Connection.ConnectionHolder.Application.Company.Localization;

                    // If the licence service fails, a short error appears in the status bar and is
                    // registered; HrdKey stays unchanged and the remaining fields are still
                    // filled.
                    try
                    {
                        HrdKey.ValueEx = Core.Licencing.LicenceManager.GetHarwareKey();
                    }
                    catch (Exception ex)
                    {

                        application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        Core.Exceptions.ExceptionHandler.RegisterError(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), true, ex);
                    }




                    // Only in trial mode does the form switch to pane level 1 and get the
                    // remaining days; otherwise PaneLevel is left unchanged.
                    if (Core.Licencing.PermissionsManager.TrialMode)
                    {

                        form.PaneLevel = 1;

                        try
                        {
                            TrialDays.ValueEx = Core.Licencing.LicenceManager.TrialDaysLeft().ToString();
                        }
                        catch (Exception ex)
                        {
                            // Same handling as the hardware key failure: status bar message plus
                            // registered error, and TrialDays stays unchanged.
                            application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            Core.Exceptions.ExceptionHandler.RegisterError(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), true, ex);
                        }
                    }
                }
                finally
                {
                    // The item wrappers from the hosted branch were already released, so only the
                    // data sources and their two collections are freed here.
                    Core.DI.Tools.Memory.ReleaseComObject(new object[] { TrialDays, HrdKey, Loc, ReqAdnVer, CurrAdnVer, PFBuild, DbSer, SAPVer, instNum, PFVer, udss, formDatasources });
                }
            }
            catch (Exception ex)
            {
                // Catches anything the inner handlers did not, including the Substring and data
                // source lookups, and both registers and displays it.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                // Runs even after a failure, so the form is never left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }

        }

        // Maps the company's server type to display text; any value without its own case returns
        // "Other".
        internal string GetServerTypeName(SAPbobsCOM.BoDataServerTypes type)
        {
            string result;
            switch (type)
            {
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008:
                    result = "Microsoft SQL Server 2008";
                    break;
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012:
                    result = "Microsoft SQL Server 2012";
                    break;
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2014:
                    result = "Microsoft SQL Server 2014";
                    break;
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016:
                    result = "Microsoft SQL Server 2016";
                    break;
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2017:
                    result = "Microsoft SQL Server 2017";
                    break;
                case SAPbobsCOM.BoDataServerTypes.dst_HANADB:
                    result = "SAP HANA";
                    break;
                default:
                    result = "Other";
                    break;
            }
            return result;
        }

        // Declares nothing but a parameterless constructor, as do DataSources and its nested
        // classes, ChooseFromLists and ContextMenu.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        // InitializeForm does not use these nested classes; it looks up data sources and items by
        // string ID instead.
        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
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

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
