/*
 * Checks that values set through ExternalConfig are saved at once: a new AssemblySettings reads
 * them back, with the window handle as decimal text. The original values are put back in finally,
 * so the stored settings end the test as they began.
 */
using System;
using DalviVia.Configuration.WizzForms;
using Xunit;

namespace WizzForms.Tests.Core
{
    [Collection("Settings")]
    public class SettingsTests
    {
        [Fact]
        public void ExternalConfigValuesAreSavedAndReloadedFromTheSettingsFile()
        {
            IntPtr window = ExternalConfig.ActiveWindHWND;
            bool babble = ExternalConfig.EnableBabble;
            try
            {
                // The offset makes the new value differ from the stored one. For example, a handle
                // of 1000 is saved and reloaded as "5321".
                ExternalConfig.ActiveWindHWND = (IntPtr)(window.ToInt64() + 4321);
                ExternalConfig.EnableBabble = !babble;

                var reloaded = new AssemblySettings();
                Assert.Equal((window.ToInt64() + 4321).ToString(), reloaded.ActiveWindHWND);
                Assert.Equal(!babble, reloaded.EnableBabble);
                // Once values have changed, the reloaded settings must no longer count as default.
                Assert.False(reloaded.IsDefault());
            }
            finally
            {
                ExternalConfig.ActiveWindHWND = window;
                ExternalConfig.EnableBabble = babble;
            }
        }
    }
}
