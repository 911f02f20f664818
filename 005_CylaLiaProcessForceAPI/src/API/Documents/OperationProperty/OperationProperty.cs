/*
 * Binds an operation property and its word lines to UDO storage. The header bean names its UDO and
 * its header table, and its constructor registers an OperationPropertyWords child whose own table
 * holds the words. Code and Name are header fields read and written through the base Get and Set,
 * while U_WordCode is read and written on the words collection's current line.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationProperty
{
    [UDOObject(ObjectTypes.OperationProperty, ObjectTypes.BoOperationProperty, ObjectTypes.PF_OperationProperty_UDO)]
    public class OperationProperty : UDOBean, IOperationProperty
    {
        private readonly OperationPropertyWords words;

        public OperationProperty(string token) : base(token)
        {
            // The child is registered in the constructor, with this header as its master, so it
            // exists before Words is first read.
            words = RegisterChild(new OperationPropertyWords(this));
        }

        public IOperationPropertyWords Words
        {
            get { return words; }
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OperationProp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRO"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
    }

    public class OperationPropertyWords : ChildBeans<IOperationPropertyWords>, IOperationPropertyWords
    {
        public OperationPropertyWords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRO1"; }
        }

        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }
}
