/*
 * Sets the description of the CRD1 user field with alias DelTimeSlot to "Default Delivery Time".
 * It reconnects DI, reads the field's FieldID from CUFD, loads the field metadata by table and id,
 * sets the description and calls Update.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using Core.Connection;
    using Core.DI.Database;
    using Core.Exceptions;
    using SAPbobsCOM;
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.15)]
    class EditDescriptionInDefaultTimeColumnInBusinessMasterData : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override CylaLia.Core.Exceptions.Result Run(CylaLia.Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {

            UserFieldsMD oUserField = null;
            try
            {
                ConnectionHolder.UIDIConnection.ReconnectDI();
                int fieldId = QueryManager.ExecuteSimpleQuery<int>(Token, "CUFD", "FieldID", new[] { "TableID", "AliasID" }, new object[] { "CRD1", "DelTimeSlot" });
                oUserField = (UserFieldsMD)Core.Connection.ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.oUserFields);
                oUserField.GetByKey("CRD1", fieldId);
                oUserField.Description = "Default Delivery Time";
                // A nonzero return from Update becomes an exception that carries the code. The
                // catch block turns it, like any other failure here, into an error in the returned
                // result rather than rethrowing it.
                int r = oUserField.Update();
                if (r != 0)
                    throw new System.Exception($"Renaming userfield DeliveryTimeSlot in table CRD1 failed. Return code = {r}");
                return new Result();
            }
            catch (System.Exception e)
            {
                Result result1 = new Result();
                result1.Add(new Error(e.Message));
                return result1;
            }
            finally
            {
                // The COM object is released whether or not an exception is thrown.
                if (oUserField != null)
                    Core.DI.Tools.Memory.ReleaseComObject(oUserField);
            }

        }
    }
}
