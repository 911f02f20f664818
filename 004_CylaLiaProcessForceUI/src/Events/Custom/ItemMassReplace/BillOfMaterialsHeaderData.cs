/*
 * Holds the values of one bill-of-materials header row, together with a ComponentsReplace
 * reference, in a plain mutable object. The constructor copies each argument into its backing
 * field, and every property reads or writes that field directly, with no validation or conversion.
 * Quantity, Factor and Result are kept as three separate values, so Result stays exactly what was
 * passed in or last assigned.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    class BillOfMaterialsHeaderData {
        private ComponentsReplace componentsReplace;
        private string bomCode;
        private string bomItemCode;
        private string bomItemDsc;
        private string bomRevisionCode;
        private int itemLineNo;
        private int sequence;
        private double quantity;
        private double factor;
        private double result;

        /// <summary>
        /// Arguments are matched by position, and lineNo and sequence are adjacent ints while
        /// quantity, factor and result are adjacent doubles. Swapping two of them still compiles
        /// but silently stores the values in the wrong fields.
        /// </summary>
        public BillOfMaterialsHeaderData(ComponentsReplace componentsReplace, string code, string itemCode,
                                                         string itemDsc, string revCode, int lineNo, int sequence, 
                                                         double quantity, double factor, double result){
            this.componentsReplace = componentsReplace;
            this.bomCode = code;
            this.bomItemCode = itemCode;
            this.bomItemDsc = itemDsc;
            this.bomRevisionCode = revCode;
            this.itemLineNo = lineNo;
            this.sequence = sequence;
            this.quantity = quantity;
            this.factor = factor;
            this.result = result;
        }

        public String Code {
            get => bomCode;
            set => bomCode = value;
        }

        public String ItemCode {
            get => bomItemCode;
            set { 
                bomItemCode = value;
            }
        }

        public String ItemDescription {
            get => bomItemDsc;
            set => bomItemDsc = value;
        }

        public String RevisionCode {
            get => bomRevisionCode;
            set { 
                bomRevisionCode = value;
            }
        }

        public int LineNo {
            get => itemLineNo;
            set => itemLineNo = value;
        }

        public int Sequence {
            get => sequence;
            set => sequence = value;
        }

        public double Quantity {
            get =>  quantity;
            set => quantity = value;
        }

        public double Factor {
            get =>  factor;
            set => factor = value;

        }

        /// <summary>
        /// Setting Quantity or Factor does not recompute Result, so callers that change either one
        /// must also set Result if the three need to stay consistent.
        /// </summary>
        public double Result {
            get =>  result;
            set => result = value;
        }

        /// <summary>
        /// The setter replaces the stored reference, so later reads return the newly assigned
        /// object.
        /// </summary>
        public ComponentsReplace ComponentsReplace {
            get => this.componentsReplace;
            set => this.componentsReplace = value;
        }

    }
}
