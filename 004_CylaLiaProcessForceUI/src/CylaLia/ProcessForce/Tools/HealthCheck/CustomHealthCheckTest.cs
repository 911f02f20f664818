/*
 * Abstract base for health-check tests: each subclass's Run returns its TestData, and public
 * members get PostSharp logging.
 */
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.HealthCheck
{
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]

    public abstract class CustomHealthCheckTest
    {
        public TestData TestData { get; set; }
        public abstract TestData Run();

        protected CustomHealthCheckTest()
        {
        }
    }
}
