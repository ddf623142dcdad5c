extern alias swf;
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using Forms = swf::System.Windows.Forms;

namespace DorraLix.Tests
{
    /// <summary>
    /// The licence check before a run. The stand-in licence server always refuses, so every run
    /// started through FormWBCOM ends at the mandatory FormActivation, which the test closes.
    /// </summary>
    public class LicenceTests
    {
        [Fact]
        public void ARefusedLicenceEndsEveryRunAtTheLicenceDialog()
        {
            FormWBCOM com = new FormWBCOM();
            int licenceDialogs = 0;
            string pages = null;
            string account = null;
            JobTests.WhileDialogs(delegate
            {
                pages = com.GetBankPages(1, -30, 0, "12-345-222333", true, "ILS");
                account = com.GetAccountNumber(1, "ILS");
            }, delegate(Forms.Form open)
            {
                if (open is FormActivation)
                    licenceDialogs++;
                open.Close();
            });

            Assert.Equal(2, licenceDialogs);
            Assert.Equal("0", pages);
            Assert.Equal("0;", account);
        }

        [Fact]
        public void TheInstallationKeyIsCreatedOnceAndKept()
        {
            string error = "";
            FileManager.RegistryDeleteValue(Registry.CurrentUser, @"Software\DorraLix", "KEY", ref error);
            Environment.CurrentDirectory = Path.GetTempPath();
            Logger logger = new Logger(LoggingEventLevel.Information);
            bool valid = true;
            JobTests.WhileDialogs(() => valid = Navigation.IsLicenceValid(logger), open => open.Close());
            string key = FileManager.RegistryRead(Registry.CurrentUser, @"Software\DorraLix", "Key", ref error);
            JobTests.WhileDialogs(() => valid |= Navigation.IsLicenceValid(logger), open => open.Close());

            Assert.False(valid);
            Assert.NotEqual(Guid.Empty, new Guid(key));
            Assert.Equal(key, FileManager.RegistryRead(Registry.CurrentUser, @"Software\DorraLix", "Key", ref error));
        }
    }
}
