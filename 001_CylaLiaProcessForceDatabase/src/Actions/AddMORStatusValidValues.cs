/*
 * Adds six status codes (NS, SC, RL, ST, FI, CL) to the Status user field of @DORBEFEN_OMOR during
 * install. It first looks up the field's FieldID in CUFD by table name and alias. When exactly one
 * row matches, it loads the field's metadata through a UserFieldsMD object and appends the codes
 * with translated descriptions. It then saves the field with Update and releases the COM object.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The attribute ties this action to install version 1.799.
    /// </summary>
    [ExecuteInstallAction(version: 1.799)]
    class AddMORStatusValidValues : SetupCustomAction
    {

        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // The simple query reads FieldID from CUFD, filtered on TableID and AliasID; the
            // parameters passed later fill the where fields in the same order.
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "CUFD";
            qm.SetSimpleResultFields(new string[] { "FieldID" });
            qm.SetSimpleWhereFields(new string[] { "TableID", "AliasID" });
            // "@DORBEFEN_OMOR" goes to TableID and "Status" goes to AliasID; the using block
            // disposes the recordset on every path.
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, "@DORBEFEN_OMOR", "Status"))
            {
                // Nothing is changed when the field is missing (0 rows) or when the lookup is
                // ambiguous (2 or more rows); both cases still return an empty Result.
                if (rs.RecordCount == 1)
                {
                    Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();

                    UserFieldsMD userfields = Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oUserFields);

                    // GetByKey needs both the table name and the numeric FieldID read from CUFD;
                    // when it returns false, no update is attempted.
                    if (userfields.GetByKey("@DORBEFEN_OMOR", rs.Fields.Item("FieldID").Value))
                    {
                        // With 0 to 5 existing entries, all six codes are appended after them;
                        // with 6 or more, the list is left unchanged.
                        if (userfields.ValidValues.Count < 6)
                        {
                            // Each code is written as a Value/Description pair on the current row
                            // and then Add is called; every description comes from a translation
                            // key named after its code.
                            userfields.ValidValues.Value = "NS";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
                            userfields.ValidValues.Add();
                            userfields.ValidValues.Value = "SC";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
                            userfields.ValidValues.Add();
                            userfields.ValidValues.Value = "RL";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
                            userfields.ValidValues.Add();
                            userfields.ValidValues.Value = "ST";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
                            userfields.ValidValues.Add();
                            userfields.ValidValues.Value = "FI";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
                            userfields.ValidValues.Add();
                            userfields.ValidValues.Value = "CL";
                            userfields.ValidValues.Description = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
                            userfields.ValidValues.Add();
                        }
                        // Update runs whenever the key lookup succeeded, even if no values were
                        // appended.
                        userfields.Update();
                    }
                    // The release sits outside the GetByKey branch, so the object is freed whether
                    // or not the field was found.
                    Core.DI.Tools.Memory.ReleaseComObject(userfields);
                }
            }
            return new Core.Exceptions.Result();
        }
    }
}
