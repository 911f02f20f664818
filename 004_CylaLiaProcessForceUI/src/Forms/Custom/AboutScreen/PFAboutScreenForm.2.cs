/*
 * Fills the About screen with version, installation, database, localisation and licence details
 * when the form opens. InitializeForm freezes the form, sets the banner image and, in a hosted
 * environment, rearranges some fields. It then writes each value into a named user data source,
 * taking values from the connection, database queries and the licence manager. Failures in the
 * build lookup and the licence calls are logged without stopping the remaining fields. In every
 * case the form is made visible and unfrozen, and the COM wrappers are released. GetServerTypeName
 * turns the company's server type into the text shown in the database server field.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Language;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAP = SAPbouiCOM;
using CylaLia.Core.Locale;
using CylaLia.Core.Exceptions;
using System.Data;
using CylaLia.ProcessForce.API;
using System.Globalization;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen
{
    [LoadForm(
      @"UI/Forms/Custom/AboutScreen/PFAboutScreenForm.xml",
      new[] { "DORBEFEN_AboutScreen" }, RequiredLicenceType.UserDefined, RequiredLicenceType.UserDefined)]
    internal class PFAboutScreenForm
      : AbstractFormInitializer
    {
        internal class ChooseFromLists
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

            internal class DbDataSources
            {
            }

            internal class DataTables
            {
            }
        }

        internal class ContextMenu
        {
        }

        internal class Controls
        {
        }

        public PFAboutScreenForm(SAP.Application application) :
            base(application)
        {
        }

        public override void InitializeForm(SAP.Form form)
        {
            SAP.Items items = form.Items;
            try
            {
                form.Freeze(true);
                // The image path is built from the process's current directory, so the banner only
                // loads when the add-on runs with its install folder as working directory.
                string imagePath = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\PF.jpg");
                (items.Item("imgBanner").Specific as SAP.PictureBox).Picture = imagePath;

                // In a hosted environment the build label and field are hidden. The version-number
                // label and field are moved down 20 units into the freed space.
                if (ConnectionHolder.Application.IsHostedEnvironment)
                {
                    SAP.Item lbl = items.Item("lblPFBld");
                    lbl.Visible = false;
                    Memory.ReleaseComObject(lbl);

                    SAP.Item edt = items.Item("tbxPFBld");
                    edt.Visible = false;
                    Memory.ReleaseComObject(edt);

                    SAP.Item lbl2 = items.Item("lblverNum");
                    lbl2.Top += 20;
                    Memory.ReleaseComObject(lbl2);

                    SAP.Item edt2 = items.Item("tbxverNum");
                    edt2.Top += 20;
                    Memory.ReleaseComObject(edt2);
                }

                // These user data sources are bound to the form's fields, so writing a Value or
                // ValueEx is what shows each value on screen.
                SAP.DataSource dbs = form.DataSources;
                SAP.UserDataSources userDataSources = dbs.UserDataSources;
                SAP.UserDataSource udbPFVer = userDataSources.Item("PFVer");
                SAP.UserDataSource udbinstNum = userDataSources.Item("instNum");
                SAP.UserDataSource udbSAPVer = userDataSources.Item("SAPVer");
                SAP.UserDataSource udbDbSer = userDataSources.Item("DbSer");
                SAP.UserDataSource udbReqAdnVer = userDataSources.Item("ReqAdnVer");
                SAP.UserDataSource udbCurrAdnVer = userDataSources.Item("CurrAdnVer");
                SAP.UserDataSource udbLoc = userDataSources.Item("Loc");
                SAP.UserDataSource udbHrdKey = userDataSources.Item("HrdKey");
                SAP.UserDataSource udbTrialDays = userDataSources.Item("TrialDays");
                SAP.UserDataSource udbPFBuild = userDataSources.Item("PFBuild");

                try
                {
                    // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the suffix
                    // reports the bitness of the running add-on.
                    udbPFVer.Value = ProcessForceVersionSettings.DatabaseSetup.AddonVersion + (IntPtr.Size == 4 ? string.Format(" (32-bit)") : string.Format(" (64-bit)"));

                    udbinstNum.ValueEx = ConnectionHolder.Application.Company.InstallationId;

                    string SAPversion = (ConnectionHolder.UIDIConnection as CylaLia.Core.Connection.IDIConnection).GetCompany().Version.ToString();

                    // The setup executable name depends on the same bitness test, so the build
                    // lookup finds the installer entry that matches this process.
                    string exeName = IntPtr.Size == 4 ? "CylaLia.ProcessForce.Setup.exe" : "CylaLia.ProcessForce.Setup.x64.exe";

                    // Both branches run the same lookup, one in HANA quoting and one in SQL Server
                    // quoting. The choice follows ConnectionHolder.DbType.
                    string qrySiptBuild = ConnectionHolder.DbType == DatabaseType.HANA
                        ? $"SELECT \"AddOnVer\" FROM \"SBOCOMMON\".SARI WHERE \"InstName\" = '{exeName}'"
                        : $"SELECT AddOnVer FROM [SBO-COMMON].[dbo].[SARI] WHERE InstName = '{exeName}'";

                    CTRecordset recordset = QueryManager.CreateRecordset("");
                    try
                    {
                        // The second lookup runs when the first query returns no row, or returns a
                        // row whose value is empty.
                        bool queryExtenstionsTable = false;
                        recordset.DoQuery(qrySiptBuild);
                        if (recordset.RecordCount > 0)
                        {
                            udbPFBuild.ValueEx = recordset.Fields.Item(0).Value.ToString();
                            if (string.IsNullOrEmpty(udbPFBuild.ValueEx))
                            {
                                queryExtenstionsTable = true;
                            }
                        }
                        else
                        {
                            queryExtenstionsTable = true;
                        }

                        if (queryExtenstionsTable)
                        {
                            string qrySiptBuild2 = ConnectionHolder.DbType == DatabaseType.HANA
                                ? $"SELECT \"Version\" FROM \"SLDDATA\".Extensions WHERE \"NAME\" = 'CylaLia ProcessForce'"
                                : $"SELECT Version FROM [SLDModel.SLDData].[dbo].[Extensions] WHERE Name = 'CylaLia ProcessForce'";

                            recordset.DoQuery(qrySiptBuild2);
                            if (recordset.RecordCount > 0)
                            {
                                udbPFBuild.ValueEx = recordset.Fields.Item(0).Value.ToString();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError("Trouble querying AddOnVer on SBOCOMMON DB", true, ex);
                    }
                    finally
                    {
                        recordset.Dispose();
                    }
                    // The raw version string is split into two digits, two digits and the rest.
                    // For example, "1234567" becomes "12.34.567". The outer catch handles any
                    // exception raised here, and the remaining fields are then skipped.
                    udbSAPVer.ValueEx = SAPversion.Substring(0, 2) + '.' + SAPversion.Substring(2, 2) + '.' + SAPversion.Substring(4);

                    udbDbSer.ValueEx = GetServerTypeName((ConnectionHolder.UIDIConnection as CylaLia.Core.Connection.IDIConnection).GetCompany().DbServerType);

                    // Formats with four decimals and invariant culture, so 1.5 shows as "1.5000"
                    // whatever the user's locale.
                    udbReqAdnVer.ValueEx = ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion.ToString("0.0000", CultureInfo.InvariantCulture);
                    
                    // Reads the U_DbVer column of the @DORBEFEN_CONFIG table. This lets the screen
                    // show the stored database version beside the required version above it.
                    udbCurrAdnVer.ValueEx = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer");

                    udbLoc.ValueEx = ConnectionHolder.Application.Company.Localization;

                    // A licence-service failure shows a short status-bar error and logs it. The
                    // hardware key stays blank and the method goes on.
                    try
                    {
                        udbHrdKey.ValueEx = LicenceManager.GetHarwareKey();
                    }
                    catch (Exception ex)
                    {
                        application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), true, ex);
                    }

                    // Only in trial mode does the form switch to pane 1 and fill the trial-days
                    // field. A failure there is handled the same way as the hardware key.
                    if (CylaLia.Core.Licencing.PermissionsManager.TrialMode)
                    {
                        form.PaneLevel = 1;
                        try
                        {
                            udbTrialDays.ValueEx = LicenceManager.TrialDaysLeft().ToString();
                        }
                        catch (Exception ex)
                        {
                            application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
                            ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), true, ex);
                        }
                    }
                }
                finally
                {
                    // Releases every data source wrapper taken above, including the collection and
                    // the DataSource, even if an assignment threw.
                    Memory.ReleaseComObject(
                                        udbTrialDays,
                                        udbHrdKey,
                                        udbLoc,
                                        udbReqAdnVer,
                                        udbCurrAdnVer,
                                        udbPFBuild,
                                        udbDbSer,
                                        udbSAPVer,
                                        udbinstNum,
                                        udbPFVer,
                                        userDataSources,
                                        dbs
                                        );
                }
            }
            catch (Exception ex)
            {
                // Any error not caught by an inner handler, such as a missing item or a bad
                // version string, is logged and shown to the user.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs in every case, so the form always ends up visible and unfrozen, even after
                // an error.
                form.Visible = true;
                form.Freeze(false);
                Memory.ReleaseComObject(items);
            }
        }

        // Maps the listed SQL Server versions and HANA to display names. Any other server type
        // shows as "Other".
        internal string GetServerTypeName(SAPbobsCOM.BoDataServerTypes type)
        {
            switch (type)
            {
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008:
                    return "Microsoft SQL Server 2008";
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012:
                    return "Microsoft SQL Server 2012";
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2014:
                    return "Microsoft SQL Server 2014";
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016:
                    return "Microsoft SQL Server 2016";
                case SAPbobsCOM.BoDataServerTypes.dst_MSSQL2017:
                    return "Microsoft SQL Server 2017";
                case SAPbobsCOM.BoDataServerTypes.dst_HANADB:
                    return "SAP HANA";
                default:
                    return "Other";
            }
        }
    }
}
