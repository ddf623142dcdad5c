/*
 * Drives a hosted WebBrowser page through the rows of a navigation table. It finds elements by id
 * or by name/value attribute lists in the top document or its frames, writes computed dates into
 * date fields, and runs named action verbs on found elements with InvokeMember. Failures go to
 * StopProcess, which may offer to send the run log and then jumps _NavigationStep to the next
 * logout row and runs NavigateBatchSteps. RestartProcess counts retries in _RestartCounter and
 * resets run state through InitializeProcess, which also sizes the load-message timeout from
 * _InitialLoadTime. Every attribute search first passes its array through
 * SetDynamicNavigationAttributes, which rewrites a trailing date token in place in the caller's
 * array.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using mshtml;

namespace DorraLix
{
    public partial class Navigation
    {        
        /// <summary>
        /// Writes baseValue plus days into a date field and returns whether the field now holds a
        /// new value. It reads and writes through textElement when one is given, otherwise through
        /// elem's value attribute. The format comes from the action when the action carries one, or
        /// else from the field's current text. After writing, it runs the remaining action verbs on
        /// elem and compares the field with its old text. It returns false and logs an error only
        /// when the field still holds the old text.
        /// </summary>
        private bool SetDateFieldValue(DateTime baseValue, int days, string action, HtmlElement elem, HTMLInputTextElement textElement, bool actionIsNumber)
        {
            string dateFieldValue = "";
            if (textElement == null)
            {
                dateFieldValue = elem.GetAttribute("value");
            }
            else
            {
                dateFieldValue = textElement.value;
            }
            int dateFieldValueLength = 10;
            // startActionRemove stays 0, so the later Remove always starts at the start of action.
            // When the action carries no format, lengthActionRemove stays 0 and Remove(0, 0)
            // leaves the action whole.
            int startActionRemove = 0, lengthActionRemove = 0;
            string dateFormat = string.Empty;
            string datevalue = string.Empty;
            string[] actions;
            if (!string.IsNullOrEmpty(action) && action.Contains("(\"") && action.Contains("\")"))
            {
                // Extracts the text between the last (" and the last "), so an action such as
                // click("dd.MM.yy") gives the format dd.MM.yy. The action must contain both ("
                // and ") or the length turns negative and Substring throws.
                dateFormat = action.Substring(action.LastIndexOf('(') + 2, action.LastIndexOf(')') - 1 - (action.LastIndexOf('(') + 2));
                // Covers everything from the start of action through the format and the two
                // closing characters. For an action that begins ("dd/MM/yyyy"), IndexOf gives 2,
                // and 2 + 10 + 2 = 14, which is exactly the quoted part. Any verbs written before
                // the format are removed along with it, so only verbs after it are invoked.
                lengthActionRemove = action.IndexOf(dateFormat, startActionRemove) + dateFormat.Length + 2 - startActionRemove;
            }
            else if (string.IsNullOrEmpty(dateFieldValue))
            {
                // An empty field with no format in the action gets this default.
                dateFormat = "dd/MM/yyyy";
            }
            else
            {
                dateFieldValueLength = dateFieldValue.Length;
                // The format is guessed from the length of the current text, copying the separator
                // characters found in the value itself. "03/24" (5) gives MM/yy and "03/2024" (7)
                // gives MM/yyyy. "05.03.24" (8) gives dd.MM.yy. "05 / 03 / 2024" (14) copies the
                // three-character separators " / " from positions 2 and 7.
                switch (dateFieldValueLength)
                {
                    case 5:
                        dateFormat = "MM" + dateFieldValue.Substring(2, 1) + "yy";
                        break;
                    case 7:
                        dateFormat = "MM" + dateFieldValue.Substring(2, 1) + "yyyy";
                        break;
                    case 8:
                        dateFormat = "dd" + dateFieldValue.Substring(2, 1) + "MM" + dateFieldValue.Substring(5, 1) + "yy";
                        break;
                    case 14:
                        dateFormat = "dd" + dateFieldValue.Substring(2, 3) + "MM" + dateFieldValue.Substring(7, 3) + "yyyy";
                        break;
                    // Every other length takes one-character separators at positions 2 and 5. A
                    // value shorter than 6 characters that is not length 5 makes Substring throw
                    // here.
                    default: //case 6, 9, 10, default
                        dateFormat = "dd" + dateFieldValue.Substring(2, 1) + "MM" + dateFieldValue.Substring(5, 1) + "yyyy";
                        break;
                }
            }
            datevalue = baseValue.AddDays(days).ToString(dateFormat);
            // When the date is already there, nothing is written, no verbs are run, and the call
            // counts as success.
            if (datevalue == dateFieldValue)
            {
                _ActualStartDateValue = datevalue;
                return true;
            }

            if (textElement == null)
            {
                elem.SetAttribute("value", datevalue);
            }
            else
            {
                textElement.value = datevalue;
            }

            // When actionIsNumber is set or the action is empty, no verbs run. Otherwise the
            // action is split on SEPARATOR, empty entries are dropped, and each verb is invoked on
            // elem, even when the value was written through textElement.
            if (!actionIsNumber && !string.IsNullOrEmpty(action))
            {
                action = action.Remove(startActionRemove, lengthActionRemove).Trim();
                actions = action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string actionVerb in actions)
                {
                    elem.InvokeMember(actionVerb);
                }
            }
            // Success means only that the value differs from the old text. It is not compared with
            // datevalue, so page script run by the verbs may reformat it and the call still
            // succeeds.
            if (textElement == null)
            {
                if (elem.GetAttribute("value") == dateFieldValue)
                {
                    _Logger.Log("Navigation.SetDateFieldValue", LoggingEventLevel.Error, "Current setting of date value to " + datevalue + (string.IsNullOrEmpty(elem.Id) ? "" : " on " + elem.Id) + " failed. Element still contains " + dateFieldValue);
                    return false;
                }
            }
            else if (textElement.value == dateFieldValue)
            {
                _Logger.Log("Navigation.SetDateFieldValue", LoggingEventLevel.Error, "Current setting of date value to " + datevalue + (string.IsNullOrEmpty(elem.Id) ? "" : " on " + elem.Id) + " failed. Element still contains " + dateFieldValue);
                return false;
            }
            _ActualStartDateValue = datevalue;
            _Logger.Log("Navigation.SetDateFieldValue", LoggingEventLevel.Information, "Changed date value on " + (string.IsNullOrEmpty(elem.Id) ? "element" : elem.Id) + " from " + dateFieldValue + " to " + _ActualStartDateValue);
            return true;
        }

        /// <summary>
        /// Searches the descendants of enclosingElem for the first element matching elementDef and
        /// invokes the action verbs on it. elementDef is split on SEPARATOR and "=" into
        /// alternating name and value tokens. The visibility result, or false when nothing was
        /// found, is handed to AdvanceToNextAction. With a null enclosingElem no search runs, but
        /// the step still advances with found false. Returns true when an element was found or a
        /// subset visibility check was requested.
        /// </summary>
        private bool NavigateStepByContainer(HtmlElement enclosingElem, string elementDef, string action
            , ref int? nextAction, ActionType actionType, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            bool found = false;
            bool visible = true;
            string visibleKind = "";
            HtmlElement elem = null;
            if (enclosingElem != null)
            {
                string[] attributes = elementDef.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                // A trailing "subset" pair is removed only for visibility conditions, and its
                // value is kept in visibleKind. Tokens [id, x, subset, 2] leave [id, x] with
                // visibleKind "2". For any other condition the pair stays in place and is matched
                // as an ordinary attribute.
                if (attributes.Length > 2 && attributes[attributes.Length - 2] == "subset")
                {
                    if (conditionNextAction == ConditionForNextAction.ElementHidden || conditionNextAction == ConditionForNextAction.ElementVisible)
                    {
                        visibleKind = attributes[attributes.Length - 1];
                        Array.Resize(ref attributes, attributes.Length - 2);
                    }
                }
                // PrevStepElemAny makes the search descend into nested children, and singleResult
                // stops it at the first match.
                ArrayList prevStepElements = GetElementByAttributes(enclosingElem.Children, attributes, ref found, true, ElementAssociation.PrevStepElemAny);
                if (found && prevStepElements.Count > 0)
                {
                    elem = (HtmlElement)prevStepElements[0];
                    if (elem != null)
                    {
                        string[] actions = action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string actionVerb in actions)
                        {
                            elem.InvokeMember(actionVerb);
                        }
                        if (visibleKind != "")
                        {
                            // IsVisible gets the full elementDef, including the subset pair, along
                            // with whether the element sits in the top-level window rather than a
                            // frame.
                            visible = IsVisible(elementDef
                                , elem.Document.Window == _WebBrowser.Document.Window);
                        }
                    }
                    else
                    {
                        _Logger.Log("Navigation.NavigateStepByContainer", LoggingEventLevel.Error, "Error in step " + _NavigationStep + ": Cannot find element enclosed in " + enclosingElem.Id + "; attributeString is '" + elementDef + "'");
                        _ReturnCode = ReturnCode.NavigationException;
                        StopProcess(0);
                        return false;
                    }
                }
                else if (!string.IsNullOrEmpty(action))
                {
                    _Logger.Log("Navigation.NavigateStepByContainer", LoggingEventLevel.Error, "Error in step " + _NavigationStep + ": Cannot find element enclosed in " + enclosingElem.Id + "; attributeString is '" + elementDef + "'");
                    _ReturnCode = ReturnCode.NavigationException;
                    StopProcess(0);
                    return false;
                }
            }
            AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, (found ? visible : false), elem, pCustomLogType);

            return found || visibleKind != "";
        }

        /// <summary>
        /// Stops the run, showing the log prompt from this caller's perspective.
        /// </summary>
        private bool StopProcess(int skip)
        {
            return StopProcess(skip, string.Empty);
        }
                
        /// <summary>
        /// Ends the current run. A skip of -1 or less suppresses the log prompt; otherwise skip + 1
        /// accounts for this frame. Setting _RestartCounter to 2 means the next RestartProcess
        /// raises it to 3 and stops instead of retrying. Returns true only after jumping to the
        /// logout row and running NavigateBatchSteps. Returns false when _LoginUrlId is 0, when
        /// there is no logout row, or when the current step already is the logout row, so a failure
        /// on that row does not re-run it.
        /// </summary>
        private bool StopProcess(int skip, string pMessage)
        {
            if (skip > -1)
            {
                SendLogToQuadaza(skip + 1, pMessage);
            }
            _RestartCounter = 2;
            _ProcessingPages = false;
            if (_LoginUrlId == 0)
            {
                return false;
            }
            int rowIndex = GetLogoutRowIndex();
            if (rowIndex == -1)
            {
                return false;
            }
            if (_NavigationStep == rowIndex)
            {
                return false;
            }
            _NavigationStep = rowIndex;

            NavigateBatchSteps();
            return true;
        }

        /// <summary>
        /// Each overload adds 1 to skip for its own stack frame, so GetCodeInfo ends up reporting
        /// the routine that started the chain.
        /// </summary>
        internal void SendLogToQuadaza(int skip)
        {
            SendLogToQuadaza(skip + 1, string.Empty);
        }

        internal void SendLogToQuadaza(int skip, string pMessage)
        {
            SendLogToQuadaza(skip + 1, pMessage, string.Empty);
        }

        /// <summary>
        /// Asks the user, in a right-to-left Hebrew yes/no box, whether to send the error details.
        /// Without a pre-message, the text is chosen by the form's Name; a given pre-message gets
        /// the question appended on a new line. On Yes it reads tempLog.txt and sends it with the
        /// run state through _Service.SaveLogToDB. A read failure or a non-success result is logged
        /// and shown as an error box. Nothing is thrown to the caller.
        /// </summary>
        internal void SendLogToQuadaza(int skip, string pPreMessage, string pPostMessage)
        {
            if (string.IsNullOrEmpty(pPreMessage))
            {
                if (_Form.Name == "FormWB")
                {
                    pPreMessage = "אירעה שגיאה בקליטת דפי הבנק. האם לשלוח את פרטיה לסולבית?";
                }
                else if (_Form.Name == "FormGetAccount")
                {
                    pPreMessage = "אירעה שגיאה בהעתקת מספר החשבון. האם לשלוח את פרטיה לסולבית?";
                }
                else
                {
                    pPreMessage = "אירעה שגיאה. האם לשלוח את פרטיה לסולבית?";
                }
            }
            else
            {
                pPreMessage += "\nהאם לשלוח את פרטיה לסולבית?";
            }

            if (!string.IsNullOrEmpty(pPostMessage))
            {
                // The newline only separates a non-empty post-message from the question.
                pPreMessage += "\n";
            }

            if (MessageBox.Show(pPreMessage + pPostMessage, _Form.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading) == DialogResult.Yes)
            {
                string tempLog;
                try
                {
                    tempLog = FileManager.Read("tempLog.txt");
                }
                catch (Exception x)
                {
                    _Logger.Log("Navigation.SendLogToQuadaza", LoggingEventLevel.Error, "FileManager.Read(\"tempLog.txt\") failed. Details: " + x.Message);
                    MessageBox.Show("לא ניתן לשלוח את פרטי הריצה. נא להתקשר לסולבית", "תקלה", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string RoutineName = "";
                int Line = 0;
                try
                {
                    _Logger.GetCodeInfo(skip + 1, ref RoutineName, ref Line);
                    // A Line of 0 or less is sent as null.
                    if (_Service.SaveLogToDB((int)_ReturnCode, _NavigationStep, _PageCounter, _BankId, _LoginUrlId, _DaysForStartDate, _AccountNumber, _EnableChooseAccount, RoutineName, Line > 0 ? (int?)Line : null, tempLog, _ActiveGuid) == QuadazaBankPagesWebService.ReturnCode.Success)
                    {
                        _Logger.Log("Navigation.SendLogToQuadaza", LoggingEventLevel.None, "SaveLogToDB succeeded");
                    }
                    else
                    {
                        // Thrown so that a non-success result reaches the same logging and error
                        // box as a service exception.
                        throw new Exception("SaveLogToDB failed");
                    }
                }
                catch (Exception x)
                {
                    _Logger.Log("Navigation.SendLogToQuadaza", LoggingEventLevel.Error, x.Message);
                    MessageBox.Show("לא ניתן לשלוח את פרטי הריצה. נא להתקשר לסולבית", "תקלה", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Scans forward from the current step, or from row 0 when the step is negative, and
        /// returns the first row whose Action_Is_Logout equals boxed true. False or DBNull values
        /// never match. Returns -1 when there is no table or no such row; rows before the current
        /// step are never considered.
        /// </summary>
        internal int GetLogoutRowIndex()
        {
            int rowIndex = -1;
            int startingRow = (_NavigationStep > -1 ? _NavigationStep : 0);
            if (_NavigationTable != null)
            {
                for (int i = startingRow; i < _NavigationTable.Rows.Count; i++)
                {
                    if (_NavigationTable.Rows[i]["Action_Is_Logout"].Equals(true))
                    {
                        rowIndex = i;
                        break;
                    }
                }
            }
            return rowIndex;
        }

        /// <summary>
        /// Counts a retry. Once the count passes 2 (including after StopProcess set it to 2), the
        /// run is stopped instead. Otherwise the run state is reset, the page is fully reloaded
        /// when frames are missing, and _Timer is started again. Returns true on the retry path, or
        /// StopProcess's result.
        /// </summary>
        private bool RestartProcess(int skip)
        {
            _RestartCounter++;
            if (_RestartCounter > 2)
            {
                return StopProcess(skip + 1);
            }
            string messageText = "Restarting the navigation process for the ";
            switch (_RestartCounter)
            {
                case 1:
                    messageText += "1st time";
                    break;
                case 2:
                    messageText += "2nd time";
                    break;
                default:
                    messageText += _RestartCounter + "th time";
                    break;
            }
            // Fewer frames than the recorded _FrameCount means the page lost frames. This test
            // only shapes the log text here; the same test after InitializeProcess decides the
            // reload.
            if (_WebBrowser.Document.Window.Frames.Count < _FrameCount)
            {
                messageText += ", reloading the page";
            }
            _Logger.Log("Navigation.RestartProcess", LoggingEventLevel.Error, messageText);
            InitializeProcess();
            if (_WebBrowser.Document.Window.Frames.Count < _FrameCount)
            {
                _WebBrowser.Refresh(WebBrowserRefreshOption.Completely);
                _Logger.Log("Navigation.RestartProcess", LoggingEventLevel.None, "Reloaded " + _SuccessLoginUrl);
            }
            _Timer.Start();
            return true;
        }       

        /// <summary>
        /// Resets per-run state and sets _LoadMsgTimeout from _InitialLoadTime. On the first run,
        /// times under 1525 ms become 1.525 s, times of 3050 ms or more become 3.05 s, and anything
        /// between is used as measured. On a retry, times under 1500 ms become 1.5 s, 59 s or more
        /// become 59 s, and the rest stay as measured. For example, 2 s stays 2 s in both cases,
        /// while 70 s on a retry becomes 59 s.
        /// </summary>
        private void InitializeProcess()
        {
            // A measured load of 59 s or more shows a slow-site notice on the form, which is cast
            // to FormWB here.
            if (_InitialLoadTime.Days > 0 || _InitialLoadTime.Hours > 0 || _InitialLoadTime.Minutes > 0 || _InitialLoadTime.Seconds >= 59)
            {
                ((FormWB)_Form).SetLabelWaitText("אתר הבנק מגיב באיטיות");
                _Logger.Log("Navigation.InitializeProcess", LoggingEventLevel.Warning, "Bank site responds slowly");
            }

            //Adjust the Waiting Manager timeout period to the recorded response times
            if (_RestartCounter == 0) //No previous retries
            {
                if (_InitialLoadTime.Days == 0 && _InitialLoadTime.Hours == 0 && _InitialLoadTime.Minutes == 0 && ((_InitialLoadTime.Seconds * 1000) + _InitialLoadTime.Milliseconds) < 1525)
                {
                    //Until now or until last change the recorded responses are up to 1525 milliseconds. Use 1 second and 0.525 seconds(of next second) (total 1.525) as the timeout period.
                    _LoadMsgTimeout = new TimeSpan(0, 0, 0, 1, 525);
                    _Logger.Log("Navigation.InitializeProcess", LoggingEventLevel.Information, "_LoadMsgTimeout was initialized to " + _LoadMsgTimeout);
                }
                else if (_InitialLoadTime.Days > 0 || _InitialLoadTime.Hours > 0 || _InitialLoadTime.Minutes > 0 || ((_InitialLoadTime.Seconds * 1000) + _InitialLoadTime.Milliseconds) >= 3050)
                {
                    //Until now or until last change the recorded responses are 3.05 seconds, or longer. Use 3 seconds and 50 miliseconds (total 3.05) as the timeout period.
                    _LoadMsgTimeout = new TimeSpan(0, 0, 0, 3, 50);
                    _Logger.Log("Navigation.InitializeProcess", LoggingEventLevel.Information, "_LoadMsgTimeout was initialized to " + _LoadMsgTimeout);
                }
                else
                {
                    _LoadMsgTimeout = _InitialLoadTime;
                }
            }
            else
            {
                if (_InitialLoadTime.Days == 0 && _InitialLoadTime.Hours == 0 && _InitialLoadTime.Minutes == 0 && ((_InitialLoadTime.Seconds * 1000) + _InitialLoadTime.Milliseconds) < 1500)
                {
                    //Until now or until last change the recorded responses are up to 1500 milliseconds. Use 1 second and 0.5 seconds(of next second) (total 1.5) as the timeout period.
                    _LoadMsgTimeout = new TimeSpan(0, 0, 0, 1, 500);
                    _Logger.Log("Navigation.InitializeProcess", LoggingEventLevel.Information, "_LoadMsgTimeout was initialized to " + _LoadMsgTimeout);
                }
                else if (_InitialLoadTime.Days > 0 || _InitialLoadTime.Hours > 0 || _InitialLoadTime.Minutes > 0 || _InitialLoadTime.Seconds >= 59)
                {
                    _LoadMsgTimeout = new TimeSpan(0, 0, 59);
                    _Logger.Log("Navigation.InitializeProcess", LoggingEventLevel.Information, "_LoadMsgTimeout was initialized to " + _LoadMsgTimeout);
                }
                else
                {
                    _LoadMsgTimeout = _InitialLoadTime;
                }
            }
            // Only the Seconds component (0 to 59) is compared. A 3.05 s timeout has Seconds 3, so
            // a database value of 5 raises the timeout to exactly 5 s.
            if (_LoadMsgTimeout.Seconds < _ExtendedWaitTimesFromDB)
            {
                _LoadMsgTimeout = new TimeSpan(0, 0, _ExtendedWaitTimesFromDB);
            }

            // A retry resumes at the step named in the current row's Possible_Restart_Step when
            // that column exists and holds a value; otherwise the run starts again at row 0.
            if (_NavigationStep > -1 && _NavigationTable != null && _NavigationTable.Rows.Count > 0 && _NavigationTable.Columns.Contains("Possible_Restart_Step") && _NavigationTable.Rows[_NavigationStep]["Possible_Restart_Step"] != System.DBNull.Value)
            {
                _NavigationStep = (int)_NavigationTable.Rows[_NavigationStep]["Possible_Restart_Step"];
            }
            else
            {
                _NavigationStep = 0;
            }
            ProcessingPages = true;
            _ReturnCode = ReturnCode.Success;
            _BankPagesStartDate = "";
            _BankPagesResultList = new ArrayList();
            _CurrentBalance = new Balance();
            _TableParameters = new Dictionary<string, string>();
            _PageCounter = 0;
            // Waiting state is cleared before the form runs its own initialization.
            InitializeWaitingManagement();
            _Form.InitializeProcess();
        }

        /// <summary>
        /// Clears the load-message tracking used while waiting for page messages; a start time of
        /// tick 0 marks that no timing is running.
        /// </summary>
        private void InitializeWaitingManagement()
        {
            _LoadMsgId = string.Empty;
            _LoadMsgState = 0;
            _LoadMsgStates = 0;
            _LoadMsgTimingStart = new DateTime(0);
            _LoadMsgCycles = 0;
            _LoadMsgDecimalValue = 0.0M;
        }

        /// <summary>
        /// Finds an element by id in the top document or in its frames, then falls back to the top
        /// document's All collection. Access errors with _LoginUrlId 0 are logged as warnings, and
        /// only when writeWarningToLog is set; otherwise they are logged as errors. Returns null
        /// when nothing is found or an unexpected exception occurs.
        /// </summary>
        internal HtmlElement GetElementById(string id, bool inCurrentFrame, bool writeWarningToLog)
        {
            HtmlElement elem = null;
            if (inCurrentFrame)
            {
                try
                {
                    elem = _WebBrowser.Document.GetElementById(id);
                }
                catch (UnauthorizedAccessException x)
                {
                    if (writeWarningToLog)
                    {
                        _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Warning, "Cannot find element " + id + " in current frame. " + x.Message);
                    }
                    bool found = false;
                    // The two-token pair ["id", id] is too short for tag or name narrowing, so it
                    // is matched directly in the current frame. This result is returned as is and
                    // skips the All lookup.
                    elem = GetElementByAttributes(new string[] { "id", id }, ref found, inCurrentFrame);
                    return elem;
                }
                catch (Exception x)
                {
                    _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Error, "Cannot find element " + id + " in current frame. " + x.Message);
                    return null;
                }
            }
            else
            {
                // Frames are tried in order, and a frame that throws is skipped. With no frames
                // the loop does nothing, and the All lookup below does the work.
                foreach (HtmlWindow window in _WebBrowser.Document.Window.Frames)
                {
                    try
                    {
                        elem = window.Document.GetElementById(id);
                    }
                    catch (UnauthorizedAccessException x)
                    {
                        if (_LoginUrlId == 0)
                        {
                            if (writeWarningToLog)
                            {
                                _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Warning, "Cannot find element " + id + ". " + x.Message);
                            }
                        }
                        else
                        {
                            _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Error, "Cannot find element " + id + ". " + x.Message);
                        }
                        continue;
                    }
                    catch (Exception x)
                    {
                        _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Error, "GetElementById(" + id + ") raised an exception: " + x.Message);
                        continue;
                    }
                    if (elem != null)
                    {
                        break;
                    }
                }
            }
            if (elem == null)
            {
                try
                {
                    elem = _WebBrowser.Document.All[id];
                }
                catch (UnauthorizedAccessException x)
                {
                    if (_LoginUrlId == 0)
                    {
                        if (writeWarningToLog)
                        {
                            _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Warning, "Cannot find element " + id + " in all of document. " + x.Message);
                        }
                    }
                    else
                    {
                        _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Error, "Cannot find element " + id + " in all of document. " + x.Message);
                    }
                    return null;
                }
                catch (Exception x)
                {
                    _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Error, "Cannot find element " + id + " in all of document. " + x.Message);
                    return null;
                }
                if (elem == null)
                {
                    if (writeWarningToLog)
                    {
                        _Logger.Log("Navigation.GetElementById", LoggingEventLevel.Warning, "Cannot find element " + id + " in all of document.");
                    }
                }
            }
            return elem;
        }

        /// <summary>
        /// Matches each child of container against pAttributes, skipping the container itself. With
        /// singleResult, the first match, direct or nested, is returned at once. Nested children
        /// are searched only for PrevStepElemAny and only while nothing has been found yet. After
        /// the first find, later siblings are still matched directly but no longer descended into.
        /// Elements that deny access are skipped; other exceptions propagate.
        /// </summary>
        internal ArrayList GetElementByContainer(HtmlElement container, string[] pAttributes
            , ref bool found, bool singleResult, ElementAssociation pElemAssoc)
        {
            ArrayList elems = new ArrayList();
            bool domMatched = false;
            foreach (HtmlElement elem in container.Children)
            {
                try
                {
                    if (elem != null)
                    {
                        if (elem == container)
                        {
                            continue;
                        }
                        try
                        {
                            domMatched = MatchElementAttributes(pAttributes, elem);
                        }
                        catch (Exception x)
                        {
                            string stepErrorNumber = "";
                            if (_NavigationStep >= 0)
                            {
                                stepErrorNumber = "Error in step " + _NavigationStep + ": " ;
                            }
                            _Logger.Log("Navigation.GetElementByContainer", LoggingEventLevel.Error, stepErrorNumber + "MatchElementAttributes raised an exception: " + x.Message);
                        }

                        if (domMatched)
                        {
                            found = true;
                            elems.Add(elem);
                            if (singleResult)
                            {
                                return elems;
                            }
                        }
                        if (!found && pElemAssoc == ElementAssociation.PrevStepElemAny && elem.CanHaveChildren && elem.Children.Count > 0)
                        {
                            // domMatched is passed as the child call's found flag, and that is how
                            // a nested match is reported back to this level.
                            ArrayList returnElms = GetElementByContainer(elem, pAttributes, ref domMatched, singleResult, pElemAssoc);
                            if (domMatched)
                            {
                                found = true;
                                if (singleResult)
                                {
                                    return returnElms;
                                }
                                else
                                {
                                    elems.AddRange(returnElms);
                                }
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // A single result was returned early; several results are found when any was
            // collected, so a recursive call hands its matches up.
            found = elems.Count > 0;
            return elems;
        }
        
        /// <summary>
        /// Searches for the first element matching an attribute list, either in the top document or
        /// frame by frame. Leading tagname and name pairs narrow the collection and are removed,
        /// but only when more than three tokens remain, so at least one pair is left to match. For
        /// [tagname, INPUT, name, from, type, text], the tag INPUT and the name from narrow the set
        /// and [type, text] is matched. In frame mode, frames with no match or an exception are
        /// skipped, and found is set false when none match.
        /// </summary>
        internal HtmlElement GetElementByAttributes(string[] attributes, ref bool found, bool inCurrentFrame)
        {
            string tagName = "";
            string elemName = "";
            string invalidParametersException = "";
            if (attributes[0].ToLower() == "tagname" && attributes.Length > 3)
            {
                tagName = attributes[1];
                FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref invalidParametersException);
            }
            if (attributes[0].ToLower() == "name" && attributes.Length > 3)
            {
                elemName = attributes[1];
                FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref invalidParametersException);
            }
            if (invalidParametersException != "")
            {
                _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, invalidParametersException);
                invalidParametersException = "";
            }
            // Rewrites a trailing date token after the narrowing pairs have been removed, so the
            // token is the last remaining value.
            SetDynamicNavigationAttributes(attributes);

            HtmlElementCollection elems = null;
            ArrayList elements = new ArrayList();
            if (inCurrentFrame)
            {
                if (!string.IsNullOrEmpty(tagName))
                {
                    elems = _WebBrowser.Document.GetElementsByTagName(tagName);
                }
                else
                {
                    elems = _WebBrowser.Document.All;
                }
                if (!string.IsNullOrEmpty(elemName))
                {
                    elems = elems.GetElementsByName(elemName);
                }
                // The flat All or tag collection already contains nested elements, so this search
                // does not recurse.
                elements = GetElementByAttributes(elems, attributes, ref found, true, ElementAssociation.InCurrentFrame);
                if (elements.Count == 0)
                {
                    // The last token is the value being matched, which is why it identifies the
                    // search in the log.
                    _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, "No match for " + attributes[attributes.Length - 1] + ((inCurrentFrame) ? " InCurrentFrame" : ""));
                    return null;
                }
                return (HtmlElement)elements[0];
            }
            foreach (HtmlWindow window in _WebBrowser.Document.Window.Frames)
            {
                try
                {
                    if (!string.IsNullOrEmpty(tagName))
                    {
                        elems = window.Document.GetElementsByTagName(tagName);
                    }
                    else
                    {
                        elems = window.Document.All;
                    }
                    if (!string.IsNullOrEmpty(elemName))
                    {
                        elems = elems.GetElementsByName(elemName);
                    }
                    // ElementAssociation.NULL keeps the per-frame search flat.
                    elements = GetElementByAttributes(elems, attributes, ref found, true, ElementAssociation.NULL);
                    if (elements.Count == 0)
                    {
                        _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Warning, "No match for " + attributes[attributes.Length - 1] + ((inCurrentFrame) ? " InCurrentFrame" : " in frame " + window.Name));
                        continue; // useful, for example, if one searches an element in a Main frame, and one of buy frames throws an UnauthorizedAccessException, but after that it is found in another buy frame.
                    }
                    _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.None, "window.Document.Domain=" + window.Document.Domain);
                    if (elements[0] != null)
                    {
                        return (HtmlElement)elements[0];
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                catch (Exception x)
                {
                    if (string.IsNullOrEmpty(tagName))
                    {
                        _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, x.ToString());
                    }
                    else
                    {
                        _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, "Element with '" + tagName + "' tag not found. Error: " + x.ToString());
                    }
                    continue;
                }
            }
            found = false;
            return null;
        }

        /// <summary>
        /// Replaces a last token of the form &amp;Navigation@StartDate or &amp;Navigation@EndDate
        /// followed by two quoted arguments. The first argument is a date part and the second a
        /// format. It writes into the caller's array, so a later call on the same array sees plain
        /// text and leaves it alone. Tokens without the prefix, or date parts other than dd and
        /// MMMM, are left as they are.
        /// </summary>
        private void SetDynamicNavigationAttributes(string[] attributes)
        {
            if (attributes[attributes.Length - 1].StartsWith("&Navigation@"))
            {
                if (attributes[attributes.Length - 1].Substring("&Navigation@".Length, 9) == "StartDate"
                        || attributes[attributes.Length - 1].Substring("&Navigation@".Length, 7) == "EndDate")
                {
                    string datePartFormat = "";
                    // Reads the text inside the first (" and "); the second pair is searched after
                    // it. For &Navigation@StartDate("dd")("{0:00}") the part is dd and the format
                    // is {0:00}.
                    int substringIndex = attributes[attributes.Length - 1].IndexOf("(\"") + 2;
                    int substringInnerIndex = attributes[attributes.Length - 1].IndexOf("\")");
                    datePartFormat = attributes[attributes.Length - 1].Substring(substringIndex, substringInnerIndex - substringIndex);

                    string format = "";
                    substringIndex = attributes[attributes.Length - 1].IndexOf("(\"", substringInnerIndex + 1) + 2;
                    substringInnerIndex = attributes[attributes.Length - 1].IndexOf("\")", substringIndex + 1);
                    format = attributes[attributes.Length - 1].Substring(substringIndex, substringInnerIndex - substringIndex);

                    if (datePartFormat == "dd")
                    {
                        if (attributes[attributes.Length - 1].Substring("&Navigation@".Length, 9) == "StartDate")
                        {
                            // The day number of today plus _DaysForStartDate goes through
                            // string.Format, so day 7 with {0:00} becomes "07".
                            attributes[attributes.Length - 1] = string.Format(format, DateTime.Now.AddDays(_DaysForStartDate).Day);
                        }
                        else if (attributes[attributes.Length - 1].Substring("&Navigation@".Length, 7) == "EndDate")
                        {
                            attributes[attributes.Length - 1] = string.Format(format, DateTime.Now.AddDays(_DaysForEndDate).Day);
                        }
                    }
                    if (datePartFormat == "MMMM")
                    {
                        if (attributes[attributes.Length - 1].Substring("&Navigation@".Length, 9) == "StartDate")
                        {
                            // MMMM gives the full month name in the current culture, and the
                            // second argument is ignored.
                            attributes[attributes.Length - 1] = DateTime.Now.AddDays(_DaysForStartDate).ToString(datePartFormat);
                        }
                        else if (attributes[attributes.Length - 1].Substring("&Navigation@".Length, 7) == "EndDate")
                        {
                            attributes[attributes.Length - 1] = DateTime.Now.AddDays(_DaysForEndDate).ToString(datePartFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses where to search from elemAssociation. NULL and InCurrentFrame search the top
        /// document. AutoFrame searches the top document only when _FrameCount is 0 and the frames
        /// otherwise. PrevStepElemDirect and PrevStepElemAny search the children of _PrevStepElem;
        /// only Any descends further. Any association not listed leaves inCurrentFrame false and
        /// searches the frames.
        /// </summary>
        internal HtmlElement GetElementByAttributes(string[] attributes, ref bool found, ElementAssociation elemAssociation)
        {
            SetDynamicNavigationAttributes(attributes);
            bool inCurrentFrame = false;
            ArrayList elements;
            switch (elemAssociation)
            {
                case ElementAssociation.NULL:
                case ElementAssociation.InCurrentFrame:
                    inCurrentFrame = true;
                    break;
                case ElementAssociation.AutoFrame:
                    inCurrentFrame = (_FrameCount == 0);
                    break;
                case ElementAssociation.PrevStepElemDirect:
                case ElementAssociation.PrevStepElemAny:
                    elements = GetElementByAttributes(_PrevStepElem.Children, attributes, ref found, true, elemAssociation);
                    if (found)
                    {
                        return (HtmlElement)elements[0];
                    }
                    return null;
            }
            return GetElementByAttributes(attributes, ref found, inCurrentFrame);
        }

        /// <summary>
        /// Matches each element of ElemCollection, skipping null elements and the HTML element,
        /// against the attributes. It follows the same single-result, recursion and found rules as
        /// GetElementByContainer. domMatched is reset for each element, so a matching exception
        /// counts as no match. Access errors are logged and the element is skipped; other
        /// exceptions propagate.
        /// </summary>
        internal ArrayList GetElementByAttributes(HtmlElementCollection ElemCollection, string[] attributes
            , ref bool found, bool singleResult, ElementAssociation pElemAssoc)
        {
            SetDynamicNavigationAttributes(attributes);

            ArrayList elems = new ArrayList();
            bool domMatched = false;
            foreach (HtmlElement elem in ElemCollection)
            {
                try
                {
                    if (elem != null && elem.TagName != "HTML")
                    {
                        domMatched = false;
                        try
                        {
                            domMatched = MatchElementAttributes(attributes, elem);
                        }
                        catch (Exception x)
                        {
                            string stepErrorNumber = "";
                            if (_NavigationStep >= 0)
                            {
                                stepErrorNumber = "Error in step " + _NavigationStep + ": ";
                            }
                            _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, stepErrorNumber + "MatchElementAttributes raised an exception: " + x.Message);
                        }

                        if (domMatched)
                        {
                            found = true;
                            elems.Add(elem);
                            if (singleResult)
                            {
                                return elems;
                            }
                        }

                        if (!found && pElemAssoc == ElementAssociation.PrevStepElemAny && elem.CanHaveChildren && elem.Children.Count > 0)
                        {
                            ArrayList returnElms = GetElementByAttributes(elem.Children, attributes, ref domMatched, singleResult, pElemAssoc);
                            if (domMatched)
                            {
                                found = true;
                                if (singleResult)
                                {
                                    return returnElms;
                                }
                                else
                                {
                                    elems.AddRange(returnElms);
                                }
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, "UnauthorizedAccessException raised");
                    continue;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // A single result was returned early; several results are found when any was
            // collected, so a recursive call hands its matches up.
            found = elems.Count > 0;
            return elems;
        }

        /// <summary>
        /// Matches elements of an mshtml COM collection, skipping the HTML element. It returns the
        /// first match with found set true, or null with found false. Nested elements are not
        /// searched, and a matching exception is logged and that element is skipped.
        /// </summary>
        private IHTMLElement GetElementByAttributes(IHTMLElementCollection ElemCollection, string[] attributes
            , ref bool found)
        {
            SetDynamicNavigationAttributes(attributes);
            foreach (IHTMLElement elem in ElemCollection)
            {
                if (elem != null && elem.tagName != "HTML")
                {
                    bool domMatched = false;
                    try
                    {
                        domMatched = MatchElementAttributes(attributes, elem);
                    }
                    catch (Exception x)
                    {
                        string stepErrorNumber = "";
                        if (_NavigationStep >= 0)
                        {
                            stepErrorNumber = "Error in step " + _NavigationStep + ": ";
                        }
                        _Logger.Log("Navigation.GetElementByAttributes", LoggingEventLevel.Error, stepErrorNumber + "MatchElementAttributes raised an exception: " + x.Message);
                    }

                    if (domMatched)
                    {
                        found = true;
                        return elem;
                    }
                }
            }
            found = false;
            return null;
        }
    }
}
