/*
 * Drives the waiting phase between navigation steps of the embedded WebBrowser, finds HTML
 * elements from textual element definitions, reads boolean ini settings, moves navigation through
 * configured step ranges, and sends diagnostic logs to the bank pages web service.
 * CanContinueAfterWaiting is polled repeatedly. On each call it advances _LoadMsgState according
 * to the current LoadMsgAlgorithm, and it returns true once the state reaches _LoadMsgStates or
 * the timeout plus extra time has elapsed. ExecuteNavigateBatchSteps either calls
 * NavigateBatchSteps directly or, when the browser is not ready, sets up a WaitForBrowserRefresh
 * wait and starts _Timer.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using mshtml;
using DorraLix.QuadazaBankPagesWebService;

namespace DorraLix
{
    public partial class Navigation
    {
        #region Methods
        /// <returns>whether to continue the navigation schedule (constant true if not waiting for time to pass)</returns>
        internal bool CanContinueAfterWaiting(ref bool showLblWait)
        {
            // Each restart adds one second of allowance: a _RestartCounter of 2 gives two extra
            // seconds, and a negative counter gives a negative allowance.
            TimeSpan extraTime = new TimeSpan(0, 0, _RestartCounter); //extra time can be negative

            HtmlElement loadMsgElem = null;
            // For element-based algorithms, _LoadMsgId may end in SEPARATOR +
            // "&NavigationLoadTimeout+=" plus a number of seconds. That suffix is stripped from
            // _LoadMsgId and its seconds are added to the restart allowance: a counter of 1 with a
            // suffix of 5 gives 6 seconds. Because _LoadMsgId is overwritten, later polls see only
            // the bare definition, and an unparsable number leaves the restart-only allowance.
            if (_LoadMsgAlg != LoadMsgAlgorithm.WaitByFactor && _LoadMsgAlg != LoadMsgAlgorithm.WaitMilliseconds && _LoadMsgAlg != LoadMsgAlgorithm.WaitCycles && _LoadMsgAlg != LoadMsgAlgorithm.WaitForBrowserRefresh &&
                _LoadMsgId.Contains(SEPARATOR) && _LoadMsgId.Contains("&NavigationLoadTimeout+="))
            {
                string[] elementDefAndTimeout = _LoadMsgId.Split(new string[] { SEPARATOR + "&NavigationLoadTimeout+=" }, StringSplitOptions.RemoveEmptyEntries);
                _LoadMsgId = elementDefAndTimeout[0];
                int addedExtraTime = 0;
                if (int.TryParse(elementDefAndTimeout[1], out addedExtraTime)) extraTime = new TimeSpan(0, 0, _RestartCounter + addedExtraTime);
            }
            // _ExtraTimeFromFile is added here as milliseconds, and only when the sum is not
            // negative. For example, -5 s plus 2000 ms would give -3 s, so the file value is
            // skipped.
            if (_ExtraTimeFromFile != 0) //after the next line extraTime.TotalMilliseconds is positive (with or without the additional)
            {
                TimeSpan potentialExtraTime = extraTime.Add(new TimeSpan(0,0,0,0,_ExtraTimeFromFile));
                if (potentialExtraTime.TotalMilliseconds >= 0)
                    extraTime = extraTime.Add(new TimeSpan(0, 0, 0, 0, _ExtraTimeFromFile));
            }
            // A plain id, with no SEPARATOR and no '=', is resolved once here with GetElementById.
            // Definitions that contain separators or attributes are passed to IsVisible as a
            // string instead.
            if (_LoadMsgAlg != LoadMsgAlgorithm.WaitByFactor && _LoadMsgAlg != LoadMsgAlgorithm.WaitMilliseconds && _LoadMsgAlg != LoadMsgAlgorithm.WaitCycles && _LoadMsgAlg != LoadMsgAlgorithm.WaitForBrowserRefresh &&
                _LoadMsgAlg != LoadMsgAlgorithm.WaitForPageURL && _LoadMsgAlg != LoadMsgAlgorithm.WaitForContentsToChange &&
                !_LoadMsgId.Contains(SEPARATOR) && !_LoadMsgId.Contains("="))
            {
                loadMsgElem = GetElementById(_LoadMsgId, _UseCurrent_Frame, false);
            }
            bool loadMsgIsVisible = false;
            LoggingEventLevel extraTimeEventLevel = LoggingEventLevel.None;
            string urlToDisplay = "";
            // _LoadMsgState counts progress toward _LoadMsgStates; its meaning for each value
            // depends on the algorithm chosen below.
            switch (_LoadMsgAlg)
            {
                // Disappear: state 1 marks the first poll, 2 means still visible after that, and 3
                // means hidden after at least one earlier poll. For example, visible, visible,
                // hidden gives 1, 2, 3.
                case LoadMsgAlgorithm.WaitForElementToDisappear:
                case LoadMsgAlgorithm.WaitForElementToDisappearCurrentFrame:
                    if (_LoadMsgId.Contains(SEPARATOR) || _LoadMsgId.Contains("="))
                        loadMsgIsVisible = IsVisible(_LoadMsgId, _LoadMsgAlg == LoadMsgAlgorithm.WaitForElementToDisappearCurrentFrame);
                    else
                        loadMsgIsVisible = IsVisible(loadMsgElem);
                    if (!loadMsgIsVisible)
                    {
                        // An element already hidden on the very first poll only moves the state
                        // from 0 to 1, so disappearance is confirmed on a later poll.
                        if (_LoadMsgState >= 1) _LoadMsgState = 3;
                    }
                    else
                    {
                        if (_LoadMsgState >= 1) _LoadMsgState = 2;
                    }
                    if (_LoadMsgState == 0) _LoadMsgState = 1;
                    break;
                case LoadMsgAlgorithm.WaitForElementToAppear:
                case LoadMsgAlgorithm.WaitForElementToAppearCurrentFrame:
                    if (_LoadMsgId.Contains(SEPARATOR) || _LoadMsgId.Contains("="))
                        loadMsgIsVisible = IsVisible(_LoadMsgId, _LoadMsgAlg == LoadMsgAlgorithm.WaitForElementToAppearCurrentFrame);
                    else
                        loadMsgIsVisible = IsVisible(loadMsgElem);
                    // Appear: the state mirrors current visibility, 1 when visible and 0 when not,
                    // so it falls back to 0 if the element vanishes before the wait ends.
                    if (!loadMsgIsVisible)
                    {
                        _LoadMsgState = 0;
                    }
                    else
                    {
                        _LoadMsgState = 1;
                    }
                    break;
                case LoadMsgAlgorithm.WaitForElementToReappear:
                case LoadMsgAlgorithm.WaitForElementToReappearCurrentFrame:
                    if (_LoadMsgId.Contains(SEPARATOR) || _LoadMsgId.Contains("="))
                        loadMsgIsVisible = IsVisible(_LoadMsgId, _LoadMsgAlg == LoadMsgAlgorithm.WaitForElementToReappearCurrentFrame);
                    else
                        loadMsgIsVisible = IsVisible(loadMsgElem);
                    // Reappear: a visible element moves 0 to 1, a hidden one moves any state of 1
                    // or more to 2, and visible again from 2 gives 3. For example, visible,
                    // hidden, visible gives 1, 2, 3, while a hidden first poll leaves the state at
                    // 0.
                    if (!loadMsgIsVisible)
                    {
                        if (_LoadMsgState >= 1) _LoadMsgState = 2;
                    }
                    else
                    {
                        switch (_LoadMsgState)
                        {
                            case 0: _LoadMsgState = 1; break;
                            case 2: _LoadMsgState = 3; break;
                        }
                    }
                    break;
                case LoadMsgAlgorithm.WaitForParentElementToPopulate:
                    // _PrevStepElem is the element from the previous step; the state is 1 whenever
                    // it has at least one child and drops back to 0 when it has none.
                    if (_PrevStepElem.Children.Count > 0) //if the previous element already has children
                        _LoadMsgState = 1;
                    else
                        _LoadMsgState = 0;
                    break;
                // WaitByFactor: _LoadMsgId holds a decimal factor, and the target is
                // _LoadMsgTimeout times (_RestartCounter + factor). For example, a 10 s timeout, a
                // counter of 1 and a factor of 0.5 give 15 s. extraTime is zeroed, so the final
                // check at the end compares elapsed time against _LoadMsgTimeout alone.
                case LoadMsgAlgorithm.WaitByFactor:
                    long ticksToWait = 0;
                    try
                    {
                        ticksToWait = (long)Math.Round(_LoadMsgTimeout.Ticks * (_RestartCounter + decimal.Parse(_LoadMsgId)));
                        extraTime = new TimeSpan(0);
                    }
                    catch (Exception e)
                    {
                        // An unparsable value aborts page processing: the return code becomes
                        // ErrorGettingPages and false is returned without resetting the waiting
                        // state. The two numeric cases below fail the same way.
                        _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Error, "Error in step " + _NavigationStep.ToString() + ": Cannot parse \"" + _LoadMsgId + "\" from \"element\" field as a factor. " + e.Message);
                        _ReturnCode = ReturnCode.ErrorGettingPages;
                        ProcessingPages = false;
                        return false;
                    }
                    TimeSpan TimeSpanPassed = DateTime.Now - _LoadMsgTimingStart;
                    if (TimeSpanPassed.Ticks >= ticksToWait)
                        _LoadMsgState = 1;
                    break;
                // WaitMilliseconds: _LoadMsgId is a count of milliseconds, raised to at least
                // _ExtraTimeFromFile multiplied by 1000. For example, an id of 500 with a file
                // value of 2 waits 2000 ms.
                case LoadMsgAlgorithm.WaitMilliseconds:
                    int msToWait = 0;
                    try
                    {
                        msToWait = int.Parse(_LoadMsgId);
                        //if the number of ms to wait is less than the number in the file, set the number to the value in the file
                        if (msToWait < _ExtraTimeFromFile * 1000)
                        {
                            msToWait = _ExtraTimeFromFile * 1000;
                            _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Information, "Waiting " + msToWait.ToString() + " ms");
                        }
                    }
                    catch (Exception e)
                    {
                        _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Error, "Error in step " + _NavigationStep.ToString() + "Cannot parse \"" + _LoadMsgId + "\" from \"element\" field as a number of milliseconds. " + e.Message);
                        _ReturnCode = ReturnCode.ErrorGettingPages;
                        ProcessingPages = false;
                        return false;
                    }
                    // Any non-zero extra time raises the level of the final log to Information;
                    // otherwise that level stays None.
                    if (extraTime != TimeSpan.Zero)
                        extraTimeEventLevel = LoggingEventLevel.Information;
                    TimeSpan span = DateTime.Now - _LoadMsgTimingStart;
                    if (span.TotalMilliseconds >= msToWait)
                        _LoadMsgState = 1;
                    break;
                // WaitCycles counts polls instead of time. The target is the parsed short plus
                // _RestartCounter, so 3 with one restart needs 4 polls. A sum outside the short
                // range makes Convert.ToInt16 throw, which aborts as above.
                case LoadMsgAlgorithm.WaitCycles:
                    short NumOfCycles = 0;
                    try
                    {
                        NumOfCycles = Convert.ToInt16(short.Parse(_LoadMsgId) + _RestartCounter);
                    }
                    catch (Exception e)
                    {
                        _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Error, "Error in step " + _NavigationStep.ToString() + "Cannot parse \"" + _LoadMsgId + "\" from \"element\" field as a number of cycles. " + e.Message);
                        _ReturnCode = ReturnCode.ErrorGettingPages;
                        ProcessingPages = false;
                        return false;
                    }
                    _LoadMsgCycles++;
                    if (_LoadMsgCycles >= NumOfCycles)
                        _LoadMsgState = 1;
                    break;
                // Only the browser's ReadyState is checked here; _LoadMsgId plays no part for this
                // algorithm.
                case LoadMsgAlgorithm.WaitForBrowserRefresh:
                    if (_WebBrowser.ReadyState == WebBrowserReadyState.Complete)
                        _LoadMsgState = 1;
                    break;
                // WaitForPageURL: the final log always uses Information level and includes the
                // current URL. The URL is compared only after the document is complete, and the
                // extra time is set at that same point.
                case LoadMsgAlgorithm.WaitForPageURL:
                    extraTimeEventLevel = LoggingEventLevel.Information;
                    urlToDisplay = _WebBrowser.Url.ToString();
                    if (_WebBrowser.ReadyState == WebBrowserReadyState.Complete)
                    {
                        bool isTargetUrl = false;
                        if (_LoadMsgId.StartsWith("^") || _LoadMsgId.EndsWith("$"))
                        {
                            // An id anchored with ^ or $ is treated as a case-insensitive regular
                            // expression and gets ten times the timeout as extra time. Any other
                            // id must equal the URL exactly and gets five times the timeout.
                            extraTime = new TimeSpan(_LoadMsgTimeout.Ticks * 10);
                            isTargetUrl = Regex.IsMatch(_WebBrowser.Url.ToString(), _LoadMsgId, RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            extraTime = new TimeSpan(_LoadMsgTimeout.Ticks * 5);
                            isTargetUrl = (_WebBrowser.Url.ToString() == _LoadMsgId);
                        }

                        if (isTargetUrl)
                        {
                            // A positive _LoadMsgIntValue also requires the top window's frame
                            // count to satisfy _LoadMsgOperator against it. Any operator other
                            // than <, = or > leaves the state unchanged.
                            if (_LoadMsgIntValue > 0) //we need to wait for/compare number of frames
                            {
                                switch (_LoadMsgOperator)
                                {
                                    case "<": if (_WebBrowser.Document.Window.Frames.Count < _LoadMsgIntValue) _LoadMsgState = 1; break;
                                    case "=": if (_WebBrowser.Document.Window.Frames.Count == _LoadMsgIntValue) _LoadMsgState = 1; break;
                                    case ">": if (_WebBrowser.Document.Window.Frames.Count > _LoadMsgIntValue) _LoadMsgState = 1; break;
                                }
                            }
                            else
                            {
                                _LoadMsgState = 1;
                            }
                        }
                    }
                    break;
                // WaitForContentsToChange: _LoadMsgId reads like sum(td[0],td[2]) and is split on
                // commas and parentheses. Only the sum keyword is handled; any other keyword
                // changes nothing.
                case LoadMsgAlgorithm.WaitForContentsToChange:
                    string[] paramStr = _LoadMsgId.Split(new char[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                    switch (paramStr[0])
                    {
                        case "sum":
                            try
                            {
                                int i = 1;
                                int tableCount = 0;
                                decimal currentValue = 0.0m;
                                // Children of _PrevStepElem are scanned in order, with tableCount
                                // as each child's position. The current parameter tag[n] matches
                                // only the child at position n whose lowercased tag equals tag, so
                                // parameters must be written in lowercase and listed in ascending
                                // order. Scanning stops once all parameters are used or at the
                                // first matched child whose text is not a decimal. For example,
                                // sum(td[0],td[2]) over child texts 5, x, 7 gives 12.
                                foreach (HtmlElement ch in _PrevStepElem.Children)
                                {
                                    if (i >= paramStr.Length) break;
                                    string tableTag = paramStr[i].Substring(0, paramStr[i].IndexOf('['));
                                    int tableNumber = int.Parse(paramStr[i].Substring(paramStr[i].IndexOf('[') + 1, paramStr[i].IndexOf(']') - paramStr[i].IndexOf('[') - 1));
                                    if (ch.TagName.ToLower() == tableTag && tableCount == tableNumber)
                                    {
                                        decimal childValue;
                                        if (!FileManager.TryParseDecimal(ch.InnerText, out childValue)) break;
                                        currentValue += childValue;
                                        i++;
                                    }
                                    tableCount++;
                                }

                                // The first poll stores the sum as the baseline and sets state 1.
                                // Any later poll with a different sum sets state 2, so with a
                                // target of 2 the wait ends when the contents change.
                                if (_LoadMsgState == 0)
                                {
                                    _LoadMsgState = 1;
                                    _LoadMsgDecimalValue = currentValue;
                                }
                                else if (_LoadMsgDecimalValue != currentValue)
                                    _LoadMsgState = 2;
                                _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Information, "_LoadMsgState=" + _LoadMsgState.ToString() + "; _LoadMsgDecimalValue=" + _LoadMsgDecimalValue.ToString());
                            }
                            catch (Exception e)
                            {
                                _Logger.Log("Navigation.CanContinueAfterWaiting", LoggingEventLevel.Error, e.Message);
                                _ReturnCode = ReturnCode.ErrorGettingPages;
                                ProcessingPages = false;
                                return false;
                            }
                            break;
                    }
                    break;
            }

            // While the state is below the target and elapsed time is under _LoadMsgTimeout plus
            // extraTime, the method returns false and asks the caller to show the wait label.
            // Reaching the target and timing out both end the wait with true; only the log message
            // differs.
            if (_LoadMsgState < _LoadMsgStates && DateTime.Now - _LoadMsgTimingStart < _LoadMsgTimeout + extraTime)
            {
                showLblWait = true;
                return false;
            }
            else
            {
                if (_LoadMsgState < _LoadMsgStates)
                    _Logger.Log("Navigation.CanContinueAfterWaiting", extraTimeEventLevel, "_LoadMsgStates=" + _LoadMsgStates.ToString() + " and _LoadMsgState=" + _LoadMsgState.ToString() + "; extraTime=" + extraTime.TotalMilliseconds.ToString() + "; " + urlToDisplay + "; stopped waiting " + (DateTime.Now - _LoadMsgTimingStart).ToString());
                else
                    _Logger.Log("Navigation.CanContinueAfterWaiting", extraTimeEventLevel, "_LoadMsgState=" + _LoadMsgState.ToString() + "; extraTime=" + extraTime.TotalMilliseconds.ToString() + "; " + urlToDisplay + "; _LoadMsgTimeout=" + _LoadMsgTimeout.ToString() + " and stopped waiting " + (DateTime.Now - _LoadMsgTimingStart).ToString());
                // showLblWait is cleared only when a navigation range is active; otherwise the
                // caller's value is kept. InitializeWaitingManagement is called for every ended
                // wait before true is returned.
                if (_CurrentNavigationRange != null)
                    showLblWait = false;
                InitializeWaitingManagement();
                return true;
            }
        }

        /// <summary>
        /// Every Html element can be selected by id, by one or more attributes (or name) or be a child of the one
        /// that was pressed. They are never lost, they always have an id.
        /// If the elementDef contains several id's, a concatenation of id's can be written (i.e. ElementDef="id1&BankNavigationSeparator &id2&BankNavigationSeparator &id3
        /// ["&BankNavigationSeparator " is the separator]
        /// and if it contains one id only but card number is selected, this id will be repeated for each different same
        /// sub string of the card number
        /// * if an element id isn't found in the _WebBrowser, it is looked for in all its frames,
        ///   unless iframe=false is written before the id
        ///   e.g. "iframe=true&BankNavigationSeparator name&BankNavigationSeparator transactionform:dummy"
        /// * elementDef can LOOK like this "name&BankNavigationSeparator ContentPlaceHolder1_TabContainer1_tbpResmey_GridView1"
        /// * elementDef can LOOK like this "class&BankNavigationSeparator block override&BankNavigationSeparator td&BankNavigationSeparator div"
        /// * elementDef can LOOK like this "ddl_Choose_Acc&BankNavigationSeparator spn_Download"
        /// * elementDef can also LOOK like this "prev&BankNavigationSeparator table&BankNavigationSeparator td&BankNavigationSeparator tr&BankNavigationSeparator tbody"
        /// * elementDef can also LOOK like this "prev&BankNavigationSeparator [1] div"
        /// * elementDef can also LOOK like this "document&BankNavigationSeparator [1] div && document&BankNavigationSeparator [2] div && document&BankNavigationSeparator [3] table && document&BankNavigationSeparator [3] tbody"
        /// * elementDef can also LOOK like this "document&BankNavigationSeparator class&BankNavigationSeparator block override&BankNavigationSeparator [2] block override &&
        ///                                                 document&BankNavigationSeparator name&BankNavigationSeparator ctl00$ContentPlaceHolder1$ddlMonther&BankNavigationSeparator [1] select"
        /// When we say avoid something, it means that there are some Html element definitions that will not be used
        ///     (e.g. "ctl00$ContentPlaceHolder1$rightFoot$btnDownload" is never used)
        /// </summary>
        internal HtmlElement GetElementByIdOrAttributes(string pElementDef, bool pWriteWarningToLog, ElementAssociation pElemAssoc)
        {
            // The search stays on the current frame unless the definition starts with iframe=
            // followed by text other than true.
            bool useCurrent_Frame = true;
            HtmlElement matchingElement = null;
            string errorMessage = "";

            // The definition is split on both SEPARATOR and '=', so name=x and name + SEPARATOR +
            // x both produce the pieces name and x. Empty pieces are dropped.
            string[] elemIds_and_Attrib_and_Values = pElementDef.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            if (pElementDef.ToLower().StartsWith("iframe="))
            {
                // Only the four characters after iframe= are compared with true. The first two
                // split pieces, iframe and its value, are then removed before matching.
                useCurrent_Frame = (pElementDef.ToLower().Substring(7, 4) == "true");
                FileManager.RemoveArrayMembers(ref elemIds_and_Attrib_and_Values, 0, 2, ref errorMessage);
            }

            //First try the case where there's only one id
            if (elemIds_and_Attrib_and_Values.Length == 1)
                matchingElement = GetElementById(elemIds_and_Attrib_and_Values[0], useCurrent_Frame, pWriteWarningToLog);
            else
            {
                // With more than one piece, the pieces are treated as attribute names and values
                // to be matched by MatchElementAttributes or GetElementByAttributes.
                ArrayList elementsCollectionArray = new ArrayList();
                string nextId = "";
                string tag = "";
                string NameAttrib = "";
                bool GotNextIdElem = false;
                // Associations whose name starts with PrevStepElem search only the previous step's
                // children. The first match wins, and an empty result is logged as an error naming
                // the last piece.
                if (pElemAssoc.ToString().StartsWith("PrevStepElem"))
                {
                    elementsCollectionArray = GetElementByAttributes(_PrevStepElem.Children, elemIds_and_Attrib_and_Values, ref GotNextIdElem, true, pElemAssoc);
                    if (elementsCollectionArray.Count == 0)
                        errorMessage = "No matches for " + elemIds_and_Attrib_and_Values[elemIds_and_Attrib_and_Values.Length - 1];
                    else
                        matchingElement = (HtmlElement)elementsCollectionArray[0];
                }
                else
                {
                    try
                    {
                        HtmlElementCollection elemsCollection = null;
                        if (useCurrent_Frame || elementsCollectionArray.Capacity < 1)
                        {
                            if (!string.IsNullOrEmpty(tag))
                                elemsCollection = _WebBrowser.Document.GetElementsByTagName(tag);
                            else
                                elemsCollection = _WebBrowser.Document.All;
                            // A leading name piece narrows the document's elements to those with
                            // that name. Both pieces are removed, so only the remaining pieces are
                            // matched as attributes.
                            if (elemIds_and_Attrib_and_Values[0].ToLower() == "name" && elemIds_and_Attrib_and_Values.Length > 1)
                            {
                                NameAttrib = elemIds_and_Attrib_and_Values[1];
                                FileManager.RemoveArrayMembers(ref elemIds_and_Attrib_and_Values, 0, 2, ref errorMessage);
                                elemsCollection = elemsCollection.GetElementsByName(NameAttrib);
                            }
                            elementsCollectionArray.Add(elemsCollection);
                        }
                        else
                        {
                            // In this branch one element collection is gathered from each frame of
                            // the top window.
                            foreach (HtmlWindow hw in _WebBrowser.Document.Window.Frames)
                            {
                                if (!string.IsNullOrEmpty(tag))
                                    elemsCollection = hw.Document.GetElementsByTagName(tag);
                                if (!string.IsNullOrEmpty(NameAttrib))
                                    elemsCollection = elemsCollection.GetElementsByName(NameAttrib);
                                if (!string.IsNullOrEmpty(nextId))
                                {
                                    tag = GetElementById(nextId, false, false).TagName;
                                    elemsCollection = hw.Document.GetElementsByTagName(tag);
                                }
                                else
                                    elemsCollection = hw.Document.All;
                                elementsCollectionArray.Add(elemsCollection);
                            }
                        }

                        //now check all the HTML elements in all frames
                        foreach (HtmlElementCollection col in elementsCollectionArray)
                        {
                            //we have a collection of elements from one specific frame
                            foreach (HtmlElement e in col)
                            {
                                // The first element in any gathered collection that satisfies
                                // MatchElementAttributes is returned at once, which skips the
                                // error logging at the end.
                                if (e != null && (string.IsNullOrEmpty(nextId) || e.Id == nextId)) //if nextId is empty -> elementDef used (bank specific) in finding the element
                                {
                                    if (MatchElementAttributes(elemIds_and_Attrib_and_Values, e))
                                    {
                                        return e;
                                    }
                                }
                            }
                        }
                        // When nothing matched, the same pieces and frame choice are passed to
                        // GetElementByAttributes.
                        if (matchingElement == null)
                            matchingElement = GetElementByAttributes(elemIds_and_Attrib_and_Values, ref GotNextIdElem, useCurrent_Frame);
                    }
                    catch (Exception e)
                    {
                        // Any exception is appended to errorMessage and logged below; the element
                        // found so far, or null, is still returned.
                        errorMessage += e.Message;
                    }
                }
            }
            // All accumulated errors, including any from RemoveArrayMembers, are logged once at
            // Error level.
            if (errorMessage != "")
                _Logger.Log("Navigation.GetElementByIdOrAttributes", LoggingEventLevel.Error, errorMessage);
            return matchingElement;
        }

        /// <summary>
        /// Reads a boolean from the ini file named after this class's namespace plus .ini.
        /// defaultValue is overwritten only on Success with a value Convert.ToBoolean accepts (true
        /// or false, case ignored). Any other value is logged and returns Failure, leaving the
        /// caller's default in place.
        /// </summary>
        private ReturnCode GetBooleanValueByKey(string sectionName, string key, ref bool defaultValue)
        {
            string iniFile = this.GetType().Namespace + ".ini";
            string value = "";
            ReturnCode rc = FileManager.GetValueByKey(iniFile, sectionName, key, out value);
            switch (rc)
            {
                case ReturnCode.Success:
                    try
                    {
                        defaultValue = Convert.ToBoolean(value);
                    }
                    catch (Exception e)
                    {
                        _Logger.Log("Navigation.GetBooleanValueByKey", LoggingEventLevel.OverrideAsWarning, e.Message);
                        return ReturnCode.Failure;
                    }
                    break;

                case ReturnCode.KeyNotFound:
                case ReturnCode.SectionNotFound:
                case ReturnCode.FileNotFound:
                case ReturnCode.Failure:
                case ReturnCode.Cancelled:
                default:
                    // A missing file, section or key is an expected outcome and passes through
                    // silently, while other codes are logged as a warning. Every non-success code
                    // is returned unchanged, and defaultValue is left as it was.
                    if (rc != ReturnCode.FileNotFound && rc != ReturnCode.SectionNotFound && rc != ReturnCode.KeyNotFound)
                    {
                        string errorMsg = "FileManager.GetValueByKey(" + iniFile + ", " + sectionName + ", " + key + ")";
                        _Logger.Log("Navigation.GetBooleanValueByKey", LoggingEventLevel.Warning, errorMsg + " returned " + rc.ToString() + ". Returning the default value.");
                    }
                    break;
            }
            return rc;
        }

        internal void ExecuteNavigateBatchSteps(bool pPreCondition)
        {
            // Nothing happens unless the precondition holds, the step is non-negative, and the
            // browser is ready or navigation is on hold.
            if (pPreCondition && _NavigationStep >= 0) //if _WebBrowser.ReadyState == WebBrowserReadyState.Complete, navigation occurs anyway
            {
                if (_WebBrowser.ReadyState == WebBrowserReadyState.Complete || _HoldingNavigation == HoldingNavigationCommand.Hold)
                {
                    // With ranges, a step past the current range's To moves forward and a step
                    // before its From moves back, one range at a time, until the step no longer
                    // lies beyond the range in that direction. A step inside the current range
                    // returns without navigating, and running off either end of _NavigationRanges
                    // clears the range and returns.
                    if (_CurrentNavigationRange != null)
                    {
                        int delta = 0; //can be 1, -1, 0 (0 means don't go back or forward)
                        bool InRange = false;
                        if (_NavigationStep > _CurrentNavigationRange.To)
                        {
                            delta = 1;
                        }
                        else if (_NavigationStep < _CurrentNavigationRange.From)
                        {
                            delta = -1;
                        }
                        if (delta == 0)
                            return;
                        do
                        {
                            if (_CurrentNavigationRangeIndex + delta < 0 || _CurrentNavigationRangeIndex + delta > _NavigationRanges.Count - 1)
                            {
                                _CurrentNavigationRange = null;
                                return;
                            }
                            _CurrentNavigationRangeIndex += delta;
                            _CurrentNavigationRange = (Range)_NavigationRanges[_CurrentNavigationRangeIndex];
                            if (delta > 0)
                                InRange = (_NavigationStep > _CurrentNavigationRange.To);
                            else
                                InRange = (_NavigationStep < _CurrentNavigationRange.From);
                        }
                        while (InRange);
                        // After moving forward, the step jumps to one past the new range's From.
                        // For example, with ranges 0 to 2 and 4 to 8, step 3 lands in the second
                        // range and becomes 5.
                        if (delta > 0 && _CurrentNavigationRange.From + 1 != (uint)_NavigationStep)
                            _NavigationStep = (int)_CurrentNavigationRange.From + 1;
                    }
                    // A hold lasts for one call: once it has let this call through, navigation
                    // returns to free mode.
                    if (_HoldingNavigation == HoldingNavigationCommand.Hold)
                    {
                        _HoldingNavigation = HoldingNavigationCommand.NavigateFreely;
                    }

                    // The else branch is reached only through a hold with the browser still busy.
                    // It sets up a single-state WaitForBrowserRefresh wait for the current step
                    // and starts _Timer instead of navigating now.
                    if (_WebBrowser.ReadyState == WebBrowserReadyState.Complete)
                        NavigateBatchSteps();
                    else
                    {
                        _LoadMsgStep = _NavigationStep;
                        _LoadMsgId = "&NavigationLoadTimeout+=600";
                        _LoadMsgStates = 1;
                        _LoadMsgAlg = LoadMsgAlgorithm.WaitForBrowserRefresh;
                        _LoadMsgTimingStart = DateTime.Now;
                        _Timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Sends a custom log entry to the service with the bank, login URL, step, restart and page
        /// counters, the calling code location, the browser URL and _ActiveGuid. FullState builds a
        /// snapshot of the browser, its document and its frames, while other types send an empty
        /// message. Any failure, including one while reading the document, is logged locally
        /// instead of propagated.
        /// </summary>
        private void CustomLog(CustomLogActionType pType)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                string message = "";
                if (pType == CustomLogActionType.FullState)
                {
                    string infoStr = "";
                    // The cookie count and the full DocumentText are included only when the
                    // logger's level is exactly Information.
                    if (_Logger.EventLevelsToLog == LoggingEventLevel.Information)
                    {
                        string cookie = _WebBrowser.Document.Cookie;
                        // Cookies are counted by splitting on ';', so "a=1; b=2" counts as 2, and
                        // a null or empty cookie string counts as 0.
                        infoStr = "; Cookies{" + (string.IsNullOrEmpty(cookie) ? 0 : cookie.Split(';').Length).ToString() + " cookies}";
                    }
                    foreach (HtmlWindow hw in _WebBrowser.Document.Window.Frames)
                    {
                        // Each frame is read in its own try, so a frame from another domain is
                        // recorded as a placeholder instead of aborting the snapshot.
                        try
                        {
                            if (hw.Name == hw.WindowFrameElement.Id) //in most cases this is true but not always
                                sb.Append("{" + hw.Name + "; " + hw.Url + "}");
                            else //if it's an issue we need to log both Name and Id
                                sb.Append("{" + hw.Name + "; " + hw.WindowFrameElement.Id + "; " + hw.Url + "}");
                        }
                        catch (UnauthorizedAccessException) //an exception thrown because the document is located in another domain
                        {
                            sb.Append("{frame in other domain}");
                        }
                    }
                    string documentStr = "ActiveElement.TagName=" + _WebBrowser.Document.ActiveElement.TagName + infoStr + "; DefaultEncoding=" + _WebBrowser.Document.DefaultEncoding + "; Encoding=" + _WebBrowser.Document.Encoding + "; Domain=" + _WebBrowser.Document.Domain + "; Title=" + _WebBrowser.Document.Title + "; URL=" + _WebBrowser.Document.Url + "; Frames(Name?;WindowFrameElement.Id;URL){" + sb.ToString() + "}";
                    message = "CanGoBack=" + _WebBrowser.CanGoBack.ToString() +
                                        "; CanGoForward=" + _WebBrowser.CanGoForward.ToString() +
                                         "; Disposing=" + _WebBrowser.Disposing.ToString() +
                                         "; IsDisposd=" + _WebBrowser.IsDisposed.ToString() +
                                         "; Document{" + documentStr + "}; DocumentTitle=" + _WebBrowser.DocumentTitle +
                                         "; DocumentType=" + _WebBrowser.DocumentType +
                                         "; ReadyState=" + _WebBrowser.ReadyState +
                                         "; EncryptionLevel=" + _WebBrowser.EncryptionLevel.ToString() +
                                         "; Version=" + _WebBrowser.Version.Major.ToString();
                    if (_Logger.EventLevelsToLog == LoggingEventLevel.Information)
                    {
                        message += "; DocumentText=" + _WebBrowser.DocumentText;
                    }
                }

                string codeFile = "";
                int codeLineNum = 0;
                _Logger.GetCodeInfo(1, ref codeFile, ref codeLineNum);
                _Service.CustomLog(_BankId, _LoginUrlId, _NavigationStep, _RestartCounter, _PageCounter, codeFile, codeLineNum, message, _WebBrowser.Url.ToString(), _ActiveGuid);
            }
            catch (Exception e)
            {
                _Logger.Log("Navigation.CustomLog", LoggingEventLevel.Error, "Could not send custom log " + e.Message);
            }
        }

        /// <summary>
        /// Reports the run's settings and statistics to the service, including running time,
        /// browser major version, OS version and the number of collected pages. Send errors are
        /// logged, and the flag is set in finally, so it records that an attempt was made even when
        /// sending failed.
        /// </summary>
        private void ClientActivityLog()
        {
            try
            {
                try
                {
                    TimeSpan runningTime = DateTime.Now - _ProcessStart;
                    // A running time of a day or more is sent as 0 ticks; for example, 25 hours is
                    // reported as 0.
                    if (runningTime.Days > 0) //the conversion to Int32 may fail because it's too long
                        runningTime = new TimeSpan(0);
                    _Service.ClientActivityLog(_BankId, _LoginUrlId, _DaysForStartDate, _DaysForEndDate, _IsCreditCard, _EnableChooseAccount, _CurrencyCode, _DaysToExpiration, _RestartCounter, runningTime.Ticks, _WebBrowser.Version.Major.ToString(), Environment.OSVersion.VersionString, _Is64BitOperatingSystem, _BankPagesResultList.Count, _ActiveGuid);
                }
                catch (Exception e)
                {
                    _Logger.Log("Navigation.CLientActivityLog", LoggingEventLevel.Error, "Could not send cLient activity log " + e.Message);
                }
            }
            finally
            {
                _WroteClientActivityLog = true;
            }
        }

        #endregion
    }
}
