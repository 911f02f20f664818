using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.SelectDistributionRule
{
    /// <summary>
    /// The distribution rules (one code per dimension, U_OcrCode ... U_OcrCode5) that the selection
    /// screen shows and hands back to the object of the screen that opened it, written from the
    /// selection screen's handler.
    /// </summary>
    public interface ISelectDistributionRule
    {
        Objects ObjectName { get; }
        bool OmmitLoadingTo { get; set; }
        /// <summary>The base screen's object that LoadFromForm wrote the codes into.</summary>
        object UdoObject { get; }
        void SetObjectName(string objectName);
        void SetLines(string[] ocrCodes);
        void LoadToForm(ref Form form, string matrixUid);
        void LoadFromForm(ref Form form, string matrixUid, ref Form baseForm, int row);
    }

    public class SelectDistributionRule : ISelectDistributionRule
    {
        private static readonly string[] Fields = { "U_OcrCode", "U_OcrCode2", "U_OcrCode3", "U_OcrCode4", "U_OcrCode5" };

        // Names that stand for a line of the base screen's object, with the lines they stand for.
        private static readonly Dictionary<Objects, string> LineChilds = new Dictionary<Objects, string>
        {
            { Objects.Routing, "OperationResources" },
            { Objects.Resources, "OperationResources" },
            { Objects.BillOfMaterialsTechnology, "DORBEFEN_BOM16" },
            { Objects.OperationTimeRecording, "lines" },
            { Objects.OperationTimeRecordingLine, "lines" },
            { Objects.OperationTimeRecordingAdjustment, "lines" },
            { Objects.PickOrderDefinedRow, "DORBEFEN_POR1" },
            { Objects.PickReceipt, "DORBEFEN_PRE1" },
            { Objects.BillOfMaterialsItems, "DORBEFEN_BOM1" },
            { Objects.BillOfMaterialsCoProducts, "DORBEFEN_BOM3" },
            { Objects.BillOfMaterialsScraps, "DORBEFEN_BOM4" },
            { Objects.ManufacturingOrderInputItem, "DORBEFEN_MOR3" },
            { Objects.ManufacturingOrderCoItem, "DORBEFEN_MOR1" },
            { Objects.ManufacturingOrderScrap, "DORBEFEN_MOR4" },
            { Objects.ManufacturingOrderRoutingOprRes, "DORBEFEN_MOR16" },
        };

        private readonly string token;
        private string[] lines = new string[Fields.Length];
        private Objects line;

        public SelectDistributionRule(string token)
        {
            this.token = token;
        }

        /// <summary>The object named, but the order's resource line is named by its order, whose screen shows its operation's lines again.</summary>
        public Objects ObjectName => line == Objects.ManufacturingOrderRoutingOprRes ? Objects.ManufacturingOrder : line;

        public bool OmmitLoadingTo { get; set; }

        public object UdoObject { get; private set; }

        public void SetObjectName(string objectName)
        {
            line = (Objects)Enum.Parse(typeof(Objects), objectName);
        }

        public void SetLines(string[] ocrCodes)
        {
            lines = new string[Fields.Length];
            Array.Copy(ocrCodes, lines, Math.Min(ocrCodes.Length, lines.Length));
        }

        /// <summary>Shows the codes on the selection screen's rows, each on the row of its dimension (DimNoDS).</summary>
        public void LoadToForm(ref Form form, string matrixUid)
        {
            var matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            var sources = form.DataSources.UserDataSources;
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                matrix.GetLineData(row);
                string code = lines[Convert.ToInt32(sources.Item("DimNoDS").ValueEx) - 1] ?? string.Empty;
                sources.Item("CodeDS").ValueEx = code;
                sources.Item("NameDS").ValueEx = code.Length == 0 ? string.Empty
                    : QueryManager.ExecuteSimpleQuery<string>(token, "OOCR", "OcrName", "OcrCode", code);
                matrix.SetLineData(row);
            }
        }

        /// <summary>
        /// Reads the codes off the selection screen's rows and writes them into the base screen's
        /// object (its header, or its line row, one-based, for a line object), shown on the base
        /// screen unless OmmitLoadingTo.
        /// </summary>
        public void LoadFromForm(ref Form form, string matrixUid, ref Form baseForm, int row)
        {
            var matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            var sources = form.DataSources.UserDataSources;
            lines = new string[Fields.Length];
            for (int i = 1; i <= matrix.RowCount; i++)
            {
                matrix.GetLineData(i);
                lines[Convert.ToInt32(sources.Item("DimNoDS").ValueEx) - 1] = sources.Item("CodeDS").ValueEx;
            }

            // The base screen's object is named by its UDO code, which not every object type is named after.
            ObjectTypes objectType;
            if (!Enum.TryParse(baseForm.BusinessObject.Type, out objectType))
            {
                objectType = UdoFactoryClass.ObjectTypeOfUdo(baseForm.BusinessObject.Type).Value;
            }
            UDOBean udo = UdoFactoryClass.CreateDocument(token, objectType) as UDOBean;
            udo.LoadFromForm(baseForm);
            UdoObject = udo;

            string child;
            FieldDictionary fields = udo.FieldDictionary;
            if (LineChilds.TryGetValue(line, out child))
            {
                ChildBeans lineBeans = udo.Childs[child];
                lineBeans.SetCurrentLine(row - 1);
                fields = lineBeans.CurrentChild.FieldDictionary;
            }
            for (int i = 0; i < Fields.Length; i++)
            {
                fields[Fields[i]].Value = lines[i] ?? string.Empty;
            }

            if (!OmmitLoadingTo)
            {
                udo.LoadToForm(baseForm);
            }
        }
    }
}
