/*
 * Carries one health-check result: its translated name, TestType, pass flag and detail lines, plus
 * an optional documentation link and object type and code that default to empty. Tests build it,
 * append details, then set Passed.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.HealthCheck
{
    public class TestData
    {
        public bool Passed { get; set; }
        public List<string> AdditionalInformation { get; set; }
        public TestType Type { get; set; }
        public string TestName { get; set; } = string.Empty;

        public string DocumentationLink = string.Empty;

        public string ObjectType { get; set; } = string.Empty;
        public string ObjectCode { get; set; } = string.Empty;
        public TestData(string _testName, TestType _type, string _documentationLink=""
            , string _objectType="", string _objectCode=""
            )
        {
            // Created here so tests can append details at once, without a null check.
            AdditionalInformation = new List<string>();
            TestName = _testName;
            Type = _type;
            DocumentationLink = _documentationLink;
            ObjectType = _objectType;
            ObjectCode = _objectCode;
        }
    }
}
