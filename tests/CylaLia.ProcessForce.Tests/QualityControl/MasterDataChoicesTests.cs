// Quality control master data screens: the group picked in a defect's or a (NCMR) reason's group list becomes
// the record's group with the group's name shown beside it (in Find mode, the NCMR reason's group to search by);
// the employee picked in an NCMR inspector's employee list becomes the inspector's employee with the employee's
// names shown.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Checks the choose-from-list results on the defect, reason, NCMR reason and NCMR inspector
    /// screens, each on a database of its own made with the objects it needs.
    /// </summary>
    public class MasterDataChoicesTests
    {
        /// <summary>
        /// Seeds one row with the given SQL, connects the client, loads the UI assembly, registers
        /// events, opens the screen for the menu and picks the key in the box. The seed runs before
        /// the screen opens, so the list can offer the row. Returns the open form for the asserts.
        /// </summary>
        static Gui.Form Choose(Company company, string insert, string menu, string box, string key)
        {
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(insert);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            // Commands.Run is static and not public, hence the reflection lookup. The choose
            // command takes the form's unique ID, the box and the key of the picked row.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, box, key } });
            return form;
        }

        [Fact]
        public void TheDefectGroupPickedBecomesTheDefectsGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_defgrp", "QualityControl.Defect", "QualityControl.DefectGroup");
            try
            {
                // The group row has key 1 and own code SURF; it is picked by key and stored on the
                // defect by its own code.
                Gui.Form form = Choose(company, "INSERT INTO \"@DORBEFEN_ODEG\" (\"Code\", \"Name\", \"U_DefGrpCode\", \"U_DefGrpName\") VALUES ('1', '1', 'SURF', 'Surface defects')",
                    "DORBEFEN_42", "defGrCTbx", "1");
                Assert.Equal("SURF", form.DataSources.DBDataSources.Item("@DORBEFEN_ODEF").GetValue("U_DefGrpCode", 0).Trim());
                Assert.Equal("Surface defects", form.DataSources.UserDataSources.Item("DfGrNamDs").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheReasonGroupPickedBecomesTheReasonsGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_rsngrp", "QualityControl.Reason", "QualityControl.ReasonGroup");
            try
            {
                // Same pattern on the reason screen (menu DORBEFEN_44): key 1 is picked, the
                // reason keeps TRN and shows Transport.
                Gui.Form form = Choose(company, "INSERT INTO \"@DORBEFEN_ORSG\" (\"Code\", \"Name\", \"U_RsnGrpCode\", \"U_RsnGrpName\") VALUES ('1', '1', 'TRN', 'Transport')",
                    "DORBEFEN_44", "rsnGrCTbx", "1");
                Assert.Equal("TRN", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSN").GetValue("U_RsnGrpCode", 0).Trim());
                Assert.Equal("Transport", form.DataSources.UserDataSources.Item("RnGrNamDs").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheReasonGroupPickedBecomesTheNcmrReasonsGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_rsnncmr", "QualityControl.ReasonNcmr", "QualityControl.ReasonGroup");
            try
            {
                // The NCMR reason screen (menu DORBEFEN_5) uses the same group table, box ID and
                // name source as the reason screen, but stores into @DORBEFEN_ORNN.
                Gui.Form form = Choose(company, "INSERT INTO \"@DORBEFEN_ORSG\" (\"Code\", \"Name\", \"U_RsnGrpCode\", \"U_RsnGrpName\") VALUES ('1', '1', 'TRN', 'Transport')",
                    "DORBEFEN_5", "rsnGrCTbx", "1");
                Assert.Equal("TRN", form.DataSources.DBDataSources.Item("@DORBEFEN_ORNN").GetValue("U_RsnGrpCode", 0).Trim());
                Assert.Equal("Transport", form.DataSources.UserDataSources.Item("RnGrNamDs").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheReasonGroupPickedInFindModeFindsTheNcmrReasonsOfThatGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_rsnncmrfind", "QualityControl.ReasonNcmr", "QualityControl.ReasonGroup");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_ORSG\" (\"Code\", \"Name\", \"U_RsnGrpCode\", \"U_RsnGrpName\") VALUES ('1', '1', 'TRN', 'Transport'); " +
                    "INSERT INTO \"@DORBEFEN_ORNN\" (\"Code\", \"Name\", \"U_RsnCode\", \"U_RsnGrpCode\") VALUES ('1', '1', 'LATE', 'TRN')");
                var user = new ClientUser();
                // Open returns the form's unique ID, which each later command names.
                string form = user.Open("DORBEFEN_5");
                // Menu entry 1281 is the one that puts the defect screen in find mode in
                // DefectScreenFindTests. Here the picked group becomes the search value, and
                // pressing 1 runs the search.
                user.Do("menu", "1281", form);
                user.Do("choose", form, "rsnGrCTbx", "1");
                user.Do("press", form, "1");
                // The form is looked up again by its ID; the reason code box shows LATE, the only
                // reason in group TRN.
                Assert.Equal("LATE", ((Gui.EditText)user.Application.Forms.Item(form).Items.Item("rsnCodTbx").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheEmployeePickedBecomesTheNcmrInspectorsEmployee()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_insncmr", "QualityControl.InspectorNcmr");
            try
            {
                // Employee 7 is picked by empID and stored as U_EmployeeId; InEmpFrDs shows the
                // first name Anna.
                Gui.Form form = Choose(company, "INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (7, 'Anna', 'Berg')",
                    "DORBEFEN_4", "empIdTbx", "7");
                Assert.Equal("7", form.DataSources.DBDataSources.Item("@DORBEFEN_OINN").GetValue("U_EmployeeId", 0).Trim());
                Assert.Equal("Anna", form.DataSources.UserDataSources.Item("InEmpFrDs").ValueEx);
            }
            finally
            {
                // Each test disconnects in finally, so a failed assertion still closes the
                // connection.
                company.Disconnect();
            }
        }
    }
}
