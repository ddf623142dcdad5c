/*
 * Logs into a bank's web pages inside a WinForms WebBrowser and then steps through those pages.
 * The constructor hooks the browser's DocumentCompleted, the timer's Tick and the form's
 * FormClosing events, then opens the login page. Until a success-URL row matches, each page load
 * or tick calls IsSuccessLogin. A match sets _LoginUrlId, and NavigateStart loads the step table
 * and starts the timer, whose ticks run the steps. EndRunIfOver hands the rows and balance to the
 * form and closes it. The static members check the licence and create the logger before a run.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Services.Protocols;
using System.Data;
using System.Xml.XPath;
using System.Timers;
using System.Windows.Forms;
using DorraLix.QuadazaBankPagesWebService;
using System.Threading;

namespace DorraLix
{
    public partial class Navigation
    {
        /// <summary>
        /// Supplied by the form; every page of the run, from login to the last step, loads in this
        /// control.
        /// </summary>
        private WebBrowser	_WebBrowser;
        private System.Windows.Forms.Timer		_Timer;
        private FormsInterface _Form;
        /// <summary>
        /// Web service client that supplies the login URL, the success-URL rows, the step tables
        /// and the licence details.
        /// </summary>
        private BankPagesService		_Service;

        private bool		_SelectAccountManually;
        private bool		_SingleAccount;
        /// <summary>
        /// True only after a login match when manual selection is on and the bank has more than one
        /// account. While it is true the timer stays stopped, and the next DocumentCompleted clears
        /// it and calls NavigateStart.
        /// </summary>
        private bool		_WaitForManualAccountSelection;
        private int		_FrameCount;
        /// <summary>
        /// Set for each success row tried. It is true only for GetParentElementCurrentFrame, and
        /// the overloads without a frame argument default to its last value.
        /// </summary>
        private bool	_UseCurrent_Frame;
        private bool	_LoginSubmitElemFound;
        /// <summary>
        /// Holds the single submit element hooked to Element_Click; it is unhooked once login
        /// succeeds.
        /// </summary>
        private ArrayList _LoginSubmitElem;
        private bool	_LoginSubmitElemClicked;

        /// <summary>
        /// Separates name=value pairs in element definitions. Splitting "id=a" + SEPARATOR +
        /// "class=b" on it and "=" yields id, a, class, b.
        /// </summary>
        public const string SEPARATOR = "&BankNavigationSeparator ";

        private int		_BankId;
        /// <summary>
        /// Stays 0 until a success row fully matches. A non-zero value switches DocumentCompleted
        /// and Timer_Tick from login detection to step driving, and lets EndRunIfOver end the run.
        /// </summary>
        private int		_LoginUrlId;
        /// <summary>
        /// When non-zero and its bank id equals _BankId, only the success row with this
        /// login_Url_Id can match.
        /// </summary>
        private int		_LoginUrlIdCandidate;
        private int		_LoginUrlIdCandidateBankId;
        private DataTable _SuccessLoginUrlTable; // t_bank_success_login_url
        private int		_NavigationSteps;
        /// <summary>
        /// Filled at most once, from a StartAt action on a success row, and kept sorted so the
        /// first entry is the current range.
        /// </summary>
        private ArrayList _NavigationRanges;
        private Range	_CurrentNavigationRange;
        private DataTable _NavigationTable;
        private Logger  _Logger;
        private string _SuccessLoginUrl; // the URL when login succeeded
        private string _CurrencyCode;
        /// <summary>
        /// Is -1 before a run and after it ends; NavigateStart sets it to 0 so the first tick runs
        /// the first row.
        /// </summary>
        private int		_NavigationStep;
        private DateTime _LoadMsgTimingStart;
        private TimeSpan _InitialLoadTime;
        private DateTime _ProcessStart;
        /// <summary>
        /// The value "Timer.Start" makes a submit click, or a failed URL match after that click,
        /// restart the timer so later ticks poll for the login.
        /// </summary>
        private string _LoginAction;
        /// <summary>
        /// Static, so it is shared by every instance. It starts as Cancelled, closing the form
        /// early resets it to Cancelled, and an empty step table sets it to Failure.
        /// </summary>
        public static ReturnCode _ReturnCode;

        // Run parameters, from the form's constructor arguments.
        private string _AccountNumber;
        private int _DaysForStartDate;
        private int _DaysForEndDate;
        private bool _EnableChooseAccount;
        private string _CCIdentification;
        private bool _IsCreditCard;
        private bool _SaveAs;
        private bool _Print;

        // Licence and environment.
        private static Guid _ActiveGuid;
        /// <summary>
        /// Days left on the licence, as returned by the service; a negative value makes the licence
        /// invalid.
        /// </summary>
        private static int _DaysToExpiration;
        /// <summary>
        /// A licence with this many days or fewer left still shows FormActivation, and the run goes
        /// on only after OK.
        /// </summary>
        private const int EXPIRATIONWARNINGDAYS = 10;
        private bool _Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
        private int _ExtraTimeFromFile; // milliseconds, DorraLix.ini [Navigation] ExtraTime
        private int _ExtendedWaitTimesFromDB;
        private bool _WriteHNtoLog;
        private ArrayList _SkipSteps;
        private string _culture = "he-IL";
        private string _LoginSubmitElemDef;

        // Per-run state.
        private bool _ProcessingPages;
        private HtmlElement _PrevStepElem;
        private System.Collections.Generic.Dictionary<string, string> _TableParameters;
        private RowSelectParametersDictionary _RowSelectParameters;
        private ArrayList _CellPositions;
        private DataTable _CellNavigationTable;
        private bool _TransactionsInHtmlTable;
        private ArrayList _BankPagesResultList;
        private string _BankPagesStartDate;
        private string _ActualStartDateValue;
        private Balance _CurrentBalance;
        /// <summary>
        /// Handed to FormWB with the result string when the run ends.
        /// </summary>
        private decimal balance;
        private int _PageCounter;
        private int _RestartCounter;
        private int _ReReadCounter;
        private int _MaxReReadIterations;
        private bool _WroteClientActivityLog;
        private HoldingNavigationCommand _HoldingNavigation;
        private int _CurrentNavigationRangeIndex;
        private bool _ShowLblWait;
        /// <summary>
        /// Also keeps Form_FormClosing from overwriting the return code with Cancelled.
        /// </summary>
        private bool _RunEnded; // the run handed its result over, or logged out after the account was chosen

        // Wait management.
        private string _LoadMsgId = string.Empty;
        private int _LoadMsgState;
        private short _LoadMsgStates;
        private int _LoadMsgCycles;
        private decimal _LoadMsgDecimalValue;
        private LoadMsgAlgorithm _LoadMsgAlg;
        private int _LoadMsgStep = -1; // no step waits yet
        private string _LoadMsgOperator;
        private int _LoadMsgIntValue;
        private TimeSpan _LoadMsgTimeout;
        /// <summary>
        /// Decides whether the browser is hidden once login succeeds or stepping starts.
        /// </summary>
        public bool WebBrowserShow { get { return _Form.ShowWB; } }
        public Logger Logger { get { return _Logger; } }

        public void OnSubmitElement_Click()
        {
            // Recorded so that a failed URL match can restart the timer (see IsSuccessLogin).
            _LoginSubmitElemClicked = true;

            // _InitialLoadTime is measured from here once a success row matches.
            _LoadMsgTimingStart = DateTime.Now;
            if (_LoginAction == "Timer.Start")
            {
                _Timer.Start();
            }
        }

        // returns _LoginUrlId
        private int IsSuccessLogin(int bankId, string pUrl)
        {
            // The timer is stopped while the DOM is inspected. It is started again only on a match
            // without manual selection, or by the restart for a non-matching row.
            _Timer.Stop();
            if (_SuccessLoginUrlTable == null)
            {
                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Warning, "_SuccessLoginUrlTable == null. could not read t_bank_success_login_url");
                // Returning 0 keeps the run in its login phase.
                return 0;
            }
            _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "searching t_bank_success_login_url for " + pUrl);
            foreach (System.Data.DataRow row in _SuccessLoginUrlTable.Rows)
            {
                bool found = false;
                string matchText = "";
                // the row is about the Success_Url
                if (!String.IsNullOrEmpty(row["Success_Url"].ToString()) && pUrl.StartsWith(row["Success_Url"].ToString()))
                {
                    found = true;
                    matchText = "Found matching Success_Url ";
                }

                // if Alt_Login_Parameter_Action_Type is specified (not null), try to identify HtmlElement 
                if (found && row["Alt_Login_Parameter_Action_Type"] != System.DBNull.Value
                    && row["Alt_Login_Parameter_Value"] != System.DBNull.Value)
                {
                    // The alternative check only narrows a URL match: found is reset here and only
                    // the element or version test can set it again.
                    found = false;
                    ActionType altActionType = (ActionType)row["Alt_Login_Parameter_Action_Type"];
                    _UseCurrent_Frame = false;
                    if (altActionType == ActionType.GetParentElementCurrentFrame)
                    {
                        _UseCurrent_Frame = true;
                    }
                    HtmlElement element = null;
                    switch (altActionType)
                    {
                        case ActionType.GetParentElementCurrentFrame:
                        case ActionType.GetParentElement:
                            element = GetElementById(row["Alt_Login_Parameter_Value"].ToString(), _UseCurrent_Frame, false);
                            if (element != null)
                            {
                                found = true;
                                matchText += ", matching element ";
                            }
                            else
                                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "element not found.");
                            break;
                        case ActionType.GetElementByAttributes:
                            // RemoveEmptyEntries drops empty pieces, so a trailing separator adds
                            // no blank attribute.
                            string[] attributes = row["Alt_Login_Parameter_Value"].ToString().Split(new string[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool elementFound = false; // will be set by the called method
                            element = GetElementByAttributes(attributes, ref elementFound, false);
                            if (element != null)
                            {
                                found = true;
                                matchText += ", matching element ";
                            }
                            else
                                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "element not found.");
                            break;
                        case ActionType.AdvanceAccordingToIEVersion:
                            string ieVersion = row["Alt_Login_Parameter_Value"].ToString();
                            // Two-character operators are tested before one-character ones because
                            // ">=" also contains ">". For ">=9" with browser major 11,
                            // Substring(2) is "9" and 11 >= 9 matches. A value with no operator
                            // leaves found false, and a non-numeric remainder makes int.Parse
                            // throw.
                            if (ieVersion.Contains(">="))
                            {
                                if (_WebBrowser.Version.Major >= int.Parse(ieVersion.Substring(2)))
                                    found = true;
                            }
                            else if (ieVersion.Contains("<="))
                            {
                                if (_WebBrowser.Version.Major <= int.Parse(ieVersion.Substring(2)))
                                    found = true;
                            }
                            else if (ieVersion.Contains(">"))
                            {
                                if (_WebBrowser.Version.Major > int.Parse(ieVersion.Substring(1)))
                                    found = true;
                            }
                            else if (ieVersion.Contains("<"))
                            {
                                if (_WebBrowser.Version.Major < int.Parse(ieVersion.Substring(1)))
                                    found = true;
                            }
                            break;
                    }
                }

                // check special Alt_Login_Parameter_Action (in addition to Alt_Login_Parameter_Action_Type)                    
                if (row["Alt_Login_Parameter_Action"] != DBNull.Value)
                {
                    string action = row["Alt_Login_Parameter_Action"].ToString();
                    if (action.Contains("StartAt") && action.Contains("Manual") && _NavigationRanges.Count == 0)
                    {
                        // For "StartAt(3-7,Manual)" the first number runs from after "(" to "-",
                        // giving 3. The second runs from there to ",", giving 7. The ranges added
                        // are 0..2 and 3..7.
                        int numberStart = action.IndexOf("(") + 1;
                        int numberLength = action.IndexOf("-") - numberStart;
                        uint navRange1 = 0;
                        uint navRange2 = 0;
                        if (uint.TryParse(action.Substring(numberStart, numberLength), out navRange1))
                        {
                            numberStart = numberStart + numberLength + 1;
                            numberLength = action.IndexOf(",") - numberStart;
                            if (uint.TryParse(action.Substring(numberStart, numberLength), out navRange2))
                            {
                                // With a start of 0 only one range is added; this also avoids 0 -
                                // 1 on a uint.
                                if (navRange1 > 0)
                                    _NavigationRanges.Add(new Range(0, navRange1 - 1));
                                _NavigationRanges.Add(new Range(navRange1, navRange2));
                                if (_NavigationRanges.Count > 0)
                                {
                                    _NavigationRanges.Sort();
                                    _CurrentNavigationRange = (Range)_NavigationRanges[0];
                                    ((FormWB)_Form).ShowLblWaitDuringProcess = (_NavigationRanges.Count > 0);
                                }
                            }
                        }
                    }
                }

                // A matched row whose id differs from the candidate for this bank is rejected,
                // even after the URL and element checks.
                if (_LoginUrlIdCandidate != 0 && _LoginUrlIdCandidateBankId == _BankId && (int)row["login_Url_Id"] != _LoginUrlIdCandidate)
                {
                    found = false;
                }

                if (found)
                {
                    // A currency mismatch skips the row entirely, so a later row with the same URL
                    // and the right currency can still match.
                    if (row["Currency_code"].ToString() != _CurrencyCode)
                    {
                        continue;
                    }
                    _InitialLoadTime = DateTime.Now - _LoadMsgTimingStart;
                    _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Information, matchText + "and Currency_code. _InitialLoadTime=" + _InitialLoadTime.ToString());
                    _SuccessLoginUrl = pUrl;
                    // Frame count of the page at login, recorded before any step runs.
                    _FrameCount = _WebBrowser.Document.Window.Frames.Count;

                    if (_LoginSubmitElemFound)
                    {
                        // Login detection is over, so the submit handler is removed and later
                        // clicks no longer touch the timer.
                        foreach (HtmlElement el in _LoginSubmitElem)
                            el.Click -= Element_Click;
                        _LoginSubmitElemFound = false;
                    }
                    _LoginUrlId = (int)row["login_Url_Id"];
                    _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Information, "loginUrlId=" + _LoginUrlId.ToString() + ", indicating success; URL=" + pUrl);

                    // Step count for this bank and login URL, fetched once at the match.
                    _NavigationSteps = _Service.navigationStepsCount(_BankId, _LoginUrlId);

                    _WebBrowser.ScriptErrorsSuppressed = true;
                    // Manual selection matters only when the bank has more than one account.
                    // Otherwise stepping starts at once with the timer.
                    _WaitForManualAccountSelection = (_SelectAccountManually && !_SingleAccount);
                    if (_WaitForManualAccountSelection)
                    {
                        _Timer.Stop();
                    }
                    else
                    {
                        _ProcessStart = DateTime.Now;
                        _Timer.Start();
                        if (!WebBrowserShow)
                            _Form.HideWB();
                    }
                    // Stops at the first fully matching row.
                    break;
                }
                else if (!_Timer.Enabled && _LoginSubmitElemClicked && _LoginAction == "Timer.Start")
                {
                    // Runs for each non-matching row once login was submitted with the Timer.Start
                    // action, so the next tick checks the URL again.
                    _Timer.Start();
                }
            }
            return _LoginUrlId;
        }


        private void NavigateStart()
        {
            // An already loaded step table is reused, so the service is queried only while the
            // table is missing or empty.
            int count = 0;
            if (_NavigationTable != null) count = _NavigationTable.Rows.Count;
            if (count == 0)
            {
                if (_Form.Name == "FormWB")
                {
                    // FormWB loads the detail-page steps and FormGetAccount loads the
                    // account-number steps. Any other form name leaves count at 0 and goes on with
                    // whatever table is there.
                    _NavigationTable = _Service.navigateToDetails(_BankId, _LoginUrlId, out count);
                    if (count <= 0)
                    {
                        _Logger.Log("Navigation.NavigateStart", LoggingEventLevel.Error, "No rows returned by _Service.navigateToDetails(bankId=" + _BankId.ToString() + ", loginUrlId=" + _LoginUrlId.ToString() + ")");
                        _ReturnCode = ReturnCode.Failure;
                        // An empty table sets Failure and ends the run through StopProcess before
                        // the timer is started.
                        StopProcess(0);
                        return;
                    }
                }
                else if (_Form.Name == "FormGetAccount")
                {
                    _NavigationTable = _Service.navigateToAccountNumber(_BankId, _LoginUrlId, out count);
                    if (count <= 0 || _NavigationTable == null)
                    {
                        _Logger.Log("Navigation.NavigateStart", LoggingEventLevel.Error, "No rows returned by _Service.navigateToAccountNumber(bankId=" + _BankId.ToString() + ", loginUrlId=" + _LoginUrlId.ToString() + ")");
                        _ReturnCode = ReturnCode.Failure;
                        string message = "לא התקבלה טבלת צעדי בחירת החשבון עבור קוד בנק " + _BankId.ToString() + ".\nיתכן שלא מוגדרת בחירת חשבון בבנק זה, או שאירעה תקלה.";
                        // The message, which includes the bank id, goes to StopProcess for the
                        // user.
                        StopProcess(0, message);
                        return;
                    }
                }
            }

            // InitializeProcess can set Failure; in that case the timer is never started and the
            // run stays at its current step.
            InitializeProcess();
            if (_ReturnCode == ReturnCode.Failure)
            {
                return;
            }

            _NavigationStep = 0;
            if (!WebBrowserShow)
                _Form.HideWB();
            // From here Timer_Tick runs the steps.
            _Timer.Start();
        }

        /// <summary>
        /// For the bank lists only.
        /// </summary>
        public Navigation()
        {
            // Only the service and a default logger are set. There is no browser, timer or form,
            // so only the list methods work with this instance.
            _Service = new BankPagesService();
            _Logger = new Logger(LoggingEventLevel.Information);
        }

        /// <summary>
        /// Starts a run for a form: reads the bank's login details and opens its login page. The
        /// day offsets count from today, negative meaning days back.
        /// </summary>
        internal Navigation(FormsInterface form, WebBrowser webBrowser, System.Windows.Forms.Timer timer, Logger logger, int bankId,
            int daysForStartDate, int daysForEndDate, string accountNumber, bool enableChooseAccount, string currencyCode,
            string ccIdentification, bool saveAs, bool print)
        {
            _Form = form;
            _WebBrowser = webBrowser;
            _Timer = timer;
            _Logger = logger;
            _Service = new BankPagesService();
            _BankId = bankId;
            _DaysForStartDate = daysForStartDate;
            _DaysForEndDate = daysForEndDate;
            _AccountNumber = accountNumber;
            _EnableChooseAccount = enableChooseAccount;
            _CurrencyCode = currencyCode;
            _CCIdentification = ccIdentification;
            // A run is a credit-card run exactly when a card identification was given.
            _IsCreditCard = !String.IsNullOrEmpty(ccIdentification);
            _SaveAs = saveAs;
            _Print = print;
            // No step is running until NavigateStart sets 0.
            _NavigationStep = -1;
            // Cancelled is the result unless the run later reports otherwise, so a form closed
            // early reports a cancel.
            _ReturnCode = ReturnCode.Cancelled;
            _NavigationRanges = new ArrayList();
            _SkipSteps = new ArrayList();

            string extraTime;
            // _ExtraTimeFromFile stays 0 when the key is missing or its value is not an int.
            if (FileManager.GetValueByKey(GetType().Namespace + ".ini", "[Navigation]", "ExtraTime", out extraTime) == ReturnCode.Success)
                int.TryParse(extraTime, out _ExtraTimeFromFile);

            // Fetched before the login page loads, because the first DocumentCompleted already
            // matches against it.
            _SuccessLoginUrlTable = _Service.getSuccessLoginUrls(bankId);
            // bankId is passed by ref, so the service can change only this local copy; _BankId
            // keeps the value given.
            DataTable loginDetails = _Service.getLoginDetailsByBankId(ref bankId);
            if (loginDetails != null && loginDetails.Rows.Count > 0)
            {
                DataRow row = loginDetails.Rows[0];
                _LoginSubmitElemDef = row["Login_Submit_Element"].ToString();
                _LoginAction = row["Login_Action"].ToString();
                // Equals(true) makes DBNull or any non-bool value count as false.
                _SelectAccountManually = row["Select_Account_Manually"].Equals(true);
                _SingleAccount = row["Single_Account"].Equals(true);
            }

            // The handlers are hooked before Navigate so the login page's first DocumentCompleted
            // is handled.
            _WebBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
            _Timer.Tick += Timer_Tick;
            ((Form)_Form).FormClosing += Form_FormClosing;
            _WebBrowser.Navigate(_Service.getLoginUrlByBankId(_BankId));
        }

        public string GetBankIdList(string rowEndCharacter)
        {
            // rowEndCharacter is passed as is to the service, which builds the list.
            return _Service.getBankIdList(rowEndCharacter);
        }

        public string GetBankIdListWide()
        {
            return _Service.getBankIdListWide();
        }

        /// <summary>
        /// The folder of DorraLix.dll, or null with the reason in error.
        /// </summary>
        public static string GetApplicationPath(out string error)
        {
            // The error is empty whenever a path is returned.
            error = "";
            try
            {
                return System.IO.Path.GetDirectoryName(typeof(Navigation).Assembly.Location);
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        /// <summary>
        /// The licence check before a run. The installation's key is a GUID kept in the registry.
        /// A valid licence goes on; within EXPIRATIONWARNINGDAYS of expiry FormActivation asks
        /// first and only its OK goes on. Anything else shows the mandatory FormActivation and
        /// refuses the run.
        /// </summary>
        internal static bool IsLicenceValid(Logger logger)
        {
            string error = "";
            // RegistryRead upper-cases the value name; the value is written so under that name,
            // since Mono's registry, unlike Windows', tells case apart.
            string key = FileManager.RegistryRead(Microsoft.Win32.Registry.CurrentUser, @"Software\DorraLix", "Key", ref error);
            // A missing key means a first run on this account: a new GUID is made and stored, so
            // later runs reuse it.
            if (key == null)
            {
                key = Guid.NewGuid().ToString();
                FileManager.RegistryWrite(Microsoft.Win32.Registry.CurrentUser, @"Software\DorraLix", "KEY", key, ref error);
            }
            // A stored value that is not a GUID makes the Guid constructor throw here.
            _ActiveGuid = new Guid(key);

            BankPagesService service = new BankPagesService();
            int customerId;
            string description;
            int status;
            QuadazaBankPagesWebService.ReturnCode result = service.GetCustomerDetailsByKey(key, true, out _DaysToExpiration, out customerId, out description, out status);
            // All three conditions are needed. For example, Success with status 1 and 5 days left
            // is valid but within the 10-day warning, so the dialog is shown and OK lets the run
            // go on.
            bool valid = result == QuadazaBankPagesWebService.ReturnCode.Success && status == 1 && _DaysToExpiration >= 0;
            if (!valid || _DaysToExpiration <= EXPIRATIONWARNINGDAYS)
            {
                using (FormActivation form = new FormActivation(_DaysToExpiration, customerId, _ActiveGuid, description, status, logger, service))
                {
                    // An invalid licence is refused even when the dialog returns OK.
                    if (form.ShowDialog() != DialogResult.OK || !valid)
                    {
                        logger.Log("Navigation.IsLicenceValid", LoggingEventLevel.Warning, "Run refused by the licence check: " + result.ToString() + ", status " + status.ToString() + ", " + _DaysToExpiration.ToString() + " days");
                        return false;
                    }
                }
            }
            // The last login is recorded only for runs that pass the check.
            service.UpdateCustomerLastLogin(_ActiveGuid);
            return true;
        }

        /// <summary>
        /// Makes appPath the working folder, where the logs and DorraLix.ini are, and starts the
        /// log there; null when that fails.
        /// </summary>
        internal static Logger CreateLogger(string appPath)
        {
            try
            {
                // CurrentDirectory is process-wide, so every later relative path, such as the ini
                // file the constructor reads, resolves against appPath.
                Environment.CurrentDirectory = appPath;
                return new Logger(LoggingEventLevel.Information);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool ErrorGettingPages
        {
            // Reads the static return code, so it reflects the last run of any instance.
            get { return _ReturnCode == ReturnCode.ErrorGettingPages; }
        }

        public bool ProcessingPages
        {
            get { return _ProcessingPages; }
            set { _ProcessingPages = value; }
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // After login the timer drives the steps. A run that waits for the user's own account
            // choice goes on from the page that the choice opened.
            if (_LoginUrlId != 0)
            {
                // The flag is cleared before NavigateStart, so only the first page load after the
                // user's choice starts the steps.
                if (_WaitForManualAccountSelection)
                {
                    _WaitForManualAccountSelection = false;
                    NavigateStart();
                    EndRunIfOver();
                }
                // Every other page load after login is ignored here.
                return;
            }
            // The submit element is searched for on each login-phase load until it is found once,
            // so its handler is hooked only once.
            if (!_LoginSubmitElemFound && !String.IsNullOrEmpty(_LoginSubmitElemDef))
            {
                HtmlElement submit = GetElementByIdOrAttributes(_LoginSubmitElemDef, false, ElementAssociation.NULL);
                if (submit != null)
                {
                    submit.Click += Element_Click;
                    _LoginSubmitElem = new ArrayList();
                    _LoginSubmitElem.Add(submit);
                    _LoginSubmitElemFound = true;
                }
            }
            // The login URL is checked on every load before the match. A match that waits for
            // manual selection does not start the steps.
            if (IsSuccessLogin(_BankId, _WebBrowser.Url.ToString()) != 0 && !_WaitForManualAccountSelection)
                NavigateStart();
            // Returns at once while _LoginUrlId is 0.
            EndRunIfOver();
        }

        /// <summary>
        /// A form that the user closes before its run has ended cancels the run and stops it.
        /// </summary>
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close made by EndRunIfOver or after Logout comes with _RunEnded set, so the
            // run's return code is kept.
            if (!_RunEnded)
            {
                _ReturnCode = ReturnCode.Cancelled;
                _Timer.Stop();
            }
        }

        private void Element_Click(object sender, HtmlElementEventArgs e)
        {
            OnSubmitElement_Click();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so no tick arrives while a step or DOM check runs; it is restarted
            // only by the branches below or by the methods they call.
            _Timer.Stop();
            if (_LoginUrlId == 0)
            {
                // Ticks poll for the login only with the Timer.Start action; otherwise login
                // detection waits for DocumentCompleted.
                if (_LoginAction == "Timer.Start" && IsSuccessLogin(_BankId, _WebBrowser.Url.ToString()) != 0 && !_WaitForManualAccountSelection)
                    NavigateStart();
            }
            else
            {
                // While a step waits or the page still loads, the next tick asks again.
                // ExecuteNavigateBatchSteps lifts a hold, so a held run only shows the Continue
                // button, whose click lifts it. The steps inside the current range run here;
                // ExecuteNavigateBatchSteps moves a step past it on to the next range.
                bool canContinue = CanContinueAfterWaiting(ref _ShowLblWait);
                bool loading = _WebBrowser.ReadyState != WebBrowserReadyState.Complete;
                if (_HoldingNavigation == HoldingNavigationCommand.Hold
                    || (canContinue && _CurrentNavigationRange != null && !loading
                        && _NavigationStep >= _CurrentNavigationRange.From && _NavigationStep <= _CurrentNavigationRange.To))
                    NavigateBatchSteps();
                else
                    ExecuteNavigateBatchSteps(canContinue);
                // This tick restarts the timer only while a step still waits or the page loads.
                if (!canContinue || loading)
                    _Timer.Start();
                // Only FormWB has the wait label.
                if (_Form is FormWB)
                    ((FormWB)_Form).ShowLblWait(_ShowLblWait);
            }
            // Lets a tick that ran the last step, or that failed, close the form.
            EndRunIfOver();
        }

        /// <summary>
        /// Once the run has started and stopped processing pages, or ran past its last step (as
        /// one with an error does), hands the rows and the balance to the form and closes it.
        /// </summary>
        internal void EndRunIfOver()
        {
            // Returns while login has not matched, while manual selection is pending, or while
            // processing pages with steps left. For example, with ProcessingPages true, step 4 of
            // 10 rows returns and step 10 ends the run. When ProcessingPages is false, the row
            // count is not read.
            if (_LoginUrlId == 0 || _WaitForManualAccountSelection
                || (ProcessingPages && _NavigationStep < _NavigationTable.Rows.Count))
                return;
            _Timer.Stop();
            // Resetting to -1 and setting _RunEnded keep further ticks and the closing handler
            // from treating the run as live.
            _NavigationStep = -1;
            _RunEnded = true;
            if (_Form is FormWB)
            {
                ((FormWB)_Form).bankPagesResult = BuildResultString(_BankPagesResultList);
                ((FormWB)_Form).balance = balance;
            }
            ((Form)_Form).Close();
        }

        /// <summary>
        /// The value of the element the last step found, e.g. the account chosen in a select.
        /// </summary>
        internal string PrevStepElemValue
        {
            // Empty, not null, when no step has found an element yet.
            get { return _PrevStepElem == null ? "" : _PrevStepElem.GetAttribute("value"); }
        }

        /// <summary>
        /// Runs the logout rows from the current step on, as StopProcess does, without offering to
        /// send the log.
        /// </summary>
        internal void Logout()
        {
            // Set first so the closing that may follow keeps the return code.
            _RunEnded = true;
            // A value of -1 means there are no logout rows, and then no step runs.
            _NavigationStep = GetLogoutRowIndex();
            if (_NavigationStep > -1)
                NavigateBatchSteps();
            _Timer.Stop();
        }

        private bool StopProcess()
        {
            // Shorthand for StopProcess with argument 1.
            return StopProcess(1);
        }

        private bool RestartProcess()
        {
            // Shorthand for RestartProcess with argument 1.
            return RestartProcess(1);
        }

        internal HtmlElement GetElementById(string id, bool inCurrentFrame)
        {
            // Passes true as the third argument, where IsSuccessLogin passes false.
            return GetElementById(id, inCurrentFrame, true);
        }

        internal HtmlElement GetElementById(string id)
        {
            // Searches in the frame mode last set by IsSuccessLogin.
            return GetElementById(id, _UseCurrent_Frame, true);
        }

        private HtmlElement GetElementByDynamicId(string elementDef)
        {
            // Searches in the frame mode last set by IsSuccessLogin, with true as the third
            // argument.
            return GetElementByDynamicId(elementDef, _UseCurrent_Frame, true);
        }

        internal ArrayList GetElementByAttributes(HtmlElementCollection ElemCollection, string[] attributes, ref bool found, bool singleResult)
        {
            // Passes ElementAssociation.NULL, as the submit-element lookup does.
            return GetElementByAttributes(ElemCollection, attributes, ref found, singleResult, ElementAssociation.NULL);
        }

        private HtmlElement GetRowAsHtmlElement(HtmlElement table, mshtml.IHTMLElement row)
        {
            // Passes 0 as the third argument.
            return GetRowAsHtmlElement(table, row, 0);
        }
    }
}
