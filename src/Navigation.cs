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
    public class Navigation
    {
        private WebBrowser	_WebBrowser;
        private System.Windows.Forms.Timer		_Timer;
        private FormsInterface _Form;
        private BankPagesService		_Service;

        private bool		_SelectAccountManually;
        private bool		_SingleAccount;
        private bool		_WaitForManualAccountSelection;
        private int		_FrameCount;
        private bool	_UseCurrent_Frame;
        private bool	_LoginSubmitElemFound;
        private ArrayList _LoginSubmitElem;
        private bool	_LoginSubmitElemClicked;

        public const string SEPARATOR = "&BankNavigationSeparator ";

        private int		_BankId;
        private int		_LoginUrlId;
        private int		_LoginUrlIdCandidate;
        private int		_LoginUrlIdCandidateBankId;
        private DataTable _SuccessLoginUrlTable; // t_bank_success_login_url
        private int		_NavigationSteps;
        private ArrayList _NavigationRanges;
        private Range	_CurrentNavigationRange;
        private DataTable _NavigationTable;
        private Logger  _Logger;
        private string _SuccessLoginUrl; // the URL when login succeeded
        private string _CurrencyCode;
        private int		_NavigationStep;
        private DateTime _LoadMsgTimingStart;
        private TimeSpan _InitialLoadTime;
        private DateTime _ProcessStart;
        private string _LoginAction;
        public static ReturnCode _ReturnCode;
        public bool WebBrowserShow { get { return _Form.ShowWB; } }
        public Logger Logger { get { return _Logger; } }

        /// <summary>
        /// Marks the login as submitted and starts timing the page load. Polling begins here only
        /// when the configured login action is "Timer.Start".
        /// </summary>
        public void OnSubmitElement_Click()
        {
            _LoginSubmitElemClicked = true;

            _LoadMsgTimingStart = DateTime.Now;
            if (_LoginAction == "Timer.Start")
            {
                _Timer.Start();
            }
        }

        // returns _LoginUrlId
        private int IsSuccessLogin(int bankId, string pUrl)
        {
            // The timer stays stopped while rows are checked. It is started again only on success
            // without manual selection, or by the else branch after the submit click.
            _Timer.Stop();
            if (_SuccessLoginUrlTable == null)
            {
                // Returns 0 without changing _LoginUrlId.
                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Warning, "_SuccessLoginUrlTable == null. could not read t_bank_success_login_url");
                return 0;
            }
            _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "searching t_bank_success_login_url for " + pUrl);
            foreach (System.Data.DataRow row in _SuccessLoginUrlTable.Rows)
            {
                bool found = false;
                string s = "";
                // the row is about the Success_Url
                if (!String.IsNullOrEmpty(row["Success_Url"].ToString()) && pUrl.StartsWith(row["Success_Url"].ToString()))
                {
                    found = true;
                    s = "Found matching Success_Url ";
                }

                // if Alt_Login_Parameter_Action_Type is specified (not null), try to identify HtmlElement 
                if (found && row["Alt_Login_Parameter_Action_Type"] != System.DBNull.Value
                    && row["Alt_Login_Parameter_Value"] != System.DBNull.Value)
                {
                    // When an element condition is given, the URL match alone is not enough, so
                    // the element check has to confirm it.
                    found = false;
                    ActionType actionValueEx = (ActionType)row["Alt_Login_Parameter_Action_Type"];
                    // Reset for each row so that a frame choice from an earlier row does not carry
                    // over.
                    _UseCurrent_Frame = false;
                    if (actionValueEx == ActionType.GetParentElementCurrentFrame)
                    {
                        _UseCurrent_Frame = true;
                    }
                    HtmlElement element = null;
                    switch (actionValueEx)
                    {
                        case ActionType.GetParentElementCurrentFrame:
                        case ActionType.GetParentElement:
                            element = GetElementById(row["Alt_Login_Parameter_Value"].ToString(), _UseCurrent_Frame, false);
                            if (element != null)
                            {
                                found = true;
                                s += ", matching element ";
                            }
                            else
                                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "element not found.");
                            break;
                        case ActionType.GetElementByAttributes:
                            // Splitting on both the separator and "=" flattens the pairs into one
                            // list of alternating names and values. Empty pieces are dropped.
                            string[] attributes = row["Alt_Login_Parameter_Value"].ToString().Split(new string[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool elementCheckedInOldFrame = false; // will be set by the called method
                            element = GetElementByAttributes(attributes, ref elementCheckedInOldFrame, false);
                            if (element != null)
                            {
                                found = true;
                                s += ", matching element ";
                            }
                            else
                                _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.None, "element not found.");
                            break;
                        case ActionType.AdvanceAccordingToIEVersion:
                            string ieVersion = row["Alt_Login_Parameter_Value"].ToString();
                            // Two-character operators must be tested before ">" and "<", since
                            // ">=9" also contains ">" and Substring(1) would leave "=9". Example:
                            // ">=9" compares the major version with 9. A value with no operator
                            // leaves the row unmatched.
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
                    // This block runs for every row, matched or not, and only while no ranges
                    // exist yet, so the first row carrying a StartAt...Manual action sets the
                    // ranges. Example: "StartAt(5-12,Manual)" gives 5 and 12, which become ranges
                    // 0-4 and 5-12.
                    if (action.Contains("StartAt") && action.Contains("Manual") && _NavigationRanges.Count == 0)
                    {
                        int i1 = action.IndexOf("(") + 1;
                        int i2 = action.IndexOf("-") - i1;
                        uint navRange1 = 0;
                        uint navRange2 = 0;
                        if (uint.TryParse(action.Substring(i1, i2), out navRange1))
                        {
                            i1 = i1 + i2 + 1;
                            i2 = action.IndexOf(",") - i1;
                            if (uint.TryParse(action.Substring(i1, i2), out navRange2))
                            {
                                _NavigationRanges.Add(new Range((uint)0, navRange1 - 1));
                                _NavigationRanges.Add(new Range((uint)navRange1, navRange2));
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

                // Once a candidate login URL id is known for this bank, only that row may count as
                // success, even if its URL and element match.
                if (_LoginUrlIdCandidate != 0 && _LoginUrlIdCandidateBankId == _BankId && (int)row["login_Url_Id"] != _LoginUrlIdCandidate)
                {
                    found = false;
                }

                if (found)
                {
                    // A row that matches but has a different currency is skipped. The continue
                    // also skips the timer restart in the else branch below.
                    if (row["Currency_code"].ToString() != _CurrencyCode)
                    {
                        continue;
                    }
                    // This measures from the submit click, where _LoadMsgTimingStart is set.
                    _InitialLoadTime = DateTime.Now - _LoadMsgTimingStart;
                    _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Information, s + "and Currency_code. _InitialLoadTime=" + _InitialLoadTime.ToString());
                    _SuccessLoginUrl = pUrl;
                    _FrameCount = _WebBrowser.Document.Window.Frames.Count;

                    // The submit click handlers are removed so that later clicks do not run the
                    // login click logic again.
                    if (_LoginSubmitElemFound)
                    {
                        foreach (HtmlElement el in _LoginSubmitElem)
                            el.Click -= Element_Click;
                        _LoginSubmitElemFound = false;
                    }
                    _LoginUrlId = (int)row["login_Url_Id"];
                    _Logger.Log("Navigation.IsSuccessLogin", LoggingEventLevel.Information, "loginUrlId=" + _LoginUrlId.ToString() + ", indicating success; URL=" + pUrl);

                    _NavigationSteps = _Service.navigationStepsCount(_BankId, _LoginUrlId);

                    _WebBrowser.ScriptErrorsSuppressed = true;
                    // Manual account selection is waited for only when there is more than one
                    // account. In that case the timer stays stopped.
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
                    // The first row that fully matches wins.
                    break;
                }
                else if (!_Timer.Enabled && _LoginSubmitElemClicked && _LoginAction == "Timer.Start")
                {
                    _Timer.Start();
                }
            }
            // If no row matched, this is the value left from before, which may be 0.
            return _LoginUrlId;
        }


        private void NavigateStart()
        {
            int count = 0;
            if (_NavigationTable != null) count = _NavigationTable.Rows.Count;
            // Steps already loaded are reused. The service is queried only when the table is
            // missing or empty, and the form name picks which step set is loaded.
            if (count == 0)
            {
                if (_Form.Name == "FormWB")
                {
                    _NavigationTable = _Service.navigateToDetails(_BankId, _LoginUrlId, out count);
                    if (count <= 0)
                    {
                        _Logger.Log("Navigation.NavigateStart", LoggingEventLevel.Error, "No rows returned by _Service.navigateToDetails(bankId=" + _BankId.ToString() + ", loginUrlId=" + _LoginUrlId.ToString() + ")");
                        _ReturnCode = ReturnCode.Failure;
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
                        string mes1 = "לא התקבלה טבלת צעדי בחירת החשבון עבור קוד בנק " + _BankId.ToString() + ".\nיתכן שלא מוגדרת בחירת חשבון בבנק זה, או שאירעה תקלה.";
                        StopProcess(0, mes1);
                        return;
                    }
                }
            }

            InitializeProcess();
            // _ReturnCode is static, so its value is shared by every Navigation instance.
            if (_ReturnCode == ReturnCode.Failure)
            {
                return;
            }

            // The step index is reset before the timer starts, so the first tick runs the first
            // step.
            _NavigationStep = 0;
            if (!WebBrowserShow)
                _Form.HideWB();
            _Timer.Start();
        }
    }
}
