/*
 * Checks that the defect group screen refuses to delete a group while a defect refers to it, and
 * lets the delete through once that defect is gone. The test installs the defect group and defect
 * objects when they are missing, adds a group and a defect pointing at it through the document
 * factory, then loads the group into a form built from batch XML. It raises the form's delete
 * event (before action) through the client's non-public method twice, once with the defect present
 * and once after deleting it. Install runs first so the tables and objects exist when the group
 * and defect are added.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The defect group screen: a group that a defect points at is kept when the user deletes it
    /// (the defect group data handler cancels the client's delete).
    /// </summary>
    public class DefectGroupTests
    {
        [Fact]
        public void GroupThatADefectPointsAtIsNotDeletedOnItsForm()
        {
            Company company = ApiDatabase.Prepare();
            Install(company);
            // Eight characters of a new GUID give each run its own codes and form uid, such as
            // "G1a2b3c4d", so rows or forms left by earlier runs don't collide.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);

            var group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DefectGroup) as IDefectGroup;
            group.Code = "G" + id;
            group.Name = "G" + id;
            group.U_DefGrpCode = "G" + id;
            // Add returns 0 on success; otherwise ErrorDescription becomes the assertion's
            // message.
            Assert.True(group.Add() == 0, group.ErrorDescription);
            var defect = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Defect) as IDefect;
            defect.Code = "D" + id;
            defect.Name = "D" + id;
            defect.U_DefCode = "D" + id;
            // The defect's U_DefGrpCode pointing at the group is what makes the delete refused
            // below.
            defect.U_DefGrpCode = "G" + id;
            Assert.True(defect.Add() == 0, defect.ErrorDescription);

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            // The form uid FDEG plus the run's id, with type DORBEFEN_DefectGrp and @DORBEFEN_ODEG
            // as its data source, lets the group be loaded into it and the delete event be
            // addressed to it.
            string xml = "<Application><forms><action type=\"add\"><form uid=\"FDEG" + id + "\" FormType=\"DORBEFEN_DefectGrp\" title=\"Defect Group\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"@DORBEFEN_ODEG\"/></action></dbdatasources></datasources>" +
                "</form></action></forms></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            group.LoadToForm(ConnectionHolder.Application.Forms.Item("FDEG" + id));

            // While the defect exists, a handler cancels the delete, so the raise returns false.
            Assert.False(ClientRaisesDeleteBefore(ConnectionHolder.Application, "FDEG" + id, "DORBEFEN_DefectGrp"));

            defect.Delete();
            // With the defect deleted, nothing points at the group and the same event goes
            // through.
            Assert.True(ClientRaisesDeleteBefore(ConnectionHolder.Application, "FDEG" + id, "DORBEFEN_DefectGrp"));
        }

        /// <summary>The stand-in client's form data event (delete, before) as it raises it; false when a handler cancels it.</summary>
        static bool ClientRaisesDeleteBefore(SAPbouiCOM.Application application, string formUid, string formType)
        {
            var info = new SAPbouiCOM.BusinessObjectInfo();
            // Each event property is set by reflection from this table of name and value.
            foreach (var value in new System.Collections.Generic.Dictionary<string, object>
            {
                { "FormUID", formUid }, { "FormTypeEx", formType }, { "EventType", SAPbouiCOM.BoEventTypes.et_FORM_DATA_DELETE },
                { "BeforeAction", true }, { "Type", formType },
            })
                typeof(SAPbouiCOM.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            // RaiseFormDataEvent is an instance method that is not public, so it is invoked by
            // reflection; its bool result is returned as is.
            return (bool)typeof(SAPbouiCOM.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { info });
        }

        /// <summary>The defect group and defect UDOs as the database install leaves them (master data, no lines).</summary>
        static void Install(Company company)
        {
            var udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            // When DORBEFEN_Defect is already registered nothing is installed, so a second call
            // leaves the database as it is.
            if (udo.GetByKey("DORBEFEN_Defect"))
            {
                return;
            }
            // Each inner array holds the table name, then the UDO code, then the field names from
            // index 2 on.
            foreach (var table in new[] { new[] { "DORBEFEN_ODEG", "DORBEFEN_DefectGrp", "DefGrpCode", "DefGrpName", "DefGrpRemarks" }, new[] { "DORBEFEN_ODEF", "DORBEFEN_Defect", "DefCode", "DefName", "DefRemarks", "DefGrpCode" } })
            {
                var md = company.GetBusinessObject(BoObjectTypes.oUserTables) as UserTablesMD;
                md.TableName = table[0];
                md.TableDescription = table[0];
                md.TableType = BoUTBTableType.bott_MasterData;
                Assert.Equal(0, md.Add());
                // Every field from index 2 on becomes a 100-character alphanumeric user field on
                // the "@" table.
                for (int i = 2; i < table.Length; i++)
                {
                    var field = company.GetBusinessObject(BoObjectTypes.oUserFields) as UserFieldsMD;
                    field.TableName = "@" + table[0];
                    field.Name = table[i];
                    field.Description = table[i];
                    field.Type = BoFieldTypes.db_Alpha;
                    field.EditSize = 100;
                    Assert.Equal(0, field.Add());
                }
                udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
                udo.Code = table[1];
                udo.Name = table[0];
                udo.TableName = table[0];
                udo.ObjectType = BoUDOObjType.boud_MasterData;
                // CanDelete is set so the object itself permits deleting, leaving the refusal to
                // the form's handler.
                udo.CanDelete = BoYesNoEnum.tYES;
                Assert.Equal(0, udo.Add());
            }
        }
    }
}
