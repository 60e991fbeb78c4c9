namespace SCANCTRLLib.Tests
{
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Xunit;

    public class DispIdTests
    {
        private static string Signature(MethodInfo method)
        {
            return method.Name + "(" + string.Join(",", method.GetParameters().Select(p => p.ParameterType.FullName)) + ")"
                + method.ReturnType.FullName + "#" + method.GetCustomAttribute<DispIdAttribute>().Value;
        }

        /// <summary>
        /// Calls reach the control by DispId, so every method ScanCtrlClass declares must match its
        /// _DScanCtrl namesake in DispId and types, and none may be missing on either side.
        /// </summary>
        [Fact]
        public void ScanCtrlClassMatchesDScanCtrlByDispId()
        {
            string[] declared = typeof(ScanCtrlClass)
                .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName)
                .Select(Signature).OrderBy(s => s).ToArray();
            string[] dispatched = typeof(_DScanCtrl).GetMethods().Select(Signature).OrderBy(s => s).ToArray();

            Assert.Equal(dispatched, declared);
        }
    }
}
