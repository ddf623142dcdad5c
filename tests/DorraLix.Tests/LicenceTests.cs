/*
 * Checks the licence gate from three sides. FormWBCOM's entry points return their failure values
 * once the licence dialog is closed. The installation key under HKCU\Software\DorraLix is created
 * on the first check and reused by later ones. FormActivation's renew button produces a token that
 * the service then returns for the same key. JobTests.WhileDialogs runs each check and closes
 * whatever dialog it opens.
 */
extern alias swf;
using System;
using System.IO;
using DorraLix.QuadazaBankPagesWebService;
using Microsoft.Win32;
using Xunit;
using Forms = swf::System.Windows.Forms;
using ServiceReturnCode = DorraLix.QuadazaBankPagesWebService.ReturnCode;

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
            // Counts how many times FormActivation appears during the two calls.
            int licenceDialogs = 0;
            string pages = null;
            string account = null;
            JobTests.WhileDialogs(delegate
            {
                // Both calls run inside the same run delegate, one after the other, each showing
                // its own dialog.
                pages = com.GetBankPages(1, -30, 0, "12-345-222333", true, "ILS");
                account = com.GetAccountNumber(1, "ILS");
            }, delegate(Forms.Form open)
            {
                if (open is FormActivation)
                    licenceDialogs++;
                // Every form is closed, not only FormActivation, so whatever dialog appears, the
                // call returns.
                open.Close();
            });

            // One licence dialog is expected for each of the two calls.
            Assert.Equal(2, licenceDialogs);
            // After a refused licence, GetBankPages returns "0", and GetAccountNumber returns "0;"
            // followed by an empty account.
            Assert.Equal("0", pages);
            Assert.Equal("0;", account);
        }

        [Fact]
        public void TheInstallationKeyIsCreatedOnceAndKept()
        {
            string error = "";
            // The value is deleted first so that the first check has to create it. Registry value
            // names are not case-sensitive, so "KEY" and "Key" name the same value.
            FileManager.RegistryDeleteValue(Registry.CurrentUser, @"Software\DorraLix", "KEY", ref error);
            Environment.CurrentDirectory = Path.GetTempPath();
            Logger logger = new Logger(LoggingEventLevel.Information);
            bool valid = true;
            // valid is set inside run. Every dialog the check opens is closed right away.
            JobTests.WhileDialogs(() => valid = Navigation.IsLicenceValid(logger), open => open.Close());
            string key = FileManager.RegistryRead(Registry.CurrentUser, @"Software\DorraLix", "Key", ref error);
            // With |=, valid would turn true if either check passed, so the assert below proves
            // both were refused.
            JobTests.WhileDialogs(() => valid |= Navigation.IsLicenceValid(logger), open => open.Close());

            Assert.False(valid);
            // new Guid throws on text that is not a GUID, so this line checks both the format and
            // that the key is not empty.
            Assert.NotEqual(Guid.Empty, new Guid(key));
            // A second check must reuse the stored key rather than replace it.
            Assert.Equal(key, FileManager.RegistryRead(Registry.CurrentUser, @"Software\DorraLix", "Key", ref error));
        }

        [Fact]
        public void RenewShowsATokenThatTheServiceThenKeeps()
        {
            BankPagesService service = new BankPagesService();
            // Only the side effect of a fresh current directory is wanted, so the returned path is
            // not kept.
            JobTests.NewWorkFolder();
            Guid key = Guid.NewGuid();
            int token;
            // A freshly generated key has no token yet, so the service answers Cancelled.
            Assert.Equal(ServiceReturnCode.Cancelled, service.GetCustomerTokenByGuid(key.ToString(), out token));

            using (FormActivation form = new FormActivation(5, 0, key, "", 1, new Logger(LoggingEventLevel.Information), service))
            {
                form.Show();
                ((Forms.Button)form.Controls.Find("btnRenew", true)[0]).PerformClick();
                // The token is shown as three digits, a dash and three digits.
                string shown = form.Controls.Find("txtToken", true)[0].Text;
                Assert.Matches("^[0-9]{3}-[0-9]{3}$", shown);

                Assert.Equal(ServiceReturnCode.Success, service.GetCustomerTokenByGuid(key.ToString(), out token));
                // The token the service returns, formatted with "###-###", must equal the shown
                // text; for example, 123456 becomes "123-456".
                Assert.Equal(shown, token.ToString("###-###"));
            }
        }
    }
}
