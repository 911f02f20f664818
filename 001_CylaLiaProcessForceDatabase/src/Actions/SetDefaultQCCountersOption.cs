/*
 * Reads every counter scheme code and, for each one that loads, sets it to a QC scheme using the
 * inventory UoM with goods receipt PO enabled, then saves it. GetCounterCodes supplies the list,
 * and Run loads each code into one reused ICounterScheme object.
 */
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class SetDefaultQCCountersOption : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> counterCodes = GetCounterCodes();
            // With no codes, the method returns before any document object is created.
            if (counterCodes.Count == 0)
                return new Result();

            ICounterScheme counterScheme = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCTR) as ICounterScheme;

            foreach (string code in counterCodes)
                try
                {
                    // Fields are set and Update is called only when GetByKey returns 0. For any
                    // other return, the code is skipped.
                    if (counterScheme.GetByKey(code) == 0)
                    {
                        counterScheme.U_Type = CounterSchemeType.QC;
                        counterScheme.U_UoMType = CounterSchemeUoMType.InventoryUoM;
                        counterScheme.U_GoodsReceiptPo = YesNoType.Yes;
                        counterScheme.Update();
                    }
                }
                catch (Exception) { }

            return new CylaLia.Core.Exceptions.Result();
        }

        private List<string> GetCounterCodes()
        {
            List<string> codes = new List<string>();

            var qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OCTR";
            qm.SetSimpleResultFields("Code");

            using (var rs = qm.ExecuteSimpleParameters(String.Empty))
            {
                // Reads the current row before MoveNext, running RecordCount times, so each row is
                // read once starting from the first.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    codes.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }

                return codes;
            }
        }
    }
}
