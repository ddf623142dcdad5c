/*
 * Evaluates the conditions that decide whether a browser-automation step moves on to its next
 * action, and fills in from-date and to-date fields on pages hosted in a WinForms WebBrowser.
 * IsStateMeetsConditionNext checks one condition against one element. The AdvanceToNextAction
 * overload here runs that check over a list of candidate elements and hands the first match to the
 * element-based overload. The visibility helpers walk each element's parent chain and read inline
 * styles. GetElementsByAttributes turns a split key/value definition into matching elements across
 * the current document or each frame. NavigateDateStep and CorrectDate share the day offsets
 * _DaysForStartDate and _DaysForEndDate and the _BankPagesStartDate override, so a CorrectDate
 * call changes what a later from-date step writes.
 */
#region StartOfUsing
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using mshtml;
using System.Data.SqlClient;
#endregion
namespace DorraLix
{
    public partial class Navigation
    {
        #region Methods
        /// <summary>
        /// Writes the outcome of the condition to result and returns true. It returns false only
        /// after logging an error, setting ReturnCode.Failure and calling StopProcess. Several
        /// cases never assign result: NULL, the three parameter cases, and ElementNotChecked when
        /// no element was found. In those cases the caller's starting value comes back unchanged.
        /// The parameter cases may instead clear pNextAction or put navigation on hold.
        /// </summary>
        private bool IsStateMeetsConditionNext(ref int? pNextAction, ConditionForNextAction pConditionNext, bool pFoundElem, HtmlElement pElem, String pAction, ref bool result)
        {
            // Shared by the ElementChecked and ElementNotChecked cases, which cast the element's
            // DOM node to an input to read its checked state.
            IHTMLInputElement chk;
            switch (pConditionNext)
            {
                // NULL imposes no condition, so result keeps the value the caller passed in.
                case ConditionForNextAction.NULL:
                    break;
                case ConditionForNextAction.ElementNotExists:
                    result = !pFoundElem;
                    break;
                case ConditionForNextAction.ElementExists:
                // ScriptReturnValue is judged like ElementExists: only whether an element was
                // found matters.
                case ConditionForNextAction.ScriptReturnValue:
                    result = pFoundElem;
                    break;
                case ConditionForNextAction.ElementHidden:
                    // A missing element counts as hidden, so result starts true and only a found
                    // element can turn it false.
                    result = true;

                    if (pFoundElem)
                        result = !IsVisible(pElem);

                    break;
                case ConditionForNextAction.ElementVisible:
                    // A missing element never counts as visible.
                    if (pFoundElem)
                        result = IsVisible(pElem);
                    else
                        result = false;
                    break;
                case ConditionForNextAction.ElementEnabled:
                    if (pFoundElem)
                        result = pElem.Enabled;
                    else
                        result = false;
                    break;
                case ConditionForNextAction.ElementNotEnabled:
                    // Mirrors ElementHidden: a missing element counts as not enabled.
                    result = true;

                    if (pFoundElem)
                        result = !pElem.Enabled;

                    break;
                case ConditionForNextAction.EnableChooseAccountParameterIsNo:
                    // With the flag off nothing changes. With it on, pNextAction is set to null
                    // and result keeps its value.
                    if (!this._EnableChooseAccount)
                        break;

                    _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Trace, "ConditionNext=" + pConditionNext.ToString() + " || NextAction=" + pNextAction + "; _NavigationStep=" + this._NavigationStep + "); setting NextAction = null");
                    pNextAction = null;
                    break;
                case ConditionForNextAction.SaveAsParameterIsNo:
                    // The client activity log is written before the flag is checked, so it happens
                    // whether or not saving follows. The _WroteClientActivityLog guard skips it
                    // when it is already marked as written.
                    if (!_WroteClientActivityLog)
                        ClientActivityLog();

                    if (!this._SaveAs)
                        break;

                    _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Trace, "ConditionNext=" + pConditionNext.ToString() + " || NextAction=" + pNextAction + "; _NavigationStep=" + this._NavigationStep + "); setting NextAction = null");
                    pNextAction = null; //Final Activity - Save the results
                    // Clearing the next action and holding on the next step stops the step chain
                    // here, and the wait label on the form is updated.
                    this._HoldingNavigation = HoldingNavigationCommand.HoldOnNextStep;
                    ((FormWB)_Form).SetLabelWaitText("שמירת התנועות");

                    break;
                case ConditionForNextAction.PrintParameterIsNo:
                    // Same sequence as the save case, driven by _Print and with a different wait
                    // label.
                    if (!_WroteClientActivityLog)
                        ClientActivityLog();

                    if (!this._Print)
                        break;

                    _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Trace, "ConditionNext=" + pConditionNext.ToString() + " || NextAction=" + pNextAction + "; _NavigationStep=" + this._NavigationStep + "); setting NextAction = null");
                    pNextAction = null; //Final Activity - Print the results
                    this._HoldingNavigation = HoldingNavigationCommand.HoldOnNextStep;
                    ((FormWB)_Form).SetLabelWaitText("הדפסת התנועות");

