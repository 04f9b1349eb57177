/*
 * Tests the licence checks against the text stored through LicenseProvider, and the update
 * captions and messages of ExpiriedProgam. Each LicenseTests test loads the stored licence first
 * and saves it back in finally, because the checks read that stored text. ExpiriedProgamTests
 * writes two message files into the working folder to show that they replace the built-in message
 * for the almost-expired and expired states.
 */
using System;
using System.IO;
using DalviVia.LicenseManager;
using DalviVia.LicenseManager.License;
using Xunit;
using LicenseChecks = DalviVia.LicenseManager.License.License;

namespace WizzForms.Tests.License
{
    /// <summary>
    /// These tests change the licence file; each puts it back through LicenseProvider, as the program reads and writes it.
    /// They run in the "Settings" collection, with the tests that scan.
    /// </summary>
    [Collection("Settings")]
    public class LicenseTests
    {
        [Fact]
        public void MachineWithoutLicenceFileIsNotRegisteredAndShowsItsComputerId()
        {
            string oldLicence = LicenseProvider.Load();
            try
            {
                // An empty licence stands for a machine without a licence file. It must load back
                // as empty.
                LicenseProvider.Save(string.Empty);
                Assert.Equal(string.Empty, LicenseProvider.Load());

                Assert.False(LicenseChecks.IsRegistered());
                // No hardware-ID helper: the hash of the empty ID; the tag; version 1.0.0.0 XOR that hash.
                Assert.Equal("DA39A-WF-0C0A-0309", LicenseChecks.ComputerID);
                var expiry = LicenseChecks.IsLicenseNearExpirience();
                // With no licence, expiry reports NotExpiried, so no update prompt is needed.
                Assert.Equal(ExpirProgam.NotExpiried, expiry.state);
                Assert.False(expiry.IsNecessaryUpdate());
            }
            finally
            {
                LicenseProvider.Save(oldLicence);
            }
        }

        [Fact]
        public void LicenceTextIsKeptAndMadeUpKeysAreRefused()
        {
            string oldLicence = LicenseProvider.Load();
            try
            {
                // A made-up key is stored and loaded back unchanged, yet every check below treats
                // the machine as unlicensed.
                LicenseProvider.Save("12345-ABCDEF");
                Assert.Equal("12345-ABCDEF", LicenseProvider.Load());

                Assert.False(LicenseChecks.IsRegistered());
                Assert.False(Utils.IsPlusEditionOrHigher());
                // MaxVersion "NONE" and IsExpired for 1.0.0 show that the key covers no version.
                Assert.Equal("NONE", LicenseChecks.MaxVersion);
                Assert.True(LicenseChecks.IsExpired("1.0.0"));
                Assert.Equal(ExpirProgam.NotExpiried, LicenseChecks.IsLicenseNearExpirience().state);

                // IsValid must refuse the stored text, free text, the first part of the computer
                // ID alone, and an empty string.
                Assert.False(LicenseChecks.IsValid("12345-ABCDEF"));
                Assert.False(LicenseChecks.IsValid("not a key"));
                Assert.False(LicenseChecks.IsValid("DA39A-"));
                Assert.False(LicenseChecks.IsValid(string.Empty));
            }
            finally
            {
                LicenseProvider.Save(oldLicence);
            }
        }
    }

    public class ExpiriedProgamTests
    {
        [Fact]
        public void CaptionsAndMessagesFollowTheStateAndTheMessageFiles()
        {
            // restDay feeds the caption: 12 gives "expire in 12 days".
            var almost = new ExpiriedProgam { state = ExpirProgam.AlmostExpiried, restDay = 12 };
            var expired = new ExpiriedProgam { state = ExpirProgam.Expiried };
            var current = new ExpiriedProgam();

            Assert.True(almost.IsNecessaryUpdate());
            Assert.True(expired.IsNecessaryUpdate());
            Assert.Contains("expire in 12 days", almost.GetCaption());
            Assert.Contains("has expired", expired.GetCaption());
            // The default state gives an empty caption.
            Assert.Equal(string.Empty, current.GetCaption());

            string builtIn = current.GetMessage();
            Assert.Contains("update and support plan", builtIn);
            // Without message files, the expired and default states both get the built-in text.
            Assert.Equal(builtIn, expired.GetMessage());
            try
            {
                // The names are relative, so the files land in the current directory. wfmsg1 is
                // expected for the almost-expired state and wfmsg2 for the expired state.
                File.WriteAllText("wfmsg1.msg", "Support ends soon.");
                File.WriteAllText("wfmsg2.msg", "Support has ended.");
                Assert.Equal("Support ends soon.", almost.GetMessage());
                Assert.Equal("Support has ended.", expired.GetMessage());
                // The default state ignores both files and keeps the built-in message.
                Assert.Equal(builtIn, current.GetMessage());
            }
            finally
            {
                // Deleted in finally so later tests see the built-in messages again.
                File.Delete("wfmsg1.msg");
                File.Delete("wfmsg2.msg");
            }
        }
    }
}
