/*
 * Decides, one HTML table row at a time, whether a transaction-log row is taken, skipped or marks
 * a boundary, and keeps a running balance from a row's data. CheckRowByParameter looks up the rule
 * stored under a key in _RowSelectParameters. It applies that rule, by exact comparison or by
 * regular expression, to the row's className, id, parent tag, outerHTML or cell contents. It
 * reports the outcome through its return code and the ref arguments getRow, rowActionType and
 * rowData. MatchClassName serves the className and childClassName keys by scanning raw HTML text
 * for class attributes, and GetBalance either resets _CurrentBalance from a row's stated balance
 * or moves it by the row's credit and debit.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;



namespace DorraLix 
{
    public partial class Navigation  
    {

        #region Transaction log navigation


        
        /// <summary>
        /// Applies the single rule stored under key to row and returns how the row fared. Failure,
        /// Cancelled or FlagFound end the check early, while Success covers both a pass and any key
        /// the chosen action has no branch for. The ref arguments are only ever assigned, never
        /// cleared back, so whatever the caller passes in survives whenever a branch leaves it
        /// untouched.
        /// </summary>
        private CheckRowReturnCode CheckRowByParameter (  HtmlElement row
                                                        , string rowId 
                                                        , ref bool getRow
                                                        , ref RowActionType rowActionType
                                                        , ref RowData rowData
                                                        , string key)
        {

            // The key selects the stored rule and, within each action, also decides which part of
            // the row is tested. A key that an action has no branch for does nothing, and the
            // method falls through to Success.
            switch ( _RowSelectParameters[key].Action ) {


                // In each of the three keys below, a match returns Failure; the log text describes
                // this as rejecting the row and every row after it.
                case RowSelectParameterActionType.IgnoreFollowingByRegEx 
                     :

                        if (key == "className") {
                            try 
                            {
                                // MatchClassName throws when a class attribute has no closing '>'.
                                // The catch turns that into StopProcess(0) and Failure.
                                if ( MatchClassName ( row, key, false) ) {

                                    _Logger.Log(
                                       "Navigation.CheckRowByParameter"
                                       , LoggingEventLevel.None
                                       , rowId + " was rejected, rejecting all following rows too. \"" + _RowSelectParameters[key].Value +
                                       "\" was matched within the row's className."
                                    );
                                    return CheckRowReturnCode.Failure;
                                }
                            }
                            catch (Exception) {
                                StopProcess(0);
                                return CheckRowReturnCode.Failure;
                            }

                        }
                        else if (key == "childClassName") {
                            try
                            {

                                if ( MatchClassName(row, key, true) ) 
                                {
                                    _Logger.Log(
                                       "Navigation.CheckRowByParameter"
                                       , LoggingEventLevel.None
                                       , rowId + " was rejected, rejecting all following rows too. \"" + _RowSelectParameters[key].Value + 
                                       "\" was matched within the className of the row's child."
                                    );
                                    return CheckRowReturnCode.Failure;
                                }
                            }
                            catch (Exception) 
                            {
                                // Handled the same way as className, except that StopProcess is
                                // given 1 instead of 0.
                                StopProcess(1);
                                return CheckRowReturnCode.Failure;
                            }
                        }
                        else if ( key == "outerHTML")
                        {
                            // Unanchored search over the row's full markup, so the pattern may hit
                            // anywhere in it: the row's own tag, a child tag or text content.
                            Match match = Regex.Match ( row.OuterHtml, _RowSelectParameters[key].Value );
                            if ( match.Success ){
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , rowId + " was rejected, rejecting all following rows too. \"" + _RowSelectParameters[key].Value +
                                    "\" was matched within the row's outerHTML"
                                );
                                return CheckRowReturnCode.Failure;
                            }
                        }

                    break;



                case RowSelectParameterActionType.Ignore 
                     : // if this element contains that string - skip this row

                        if (key == "className") {
                            // Exact comparison, not a regex. The attribute is lowercased but the
                            // stored value is not, so a stored value holding capitals never
                            // matches. For example, attribute "Total" becomes "total" and matches
                            // only a stored "total".
                            if ( row.GetAttribute("className") != null  
                            && row.GetAttribute("className").ToLower() == _RowSelectParameters[key].Value )
                                {
                                    _Logger.Log(
                                          "Navigation.CheckRowByParameter"
                                        , LoggingEventLevel.None
                                        , rowId + " was rejected"
                                    );
                                    return CheckRowReturnCode.Cancelled;
                            }
                        }
                        else if ( row.GetAttribute(key).ToString().Length > 0 
                        && row.GetAttribute(key).ToString() == _RowSelectParameters[key].Value )
                        {
                            // Reached for any other key when the attribute named by key is
                            // non-empty and equals the stored value exactly, case included. An
                            // empty attribute never matches, even against an empty stored value.
                            _Logger.Log(
                               "Navigation.CheckRowByParameter"
                               , LoggingEventLevel.Information
                               , rowId + " was rejected by new clause and key " + key
                            );
                            return  CheckRowReturnCode.Cancelled;
                        }

                    break;

                

                // This action never rejects a row. It always ends with getRow set and only chooses
                // whether the row is treated as balance-only, transaction-only or
                // transaction-and-balance.
                case RowSelectParameterActionType.GetBalanceOnly 
                    : // if this row contains only balance info
                    
                        if (key == "className")
                        {
                            if ( row.GetAttribute("className") != null  
                            && row.GetAttribute("className").ToLower() == _RowSelectParameters[key].Value )
                            {
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                   , LoggingEventLevel.None
                                   , rowId + " was classified as a balance row"
                                );
                                rowActionType = RowActionType.GetBalanceOnly;
                            }
                            else 
                            {
                                rowActionType = RowActionType.GetTransOnly;
                            }
                        }
                        else if (key == "emptySumCells") 
                        {
                            // The row is parsed into cells using _CellPositions and the current
                            // rowActionType. If RowData reports Empty, the row becomes
                            // balance-only and the parsed data is dropped. Otherwise the parsed
                            // rowData goes back to the caller through the ref, and rowActionType
                            // stays as it was.
                            rowData = new RowData(row, _CellPositions, _Logger, rowId, rowActionType, _IsCreditCard);
                            if (rowData.Empty) 
                            {
                                rowActionType = RowActionType.GetBalanceOnly;
                                rowData = null;
                            }

                        }
                        else if (key == "outerHTML")
                        {
                            // The fallback on a miss differs by key: outerHTML falls back to
                            // GetTransAndBalance, while className and the generic attribute test
                            // fall back to GetTransOnly.
                            Match match = Regex.Match ( row.OuterHtml, _RowSelectParameters[key].Value );
                            if ( match.Success ) {
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , "treating " + rowId + " as a balance only row. \"" + _RowSelectParameters[key].Value +
                                    "\" was matched within the row's outerHTML"
                                );
                                rowActionType = RowActionType.GetBalanceOnly;
                            }
                            else {
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , "treating " + rowId + " was a transaction and balance row. \"" + _RowSelectParameters[key].Value +
                                    "\" was not matched. Row's outerHTML=" + row.OuterHtml
                                );
                                rowActionType = RowActionType.GetTransAndBalance;
                            }
                        } else if (row.GetAttribute(key) != null && row.GetAttribute(key).ToString().ToLower() == _RowSelectParameters[key].Value ) 
                        {
                            // Generic attribute test for any other key; the attribute is
                            // lowercased on the row side only, as in the className branch.
                            _Logger.Log(
                               "Navigation.CheckRowByParameter"
                               , LoggingEventLevel.Information
                               , rowId + " was classified as a balance row"
                            );
                            rowActionType = RowActionType.GetBalanceOnly;
                        }
                        else 
                        {
                            rowActionType = RowActionType.GetTransOnly;
                        }


                        // Set after every branch above, so any row reaching this action is taken.
                        getRow = true; 

                    break;



                // Only the TableSection key is handled. It compares the lowercased tag name of the
                // row's parent, such as tbody, with the stored value; any other key leaves
                // everything unchanged.
                case RowSelectParameterActionType.GetTransOnlyByType
                    : // if this row only contains transactions

                        if (key == "TableSection") {
                            if (row.Parent.TagName.ToLower() ==  _RowSelectParameters[key].Value) {
                                rowActionType = RowActionType.GetTransOnly;
                                getRow = true; 
                            }
                            else {
                                // The log level drops to None when the parent tag is a substring
                                // of "theadtfootcollabel", so thead or tfoot parents are rejected
                                // quietly while other parents are logged as a warning. Because
                                // this is a substring test, short tags such as "col" or "th" are
                                // also quiet.
                                LoggingEventLevel logEvent = "theadtfootcollabel".Contains(row.Parent.TagName.ToLower()) ? LoggingEventLevel.None : LoggingEventLevel.Warning ;
                                _Logger.Log(
                                   "Navigation.CheckRowByParameter"
                                   , logEvent
                                   , rowId + " was rejected. row parent's tagName, \"" + row.Parent.TagName.ToLower() + 
                                     "\" did not equal \"" + _RowSelectParameters[key].Value  + "\""
                                );
                                return CheckRowReturnCode.Cancelled;
                            }

                            
                            
                        }
                    break;



                // Same parent-tag test as GetTransOnlyByType, but rowActionType is left as the
                // caller passed it.
                case RowSelectParameterActionType.GetByType
                    : // get row if this element has that type
                        if (key == "TableSection") {
                            if (row.Parent.TagName.ToLower() ==  _RowSelectParameters[key].Value) {
                                getRow = true; 
                            }
                            else {
                                LoggingEventLevel logEvent = "theadtfootcollabel".Contains(row.Parent.TagName.ToLower()) ? LoggingEventLevel.None : LoggingEventLevel.Warning ;
                                _Logger.Log(
                                   "Navigation.CheckRowByParameter"
                                   , logEvent
                                   , rowId + " was rejected. row parent's tagName, \"" + row.Parent.TagName.ToLower() + 
                                     "\" did not equal \"" + _RowSelectParameters[key].Value  + "\""
                                );
                                return CheckRowReturnCode.Cancelled;
                            }

                        }
                    break;

                

                // Both actions share one body, and the action is read again only to pick the row
                // type. The type is set before any test, so it stays set even when the row is then
                // cancelled or neither key applies.
                case RowSelectParameterActionType.GetByRegEx
                     :
                case RowSelectParameterActionType.GetTransOnlyRegEx
                     : // get row if this element matches the regular expression

                        if (_RowSelectParameters[key].Action == RowSelectParameterActionType.GetByRegEx) {
                            rowActionType = RowActionType.GetTransAndBalance;
                        }
                        else {
                            rowActionType = RowActionType.GetTransOnly;
                        }
                        

                        // If the row has no className attribute, the test is skipped just as for
                        // an unhandled key. The method then returns Success with getRow unchanged.
                        if (key == "className" && row.GetAttribute("className") != null )
                        {
                            Match match = Regex.Match(row.GetAttribute("className"), _RowSelectParameters[key].Value);
                            if (match.Success) {
                                getRow = true;
                                _Logger.Log(
                                   "Navigation.CheckRowByParameter"
                                   , LoggingEventLevel.None
                                   , "getting row " + rowId
                                );
                            }
                            else {
                                // The containment runs the other way from the tag check: the log
                                // is quiet when the row's whole className is a substring of
                                // "header", such as "header" or "head". An empty className is
                                // quiet as well.
                                LoggingEventLevel logEvent = "header".Contains(row.GetAttribute("className")) ? LoggingEventLevel.None : LoggingEventLevel.Warning ;
                                _Logger.Log(
                                   "Navigation.CheckRowByParameter"
                                   , logEvent
                                   , rowId + " was rejected. \"" + _RowSelectParameters[key].Value + "\" was not matched within the row's className"
                                );
                                return CheckRowReturnCode.Cancelled;
                            }
                        }
                        
                        if (key == "Id" && row.Id != null )
                        {
                            Match match = Regex.Match(row.Id, _RowSelectParameters[key].Value);
                            if (match.Success) {
                                getRow = true; 
                            }
                            else {
                                // Here the quiet case depends on the row's inner markup containing
                                // "header" anywhere.
                                LoggingEventLevel logEvent = row.InnerHtml.Contains("header") ? LoggingEventLevel.None : LoggingEventLevel.Warning ;
                                _Logger.Log(
                                   "Navigation.CheckRowByParameter"
                                   , logEvent
                                   , rowId + " was rejected. \"" + _RowSelectParameters[key].Value + "\" was not matched within the row's id"
                                );
                                return CheckRowReturnCode.Cancelled;
                            }


                        }

                    break;

                // A match cancels this row with Cancelled. A miss on outerHTML is logged together
                // with the whole markup and falls through to Success.
                case RowSelectParameterActionType.IgnoreByRegEx 
                     : // skip this row if this element matches the regular expression
                        if ( key == "outerHTML" )
                        {
                            Match match = Regex.Match ( row.OuterHtml, _RowSelectParameters[key].Value );
                            if ( match.Success ) {
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , rowId + " was rejected. \"" + _RowSelectParameters[key].Value +
                                    "\" was matched within the row's outerHTML"
                                );
                                return CheckRowReturnCode.Cancelled;
                            }
                            else {
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , rowId + " was accepted. \"" + _RowSelectParameters[key].Value +
                                    "\" was not matched. Row's outerHTML=" + row.OuterHtml
                                );
                            }                            
                        }
                        else if (key == "className")
                        {
                            // A missing '>' after a class attribute makes MatchClassName throw.
                            // That becomes StopProcess(0) and Failure rather than Cancelled.
                            try {
                                if (MatchClassName ( row, key, false) ) {
                                    _Logger.Log(
                                       "Navigation.CheckRowByParameter"
                                       , LoggingEventLevel.Information
                                       , rowId + " was rejected. \"" + _RowSelectParameters[key].Value +
                                       "\" was matched within the row's className."
                                    );
                                    return CheckRowReturnCode.Cancelled;
                                }
                            }
                            catch (Exception) {
                                StopProcess(0);
                                return CheckRowReturnCode.Failure;
                            }

                        }


                    break;



                
                // The three keys mirror IgnoreFollowingByRegEx, but a match returns FlagFound,
                // which the log text describes as rejecting this row and accepting the rows after
                // it. A miss returns Success.
                case RowSelectParameterActionType.IgnorePrecedingAndSpecified 
                     : // if this element matches the regular expression
                        if ( key == "className" )
                        {

                            try {
                                if ( MatchClassName(row, key, false) ) 
                                {
                                    _Logger.Log(
                                       "Navigation.CheckRowByParameter"
                                       , LoggingEventLevel.Information
                                       , rowId + " was rejected, accepting following rows. \"" + _RowSelectParameters[key].Value + 
                                       "\" was matched within the row's className."
                                    );
                                    return CheckRowReturnCode.FlagFound;
                                }
                            }
                            catch (Exception) {
                                StopProcess(0);
                                return CheckRowReturnCode.Failure;
                            }


                        }
                        else if ( key == "childClassName")
                        {
                            try 
                            {
                                if ( MatchClassName(row, key, true) ) 
                                {
                                    _Logger.Log(
                                       "Navigation.CheckRowByParameter"
                                       , LoggingEventLevel.None
                                       , rowId + " was rejected, accepting following rows. \"" + _RowSelectParameters[key].Value + 
                                       "\" was matched within the className of the row's child."
                                    );
                                    return CheckRowReturnCode.FlagFound;
                                }
                            }
                            catch (Exception) 
                            {
                                StopProcess(1);
                                return CheckRowReturnCode.Failure;
                            }
                        }
                        else if ( key == "outerHTML")
                        {
                            Match match = Regex.Match ( row.OuterHtml, _RowSelectParameters[key].Value );
                            if ( match.Success ){
                                _Logger.Log(
                                  "Navigation.CheckRowByParameter"
                                    , LoggingEventLevel.Information
                                    , rowId + " was rejected, accepting following rows. \"" + _RowSelectParameters[key].Value +
                                    "\" was matched within the row's outerHTML"
                                );
                                return CheckRowReturnCode.FlagFound;
                            }
                        }                            

                    break;

            }

            // Reached when no branch returned early: either the row passed, or the action had no
            // branch for this key.
            return CheckRowReturnCode.Success;
        }//---END OF METHOD CheckRowByParameter

        /// <summary>
        /// Finds each occurrence of the text "class" in the row's markup and runs the stored
        /// pattern on the text from just after "class=" up to the next '&gt;'. Returns true on the
        /// first match, or false once no further "class" occurs. Logs and throws when a '&gt;' is
        /// missing.
        /// </summary>
        private bool MatchClassName ( HtmlElement row, string key, bool searchInChild)
        {
            

            int searchStartPosition = 0; 
            int matchPosition = 0;
            string outHtml = "";

            while (true) 
            {

                // With searchInChild the row's own opening tag is left out, so only the markup of
                // its descendants is scanned.
                if (searchInChild) {
                    outHtml = row.InnerHtml;
                } else {
                    outHtml = row.OuterHtml;
                }

                // Adding 6 steps over "class=", five letters plus '='. A miss gives -1 + 6 = 5,
                // the stop value tested next. For <tr class="odd">, "class" starts at 4, so
                // matchPosition is 10, the opening quote. Any occurrence of the letters counts,
                // including one inside text content.
                matchPosition = outHtml.IndexOf( "class", searchStartPosition) + 6;
                if (matchPosition == 5) {
                    break;
                }

                int endTagPositon = outHtml.IndexOf(">", matchPosition);

                if (endTagPositon > -1 ) {
                    // Turns the '>' index into a length. In the example, '>' sits at 15, so the
                    // length is 5 and the tested text is "odd" with its quotes. Anything between
                    // the class value and '>' in the same tag is tested too.
                    endTagPositon = endTagPositon - matchPosition;
                }
                else {
                    string message = "\">\" terminator not found in the row's " + (searchInChild ? "innerHTML." : " outerHTML.") ;
                    _Logger.Log(
                        "Navigation.MatchClassName"
                        , LoggingEventLevel.Error
                        , message
                    );
                    // The exception carries no message; the catch blocks in CheckRowByParameter
                    // turn it into StopProcess and Failure.
                    throw new Exception ();
                }

                string testValsInClassAttr = outHtml.Substring(matchPosition, endTagPositon);
                // Unanchored pattern, so it may match any part of the tested text, including the
                // quotes and later attributes.
                Match match = Regex.Match(testValsInClassAttr, _RowSelectParameters[key].Value);

                if (match.Success) {
                    return true;
                }

                // Resuming from matchPosition, past the "class" just found, guarantees the search
                // moves forward and the loop ends.
                searchStartPosition = matchPosition;

            }


            // Reached only through the break, once no further "class" text remains.
            return false;
        }//---END OF METHOD MatchClassName
        #endregion



        /// <summary>
        /// A row's stated balance replaces _CurrentBalance outright; otherwise the existing balance
        /// is moved by the row's credit and debit.
        /// </summary>
        private void GetBalance (RowData rowData)
        {
            // A non-null Balance wins, so a row carrying a balance as well as credit or debit only
            // resets the balance.
            if (rowData.Balance != null) 
            {
                _CurrentBalance = new Balance ( ((decimal)rowData.Balance) );
            } 
            else 
            {
                // This branch calls Update on the existing _CurrentBalance, so one must already
                // have been assigned.
                _CurrentBalance.Update ( rowData.Credit, rowData.Debit );                
            }


        }

    }//---END OF CLASS Navigation


}//---END OF NAMESPACE DorraLix