                    break;
                case ConditionForNextAction.ElementContainsFromDate:
                case ConditionForNextAction.ElementNotContainsFromDate:
                case ConditionForNextAction.ElementContainsToDate:
                case ConditionForNextAction.ElementNotContainsToDate:
                    // Runs only when an element was found and the action text is present;
                    // otherwise result is left as passed. The action names a target date
                    // (StartDate or EndDate, optionally with a day offset), an optional comparison
                    // operator, and up to two quoted formats in parentheses.
                    if (pFoundElem && !string.IsNullOrEmpty(pAction))
                    {
                        int iDifferenceFromToday = 0;
                        // sFormat[0] formats the computed target date and sFormat[1] formats the
                        // element's date. When only one format is given, the second copies the
                        // first further down.
                        String[] sFormat = { "", "" };
                        // Both an opening ( followed by a quote and a closing quote followed by )
                        // must appear; otherwise the action is treated as malformed and the
                        // process stops.
                        if (pAction.Contains("(\"") && pAction.Contains("\")"))
                        {
                            int currParamIndex = -1, endParamIndex = -1, i = 0;
                            do
                            {
                                // Each pass finds the next '(' and takes the text between the
                                // quotes. For ("MM/yyyy") the substring starts two characters
                                // after '(' and ends before the quote that precedes ')', giving
                                // MM/yyyy. The loop ends once no further '(' exists.
                                currParamIndex = pAction.IndexOf('(', currParamIndex + 1);
                                if (currParamIndex > -1)
                                {
                                    endParamIndex = pAction.IndexOf(')', currParamIndex);
                                    sFormat[i] = pAction.Substring(currParamIndex + 2, endParamIndex - 1 - (currParamIndex + 2));
                                }

                                i++;
                            }
                            while (currParamIndex > -1);
                        }
                        else
                        {
                            //incorrect syntax
                            _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Error, "Invalid action in step " + this._NavigationStep + ": " + pAction);
                            // A malformed date action ends the whole run, not just this step.
                            _ReturnCode = ReturnCode.Failure;
                            StopProcess(0);
                            return false;

                        }

