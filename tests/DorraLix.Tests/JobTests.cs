/*
 * Runs FormWB, FormGetAccount and FormWBCOM end to end against the bank pages that the local
 * service serves, with each test acting as the user. NewWorkFolder gives each test instance its
 * own current directory, so that tempLog.txt and the other relative files start absent.
 * WhileDialogs runs a modal ShowDialog while a WinForms timer on the same thread acts on the
 * newest open form every 100 ms, and LogIn fills the login page whenever it has finished loading.
 * After the dialog returns, results are read from the static Navigation._ReturnCode and from the
 * form's balance and bankPagesResult. The current directory and _ReturnCode are process-wide, so
 * every run in the process shares them.
 */
extern alias swf;
using System;
using System.IO;
using Xunit;
using Forms = swf::System.Windows.Forms;

namespace DorraLix.Tests
{
    /// <summary>
    /// The jobs of FormWBCOM against the running stand-in service and bank site. A fetch begins
    /// behind the licence check, on a bare form; the test plays the user on the bank's pages.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The folder created for this test instance, passed to InitializeLogger so that the form's
        /// logs are written there.
        /// </summary>
        private readonly string _folder;

        public JobTests()
        {
            // xUnit creates a new instance for each test, so each test gets a fresh folder.
            _folder = NewWorkFolder();
        }

