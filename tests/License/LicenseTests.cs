using System;
using System.IO;
using DalviVia.LicenseManager;
using DalviVia.LicenseManager.License;
using Microsoft.Win32;
using Xunit;
using LicenseChecks = DalviVia.LicenseManager.License.License;

namespace WizzForms.Tests.License
{
    /// <summary>
    /// Keeps the licence file and the trial counter as they were before the test.
    /// Every test that touches either runs in the "Settings" collection, with the tests that scan (each scan counts down).
    /// </summary>
    internal sealed class LicenceState : IDisposable
    {
        private const string CounterKey = @"Software\WizzForms\WizzForms";
        private const string CounterValue = "LicenseInfo";
        private readonly string _oldLicence;
        private readonly object _oldCounter;

        public LicenceState()
        {
            _oldLicence = File.Exists(LicencePath) ? File.ReadAllText(LicencePath) : null;
            using (var key = Registry.CurrentUser.CreateSubKey(CounterKey))
                _oldCounter = key.GetValue(CounterValue);
        }

        public static string LicencePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nautilus",
                    LicenseManagerSettings.Default.AppPath, "WizzForms.exe.lic");
            }
        }

        public static object RawCounter
        {
            get { using (var key = Registry.CurrentUser.OpenSubKey(CounterKey)) return key.GetValue(CounterValue); }
        }

        public static void DeleteCounter()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CounterKey))
                key.DeleteValue(CounterValue, false);
        }

        public void Dispose()
        {
            if (_oldLicence == null)
                File.Delete(LicencePath);
            else
                File.WriteAllText(LicencePath, _oldLicence);
            using (var key = Registry.CurrentUser.CreateSubKey(CounterKey))
            {
                if (_oldCounter == null)
                    key.DeleteValue(CounterValue, false);
                else
                    key.SetValue(CounterValue, _oldCounter);
            }
        }
    }

    [Collection("Settings")]
    public class LicenseTests
    {
        [Fact]
        public void MachineWithoutLicenceFileIsNotRegisteredAndShowsItsComputerId()
        {
            using (new LicenceState())
            {
                LicenseProvider.Save(string.Empty);
                Assert.False(File.Exists(LicenceState.LicencePath));

                Assert.False(LicenseChecks.IsRegistered());
                // No hardware-ID helper: the hash of the empty ID; the tag; version 1.0.0.0 XOR that hash.
                Assert.Equal("DA39A-WF-0C0A-0309", LicenseChecks.ComputerID);
                var expiry = LicenseChecks.IsLicenseNearExpirience();
                Assert.Equal(ExpirProgam.NotExpiried, expiry.state);
                Assert.False(expiry.IsNecessaryUpdate());
            }
        }

        [Fact]
        public void LicenceTextIsKeptInTheVendorFolderAndWrongKeysAreRefused()
        {
            using (new LicenceState())
            {
                LicenseProvider.Save("12345-ABCDEF");
                Assert.Equal("12345-ABCDEF", File.ReadAllText(LicenceState.LicencePath));
                Assert.Equal("12345-ABCDEF", LicenseProvider.Load());

                Assert.False(LicenseChecks.IsRegistered());
                Assert.False(Utils.IsPlusEditionOrHigher());
                Assert.Equal("NONE", LicenseChecks.MaxVersion);
                Assert.True(LicenseChecks.IsExpired("1.0.0"));
                Assert.Equal(ExpirProgam.NotExpiried, LicenseChecks.IsLicenseNearExpirience().state);

                Assert.False(LicenseChecks.IsValid("12345-ABCDEF"));
                Assert.False(LicenseChecks.IsValid("not a key"));
                Assert.False(LicenseChecks.IsValid("DA39A-"));
                Assert.False(LicenseChecks.IsValid(string.Empty));
            }
        }

        [Fact]
        public void TrialCounterStartsAtHundredAndIsKeptEncoded()
        {
            using (new LicenceState())
            {
                LicenceState.DeleteCounter();
                Assert.Equal(100, LicenseChecks.ScanRemainder);
                Assert.NotNull(LicenceState.RawCounter);

                LicenseChecks.ScanRemainder = 37;
                var raw = Assert.IsType<string>(LicenceState.RawCounter);
                Assert.Matches("^[0-9A-F]{2}(-[0-9A-F]{2})+$", raw);
                Assert.Equal(37, LicenseChecks.ScanRemainder);

                LicenseChecks.ScanRemainder = 101;
                Assert.Equal(0, LicenseChecks.ScanRemainder);
                LicenseChecks.ScanRemainder = -1;
                Assert.Equal(0, LicenseChecks.ScanRemainder);
            }
        }
    }

    public class ExpiriedProgamTests
    {
        [Fact]
        public void CaptionsAndMessagesFollowTheStateAndTheMessageFiles()
        {
            var almost = new ExpiriedProgam { state = ExpirProgam.AlmostExpiried, restDay = 12 };
            var expired = new ExpiriedProgam { state = ExpirProgam.Expiried };
            var current = new ExpiriedProgam();

            Assert.True(almost.IsNecessaryUpdate());
            Assert.True(expired.IsNecessaryUpdate());
            Assert.Contains("expire in 12 days", almost.GetCaption());
            Assert.Contains("has expired", expired.GetCaption());
            Assert.Equal(string.Empty, current.GetCaption());

            string builtIn = current.GetMessage();
            Assert.Contains("update and support plan", builtIn);
            Assert.Equal(builtIn, expired.GetMessage());
            try
            {
                File.WriteAllText("wfmsg1.msg", "Support ends soon.");
                File.WriteAllText("wfmsg2.msg", "Support has ended.");
                Assert.Equal("Support ends soon.", almost.GetMessage());
                Assert.Equal("Support has ended.", expired.GetMessage());
                Assert.Equal(builtIn, current.GetMessage());
            }
            finally
            {
                File.Delete("wfmsg1.msg");
                File.Delete("wfmsg2.msg");
            }
        }
    }
}