                        DateTime dateValue = new DateTime();
                        String sOperator = "=";
                        if (pAction.StartsWith("StartDate-") || pAction.StartsWith("EndDate-"))
                        {
                            // The parsed text runs from the first '-' up to the first '(' and
                            // includes the minus sign, so StartDate-3(...) gives -3. Anything else
                            // in that span, such as an operator, makes TryParse fail and stops the
                            // run.
                            if (!int.TryParse(pAction.Substring(pAction.IndexOf("-"), pAction.IndexOf("(") - pAction.IndexOf("-")), out iDifferenceFromToday))
                            {
                                _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Error, "Invalid action in step " + this._NavigationStep + ": " + pAction);
                                _ReturnCode = ReturnCode.Failure;
                                StopProcess(0);
                                return false;

                            }
                        }
                        // ">=" is tested before ">" because the shorter pattern also matches it.
                        // Text with none of these operators keeps the default "=".
                        if (pAction.Contains(">="))
                        {
                            sOperator = ">=";
                        }
                        else if (pAction.Contains(">"))
                        {
                            sOperator = ">";
                        }
                        else if (pAction.Contains("<"))
                        {
                            sOperator = "<";
                        }
                        if (pAction.StartsWith("StartDate"))
                        {
                            // Target date = now + configured start offset + extra offset. With
                            // _DaysForStartDate = -30 and StartDate-3 this is 33 days ago. An
                            // action starting with neither prefix leaves dateValue at DateTime's
                            // default value.
                            dateValue = DateTime.Now.AddDays(this._DaysForStartDate + iDifferenceFromToday);
                        }
                        else if (pAction.StartsWith("EndDate"))
                        {
                            dateValue = DateTime.Now.AddDays(this._DaysForEndDate + iDifferenceFromToday);
                        }

                        if (sFormat[1] == "")
                            sFormat[1] = sFormat[0];

                        string sElementDateValue = "";
                        string dateText = "";
                        // The date is read from the element's text when the action mentions
                        // innerText, and from its value attribute otherwise.
                        if (pAction.Contains("innerText"))
                            sElementDateValue = pElem.InnerText;
                        else
                            sElementDateValue = pElem.GetAttribute("value");

                        switch (sOperator)
                        {
                            case "=":
                                // String.Format uses the element text as the format string, so
                                // text without brace placeholders comes back unchanged and this is
                                // a plain text comparison. The Contains variants are true on a
                                // match and the NotContains variants on a mismatch.
                                if (String.Format(sElementDateValue, sFormat[1]) ==
                                    dateValue.ToString(sFormat[0]))
                                    result =
                                        pConditionNext == ConditionForNextAction.ElementContainsFromDate || pConditionNext == ConditionForNextAction.ElementContainsToDate;
                                else
                                {
                                    // Fallback for day-only formats: Day.ToString() has no leading
                                    // zero, so an element showing 5 still matches day 5 even
                                    // though the "dd" text would be 05.
                                    if (sFormat[0] == "dd")
                                    {
                                        if (sElementDateValue == dateValue.Day.ToString())
                                        {
                                            result =
                                               pConditionNext == ConditionForNextAction.ElementContainsFromDate || pConditionNext == ConditionForNextAction.ElementContainsToDate;
                                        }
                                        else
                                        {
                                            result =
                                               pConditionNext == ConditionForNextAction.ElementNotContainsFromDate || pConditionNext == ConditionForNextAction.ElementNotContainsToDate;
                                        }
                                    }
                                    else
                                    {
                                        result =
                                         pConditionNext == ConditionForNextAction.ElementNotContainsFromDate || pConditionNext == ConditionForNextAction.ElementNotContainsToDate;
                                    }
                                }

                                break;
                            case "<":
                                // A year-only element is expanded by putting its text into the
                                // 01/01/yyyy pattern, so that DateTime.Parse gets a full date.
                                if (sFormat[1] == "01/01/yyyy")
                                {
                                    dateText = sFormat[1].Replace("yyyy", sElementDateValue);
                                }
                                else
                                {
                                    dateText = sElementDateValue;
                                }
                                // DateTime.Parse uses the current culture and throws
                                // FormatException on text it cannot read. Nothing in this method
                                // catches it, so it reaches the caller.
                                DateTime dateElem = DateTime.Parse(dateText);

                                _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Trace, "dateElem (" + pElem.TagName + ") = " + dateElem.ToString("dd/MM/yyyy") + " (transformed to " + dateElem.ToString(sFormat[1]) + " for comparison); dateValue(requested) = " + dateValue.ToString("dd/MM/yyyy") + " (transformed to " + dateValue.ToString(sFormat[0]) + " for comparison)");
                                // Round-tripping both dates through their formats drops whatever
                                // the formats omit. With "MM/yyyy", two dates in the same month
                                // both become the first of that month and compare equal.
                                dateElem = DateTime.Parse(dateElem.ToString(sFormat[1]));
                                dateValue = DateTime.Parse(dateValue.ToString(sFormat[0]));

                                // For "<", the Contains variants are true when the target date is
                                // strictly earlier than the element's date.
                                if (dateValue < dateElem)
                                    result =
                                        pConditionNext == ConditionForNextAction.ElementContainsFromDate || pConditionNext == ConditionForNextAction.ElementContainsToDate;
                                else
                                    result =
                                             pConditionNext == ConditionForNextAction.ElementNotContainsFromDate || pConditionNext == ConditionForNextAction.ElementNotContainsToDate;
                                break;
                            case ">":
                                // Here a bare "yyyy" format is detected instead. The element text
                                // gets a 01/01/ prefix and the format is rewritten to match, so
                                // the round trip below parses.
                                if (sFormat[1] == "yyyy")
                                {
                                    dateText = "01/01/" + sElementDateValue;
                                    sFormat[1] = "01/01/yyyy";
                                }
                                else
                                {
                                    dateText = sElementDateValue;
                                }

                                dateElem = DateTime.Parse(dateText);
                                dateElem = DateTime.Parse(dateElem.ToString(sFormat[1]));
                                dateValue = DateTime.Parse(dateValue.ToString(sFormat[0]));


                                // For ">", the Contains variants are true when the target date is
                                // strictly later than the element's date.
                                if (dateValue > dateElem)
                                    result =
                                        pConditionNext == ConditionForNextAction.ElementContainsFromDate || pConditionNext == ConditionForNextAction.ElementContainsToDate;
                                else
                                    result =
                                      pConditionNext == ConditionForNextAction.ElementNotContainsFromDate || pConditionNext == ConditionForNextAction.ElementNotContainsToDate;
                                break;

                            case ">=":
                                if (sFormat[1] == "yyyy")
                                {
                                    dateText = "01/01/" + sElementDateValue;
                                    sFormat[1] = "01/01/yyyy";
                                }
                                else
                                {
                                    dateText = sElementDateValue;
                                }

                                dateElem = DateTime.Parse(dateText);
                                dateElem = DateTime.Parse(dateElem.ToString(sFormat[1]));
                                dateValue = DateTime.Parse(dateValue.ToString(sFormat[0]));


                                // Same as ">" except that equal dates also satisfy the Contains
                                // variants.
                                if (dateValue >= dateElem)
                                    result =
                                        pConditionNext == ConditionForNextAction.ElementContainsFromDate || pConditionNext == ConditionForNextAction.ElementContainsToDate;
                                else
                                    result =
                                      pConditionNext == ConditionForNextAction.ElementNotContainsFromDate || pConditionNext == ConditionForNextAction.ElementNotContainsToDate;
                                break;
                            default:
                                _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Error, "Invalid action in step " + this._NavigationStep + ": " + pAction);
                                _ReturnCode = ReturnCode.Failure;
                                StopProcess(0);
                                return false;
                        }
                        _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Trace, pElem.TagName + " contains " + sElementDateValue + "; result=" + result.ToString() + "; ");

                    }
                    break;
                case ConditionForNextAction.NoAssignmentNeededForToDate:
                    // True exactly when no end-date offset is configured.
                    result = (_DaysForEndDate == 0);
                    break;
                case ConditionForNextAction.TransactionsNotSortedAsc:
                    // The result defaults to false: no re-read is signalled for an empty list,
                    // after the re-read limit is reached, or when the rows are in ascending order.
                    result = false;
                    if (this._BankPagesResultList.Count == 0)
                    {
                        this._Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Warning, "No transactions read, cannot check sort");
                        break;
                    }

                    //pAction must correspond to _MaxReReadIterations
                    if (!int.TryParse(pAction, out this._MaxReReadIterations))
                    {
                        _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Warning, "Action in step " + this._NavigationStep + " should be a number representing reread instances. Defaulting to 1");
                        this._MaxReReadIterations = 1;
                    }

                    // Once the counter reaches the limit, result stays false even if the rows are
                    // still out of order.
                    if (this._ReReadCounter >= this._MaxReReadIterations)
                        break;

                    // Counts the leading rows whose ValueDate never decreases. For dates on days
                    // 1, 3, 2 the loop stops at the third row with iDesc = 2, which is less than
                    // 3, so result becomes true.
                    int iDesc = 0;
                    DateTime prevValueDate = DateTime.MinValue;
                    foreach (RowData rowDataItem in this._BankPagesResultList)
                    {
                        if (rowDataItem.ValueDate < prevValueDate)
                            break;

                        iDesc++;
                        prevValueDate = rowDataItem.ValueDate;
                    }

                    if (iDesc < this._BankPagesResultList.Count)
                    {
                        result = true;
                    }

                    // The counter advances on every check that gets this far, whether or not
                    // disorder was found.
                    this._ReReadCounter++;
                    break;
                case ConditionForNextAction.TransactionsSortedAsc:
                default:
                    // TransactionsSortedAsc and any unlisted condition end the run as a
                    // configuration error.
                    _Logger.Log("Navigation.IsStateMeetsConditionNext", LoggingEventLevel.Error, "Invalid conditionNext in step " + this._NavigationStep + ": " + pConditionNext.ToString());
                    _ReturnCode = ReturnCode.Failure;
                    StopProcess(0);
                    return false;
                // Cases listed after default are still matched normally in a C# switch. The cast
                // assumes the found element's DOM node is an input.
                case ConditionForNextAction.ElementChecked:
                    if (pFoundElem)
                    {
                        chk = (IHTMLInputElement)pElem.DomElement;
                        result = chk.@checked;
                    }
                    else result = false;
                    break;
                
                case ConditionForNextAction.ElementNotChecked:

                    // When nothing was found, result is left as passed instead of being set.
                    if (!pFoundElem)
                        break;

                    chk = (IHTMLInputElement)pElem.DomElement;
                    result = !chk.@checked;
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Checks pConditionNext against each candidate element in turn and stops at the first one
        /// that satisfies it. It then calls the element-based overload with that element. Returns
        /// false only when the condition check stopped the process; otherwise it returns whatever
        /// the overload returns.
        /// </summary>
        private bool AdvanceToNextAction(ref int? pNextAction, ActionType pActionType, ConditionForNextAction pConditionNext, bool pFoundElem, string pAction, ArrayList pElements, CustomLogActionType pCustomLogType)
        {
            if (!pFoundElem)
                return AdvanceToNextAction(ref pNextAction, pActionType, pConditionNext, pFoundElem, null, pCustomLogType);

            bool result = false;
            HtmlElement ele = null;
            // If no element matches, ele ends as the last element examined; with an empty list it
            // stays null.
            foreach (Object elemObj in pElements)
            {
                ele = (HtmlElement)elemObj;
                // A false here means StopProcess has already run, so nothing further is attempted.
                if (!IsStateMeetsConditionNext(ref pNextAction, pConditionNext, pFoundElem, ele, pAction, ref result))
                    return false;

                if (result)
                {
                    // pFoundElem is already true on this path; the break keeps ele pointing at the
                    // matching element.
                    pFoundElem = true;
                    break;
                }
            }

            return AdvanceToNextAction(ref pNextAction, pActionType, pConditionNext, pFoundElem, ele, pCustomLogType);
        }

        /// <summary>
        /// Recursively climbs from the element towards the document root. It returns false at the
        /// first node whose inline style hides it and true on reaching the parentless HTML element.
        /// The ref parameter moves the caller's variable up the chain, which is why callers pass a
        /// copy.
        /// </summary>
        private bool isObjectAndAncestorsVisible(ref HtmlElement determiningObj)
        {
            // The root HTML element has no parent and ends the recursion as visible.
            if (determiningObj.TagName == "HTML" && determiningObj.Parent == null)
            {
                return true;
            }
            IHTMLElement holder = (IHTMLElement)determiningObj.DomElement;
            // Any other node without a DOM parent is not attached under the root, so it is
            // reported as not visible.
            if (holder.parentElement == null)
                return false;

            //if element doesn't have style (like HTML/TBODY/HEAD etc), I can't tell, don't change the visibility
            if (holder.style != null)
            {
                // Only the element's own inline style object is read here; rules applied through
                // stylesheets are not examined.
                if (holder.style.display == "none")
                {
                    return false;
                }
                if (holder.style.visibility == "hidden" || holder.style.visibility == "collapse")
                {
                    return false;
                }

            }
            // Steps to the parent and repeats the checks there.
            determiningObj = determiningObj.Parent;
            return isObjectAndAncestorsVisible(ref determiningObj);
        }
        /// <summary>
        /// Returns false for a null element or when the DOM walk throws; the exception message is
        /// logged. Because elem is a parameter, the ref call only moves this method's copy, not the
        /// caller's variable.
        /// </summary>
        private bool IsVisible(HtmlElement elem)
        {
            if (elem == null)
                return false;

            bool isVisible;
            try
            {
                isVisible = isObjectAndAncestorsVisible(ref elem);
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.IsVisible", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return isVisible;
        }
        /// <summary>
        /// Finds elements by an attribute definition and reports their visibility in one of three
        /// modes. "all" requires at least one element and every element visible. "sometrue" returns
        /// true at the first visible element. The default mode returns false at the first hidden
        /// element and otherwise reflects the last element checked, which is false when none were
        /// found.
        /// </summary>
        private bool IsVisible(string pElementDef, bool InCurrentFrame)
        {
            bool result = false;
            // Splitting on both SEPARATOR and "=" yields alternating keys and values, so a
            // definition of the form key=value SEPARATOR key=value becomes four tokens.
            string[] ElementAttributes = pElementDef.Split(new String[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            bool hasAll = false;
            bool hasSomeTrue = false;
            // A trailing subset pair selects the mode and is removed before the lookup, so it is
            // never matched as an element attribute.
            if (ElementAttributes[ElementAttributes.Length - 2].ToLower() == "subset")
            {
                hasAll = (ElementAttributes[ElementAttributes.Length - 1].ToLower() == "all");
                hasSomeTrue = (ElementAttributes[ElementAttributes.Length - 1].ToLower() == "sometrue");
                Array.Resize<string>(ref ElementAttributes, ElementAttributes.Length - 2);
            }

            ArrayList elemsResult = GetElementsByAttributes(ElementAttributes, InCurrentFrame);
            // In "all" mode the result starts true only if something was found; an empty result
            // stays false.
            if (hasAll && elemsResult.Count > 0)
                result = true;
            try
            {
                foreach (HtmlElement elem in elemsResult)
                {
                    if (elem == null)
                        continue;
                    HtmlElement holder = elem;
                    if (hasAll)
                        result = result && isObjectAndAncestorsVisible(ref holder);
                    else
                    {
                        result = isObjectAndAncestorsVisible(ref holder);
                        if (hasSomeTrue)
                        {
                            if (result)
                                return true;
                        }
                        if (!hasSomeTrue && !result)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                _Logger.Log("Navigation.IsVisible", LoggingEventLevel.Error, err.Message);

                // On an exception, only the default mode reports visible; "all" and "sometrue"
                // report false.
                return (!hasAll && !hasSomeTrue);
            }
            return result;
        }

        /// <summary>
        /// Builds a list of elements matching a flat array of alternating keys and values. Leading
        /// id, tagname and name pairs, in that order, narrow the search. The remaining pairs go to
        /// MatchElementAttributes. Errors are logged and whatever was collected so far is returned,
        /// possibly an empty list.
        /// </summary>
        private ArrayList GetElementsByAttributes(string[] attributes, bool InCurrentFrame)
        {
            string Id = "";
            string tagName = "";
            string Name = "";
            string str_errmsg = "";
            // A leading pair is taken out only when more than three tokens exist, so at least one
            // further pair stays for attribute matching.
            if (attributes[0].ToLower() == "id"
                    && attributes.Length > 3)
            {
                Id = attributes[1];
                // The pair's two entries are handed to FileManager.RemoveArrayMembers, which
                // reports problems through str_errmsg. The next key check then looks at the new
                // first token.
                FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref str_errmsg);
            }
            if (attributes[0].ToLower() == "tagname"
                    && attributes.Length > 3)
            {
                tagName = attributes[1];
                FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref str_errmsg);
            }
            if (attributes[0].ToLower() == "name"
                    && attributes.Length > 3)
            {
                Name = attributes[1];
                FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref str_errmsg);
            }
            if (str_errmsg != "")
            {
                _Logger.Log("Navigation.GetElementsByAttributes", LoggingEventLevel.Error, str_errmsg);
                str_errmsg = "";
            }
            ArrayList elemsResult = new ArrayList();
            try
            {
                // The list's initial capacity is the frame count, so a Capacity below 1 below
                // means the page has no frames.
                ArrayList elemsCollection = new ArrayList(_WebBrowser.Document.Window.Frames.Count);
                HtmlElementCollection elements = null;
                // With no frames, or when the current frame is requested, only the top-level
                // document is searched.
                if (InCurrentFrame || elemsCollection.Capacity < 1)
                {
                    if (!string.IsNullOrEmpty(tagName))
                    {
                        elements = _WebBrowser.Document.GetElementsByTagName(tagName);
                    }
                    else if (!string.IsNullOrEmpty(Id))
                    {
                        // An id lookup only supplies the tag name. All elements with that tag are
                        // collected and narrowed to the id in the loop further down.
                        HtmlElement elemById = GetElementById(Id, _UseCurrent_Frame, false);
                        if (elemById == null)
                        {
                            throw new Exception("GetElementById returned null");
                        }
                        tagName = elemById.TagName;
                        elements = _WebBrowser.Document.GetElementsByTagName(tagName);
                    }
                    else
                        elements = _WebBrowser.Document.All; //And then we'll manually check the element (by Id and attributes)

                    // A name pair left at the front is applied here even as the last pair, since
                    // only more than one token is required. It filters the collection by name.
                    if (attributes[0].ToLower() == "name"
                            && attributes.Length > 1)
                    {
                        Name = attributes[1];
                        FileManager.RemoveArrayMembers(ref attributes, 0, 2, ref str_errmsg);
                        if (str_errmsg != "")
                        {
                            _Logger.Log("Navigation.GetElementsByAttributes", LoggingEventLevel.Error, str_errmsg);
                            str_errmsg = "";
                        }
                        elements = elements.GetElementsByName(Name);
                    }
                    // One collection goes in for this branch, which the loop below then scans.
                    elemsCollection.Add(elements);
                }
                //This options means iterating over all frames
                else
                {
                    // One collection is added per frame. Here a name filter applies only when a
                    // tag name was also given.
                    foreach (HtmlWindow elemFrame in _WebBrowser.Document.Window.Frames)
                    {
                        if (!string.IsNullOrEmpty(tagName))
                        {
                            elements = elemFrame.Document.GetElementsByTagName(tagName);
                            if (!string.IsNullOrEmpty(Name))
                            {
                                elements = elements.GetElementsByName(Name);
                            }
                        }
                        else if (!string.IsNullOrEmpty(Id))
                        {
                            HtmlElement elemById = GetElementById(Id, _UseCurrent_Frame, false);
                            if (elemById == null)
                            {
                                throw new Exception("GetElementById returned null");
                            }
                            tagName = elemById.TagName;
                            elements = elemFrame.Document.GetElementsByTagName(tagName);
                        }
                        else
                            elements = elemFrame.Document.All; //And then we'll manually check the element (by Id and attributes)
                        elemsCollection.Add(elements);
                    } //foreach elemFrame In this._WebBrowser.Document.Window.Frames
                }//End InCurrentFrame = false
                // Flattens the per-frame collections and applies the id and attribute filters to
                // each element.
                foreach (HtmlElementCollection elemsOneFrame in elemsCollection)
                {
                    foreach (HtmlElement elem in elemsOneFrame)
                    {
                        if (elem == null)
                            continue;

                        if (!string.IsNullOrEmpty(Id))
                        {
                            // When an id was given, only elements whose Id matches exactly are
                            // kept.
                            if (elem.Id != Id)
                            continue;
                        }
                        // Tokens still in attributes after the leading pairs were stripped must
                        // all be satisfied by MatchElementAttributes.
                        if (MatchElementAttributes(attributes, elem))
                        { elemsResult.Add(elem); }
                    } //Loop elements traverse to search of CLICK/TEXT/COMBO   
                }//Loop elemsCollection
            }
            catch (Exception err) { _Logger.Log("Navigation.GetElementsByAttributes", LoggingEventLevel.Error, err.Message); }

            // When an exception occurs partway, elements matched before it are still returned.
            return elemsResult;
        }
        /// <summary>
        /// Adjusts the from-date source in one of two ways. A numeric action moves the start-day
        /// offset. The action "set" takes a start date from the element's text, which
        /// NavigateDateStep then writes in place of the offset. Any other action does nothing.
        /// </summary>
        private void CorrectDate(HtmlElement elem, string action, ActionType actionType)
        {
            int tempDaysForStart;
            // An offset at least as large as the current one replaces it; otherwise the current
            // offset moves one day forward. For example, -90 with action -30 becomes -30, while
            // -10 with action -30 becomes -9.
            if (int.TryParse(action, out tempDaysForStart))
            {
                if (_DaysForStartDate <= tempDaysForStart)
                {
                    _DaysForStartDate = tempDaysForStart;
                }
                else
                {
                    _DaysForStartDate++;
                }
            }
            else if (action == "set")
            {
                // Only the "set" action reads the element's text to find a date.
                string[] words = null;
                string errorText;
                DateTime newDate;
                try
                {
                    // A null InnerText makes Split throw, and that is handled by the catch below
                    // like any other read failure.
                    words = elem.InnerText.Split(' ');
                }
                catch (Exception err)
                {
                    errorText = "";
                    if (string.IsNullOrEmpty(elem.Id))
                    {
                        errorText = "The element could not be parsed in step " + _NavigationStep;
                    }
                    else
                    {
                        errorText = "Element " + elem.Id + " could not be parsed in step " + _NavigationStep;
                    }
                    _Logger.Log("Navigation.CorrectDate", LoggingEventLevel.Error, errorText + ". Exception details: " + err.Message);
                    // A failed read ends the whole run with NavigationException.
                    _ReturnCode = ReturnCode.NavigationException;
                    StopProcess(0);
                    return;
                }
                // The first space-separated word that DateTime.TryParse accepts becomes the start
                // date, stored as dd/MM/yyyy. If no word parses, the stored start date is left as
                // it was.
                foreach (string str in words)
                {
                    if (DateTime.TryParse(str, out newDate))
                    {
                        _BankPagesStartDate = newDate.ToString("dd/MM/yyyy");
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Fills a from-date or to-date field and then advances through AdvanceToNextAction,
        /// telling it whether the element was found. Returns true when an element was located and
        /// handled. Exceptions during lookup or assignment are logged and return false without
        /// advancing. For action types not listed in the lookup switch, elem stays null and the
        /// step is treated as not found.
        /// </summary>
        private bool NavigateDateStep(string elementDef, string action, ref int? nextAction, ActionType actionType, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            HtmlElement elem = null;
            switch (actionType)
            {
                case ActionType.SetToDateByIdIframe:
                case ActionType.SetFromDateById:
                case ActionType.SetToDateById:
                    elem = GetElementById(elementDef, _UseCurrent_Frame, true);
                    break;

                case ActionType.SetFromDateByAttributes:
                case ActionType.SetToDateByAttributes:
                    // Same key/value splitting as the attribute-based visibility check.
                    string[] ElementAttributes = elementDef.Split(new String[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                    bool found = false;
                    try
                    {
                        elem = GetElementByAttributes(ElementAttributes, ref found, true);
                    }
                    catch (Exception err)
                    {
                        _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.Error, err.Message);
                        return false;
                    }
                    break;
            }
            // With no element, the date logic is skipped and the step advances with pFoundElem
            // false.
            if (elem != null)
            {
                bool validInt = false;
                int actionDays = 0;
                
                // A numeric action is used as a day offset by the from-date branch and is passed
                // to SetDateFieldValue.
                validInt = int.TryParse(action, out actionDays);
                HTMLInputTextElement ahtmlInput = null;
                string curValue = "";
                try
                {
                    // Text inputs are read and written through the DOM value property; other
                    // elements use the value attribute.
                    if (elem.TagName.ToLower() == "input" && elem.GetAttribute("type") != null && elem.GetAttribute("type").ToLower() =="text")
                    {
                        ahtmlInput = (HTMLInputTextElement)elem.DomElement; 
                        // The starting value is kept so that the to-date branch can tell whether
                        // its assignment changed anything.
                        curValue = ahtmlInput.value;
                    }
                    else
                    {
                        curValue = elem.GetAttribute("value");
                    }

                    //Switch any date assinment per element type
                    switch (actionType)
                    {

                        case ActionType.SetToDateByIdIframe:
                        case ActionType.SetToDateByAttributes:
                        case ActionType.SetToDateById:

                            bool failedDateAssignment = false;
                            // A configured end-date offset takes precedence over any Today syntax
                            // in the action.
                            if (_DaysForEndDate != 0)
                            {
                                failedDateAssignment = true;
                                SetDateFieldValue(DateTime.Now, _DaysForEndDate, action, elem, ahtmlInput, validInt);
                            }
                            else if (!string.IsNullOrEmpty(action) && action.Contains("Today"))
                            {
                                // Set to true here to mean an assignment was attempted. It is
                                // recomputed further down to mean the value did not change.
                                failedDateAssignment = true;
                                    
                                // Locates the quoted format after Today. For Today("dd/MM/yyyy")
                                // the search finds the '(' right after Today and skips the quote,
                                // and the length stops before the closing quote, giving
                                // dd/MM/yyyy.
                                int Index_Dot = action.IndexOf("(", action.IndexOf("Today") + 5) + 2;                                
                                int Start_Index = Index_Dot;
                                int Max_Char = action.IndexOf(')', Index_Dot) - 1 - Index_Dot;
                                int Num_Of_Char_To_Replace = 0;
                                string dateFormat = action.Substring(Index_Dot, Max_Char);
                                // A "(Today" opener marks the form with a day delta; plain Today
                                // means no delta.
                                Index_Dot = action.IndexOf("(Today");

                                //Check if there is *no* delta for today 
                                if (Index_Dot == -1)
                                {
                                    // Without a delta, the field gets today's date in the parsed
                                    // format.
                                    if (ahtmlInput !=null)
                                        ahtmlInput.value = DateTime.Today.ToString(dateFormat);
                                    else
                                        elem.SetAttribute("value", DateTime.Today.ToString(dateFormat));

                                    Index_Dot = action.IndexOf("Today");
                                    Start_Index = Index_Dot;
                                    Max_Char += 9;  //switch "Today" with a date representation 
                                    // The span to remove runs from Today through the ')' that
                                    // closes the format.
                                    Num_Of_Char_To_Replace = action.IndexOf(')', Start_Index) - Start_Index + 1; //Todays' date length text
                                }
                                else //with delta
                                {
                                    // The delta is the number between the first space after
                                    // "(Today" and the next ')'. In (Today -2)("dd/MM/yyyy") it is
                                    // -2.
                                    int deltaDays = Int32.Parse(action.Substring(action.IndexOf(' ', Index_Dot) + 1,
                                        action.IndexOf(')', action.IndexOf(' ', Index_Dot)) - action.IndexOf(' ', Index_Dot) - 1));

                                    // The date part to cut starts at "(Today", or at an earlier
                                    // "workdays".
                                    Start_Index = Index_Dot;
                                    // An earlier "workdays" word is removed together with the date
                                    // text.
                                    if (action.Contains("workdays"))
                                    {
                                        if (action.IndexOf("workdays") < Start_Index)
                                            Start_Index = action.IndexOf("workdays");

                                        // When the target date falls on a Saturday, the delta is
                                        // reduced by one day.
                                        if (DateTime.Now.AddDays(deltaDays).DayOfWeek == DayOfWeek.Saturday )
                                            deltaDays--; //if the delta forwards are going to land, and land on Saturday
                                    }

                                    if (ahtmlInput != null)
                                    {
                                        ahtmlInput.value = DateTime.Now.AddDays(deltaDays).ToString(dateFormat);
                                    }
                                    else
                                        elem.SetAttribute("value", DateTime.Now.AddDays(deltaDays).ToString(dateFormat));

                                    Max_Char = action.IndexOf(')', action.IndexOf('(', Index_Dot + 6)) - Index_Dot + 1;
                                    // The removed span reaches the ')' closing the format group
                                    // that follows "(Today ...)", and starts at Start_Index, so a
                                    // preceding workdays word is included.
                                    Num_Of_Char_To_Replace = action.IndexOf(')', action.IndexOf('(', Index_Dot + 6)) - Start_Index + 1;
                                }
                                // What remains of the action after the date text is removed is a
                                // SEPARATOR-delimited list of members to invoke on the element.
                                action = action.Remove(Start_Index, Num_Of_Char_To_Replace).Trim();

                                bool OnChangeExist = false;
                                foreach (String member in action.Split( new String[] { Navigation.SEPARATOR } , StringSplitOptions.RemoveEmptyEntries))
                                {
                                    // The flag is overwritten on every pass, so only the last
                                    // member decides whether onchange still needs to fire.
                                    OnChangeExist = member.ToLower() == "onchange";

                                    elem.InvokeMember(member);
                                }

                                // Makes sure the page sees a change event after the value was
                                // written.
                                if (!OnChangeExist)
                                    elem.InvokeMember("onchange");
                            }
                            else if (!action.Contains(Navigation.SEPARATOR) && !"onchange".Contains(action.ToLower()))
                            {
                                // Setting elem to null makes this step report not-found to
                                // AdvanceToNextAction and to the caller.
                                _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.Error, "The action could not be parsed in step " + this._NavigationStep);
                                elem = null;
                            }
                            // An unchanged value after an attempted assignment is only logged as a
                            // warning; the step still counts as done.
                            if (failedDateAssignment)
                            {
                                failedDateAssignment = false;
                                if (ahtmlInput != null)
                                {
                                    failedDateAssignment = ahtmlInput.value == curValue;
                                }
                                else
                                    failedDateAssignment = (elem.GetAttribute("value") == curValue);

                                if (failedDateAssignment)
                                {
                                    _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.Warning,
                                                                        "Current setting of date value on " + elementDef + " failed. Element still contains " + curValue);
                                }
                            }
                            break;
                        case ActionType.SetFromDateByAttributes:
                        case ActionType.SetFromDateById:
                            String logMessage;
                            // A start date set by CorrectDate's "set" action takes precedence over
                            // any day offset.
                            if (this._BankPagesStartDate != String.Empty)
                            {
                                this._ActualStartDateValue = this._BankPagesStartDate;

                                logMessage = "Setting of date value ";
                                if (ahtmlInput != null)
                                {
                                    ahtmlInput.value = this._ActualStartDateValue;
                                    logMessage += ahtmlInput.value;
                                }
                                else
                                {
                                    elem.SetAttribute("value", this._ActualStartDateValue);
                                    logMessage += elem.GetAttribute("value");
                                }

                                _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.OverrideAsInformation,
                                                                        logMessage + " raised a validation message. Corrected date value to " + this._BankPagesStartDate);
                                
                            }
                            else
                            {
                                // Logs the element's class name before the offset-based
                                // assignment.
                                _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.None, elementDef + ".class=" + elem.GetAttribute("className"));

                                // A numeric action larger than the current offset raises the
                                // offset, as in CorrectDate.
                                if (validInt && _DaysForStartDate <= actionDays)
                                    _DaysForStartDate = actionDays;

                                //Set value according to the provided selection
                                SetDateFieldValue(DateTime.Now, _DaysForStartDate, action, elem, ahtmlInput, validInt);

                                //Now, there is a theoretical chance that the user inputted a backward looking date selection
                                //and whatever date he'd choose is invalid; In such case the above doesn't corrects itself
                                //to set the maximal valid start date
                                for (int dayDelta = _DaysForStartDate; dayDelta < 0; dayDelta++)
                                {
                                    // For a negative offset, retries each day from that offset
                                    // towards today until SetDateFieldValue returns true. With -3
                                    // it tries -3, -2 and -1, and the first of these repeats the
                                    // assignment just made.
                                    if (SetDateFieldValue(DateTime.Now, dayDelta, action, elem, ahtmlInput, validInt))
                                        break;
                                }
                            }
                            break;
                    } //Switch any date assinment per element type
                }
                catch (Exception err) {
                    // Any exception during assignment returns false, and AdvanceToNextAction is
                    // not called.
                    _Logger.Log("Navigation.NavigateDateStep", LoggingEventLevel.Error, err.Message);
                    return false;
                }
            }    
            // The return value of AdvanceToNextAction is not used; the step's result depends only
            // on whether an element was found.
            AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, (elem != null), elem, pCustomLogType);
            return (elem != null);
        }
        #endregion
    }

}
