/*
 * Builds the list of cell positions that say where each transaction field sits in a bank page, and
 * moves a navigation scenario from one step to the next. GetCellPositions walks the configuration
 * rows in order, attaches each record's navigation rows, and may work out column indexes from the
 * live HTML table before it stores a CellPositions entry. The wait helpers put the expected number
 * of states or frame count into the _LoadMsg* fields, and RestartStep re-arms a pending wait on
 * the current step. Each step change goes through the longest AdvanceToNextAction overload, which
 * also ends the scenario on the last step.
 */
using System;
using System.Collections;
using System.Data;

using System.Windows.Forms;

using DorraLix.QuadazaBankPagesWebService;

using mshtml;
using System.Text.RegularExpressions;

namespace DorraLix
{
    public partial class Navigation
    {
        /// <summary>
        /// Fills _CellPositions with one entry per row of dt. Rows must arrive with Table_Data_id
        /// 0, 1, 2, … in order. Returns false on any failure and stops processing on most of them.
        /// gotNavigation is set to true once any record takes navigation rows, and it stays true
        /// for the records that follow.
        /// </summary>
        internal bool GetCellPositions(DataTable dt, ref bool gotNavigation)
        {
            // i, tblRow, lastTblRow and the row-classification values are declared outside the
            // loop, so whatever the first table lookup finds is reused by every later record.
            int record; int i = 0; int iColumn = 0; int iAltColumn = 0; int icountChildren = 0;
            HTMLTable Table = null; HTMLTableRow tblRow = null;
            HtmlElement lastTblRow = null;
            string lastSelectorTable = string.Empty;
            string TablePairOption = string.Empty;
            char operatorChar = '=';
            bool rowMatched = false;

            RowActionType RowActionType = RowActionType.GetTransOnly;
            RowData rowData = null;
            RowSelectParameter myElemAttribute = null;
            try
            {
                //Popular MemberVarialbe - CellPosition 
                _CellPositions = new ArrayList(dt.Rows.Count);

                record = 0;
                foreach (DataRow row in dt.Rows)
                {
                    // -1 means no column was found from the page. The check near the end of the
                    // loop then leaves the configured Cell_position and Alternate_Cell_position in
                    // place.
                    iColumn = -1; iAltColumn = -1;
                    // Each record gets a new empty table with this column layout. It is filled
                    // only with that record's own navigation rows and handed to its CellPositions
                    // entry.
                    DataTable tbl_Navigate = new DataTable("t_bank_details_parse_navigation");
                    tbl_Navigate.Columns.Add(new DataColumn("Table_Data_id")); tbl_Navigate.Columns["Table_Data_id"].DataType = typeof(int);
                    tbl_Navigate.Columns.Add(new DataColumn("Navigate_Id")); tbl_Navigate.Columns["Navigate_Id"].DataType = typeof(int);
                    tbl_Navigate.Columns.Add(new DataColumn("action_type")); tbl_Navigate.Columns["action_type"].DataType = typeof(int);
                    tbl_Navigate.Columns.Add(new DataColumn("element")); tbl_Navigate.Columns["element"].DataType = typeof(string);
                    tbl_Navigate.Columns.Add(new DataColumn("condition_for_next_action")); tbl_Navigate.Columns["condition_for_next_action"].DataType = typeof(string);
                    tbl_Navigate.Columns.Add(new DataColumn("next_action")); tbl_Navigate.Columns["next_action"].DataType = typeof(int);

                    // record counts from 0, so ids 0, 1, 3 fail on the third row with "number 2 is
                    // missing".
                    if ((int)row["Table_Data_id"] != record)
                    {
                        _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, "Cell position number " + record.ToString() + " is missing");
                        _ReturnCode = DorraLix.ReturnCode.Failure;
                        StopProcess(0);
                        return false;
                    }
                    // The navigation table is fetched at most once per run; each record with
                    // Navigation_Specified takes its own rows from it. gotNavigation is passed by
                    // ref, so the caller sees whether any record asked for navigation.
                    if (row["Navigation_Specified"].Equals(true))
                    {
                        // The navigation table is loaded on first need only. If the service
                        // returns no rows, this returns false, and _ReturnCode is not set here.
                        if (_CellNavigationTable == null && GetCellNavigationTable() == ReturnCode.Failure)
                            return false;
                        // The early break when an id is greater than record assumes the navigation
                        // table is sorted ascending by Table_Data_id. Rows for this record that
                        // come after a higher id would not be copied.
                        foreach (DataRow rowCell in _CellNavigationTable.Rows)
                        {
                            if ((int)rowCell["Table_Data_id"] == record)
                                tbl_Navigate.ImportRow(rowCell);
                            if ((int)rowCell["Table_Data_id"] > record)
                                break; 
                        }
                        gotNavigation = true;
                    }
                    bool bFound = false;

                    // A record with no Cell_position is accepted only if navigation was requested
                    // somewhere and the navigation table has at least one row for this record. It
                    // is then stored without any lookup in the page.
                    if (row["Cell_position"] == System.DBNull.Value) //Check if has navigations and sets availablity to cell pos from navigation only
                    {
                        if (!gotNavigation)
                        {
                            _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, "Cell position number " + record.ToString() + " is empty and Navigation_Specified was not turned on in any cell");
                            _ReturnCode = DorraLix.ReturnCode.Failure;
                            StopProcess(0);
                            return false;
                        }
                        // This check scans the whole navigation table with no early break, so it
                        // finds the record's rows in any order.
                        foreach (DataRow rowCell in _CellNavigationTable.Rows)
                        {
                            if ((int)rowCell["Table_Data_id"] == record)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, "Cell position number " + record.ToString() + " is empty and no cell navigation found");
                            _ReturnCode = DorraLix.ReturnCode.Failure;
                            StopProcess(0);
                            return false;
                        }
                        // Adds the record without resolving a column and moves straight on to the
                        // next record.
                        _CellPositions.Add(new CellPositions(row, tbl_Navigate));
                        record++;
                        continue;
                    }
                    // Column positions are taken from the page only when transactions sit in an
                    // HTML table and the record names a cell by identifier or counts it from the
                    // end of the row.
                    if (_TransactionsInHtmlTable && ((row["Cell_Identifier"] != DBNull.Value) || (row["Cell_position_from_last"] != DBNull.Value)))
                    {
                        string descriptionSearchtype = "Cannot read a row with cells in table ";

                        // The template row is looked up only for the first record that needs it.
                        // Later records read cells from the same tblRow.
                        if (tblRow == null)
                        {
                            HtmlElement tableElem = null;
                            ArrayList Elemlist = new ArrayList();
                            bFound = false;
                            // Only the first table key found is used, checked in this order: id,
                            // className, childClassName, table.
                            if (_TableParameters.ContainsKey("id"))
                            {
                                tableElem = GetElementById((_TableParameters["id"]).ToString(), _UseCurrent_Frame, true);
                                descriptionSearchtype = descriptionSearchtype + _TableParameters["id"].ToString();
                                bFound = (tableElem != null);
                            }
                            //For CAL and Max HashhachnasotNOhov
                            else if (_TableParameters.ContainsKey("className"))
                            {
                                string[] attributes = { "className", (_TableParameters["className"]) };
                                Elemlist = GetElementByAttributes(_WebBrowser.Document.GetElementsByTagName("table"), attributes, ref bFound, true);
                                descriptionSearchtype = descriptionSearchtype + _TableParameters["className"].ToString();
                                // An empty match list logs the search description and returns
                                // false directly, leaving _ReturnCode and the process untouched.
                                if (Elemlist.Count == 0) { _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, descriptionSearchtype); return false; }
                                // When several tables match, the first one is used.
                                tableElem = (HtmlElement)Elemlist[0];
                            }
                            else if (_TableParameters.ContainsKey("childClassName"))
                            {
                                string[] attributes = { "childClassName", (_TableParameters["childClassName"]) };
                                Elemlist = GetElementByAttributes(_WebBrowser.Document.GetElementsByTagName("table"), attributes, ref bFound, true);
                                descriptionSearchtype = descriptionSearchtype + _TableParameters["childClassName"].ToString();
                                if (Elemlist.Count == 0) { _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, descriptionSearchtype); return false; }
                                tableElem = (HtmlElement)Elemlist[0];
                            }
                            else if (_TableParameters.ContainsKey("table"))
                            {
                                tableElem = GetTableByParentAndIndex();
                                bFound = tableElem != null;
                            }
                            // If no table was found the method returns false without logging.
                            if (bFound)
                            {
                                // A table with empty inner HTML sets no template row. The record
                                // then goes on with tblRow still unset.
                                if (tableElem.InnerHtml != String.Empty)
                                {
                                    if (_TransactionsInHtmlTable)
                                    { 
                                        Table = (HTMLTable)tableElem.DomElement;
                                        // Only the first row is classified, then the loop breaks.
                                        // i counts from 1 while rows.item is zero-based, so
                                        // item(i) is the row after the classified one, which is
                                        // taken as a header; a table of one row gives that row.
                                        foreach (HTMLTableRowClass tableRow in ((DispHTMLTable)Table).rows)
                                        {
                                            // The defining pair is read again for each row. A row
                                            // is passed to CheckRowByParameter only when a pair
                                            // exists.
                                            myElemAttribute = null;
                                            i++;
                                            lastSelectorTable = "[" + i.ToString() + "]";
                                            _RowSelectParameters.GetRowDefiningPair(ref myElemAttribute, ref TablePairOption);
                                            HtmlElement elem = null;
                                            elem = GetRowAsHtmlElement(tableElem, tableRow);
                                            if (myElemAttribute != null)
                                            {
                                                // CheckRowByParameter fills rowMatched,
                                                // RowActionType and rowData by ref. Only a Failure
                                                // result stops the method.
                                                if (CheckRowByParameter(elem, lastSelectorTable, ref rowMatched, ref RowActionType, ref rowData, TablePairOption) == CheckRowReturnCode.Failure)
                                                {
                                                    _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, "cannot classify row " + lastSelectorTable);
                                                    return false;
                                                }
                                            }
                                            tblRow = (HTMLTableRow)(((DispHTMLTable)Table).rows.item(i, Type.Missing) ?? ((DispHTMLTable)Table).rows.item(i - 1, Type.Missing));
                                            break;
                                        }
                                        if (tblRow == null)
                                        { _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, descriptionSearchtype); return false; }
                                    }
                                    else
                                    {
                                        foreach (HtmlElement child in tableElem.Children)
                                        {
                                            myElemAttribute = null;
                                            i++;
                                            lastSelectorTable = "[" + i.ToString() + "]";
                                            _RowSelectParameters.GetRowDefiningPair(ref myElemAttribute, ref TablePairOption);
                                            if (myElemAttribute != null)
                                            {
                                                if (CheckRowByParameter(child, lastSelectorTable, ref rowMatched, ref RowActionType, ref rowData, TablePairOption) == CheckRowReturnCode.Failure)
                                                {
                                                    _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, "cannot classify row " + lastSelectorTable);
                                                    return false;
                                                }
                                            }
                                            lastTblRow = child;
                                            break;
                                        }
                                        if (lastTblRow == null)
                                        { _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, descriptionSearchtype); return false; }
                                    }
                                }
                            }
                            else
                                return false;
                        }
                        if (row["Cell_Identifier"] != DBNull.Value)
                        {
                            // Cell_Identifier has the form name=value for an exact match or
                            // name^pattern for a regular expression, for example
                            // "className=amount".
                            string colIden = row["Cell_Identifier"].ToString();
                            string operatorDescription = string.Empty;
                            string ColName = string.Empty;
                            string ColVal = string.Empty;

                            // '=' is checked before '^', so an identifier that holds both
                            // characters is treated as Equals.
                            if (colIden.IndexOf('=') > -1) { operatorDescription = "Equals"; operatorChar = '='; }
                            else if (colIden.IndexOf('^') > -1) { operatorDescription = "Match"; operatorChar = '^'; }

                            if (operatorDescription == "")
                            {
                                // On bad syntax the configured positions are copied into iColumn
                                // and iAltColumn. The later write-back then stores the same values
                                // again.
                                _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Warning, "Cell_Identifier number " + record.ToString() + " has incorrect syntax");
                                //Accepts Cell_position
                                iColumn = (int)row["Cell_position"];
                                iAltColumn = (int)row["Alternate_Cell_position"];
                            }
                            else
                            {
                                // The string is split at the first operator character. For
                                // "className^amt.*", ColName is "className" and ColVal is "amt.*".
                                ColName = colIden.Substring(0, colIden.IndexOf(operatorChar));
                                ColVal = colIden.Substring(colIden.IndexOf(operatorChar) + 1);
                                //Iterate all cell in row -> check if match cell tag condition 
                                icountChildren = 0;
                                if (_TransactionsInHtmlTable)
                                { 
                                    foreach (HTMLTableCellClass rowCell in ((DispHTMLTableRow)tblRow).cells)
                                    {
                                        // Only the className attribute is supported. Cells with no
                                        // class are counted but never matched.
                                        if (ColName == "className" && !String.IsNullOrEmpty(rowCell.className))
                                        {
                                            if (operatorDescription == "Equals")
                                            {
                                                if (!rowCell.className.Equals(ColVal))
                                                {
                                                    icountChildren++;
                                                    continue;
                                                }
                                                else
                                                {
                                                    iColumn = icountChildren;
                                                    // The alternate column keeps the configured distance
                                                    // from the main column. With Cell_position 5,
                                                    // Alternate_Cell_position 3 and a match at index 7,
                                                    // iAltColumn becomes 7 − (5 − 3) = 5.
                                                    iAltColumn = iColumn - ((int)row["Cell_position"] - (int)row["Alternate_Cell_position"]);
                                                    break;
                                                }
                                            }
                                            else if (operatorDescription == "Match")
                                            {
                                                // Both the class name and the pattern are
                                                // lower-cased, so the match ignores case. The
                                                // pattern may match anywhere in the class string.
                                                if (Regex.IsMatch(rowCell.className.ToLower(), ColVal.ToLower()))
                                                {
                                                    iColumn = icountChildren;
                                                    iAltColumn = iColumn - ((int)row["Cell_position"] - (int)row["Alternate_Cell_position"]);
                                                    break;
                                                }
                                            }
                                        }
                                        // If no cell matches, iColumn stays -1 and the configured
                                        // positions are kept.
                                        icountChildren++;
                                    }
                                }
                                else
                                {
                                    foreach (HtmlElement rowCell in lastTblRow.Children)
                                    {
                                        if (ColName == "className" && !String.IsNullOrEmpty(rowCell.GetAttribute("className")))
                                        {
                                            if (operatorDescription == "Equals")
                                            {
                                                if (!rowCell.GetAttribute("className").Equals(ColVal))
                                                {
                                                    icountChildren++;
                                                    continue;
                                                }
                                                else
                                                {
                                                    iColumn = icountChildren;
                                                    iAltColumn = iColumn - ((int)row["Cell_position"] - (int)row["Alternate_Cell_position"]);
                                                    break;
                                                }
                                            }
                                            else if (operatorDescription == "Match")
                                            {
                                                if (Regex.IsMatch(rowCell.GetAttribute("className").ToLower(), ColVal.ToLower()))
                                                {
                                                    iColumn = icountChildren;
                                                    iAltColumn = iColumn - ((int)row["Cell_position"] - (int)row["Alternate_Cell_position"]);
                                                    break;
                                                }
                                            }
                                        }
                                        icountChildren++;
                                    }
                                }
                            }
                        }
                        else if (row["Cell_position_from_last"] != DBNull.Value)
                        {
                            // Counts back from the last cell. In a row of 10 cells with
                            // Cell_position_from_last 2, the index is 10 − 1 − 2 = 7. The
                            // alternate column is set to the same index.
                            iColumn = (((DispHTMLTableRow)tblRow).cells).length - 1 - (int)row["Cell_position_from_last"];
                            iAltColumn = (((DispHTMLTableRow)tblRow).cells).length - 1 - (int)row["Cell_position_from_last"];
                        }
                    }
                    if (iColumn != -1)
                    {
                        // The resolved indexes are written back into the source DataRow, so the
                        // CellPositions built from it uses them.
                        row["Cell_position"] = iColumn;
                        row["Alternate_Cell_position"] = iAltColumn;
                    }
                    // Every record that reaches this point is added, whether or not a column was
                    // found in the page.
                    _CellPositions.Add(new CellPositions(row, tbl_Navigate));

                    record++;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a cast on a DBNull column, is logged by its message and
                // ends the process as a failure.
                _Logger.Log("Navigation.GetCellPositions", LoggingEventLevel.Error, e.Message);
                _ReturnCode = ReturnCode.Failure;
                StopProcess(0);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Loads the navigation rows for the current bank and login URL into _CellNavigationTable.
        /// The field is assigned even when the service reports no rows, and Failure is returned in
        /// that case.
        /// </summary>
        private ReturnCode GetCellNavigationTable()
        {
            int recordsAffected;
            _CellNavigationTable = _Service.navigateToTransactionDetails(_BankId, _LoginUrlId, out recordsAffected);
            if (recordsAffected <= 0)
            {
                _Logger.Log("Navigation.GetCellNavigationTable", LoggingEventLevel.Error, "No rows returned by _Service.navigateToTransactionDetails(bankId=" + _BankId.ToString() + ", loginUrlId=" + _LoginUrlId.ToString() + ")");
                return ReturnCode.Failure;
            }
            else
                return ReturnCode.Success;
        }
        /// <summary>
        /// Sets up the wait state and then advances at once. pFoundElem is passed as false. The
        /// result of the setup call is not checked here.
        /// </summary>
        private bool NavigateStepByWaiting(ref int? nextAction, ActionType actionType, string elementDef, string action, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            NavigateStepByWaiting(actionType, elementDef, action);
            return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, false, pCustomLogType);
        }
        /// <summary>
        /// Prepares a wait for the current step. It records the step and element, maps the action
        /// type to a wait algorithm, parses the limits from the action text and records when the
        /// wait began. Returns false and stops the process if a numeric value cannot be parsed.
        /// </summary>
        private bool NavigateStepByWaiting(ActionType actionType, string elementDef, string action)
        {
            _LoadMsgStep = _NavigationStep;
            _LoadMsgId = elementDef;
            // ActionType values from WaitForElementToDisappear onward map in order onto
            // LoadMsgAlgorithm values from 0. WaitForElementToDisappear itself gives algorithm 0,
            // and the next action type gives 1.
            _LoadMsgAlg = (LoadMsgAlgorithm)((int)actionType - (int)ActionType.WaitForElementToDisappear);

            // The action text may hold several parts split by SEPARATOR. Each part is checked for
            // both keywords.
            string[] actions = action.Split(new string[] { SEPARATOR }, StringSplitOptions.None);
            foreach (string act in actions)
            {
                int i = act.IndexOf("States");
                if (i > -1)
                {
                    _LoadMsgStates = 0;
                    // The number after the first '=' that follows "States" is read as a short.
                    // "States=3" gives 3, and "States=abc" fails the step.
                    if (!short.TryParse(act.Substring(act.IndexOf('=', i) + 1), out _LoadMsgStates))
                    {
                        _Logger.Log("Navigation.NavigateStepByWaiting", LoggingEventLevel.Error, "Error in step " + _NavigationStep.ToString() + ": Numeric value not found (for this action type the \"action\" field should contain \"States=<n>\").");
                        _ReturnCode = ReturnCode.Failure;
                        StopProcess(0);
                        return false;
                    }
                }
                i = act.IndexOf("FrameCount");
                if (i > -1)
                {
                    _LoadMsgIntValue = 0;
                    //for the case there will be a condition < or >, we separate the value of the number in the field (<10 for example)
                    _LoadMsgOperator = act[i + ("FrameCount".Length)].ToString();
                    if (!int.TryParse(act.Substring(act.IndexOf(_LoadMsgOperator, i) + 1), out _LoadMsgIntValue))
                    {
                        _Logger.Log("Navigation.NavigateStepByWaiting", LoggingEventLevel.Error, "Error in step " + _NavigationStep.ToString() + ": Numeric value not found (for this action type the \"action\" field was expected to contain \"FrameCount<</=/>><n>\").");
                        _ReturnCode = ReturnCode.Failure;
                        StopProcess(0);
                        return false;
                    }
                    // continue only moves to the next part. The last statement of the loop body
                    // has already run at this point.
                    continue;
                }
            }

            // The wait start time is set only after all parts have parsed.
            _LoadMsgTimingStart = DateTime.Now;
            return true;
        }
        /// <summary>
        /// Re-runs the current step when a wait for an element to appear or disappear is pending on
        /// it. In that case it switches to a one-cycle wait and restarts the timer. Returns false
        /// when no such wait is pending or when advancing fails.
        /// </summary>
        private bool RestartStep(ActionType actionType)
        {
            //At the end of a step that waits for an element to appear or disappear, restart the current step with a short wait
            if (_LoadMsgStep == _NavigationStep && _LoadMsgAlg.ToString().Contains("WaitForElementTo"))
            {

                // The current step is given as the explicit next action, with no condition and no
                // element.
                int? nextAction = _NavigationStep;
                _Logger.Log("Navigation.RestartStep", LoggingEventLevel.Error, "Attempting to restart step " + nextAction.Value.ToString());
                if (!AdvanceToNextAction(ref nextAction, actionType, ConditionForNextAction.NULL, false, CustomLogActionType.NULL))
                    return false;
                // The wait is reset to WaitCycles with id "1" and one state, so the timer starts a
                // short wait tied to whatever step AdvanceToNextAction left as current.
                _LoadMsgStep = _NavigationStep;
                _LoadMsgId = "1";
                _LoadMsgStates = 1;
                _LoadMsgAlg = LoadMsgAlgorithm.WaitCycles;
                _LoadMsgTimingStart = DateTime.Now;
                _Timer.Start();
                return true;
            }
            return false;
        }
        private bool AdvanceToNextAction(ref int? pNextAction, ActionType pActionType, ConditionForNextAction pConditionNext, bool pFoundElem, CustomLogActionType pCustomLogType)
        {
            // Passes on with no element; the next overload adds an empty action string.
            return AdvanceToNextAction(ref pNextAction, pActionType, pConditionNext, pFoundElem, null, pCustomLogType);
        }
        private bool AdvanceToNextAction(ref int? pNextAction, ActionType pActionType, ConditionForNextAction pConditionNext, bool pFoundElem, HtmlElement pElem, CustomLogActionType pCustomLogType)
        {
            return AdvanceToNextAction(ref pNextAction, pActionType, pConditionNext, pFoundElem, pElem, "", pCustomLogType);
        }
        /// <summary>
        /// Moves _NavigationStep to pNextAction or to the next step, then logs the move. Returns
        /// false when the scenario ends on its last step, or when IsStateMeetsConditionNext fails.
        /// In both cases the step index is not changed.
        /// </summary>
        private bool AdvanceToNextAction(ref int? pNextAction, ActionType pActionType, ConditionForNextAction pConditionNext, bool pFoundElem, HtmlElement pElem, string pAction, CustomLogActionType pCustomLogType)
        {
            #region [#] Variables

            bool updateNavigationStep = true;

            #endregion

            #region [#] Handle End of Scenario

            // On the last step of a run that has succeeded so far, it copies the balance if one
            // was read, checks the collected result rows against the cell positions, and clears
            // ProcessingPages. Here false means the scenario is over. A failed row check changes
            // the return code to NavigationException.
            if (_NavigationStep == _NavigationSteps - 1 && _ReturnCode == ReturnCode.Success)
            {
                if (_CurrentBalance.gotBalance)
                {
                    balance = _CurrentBalance.balance;
                }
                if (!InterRowDataOperations.CheckRows(_BankPagesResultList, _Logger, _IsCreditCard, _CellPositions))
                    _ReturnCode = ReturnCode.NavigationException;
                ProcessingPages = false;
                return false;
            }

            #endregion

            // Custom logging runs before the step changes, so it sees the step being left.
            if (pCustomLogType != CustomLogActionType.NULL)
                CustomLog(pCustomLogType);
            
            // With no explicit next action, or for WaitForElementToDisappear, the condition is not
            // evaluated and the step simply moves forward by one.
            if (pNextAction == null || pActionType == ActionType.WaitForElementToDisappear)
                updateNavigationStep = false;

            // IsStateMeetsConditionNext may also clear updateNavigationStep by ref. The step then
            // moves forward by one instead of jumping to pNextAction.
            if (updateNavigationStep && !IsStateMeetsConditionNext(ref pNextAction, pConditionNext, pFoundElem, pElem, pAction, ref updateNavigationStep))
                return false;

            // From step 4, a met condition with pNextAction 9 gives step 9. A null pNextAction, or
            // a cleared flag, gives step 5.
            if (pNextAction != null && updateNavigationStep != false)
            {
                _NavigationStep = (int)pNextAction;
            }
            else
            {
                _NavigationStep++;
            }

            // Any exception raised while building or writing this log line is ignored, so logging
            // never blocks the step change that has already happened.
            try
            {
                _Logger.Log("Navigation.AdvanceToNextAction", LoggingEventLevel.Information, "NextAction=" + pNextAction + "; ActionType=" + (int)pActionType +
                    "; ConditionNext=" + pConditionNext + "; FoundElem=" + pFoundElem +
                    "; " + ((pElem != null) ? "Elem=" + (!string.IsNullOrEmpty(pElem.Id) ? pElem.Id : (!string.IsNullOrEmpty(pElem.Name) ? pElem.Name : pElem.TagName)) + "; " : "") +
                    ((string.IsNullOrEmpty(pAction)) ? "" : "Action=" + pAction + "; ") +
                    "result=" + updateNavigationStep + "; NavigationId=" + _NavigationStep + (_WriteHNtoLog ? "; HN=" + _HoldingNavigation : ""));
            }
            catch { }
            // The timer is restarted only when no explicit next action was given.
            if (pNextAction == null)
                _Timer.Start();

            return true;
        }
    }
}
