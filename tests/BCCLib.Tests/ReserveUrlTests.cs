/*
 * Tests ReserveUrl's reserved-URL builder and its registry-backed port getters and setter against
 * the real local-machine registry. The private RegKey path is read by reflection, so the tests
 * write and delete the same key the class uses. Tests share that key, and one of them deletes it.
 */
using System.Reflection;
using BCCLib;
using Microsoft.Win32;
using Xunit;

namespace BCCLib.Tests
{
    public class ReserveUrlTests
    {
        /// <summary>
        /// GetValue(null) works because RegKey is static, so no instance is needed.
        /// </summary>
        private static readonly string RegKey = (string)typeof(ReserveUrl)
            .GetField("RegKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        [Fact]
        public void CreateNetshUrlGivesTheUrlToReserve()
        {
            Assert.Equal("http://*:8080/BCC/", ReserveUrl.CreateNetshUrl(8080));
        }

        [Fact]
        public void SetRegPortResIsReadBackByGetRegPortRes()
        {
            ReserveUrl.SetRegPortRes(8081);
            Assert.Equal(8081, ReserveUrl.GetRegPortRes());
        }

        [Fact]
        public void GetRegPortViewReadsTheStoredString()
        {
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(RegKey))
            {
                rk.SetValue("PortView", "8082");
            }
            Assert.Equal(8082, ReserveUrl.GetRegPortView());
        }

        [Fact]
        public void GettersGiveMinusOneForAMissingKeyOrValue()
        {
            // Passing false keeps DeleteSubKeyTree from throwing when the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(RegKey, false);
            Assert.Equal(-1, ReserveUrl.GetRegPortView());
            Assert.Equal(-1, ReserveUrl.GetRegPortRes());

            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(RegKey))
            {
                rk.SetValue("PortView", "8083");
            }
            // Only PortView exists, so the reservation port is still missing and gives -1.
            Assert.Equal(-1, ReserveUrl.GetRegPortRes());
            Assert.Equal(8083, ReserveUrl.GetRegPortView());
        }
    }
}