        /// <summary>
        /// Makes a new empty folder the working folder, where the logs and DorraLix.ini go.
        /// </summary>
        internal static string NewWorkFolder()
        {
            // The "N" format writes the GUID as 32 hex digits without dashes, so each call gets
            // its own folder name.
            string folder = Path.Combine(Path.GetTempPath(), "DorraLixTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Relative paths such as "tempLog.txt", read in later asserts, resolve against this
            // folder.
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>
        /// Runs run (which shows the dialogs) while act is called on every tick with the newest
        /// open form; after the time limit every open form is closed.
        /// </summary>
        internal static void WhileDialogs(Action run, Action<Forms.Form> act)
        {
            // The reference point for the 60-second limit checked on each tick.
            DateTime start = DateTime.Now;
            // A Forms.Timer ticks on the thread that pumps its messages. The modal loop of
            // ShowDialog pumps them, so the ticks run during run() on the test thread and act can
            // touch controls directly.
            using (Forms.Timer timer = new Forms.Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    Forms.FormCollection open = Forms.Application.OpenForms;
                    // Before the first dialog opens, or between two dialogs, there is nothing to
                    // act on.
                    if (open.Count == 0)
                        return;
                    // After 60 seconds every open form is closed, which makes ShowDialog return,
                    // so a run that never finishes still reaches the test's asserts.
                    if (DateTime.Now - start > TimeSpan.FromSeconds(60))
                    {
                        // The loop counts down because closing a form removes it from OpenForms.
                        // With two forms it closes index 1 and then index 0, and no index shifts
                        // under it.
                        for (int i = open.Count - 1; i >= 0; i--)
                            open[i].Close();
                        return;
                    }
                    // The last form in OpenForms is the newest, so a message box shown over FormWB
                    // receives act instead of FormWB.
                    act(open[open.Count - 1]);
                };
                timer.Start();
                // run blocks until its dialogs close. The using block then disposes the timer,
                // which stops further ticks.
                run();
            }
        }

        /// <summary>
        /// Types on the login page once it shows, as the user does.
        /// </summary>
        internal static void LogIn(Forms.Form form)
        {
            // Browser returns null for a form that has no control named "webBrowser".
            System.Windows.Forms.WebBrowser browser = Browser(form);
            // The method acts only on a fully loaded page whose URL ends in "-login.html", so
            // ticks on other pages do nothing. On the login page each tick fills the fields and
            // clicks again until the browser navigates away.
            if (browser == null || browser.ReadyState != Forms.WebBrowserReadyState.Complete || !browser.Url.ToString().EndsWith("-login.html"))
                return;
            // The field values are set through the DOM, and then the page's own button is clicked,
            // as a user would do.
            browser.Document.GetElementById("user").SetAttribute("value", "user");
            browser.Document.GetElementById("password").SetAttribute("value", "secret");
            browser.Document.GetElementById("loginButton").InvokeMember("click");
        }

        /// <summary>
        /// The form's browser, or null for a form without one (a message box).
        /// </summary>
        private static System.Windows.Forms.WebBrowser Browser(Forms.Form form)
        {
            // The true argument also searches nested controls, so the browser is found inside
            // panels.
            Forms.Control[] found = form.Controls.Find("webBrowser", true);
            // Only the first match is used.
            return found.Length == 0 ? null : (System.Windows.Forms.WebBrowser)found[0];
        }

        /// <summary>
        /// Builds a FormWB that logs into this test's folder and is initialised for one fetch.
        /// print defaults to false, so callers only pass it for the print case.
        /// </summary>
        private FormWB StartFetch(int bankId, string account, string currency, string card, bool saveAs, bool print = false)
        {
            FormWB form = new FormWB();
            form.InitializeLogger(_folder);
            form.Initialize(bankId, -30, 0, account, true, currency, card, saveAs, print);
            return form;
        }

        /// <summary>
        /// The rows of bank 1's two transaction pages.
        /// </summary>
        private static readonly string Bank1Rows = string.Join(Environment.NewLine,
            "0\t14/01/2024\t0.00\t8500.00\t1001\tSalary\t0",
            "0\t15/01/2024\t1200.50\t0.00\t1002\tRent\t0",
            "0\t16/01/2024\t99.90\t0.00\t1003\tSupermarket\t0",
            "0\t20/01/2024\t350.00\t0.00\t1004\tElectricity\t0",
            "0\t25/01/2024\t0.00\t150.40\t1005\tRefund\t0");

        // Bank 4 runs its steps in two ranges (StartAt) on bank 1's pages.
        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        public void GetBankPagesReadsBothTablePagesAfterTheLogin(int bankId)
        {
            // Bank 4 uses the same account and pages as bank 1, so both cases expect the same
            // balance and rows.
            FormWB form = StartFetch(bankId, "12-345-222333", "ILS", "", false);
            // ShowDialog returns only when the fetch closes the form. LogIn is the only user
            // action in this run.
            WhileDialogs(() => form.ShowDialog(), LogIn);

            // The balance and the tab-separated rows joined by NewLine must match the two pages
            // exactly.
            Assert.Equal(ReturnCode.Success, Navigation._ReturnCode);
            Assert.Equal(11000.00m, form.balance);
            Assert.Equal(Bank1Rows, form.bankPagesResult);

            // The next fetch, closed by the user on the first transactions page, is cancelled and
            // stays on that page.
            FormWB closed = StartFetch(bankId, "12-345-222333", "ILS", "", false);
            // Captured by the tick delegate and set on the first tick that finds a browser.
            System.Windows.Forms.WebBrowser closedBrowser = null;
            WhileDialogs(() => closed.ShowDialog(), delegate(Forms.Form open)
            {
                LogIn(open);
                // Without this guard, every tick would attach another DocumentCompleted handler.
                if (closedBrowser != null)
                    return;
                closedBrowser = Browser(open);
                closedBrowser.DocumentCompleted += delegate
                {
                    // Closes the dialog as soon as the first transactions page finishes loading,
                    // as a user closing the window mid-fetch would.
                    if (closedBrowser.Url.ToString().Contains("bank1-transactions1.html"))
                        open.Close();
                };
            });
            // Closing the form by hand must leave the run Cancelled rather than failed.
            Assert.Equal(ReturnCode.Cancelled, Navigation._ReturnCode);
            // Messages are pumped for two more seconds after the dialog returns, so any navigation
            // still queued would happen before the URL is checked.
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Forms.Application.DoEvents();
            // The browser is still on the first transactions page, which shows the fetch did not
            // go on after the cancel.
            Assert.Contains("bank1-transactions1.html", closedBrowser.Url.ToString());
        }

        [Fact]
        public void AManualAccountChoiceGoesOnFromThePageThatTheUserOpened()
        {
            // Bank 3 waits on the accounts page for the user to choose the account and press Show.
            FormWB form = StartFetch(3, "12-345-222333", "ILS", "", false);
            // Ensures the account is chosen only once, even though the accounts page stays loaded
            // across several ticks.
            bool chosen = false;
            WhileDialogs(() => form.ShowDialog(), delegate(Forms.Form open)
            {
                LogIn(open);
                System.Windows.Forms.WebBrowser browser = Browser(open);
                // Waits for the accounts page to finish loading before the script touches its
                // elements.
                if (!chosen && browser != null && browser.ReadyState == Forms.WebBrowserReadyState.Complete
                    && browser.Url.ToString().Contains("bank1-accounts.html"))
                {
                    chosen = true;
                    // selectedIndex 1 selects the second option of the account list, and the click
                    // on "show" plays the user's Show press.
                    browser.Document.GetElementById("account").SetAttribute("selectedIndex", "1");
                    browser.Document.GetElementById("show").InvokeMember("click");
                }
            });

            Assert.Equal(ReturnCode.Success, Navigation._ReturnCode);
            // Bank 3 reads bank 1's pages, so it yields the same rows.
            Assert.Equal(Bank1Rows, form.bankPagesResult);
        }

        [Theory]
        [InlineData(true, false, "שמירת התנועות")]
        [InlineData(false, true, "הדפסת התנועות")]
        public void GetBankAndCCPagesHoldsForSaveAsOrPrintUntilContinueIsPressed(bool saveAs, bool print, string waitText)
        {
            // Bank 2 is fetched by card number with an empty account. saveAs and print decide
            // which hold the fetch makes.
            FormWB form = StartFetch(2, "", "ILS", "7312", saveAs, print);
            // Collects one "label-text page-file;" entry for each hold that the test answers.
            string holds = "";
            WhileDialogs(() => form.ShowDialog(), delegate(Forms.Form open)
            {
                LogIn(open);
                // Find(...)[0] expects every open form to hold a btnContinue control.
                Forms.Control continueButton = open.Controls.Find("btnContinue", true)[0];
                // The Continue button shows only while the fetch is holding. Pressing it resumes
                // the fetch, so each hold is recorded once.
                if (continueButton.Visible)
                {
                    // Records the wait label's text and the file name of the browser's current
                    // page.
                    holds += open.Controls.Find("lblWait", true)[0].Text + " " + Path.GetFileName(Browser(open).Url.LocalPath) + ";";
                    ((Forms.Button)continueButton).PerformClick();
                }
            });

            // Exactly one hold must occur, on the transactions page, with the text chosen by the
            // case.
            Assert.Equal(waitText + " bank2-transactions.html;", holds);
            Assert.Equal(ReturnCode.Success, Navigation._ReturnCode);
            // The card rows carry negative debits, unlike bank 1's positive ones.
            Assert.Equal(string.Join(Environment.NewLine,
                "0\t14/01/2024\t-120.50\t0.00\t55501\tBook Store\t0",
                "0\t18/01/2024\t-42.00\t0.00\t55502\tCoffee House\t0",
                "0\t22/01/2024\t0.00\t20.00\t55503\tBook Store\t0"), form.bankPagesResult);
        }

        [Fact]
        public void GetAccountNumberGivesTheAccountTheUserChose()
        {
            // FormGetAccount is initialised for bank 1 in ILS, with the logger set first as in
            // StartFetch.
            FormGetAccount form = new FormGetAccount();
            form.InitializeLogger(_folder);
            form.Initialize(1, "ILS");
            WhileDialogs(() => form.ShowDialog(), delegate(Forms.Form open)
            {
                LogIn(open);
                // Once the form enables the choose button, the script selects the second account
                // and presses the button.
                if (form.EnableBtnChooseAccount)
                {
                    System.Windows.Forms.WebBrowser browser = Browser(open);
                    browser.Document.GetElementById("account").SetAttribute("selectedIndex", "1");
                    ((Forms.Button)open.Controls.Find("btnChooseAccount", true)[0]).PerformClick();
                }
            });

            // The numeric return code and the account are joined into one string, so a failure
            // shows both. The expected code value is 1.
            Assert.Equal("1;12-345-222333", (int)Navigation._ReturnCode + ";" + form.AccountNumber);
        }

        [Fact]
        public void TheBankListsComeFromTheService()
        {
            // GetBankIdList writes "id\tname" for each bank and puts the separator after every
            // entry, including the last one.
            FormWBCOM com = new FormWBCOM();
            Assert.Equal("1\tStand-in Bank|2\tStand-in Card Issuer|3\tStand-in Bank, manual account choice|4\tStand-in Bank, step ranges|",
                com.GetBankIdList("|"));
            // GetBankIdListWide writes id, name, type and login URL, tab-separated, one bank per
            // CRLF-ended line, with no line break after the last bank.
            Assert.Equal("1\tStand-in Bank\tBank\thttp://localhost:50156/bank/bank1-login.html\r\n"
                + "2\tStand-in Card Issuer\tCreditCard\thttp://localhost:50156/bank/bank2-login.html\r\n"
                + "3\tStand-in Bank, manual account choice\tBank\thttp://localhost:50156/bank/bank1-login.html\r\n"
                + "4\tStand-in Bank, step ranges\tBank\thttp://localhost:50156/bank/bank1-login.html", com.GetBankIdListWide());
        }

        [Fact]
        public void GetProductVersionGivesMajorMinorBuild()
        {
            // The version is compared as three dot-separated numbers.
            Assert.Equal("1.0.0", new FormWBCOM().GetProductVersion());
        }

        [Fact]
        public void FormWB_FocusRestoresTheMinimizedDialog()
        {
            using (FormWB form = new FormWB())
            {
                // The form must be shown and then minimized before FormWB_Focus is called.
                form.Show();
                form.WindowState = Forms.FormWindowState.Minimized;
                // FormWB_Focus is called on a new FormWBCOM that is not handed the form, yet the
                // shown FormWB must come back to Normal.
                new FormWBCOM().FormWB_Focus();
                Assert.Equal(Forms.FormWindowState.Normal, form.WindowState);
            }
        }

        [Fact]
        public void NoLoginCountsWhileNoSuccessRowHasTheRunsCurrency()
        {
            // bank 1 has success rows in ILS and USD only.
            FormWB form = StartFetch(1, "12-345-222333", "EUR", "", false);
            // Counts the ticks spent on the accounts page after login. After more than 10 ticks
            // (about one second at 100 ms), the form is closed.
            int ticksAfterLogin = 0;
            WhileDialogs(() => form.ShowDialog(), delegate(Forms.Form open)
            {
                LogIn(open);
                System.Windows.Forms.WebBrowser browser = Browser(open);
                // Url is null before the browser's first navigation, so it is checked before its
                // text is read.
                if (browser.Url != null && browser.Url.ToString().Contains("bank1-accounts.html") && ++ticksAfterLogin > 10)
                    open.Close();
            });

            // A run in a currency with no success row produces no result.
            Assert.Null(form.bankPagesResult);
            // The log may be missing altogether. If it exists, it must not contain the success
            // text.
            Assert.False(File.Exists("tempLog.txt") && File.ReadAllText("tempLog.txt").Contains("indicating success"));
        }

        [Fact]
        public void AFailingStepRestartsTwiceThenStopsRunningTheLogoutAfterTheLogIsSent()
        {
            // server.log is found five directory levels above the folder of the test assembly,
            // under stubs/BankPagesServer.
            string serverLog = Path.Combine(Path.GetDirectoryName(new Uri(typeof(JobTests).Assembly.CodeBase).LocalPath), "..", "..", "..", "..", "..", "stubs", "BankPagesServer", "server.log");
            // Splitting on " SaveLogToDB " gives one more piece than there are occurrences. A
            // missing log counts as 1 piece, meaning zero sends; two occurrences give 3.
            int sent = File.Exists(serverLog) ? File.ReadAllText(serverLog).Split(new[] { " SaveLogToDB " }, StringSplitOptions.None).Length : 1;
            // bank 1's steps in USD click an element that the page does not have.
            FormWB form = StartFetch(1, "12-345-222333", "USD", "", false);
            WhileDialogs(() => form.ShowDialog(), delegate(Forms.Form open)
            {
                // LogIn fills the login page again on each of the restarts.
                LogIn(open);
                // The offer to send the log is answered Yes.
                if (!(open is FormWB))
                    open.DialogResult = Forms.DialogResult.Yes;
            });

            string log = File.ReadAllText("tempLog.txt");
            // After the restarts the run ends with NavigationException.
            Assert.Equal(ReturnCode.NavigationException, Navigation._ReturnCode);
            // Two restarts are logged and no third one is, so the restart limit is two.
            Assert.Contains("Restarting the navigation process for the 2nd time", log);
            Assert.DoesNotContain("3th time", log);
            // The log shows that the logout step ran after the failure.
            Assert.Contains("NavigationId=1; ActionType=2 (InvokeEventsOnElementById); elementDef=logout", log);
            // Exactly one more SaveLogToDB entry in the server log means the log was sent once.
            Assert.Equal(sent + 1, File.ReadAllText(serverLog).Split(new[] { " SaveLogToDB " }, StringSplitOptions.None).Length);
        }
    }
}
