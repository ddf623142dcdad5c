/*
 * Performs the account, credit-card and option-selection steps of a scripted walk through an HTML
 * page hosted in a WinForms WebBrowser, reading elements through HtmlElement and the mshtml option
 * interface. Each step finds its target (a select list, a table row's checkbox, a custom combo box
 * or an indexed input), picks the entry that matches the configured account number, card
 * identification or literal value, and then hands control to AdvanceToNextAction. Several steps
 * depend on _PrevStepElem, the element an earlier step left behind, and all of them search inside
 * it through GetInnerElement. When a step fails it logs, sets _ReturnCode, usually shows a
 * right-to-left error box and calls StopProcess(0), or for restartable steps goes through
 * ExecuteRestartStep. GetCellPositions loads cell positions from the web service before handing
 * off to its DataTable overload.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using mshtml;

namespace DorraLix
{
    public partial class Navigation
    {
        /// <summary>
        /// Runs a select-type step: it finds the select element, picks an option and optionally
        /// validates and logs the result. The action string pAction carries space-separated flags
        /// such as AlwaysAppears, SelectOptionElement, SelectedIndex[=n], Validate and Log. On
        /// success it calls AdvanceToNextAction. On most failures it stops or restarts the process
        /// and returns without advancing.
        /// </summary>
        private void NavigateSelectStep(ref int? nextAction, ActionType actionType, string elementDef, string pAction, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            bool useCurrent_Frame = _UseCurrent_Frame;
            // Only the plain set-value action types, or an action marked AlwaysAppears, treat a
            // missing element as grounds to restart. Other types carry on with a null element.
            bool restartStep_Or_Process = ((actionType == ActionType.SelectOptionByIdAndSetValue) || (actionType == ActionType.SelectOptionByIdAndSetValueIframe) || (pAction.StartsWith("AlwaysAppears")));
            HtmlElement selectObj = null;
            if ((actionType == ActionType.SelectOptionByAttributesAndSetValue) || (actionType == ActionType.SelectCCByAttributes))
            {
                // Attribute-based lookups split elementDef on both SEPARATOR and "=", so the array
                // holds alternating name and value tokens for GetElementByAttributes.
                string[] attrs = elementDef.Split(new string[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                bool found = false;
                selectObj = GetElementByAttributes(attrs, ref found, useCurrent_Frame);
            }
            else
                selectObj = GetElementById(elementDef, useCurrent_Frame, restartStep_Or_Process);

            if (selectObj == null)
            {
                // When the element is missing and no restart applies, execution continues with
                // selectObj null. The account branch then falls back to _PrevStepElem below.
                if (restartStep_Or_Process)
                {
                    ExecuteRestartStep(actionType, true);
                    return;
                }
            }
            // The text to match defaults to the configured account number. lookFor is used only in
            // log text.
            string lookFor = "account", optionData = _AccountNumber;
            if (actionType == ActionType.SelectCCByAttributes)
            {
                lookFor = "CC digits";
                optionData = _CCIdentification;
            }
            string optionValue = "";
            try
            {
                int selectedIndex = -1;

                // Account and card actions scan the select's direct children. An OPTION child
                // matches when its inner HTML or value contains optionData. Any other child whose
                // Id equals optionData is treated as a clickable item and driven by the tokens in
                // pAction.
                if (actionType == ActionType.SelectAccountById || actionType == ActionType.SelectAccountByIdIframe || actionType == ActionType.SelectCCByAttributes)
                {
                    bool selectedOption = false, selectedSplitInnerElem = false;
                    int elemTotal = 0;
                    int optionTotal= 0;
                    if (selectObj != null)
                    {
                        foreach (HtmlElement elem in selectObj.Children)
                        {
                            elemTotal++;
                            if (elem.TagName.ToUpper() == "OPTION")
                            {
                                optionTotal++;
                                // This is a substring match on the inner HTML or value. Only the
                                // first matching option is selected, as the validation expects;
                                // every other option is cleared.
                                if (!selectedOption && (elem.InnerHtml.Contains(optionData) || elem.GetAttribute("Value").Contains(optionData)))
                                {
                                    elem.SetAttribute("selected", "selected");
                                    selectedOption = true;
                                    optionValue = elem.GetAttribute("VALUE");
                                    // selectedIndex counts only OPTION children, so non-option
                                    // siblings do not shift it. For example, if a label element is
                                    // followed by options A, B and C and B matches, optionTotal is
                                    // 2 and selectedIndex is 1.
                                    selectedIndex = optionTotal - 1;
                                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Information, "found. vars: optionValue=" + optionValue + "; selectedIndex (where the " + lookFor + " was found)=" + selectedIndex.ToString());
                                }
                                else
                                    elem.SetAttribute("selected", "");
                            }
                            else
                            {
                                if (elem.Id == optionData)
                                {
                                    // Each space-separated token of pAction becomes a DOM member
                                    // to invoke on the matching child, except tokens noted below.
                                    foreach (string actionToken in pAction.Split(' '))
                                    {
                                        // Tokens that are substrings of "ValidateLog", such as
                                        // "Validate", "Log" and the empty token produced by a
                                        // double space, are skipped. Those flags are handled later
                                        // in the method.
                                        if (!"ValidateLog".Contains(actionToken))
                                        {
                                            if (actionToken.StartsWith("clickUniqueTagName="))
                                            {
                                                // The text after "clickUniqueTagName=" is a tag
                                                // name. For example, "clickUniqueTagName=A" clicks
                                                // the first A element found inside the child.
                                                HtmlElementCollection innerElems = elem.GetElementsByTagName(actionToken.Substring("clickUniqueTagName=".Length, actionToken.Length - "clickUniqueTagName=".Length));
                                                HtmlElement innerElemToClick = innerElems.Count > 0 ? innerElems[0] : null;
                                                if (innerElemToClick == null)
                                                {
                                                    this.Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Error, "no " + actionToken.Substring("clickUniqueTagName=".Length, actionToken.Length - "clickUniqueTagName=".Length).ToUpper() + " element found within element " + elem.Id);
                                                    if (actionType == ActionType.SelectCCByAttributes)
                                                        _ReturnCode = ReturnCode.CannotFindCreditCard;
                                                    else
                                                        _ReturnCode = ReturnCode.CannotFindAccount;
                                                    StopProcess(0);
                                                    return;
                                                }
                                                else
                                                    innerElemToClick.InvokeMember("click");
                                            }
                                            else
                                                elem.InvokeMember(actionToken);
                                            // These flags are set after any token that was not
                                            // skipped, so the non-option path counts as a
                                            // successful selection.
                                            selectedSplitInnerElem = true;
                                            selectedOption = true;
                                        }
                                    }
                                    // Once a child has been driven, the scan stops. If every token
                                    // was skipped, the child's Id is logged and the scan moves on
                                    // to the remaining children.
                                    if (selectedSplitInnerElem)
                                        break;
                                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Information, "child Id=" + elem.Id);
                                }
                            }
                        }
                    }
                    else if (_PrevStepElem != null && _PrevStepElem.InnerHtml.Contains(optionData))
                    {
                        _PrevStepElem = null;
                        AdvanceToNextAction(ref nextAction, actionType, conditionNextAction,(selectObj!=null),selectObj, pCustomLogType);
                        return;

                    }

                    // Nothing matched. The method logs the counts it searched, sets a
                    // card-specific or account-specific return code, shows a modal right-to-left
                    // message box and stops. It never reaches AdvanceToNextAction.
                    if (!selectedOption)
                    {
                        if(actionType == ActionType.SelectCCByAttributes)
                        {
                            _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Warning, elementDef + " does not contain the credit card digits (" + lookFor + "). Searched thru " + elemTotal + " elements, of which " + optionTotal + " are 'option' elements. Cannot select the required CC.");
                            _ReturnCode = ReturnCode.CannotFindCreditCard;
                            MessageBox.Show("לא נמצא כרטיס האשראי המבוקש (" + _CCIdentification + ").\nיש להזין בדיוק 4 ספרות אחרונות של כרטיס האשראי בשדה המתאים בהגדרות -> חשבונות בנק.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                        }else{
                        _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Warning, elementDef + " does not contain the account number (" + optionData + "). Searched thru " + elemTotal + " elements, of which " + optionTotal + " are 'option' elements. Cannot select the required account.");
                        _ReturnCode = ReturnCode.CannotFindAccount;
                        MessageBox.Show("לא נמצא החשבון המבוקש (" + _AccountNumber + ").\nיש להגדיר מספר חשבון בנק בתוכנה בדיוק כפי שהוא מוגדר בבנק.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                            }
                        StopProcess(0);
                        return;
                    }
                }
                else
                    optionValue = pAction;

                // The SelectOptionElement mode sets each option's selected flag through the mshtml
                // option interface. Exactly those options whose VALUE equals optionValue become
                // selected.
                if (pAction.Contains("SelectOptionElement"))
                {
                    foreach (HtmlElement elem in selectObj.Children)
                    {
                        if (elem.TagName.ToUpper() == "OPTION")
                        {
                            IHTMLOptionElement currElem = (IHTMLOptionElement)elem.DomElement;
                            currElem.selected = ((elem.GetAttribute("VALUE")) == optionValue);
                        }
                    }
                }
                else
                {
                    // The SelectedIndex mode writes the select's selectedIndex attribute. Without
                    // "=n", it uses the index found in the scan above, which stays -1 when nothing
                    // was scanned.
                    if (pAction.Contains("SelectedIndex"))
                    {
                        if (pAction.Contains("SelectedIndex="))
                        {
                            // "SelectedIndex=" is 14 characters long. The number runs to the next
                            // space or to the end of the string. For example, "SelectedIndex=3
                            // Log" gives the substring from index 14 with length 15 - 0 - 14 = 1,
                            // which is "3".
                            if (pAction.IndexOf(" ", pAction.IndexOf("SelectedIndex") + 14) > -1)
                                optionValue = pAction.Substring(pAction.IndexOf("SelectedIndex=") + 14, pAction.IndexOf(" ", pAction.IndexOf("SelectedIndex") + 14) - pAction.IndexOf("SelectedIndex") - 14);
                            else
                                optionValue = pAction.Substring(pAction.IndexOf("SelectedIndex=") + 14);
                            // A non-numeric value makes int.Parse throw. The catch below then
                            // handles it according to the action type.
                            selectedIndex = int.Parse(optionValue);
                        }
                        selectObj.SetAttribute("selectedIndex", selectedIndex.ToString());
                    }
                    else
                        selectObj.SetAttribute("VALUE", optionValue);
                }

                // Validation looks the element up again and re-marks the matching option if it is
                // not selected. For card actions it only logs and returns.
                if (pAction.Contains("Validate"))
                {
                    ValidateSelectionOnSelectStep(actionType, elementDef, pAction);
                }
                if (pAction.Contains("Log"))
                {
                    // Builds one tab-separated line listing every option as text=value, with the
                    // selected ones flagged, so the final state of the list can be read from the
                    // log.
                    StringBuilder logResult = new StringBuilder("Item selected.");
                    foreach (HtmlElement elem in selectObj.Children)
                    {
                        if (elem.TagName.ToUpper() == "OPTION")
                        {
                            IHTMLOptionElement currElem = (IHTMLOptionElement)elem.DomElement;
                            logResult.Append("\t");
                            logResult.Append(elem.InnerText + "=" + elem.GetAttribute("VALUE"));
                            if (currElem.selected)
                                logResult.Append(" Selected");
                        }
                    }
                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Information, logResult.ToString());
                }
            }
            catch (Exception ex)
            {
                string strDetails = "";
                // optionValue is still empty when the failure happened before a value was chosen,
                // so the message leaves the value out.
                if (optionValue == "")
                    strDetails = "Setting " + elementDef + "'s value failed. exception details: ";
                else
                    strDetails = "Setting " + elementDef + "'s value to " + optionValue + " failed. exception details: ";
                if (actionType == ActionType.SelectAccountById || actionType == ActionType.SelectAccountByIdIframe)
                {
                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Error, strDetails + ex.Message);
                    MessageBox.Show("מודול שליפת דפי הבנק לא הצליח לבחור את החשבון המבוקש.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotSetAccount;
                    StopProcess(0);
                }
                else if (actionType == ActionType.SelectCCByAttributes)
                {
                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.Error, strDetails + ex.Message);
                    MessageBox.Show("מודול שליפת דפי הבנק לא הצליח לבחור את כרטיס האשראי המבוקש.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotSetCreditCard;
                    StopProcess(0);
                }
                else
                    _Logger.Log("Navigation.NavigateSelectStep", LoggingEventLevel.OverrideAsWarning, strDetails + ex.Message);
                // Every exception path returns here without calling AdvanceToNextAction, so
                // nextAction is left unchanged.
                return;
            }
            // The found flag passed on reflects only whether a select element was located, not
            // whether an option matched.
            AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, (selectObj!=null), selectObj, pCustomLogType);
        }

        /// <summary>
        /// Looks the select element up again and checks that the intended option carries the
        /// selected attribute, re-marking it if not. The intended option is the first option
        /// containing the account number for account types, or the option whose VALUE equals
        /// pAction otherwise. It only logs the outcome and never stops the process.
        /// </summary>
        private void ValidateSelectionOnSelectStep(ActionType actionType, string elementDef, string pAction)
        {
            if (actionType == ActionType.SelectCCByAttributes)
            {
                _Logger.Log("Navigation.ValidateSelectionOnSelectStep", LoggingEventLevel.Information, "This method is not adapted for ActionType.SelectCCByAttributes");
                return;
            }
            bool useCurrent_Frame = _UseCurrent_Frame;

            if (actionType == ActionType.SelectOptionByIdAndSetValueIframe || actionType == ActionType.SelectAccountByIdIframe)
            {
                // The Iframe variants search outside the current frame.
                useCurrent_Frame = false;
            }
            bool restartStep_Or_Process = ((actionType == ActionType.SelectOptionByIdAndSetValue) || (actionType == ActionType.SelectOptionByIdAndSetValueIframe) || (pAction.StartsWith("AlwaysAppears")));
            HtmlElement selectObj = GetElementById(elementDef, useCurrent_Frame, restartStep_Or_Process);

            if (selectObj == null)
            {
                if (restartStep_Or_Process)
                {
                    ExecuteRestartStep(actionType, true);
                    return;
                }
            }
            string optionValue = "", optionSelected = "";
            // indexOptions counts OPTION children only, and indexAll counts every child.
            int selectedIndex = -1, indexOptions = 0, indexAll = 0;
            HtmlElement selectedElem = null;
            if (selectObj != null)
            {
                foreach (HtmlElement elem in selectObj.Children)
                {
                    indexAll++;
                    if (elem.TagName.ToUpper() == "OPTION")
                    {
                        indexOptions++;
                        // optionValue is overwritten on each option, but the break on a match
                        // leaves it holding the matched option's value.
                        optionValue = elem.GetAttribute("VALUE");
                        if (actionType == ActionType.SelectAccountById || actionType == ActionType.SelectAccountByIdIframe)
                        {
                            if (elem.InnerHtml.Contains(_AccountNumber) || elem.GetAttribute("Value").Contains(_AccountNumber))
                            {
                                selectedElem = elem;
                                break;
                            }
                        }
                        else if (optionValue == pAction)
                        {
                            selectedElem = elem;
                            break;
                        }
                    }
                }
                // A missing option is logged as an error but is not treated as fatal.
                if (selectedElem == null)
                {
                    _Logger.Log("Navigation.ValidateSelectionOnSelectStep", LoggingEventLevel.Error, ((actionType == ActionType.SelectAccountById || actionType == ActionType.SelectAccountByIdIframe) ? "account not found" : (pAction + " not found")));
                    return;
                }
                optionSelected = selectedElem.GetAttribute("SELECTED");
                // This index is zero-based among options. For example, a match on the third option
                // gives 3 - 1 = 2.
                selectedIndex = indexOptions - 1;
                _Logger.Log("Navigation.ValidateSelectionOnSelectStep", LoggingEventLevel.Information, "found. vars: optionValue=" + optionValue + "; " + ((optionSelected == "selected") ? optionSelected : "not selected") + "; selectedIndex (where the account was found)=" + selectedIndex.ToString());
                if (optionSelected != "selected")
                {
                    selectedElem.SetAttribute("selected", "selected");
                    // The attribute is read back after being set, so the log records whether the
                    // browser accepted the change.
                    if (selectedElem.GetAttribute("SELECTED").ToLower() == "selected")
                        _Logger.Log("Navigation.ValidateSelectionOnSelectStep", LoggingEventLevel.Information, "reselected option successfully");
                    else
                        _Logger.Log("Navigation.ValidateSelectionOnSelectStep", LoggingEventLevel.Information, "failed to reselected option");
                }
            }
        }

        /// <summary>
        /// Finds the table row in _PrevStepElem that contains the account number, optionally climbs
        /// to an ancestor of the matched element, clicks the first checkbox in its cells and then
        /// advances. Returns false after stopping the process when no row or checkbox is found, or
        /// on any exception.
        /// </summary>
        private bool CheckAccountBoxByContainerInnerText(ref int? nextAction, ActionType actionType, string elementDef, string pAction,ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            HtmlElement containerElem = null, inputElem = null;
            try
            {
                HtmlElement rowsParent = _PrevStepElem;
                // Rows are often wrapped in a single TBODY, so the search descends one level when
                // that is the only child.
                if(_PrevStepElem.Children.Count==1 && _PrevStepElem.Children[0].TagName=="TBODY")
                    rowsParent = _PrevStepElem.Children[0];
                foreach (HtmlElement elem in rowsParent.Children)
                {
                    if(elem.TagName == "TR")
                    {
                        // GetInnerElement walks on to following siblings when a row has no match.
                        // A search that starts at one row can therefore return an element from a
                        // later row.
                        containerElem = GetInnerElement(elementDef, elem, _AccountNumber);
                        if (containerElem != null)
                        {
                            if (pAction.StartsWith("OnParent"))
                            {
                                // Only the single character after the first "=" is read as the
                                // climb count. For example, "OnParent=2 Log" climbs two levels,
                                // and a count above 9 cannot be expressed.
                                for (int i = 0; i < int.Parse(pAction.Substring(pAction.IndexOf('=') + 1, 1)); i++)
                                {
                                    containerElem = containerElem.Parent;
                                }
                            }
                            break;
                        }
                    }
                }
                if (containerElem == null)
                {
                    _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.Error, "No element contains the account number (" + _AccountNumber + ") in " + _PrevStepElem.Id);
                    MessageBox.Show("לא נמצא החשבון המבוקש (" + _AccountNumber + ").\nיש להגדיר מספר חשבון בנק בתוכנה בדיוק כפי שהוא מוגדר בבנק.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                foreach (HtmlElement elem in containerElem.Children)
                {
                    if (elem.TagName == "TD")
                    {
                        // An empty search text means no InnerText condition is added, so the first
                        // checkbox input in a cell is taken.
                        inputElem = GetInnerElement("tagName=INPUT" + Navigation.SEPARATOR + "type=checkbox", elem, "");
                        if (inputElem != null)
                            break;
                    }
                }
                if (inputElem == null)
                {
                    if (string.IsNullOrEmpty(containerElem.Id))
                        _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.Error, "Checkbox element for the account number not found");
                    else
                        _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.Error, "Checkbox element for the account number not found in " + containerElem.Id);
                    MessageBox.Show("מודול שליפת דפי הבנק לא הצליח לבחור את החשבון המבוקש.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotSetAccount;
                    StopProcess(0);
                    return false;
                }
                _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.None, "clicking " + inputElem.Id);
                inputElem.InvokeMember("click");
                // The log lists each row's text and marks rows whose HTML contains "checked". This
                // is a plain text check and does not read the checkbox state.
                if (pAction.Contains("Log"))
                {
                    StringBuilder logResult = new StringBuilder("Account checkbox checked.");
                    foreach (HtmlElement elem in rowsParent.Children)
                    {
                        logResult.Append("\t");
                        logResult.Append(elem.InnerText + "=");
                        if (elem.InnerHtml.Contains("checked"))
                            logResult.Append(" Checked");
                    }
                    _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.Information, logResult.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised when _PrevStepElem is null, is reported as
                // the account not being found.
                _Logger.Log("Navigation.CheckAccountBoxByContainerInnerText", LoggingEventLevel.Error, ex.ToString());
                _ReturnCode = ReturnCode.CannotFindAccount;
                StopProcess(0);
                return false;
            }
            return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, true, pCustomLogType);
        }

        /// <summary>
        /// Selects the account in a custom combo box. It finds the element holding the account
        /// number inside _PrevStepElem, reads its position from the numeric suffix of its parent's
        /// id, focuses the input and presses Down that many times before clicking. pElementDef must
        /// hold exactly two key=value pairs joined by SEPARATOR, and the pair whose key starts with
        /// "value" gives the input's id.
        /// </summary>
        private bool SelectComboBoxOptionByContainerInnerText(ref int? nextAction, ActionType actionType, string pElementDef, string pAction, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            try
            {
                if (_PrevStepElem.Children.Count == 0)
                {
                    _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Error, "Cannot find any account elements.");
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                string innerElementDef = "";
                // Only the first space-separated token of pAction describes the inner element to
                // search for. The remaining tokens are log flags.
                if (pAction.IndexOf(' ') > -1)
                {
                    innerElementDef = pAction.Substring(0, pAction.IndexOf(' '));
                }
                else
                    innerElementDef = pAction;
                HtmlElement accountElem = GetInnerElement(innerElementDef, _PrevStepElem, _AccountNumber);
                if (accountElem==null)
                {
                    _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Error, "Cannot find the account element for " + _AccountNumber);
                    MessageBox.Show("לא נמצא החשבון המבוקש (" + _AccountNumber + ").\nיש להגדיר מספר חשבון בנק בתוכנה בדיוק כפי שהוא מוגדר בבנק.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                string innerText = accountElem.InnerText;
                // The part of the parent's id after its last underscore is the option index. For
                // example, a parent id of "acc_3" gives 3, so Down is sent three times. An id that
                // is not numeric after the last underscore makes int.Parse throw, and the catch
                // handles it.
                string parentIdSuffix = accountElem.Parent.Id.Substring(accountElem.Parent.Id.LastIndexOf('_') + 1);
                int parentElemIndex = int.Parse(parentIdSuffix);


                string[] idInnerElems = pElementDef.Split(new string[] { Navigation.SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                if (idInnerElems.Length != 2 || !idInnerElems[0].Contains("=") || !idInnerElems[1].Contains("="))
                {
                    _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Error, "Cannot find the input elements for selecting the account.. \"element\" must contain 2 key-value pairs of element function and id separated by '=', and separated by " + Navigation.SEPARATOR + "between the 2 pairs.");
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                HtmlElement inputElem = null;
                foreach (string idElem in idInnerElems)
                {
                    // The key match ignores case. If both pairs start with "value", the later pair
                    // wins.
                    if (idElem.ToLower().StartsWith("value"))
                        inputElem = GetElementById(idElem.Substring(idElem.IndexOf("=") + 1), false, false);
                }
                if (inputElem == null)
                {
                    _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Error, "Cannot find the input elements for selecting the account.");
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                // SendKeys goes to whichever control has keyboard focus, so the browser and then
                // the input are focused first.
                _WebBrowser.Focus();
                inputElem.Focus();
                for (int i = 0; i < parentElemIndex; i++)
                {
                    SendKeys.Send("{DOWN}");
                }
                inputElem.InvokeMember("click");

                if (pAction.Contains(" Log"))
                {
                    StringBuilder logResult = new StringBuilder("Account comboBox selection made.");
                    // Everything after "LogUsingId=" (11 characters) is taken as the id of the
                    // list to log. Children whose id ends with the same suffix are marked as
                    // selected.
                    if (pAction.Contains(" LogUsingId="))
                    {
                        HtmlElement accountsCombo = GetElementById(pAction.Substring(pAction.IndexOf("LogUsingId=") + 11), false, false);
                        foreach (HtmlElement elem in accountsCombo.Children)
                        {
                            logResult.Append("\t");
                            logResult.Append(elem.InnerText + "=");
                            if (elem.Id.EndsWith(parentIdSuffix))
                                logResult.Append(" Selected");
                        }
                    }
                    _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Information, logResult.ToString());
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SelectComboBoxOptionByContainerInnerText", LoggingEventLevel.Error, ex.ToString());
                _ReturnCode = ReturnCode.CannotFindAccount;
                StopProcess(0);
                return false;
            }
            return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, true, pCustomLogType);
        }
        /// <summary>
        /// Finds the element holding the account number, then builds the id of the input to act on.
        /// It does this by replacing the literal "\d" in an id pattern with the second-to-last
        /// character of that element's id, and then invokes each space-separated token of pAction
        /// on the input. pElementDef is the pattern (after a four-character prefix), then
        /// SEPARATOR, then the inner element definition.
        /// </summary>
        private bool SelectAccountByIdIndexAndInnerText(ref int? nextAction, ActionType actionType, string pElementDef, string pAction, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
        {
            try
            {
                // Everything after the first SEPARATOR is the definition of the element that must
                // contain the account number.
                string innerElementDef = pElementDef.Substring(pElementDef.IndexOf(Navigation.SEPARATOR) + Navigation.SEPARATOR.Length);
                HtmlElement accountElem = GetInnerElement(innerElementDef, _PrevStepElem, _AccountNumber);

                if (accountElem==null)
                {
                    _Logger.Log("Navigation.SelectAccountByIdIndexAndInnerText", LoggingEventLevel.Error, "Cannot find the account element for " + _AccountNumber);
                    MessageBox.Show("לא נמצא החשבון המבוקש (" + _AccountNumber + ").\nיש להגדיר מספר חשבון בנק בתוכנה בדיוק כפי שהוא מוגדר בבנק.", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }

                // The text between the first four characters and SEPARATOR is the id pattern. For
                // example, if the account element's id is "row7x", the character at Length-2 is
                // '7', so a pattern "btn\d" becomes "btn7". Only one character is substituted.
                string id = pElementDef.Substring(4, pElementDef.IndexOf(Navigation.SEPARATOR) - 4).Replace("\\d", accountElem.Id.Substring(accountElem.Id.Length - 2, 1));

                HtmlElement inputElem = GetElementById(id, false, true);
                if (inputElem == null)
                {
                    _Logger.Log("Navigation.SelectAccountByIdIndexAndInnerText", LoggingEventLevel.Error, "Cannot find the input elements for selecting the account.");
                    _ReturnCode = ReturnCode.CannotFindAccount;
                    StopProcess(0);
                    return false;
                }
                // Empty tokens are dropped here, so repeated spaces do not cause an empty member
                // to be invoked.
                string[] actions = pAction.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string elemAction in actions)
                {
                    inputElem.InvokeMember(elemAction);
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SelectAccountByIdIndexAndInnerText", LoggingEventLevel.Error, ex.ToString());
                _ReturnCode = ReturnCode.CannotFindAccount;
                StopProcess(0);
                return false;
            }
            return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, true, pCustomLogType);
        }
        /// <summary>
        /// Searches the direct children of pParentElem for an element that matches pElementDef and,
        /// when given, an inner-text condition built from pInnerTextSearch. If nothing matches, it
        /// repeats the search on each following sibling in turn. Returns the first match, or null.
        /// </summary>
        internal HtmlElement GetInnerElement(string pElementDef, HtmlElement pParentElem, string pInnerTextSearch)
        {
            // An element without children ends the sibling walk at once, even when later siblings
            // could match.
            if (!pParentElem.CanHaveChildren || pParentElem.Children.Count == 0)
                return null;
            string innerElementDef = "";
            // An empty search text adds no InnerText condition. Text wrapped in "%" is passed
            // through unchanged, and any other text is prefixed with "^". How
            // GetElementByAttributes reads these markers is decided there.
            if (string.IsNullOrEmpty(pInnerTextSearch))
                innerElementDef = pElementDef;
            else if (pInnerTextSearch.StartsWith("%") && pInnerTextSearch.EndsWith("%"))
                innerElementDef = pElementDef + Navigation.SEPARATOR + "InnerText=" + pInnerTextSearch;
            else
                innerElementDef = pElementDef + Navigation.SEPARATOR + "InnerText=^" + pInnerTextSearch;

            // Splitting on both SEPARATOR and "=" yields alternating attribute names and values.
            string[] attrs = innerElementDef.Split(new string[] { Navigation.SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            bool isElemFound = false;
            HtmlElement resultElem = null;
            ArrayList resultList = GetElementByAttributes(pParentElem.Children, attrs, ref isElemFound, true, ElementAssociation.PrevStepElemAny);
            if (isElemFound && resultList.Count > 0)
                resultElem = (HtmlElement)resultList[0];
            if (resultElem == null && pParentElem.NextSibling != null)
            {
                this.Logger.Log("Navigation.GetInnerElement", LoggingEventLevel.None, "NEED TO CALL RECURSIVELY because GetElementByContainer returned null. Moving from " + pParentElem.Id + " to " + pParentElem.NextSibling.Id);
                // Each sibling step adds one level of recursion, so the depth grows with the
                // number of following siblings searched.
                return GetInnerElement(pElementDef, pParentElem.NextSibling, pInnerTextSearch);
            }
            return resultElem;
        }

        /// <summary>
        /// Tries to restart only the current step when restartStepFirst is set. If that is not
        /// requested or RestartStep fails, it sets NavigationException and restarts the whole
        /// process, returning RestartProcess's result.
        /// </summary>
        private bool ExecuteRestartStep(ActionType actionType, bool restartStepFirst)
        {
            bool restartSucceeded = true;
            if (restartStepFirst)
            {
                restartSucceeded = RestartStep(actionType);
            }
            if (!restartStepFirst || !restartSucceeded)
            {
                _ReturnCode = ReturnCode.NavigationException;
                return RestartProcess(1);
            }
            else
                return true;
        }
        /// <summary>
        /// Requests the cell positions for the current bank and login URL from the service. An
        /// empty table is treated as failure and stops the process. Otherwise the table and the
        /// getNavigation flag are passed to the overload that consumes them.
        /// </summary>
        internal bool GetCellPositions(ref bool getNavigation )
        {
            System.Data.DataTable dt = _Service.getCellPositions(_BankId, _LoginUrlId);
            if (dt.Rows.Count == 0)
            {
                _Logger.Log("Navigation.GetCellPositions()", LoggingEventLevel.Error, "Cannot get cell positions from webservice");
                _ReturnCode = ReturnCode.Failure;
                StopProcess(0);
                return false;
            }
            else
                return GetCellPositions(dt, ref getNavigation);
        }
    }
}
