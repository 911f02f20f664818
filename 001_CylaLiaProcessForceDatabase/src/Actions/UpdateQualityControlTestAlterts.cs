/*
 * Installs four quality-control alerts one after another and collects their failures into a single
 * Result. Each alert's Install runs whether or not an earlier one failed. A failed install adds
 * its Errors list to the combined result instead of stopping the run. An exception thrown by an
 * Install is not caught here and skips the alerts after it.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.Database.Alerts.Alerts;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3, false)]
    internal class UpdateQualityControlTestAlterts : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Starts empty and is returned unchanged when all four installs succeed.
            Result result = new Result();

            var onHoldSupplierAlertAction = new QC_BatchOnHoldSupplierAlert();
            var alertOnHoldInstallResult = onHoldSupplierAlertAction.Install();
            if (!alertOnHoldInstallResult.Success)
            {
                result.Errors.AddRange(alertOnHoldInstallResult.Errors);
            }

            var returnToSupplierAlertAction = new QC_Result_ReturnToSupplierAlert();
            var alertReturnInstallResult = returnToSupplierAlertAction.Install();
            if (!alertReturnInstallResult.Success)
            {
                result.Errors.AddRange(alertReturnInstallResult.Errors);
            }

            var moveBatchToQcAlertAction = new MoveBatchToQCWhsAlert();
            var alertMoveInstallResult = moveBatchToQcAlertAction.Install();
            if (!alertMoveInstallResult.Success)
            {
                result.Errors.AddRange(alertMoveInstallResult.Errors);
            }

            // This is the last of the four, so its errors come after the earlier ones; error order
            // follows install order.
            var resultContinueProductionAlertAction = new QCResult_ContinueProductionAlert();
            var alertContinueProductionInstallResult = resultContinueProductionAlertAction.Install();
            if (!alertContinueProductionInstallResult.Success)
            {
                result.Errors.AddRange(alertContinueProductionInstallResult.Errors);
            }

            return result;
        }
    }
}
