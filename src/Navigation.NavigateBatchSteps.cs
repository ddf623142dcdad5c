/*
 * Runs one batch of a table-driven browser automation, where each row of _NavigationTable
 * describes one step: an action type, an element definition, an action string and the step that
 * follows. NavigateBatchSteps starts at _NavigationStep and loops over rows, dispatching on
 * action_type to element lookups, event invocation, date entry, waits, URL navigation and
 * transaction-table reading. State shared across steps includes _PrevStepElem, which one step sets
 * and later container-based steps search under, and _BankPagesResultList, which table-reading
 * steps fill and later sort and balance steps use. Row order therefore matters: parent lookups
 * must come before container steps, and reading definitions before table reads. Pauses, range ends
 * and timer-driven steps return or leave the loop with true, and most failures return the result
 * of StopProcess, RestartProcess or ExecuteRestartStep.
 */
using mshtml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DorraLix
{
    public partial class Navigation
    {
        /// <summary>
        /// Returns true when the batch pauses, stops at its range or runs out of chained steps, and
        /// false, or the result of a stop or restart helper, when a step fails. Nothing in this
        /// method assigns _NavigationStep, so moving to another row depends on the helpers that
        /// receive NextStep by reference.
        /// </summary>
        bool NavigateBatchSteps()
        {
            // When the step index is past the last row there is nothing to run. A null table skips
            // this check, and the row read below then throws and ends in ReturnCode.Failure.
            if (_NavigationTable != null && _NavigationStep >= _NavigationTable.Rows.Count)
                return false;

            if (_CurrentNavigationRange != null)
            {
                // The range is inclusive at both ends. For example, with From 5 and To 9, step 9
                // still runs, while step 10 stops the timer and returns true without running
                // anything.
                if (_NavigationStep < _CurrentNavigationRange.From ||
                    _NavigationStep > _CurrentNavigationRange.To)
                {
                    _Timer.Stop();
                    return true;
                }
            }

            // Hold pauses without running a step and only offers the continue button.
            // HoldOnNextStep turns into Hold and lets this call run, so the next call is the one
            // that pauses.
            switch (_HoldingNavigation)
            {
                case HoldingNavigationCommand.Hold:
                    ((FormWB)_Form).ShowBtnContinue();
                    return true;
                case HoldingNavigationCommand.HoldOnNextStep:
                    _HoldingNavigation = HoldingNavigationCommand.Hold;
                    break;
            }

            // The frame count is read once per call and reused by every step in this batch, both
            // for AutoFrame decisions and in the log line.
            _FrameCount = _WebBrowser.Document.Window.Frames.Count;

            // Starting at a non-null value makes the loop run at least once whenever
            // _NavigationStep is not -1.
            int? NextStep = 0;

            // The loop ends when a step leaves NextStep null or _NavigationStep becomes -1.
            // Timer-driven steps below set NextStep to null themselves to end this call.
            while (NextStep.HasValue && _NavigationStep > -1)
            {
                DataRow dr = null;
                try
                {
                    // An out-of-range index or a missing table throws here. Both are logged as
                    // missing definitions and end the process with Failure.
                    dr = _NavigationTable.Rows[_NavigationStep];
                }
                catch (Exception ex)
                {
                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                        "Cannot get navigation definitions for step " + _NavigationStep.ToString() + ". " + ex.Message);
                    _ReturnCode = ReturnCode.Failure;
                    return StopProcess();
                }

                // Publishes the current step to the form before the step runs, so it shows the
                // step even if the step fails.
                _Form.NavigationStep = _NavigationStep;

                // These casts unbox the column values, so action_type must be non-null and stored
                // in the enum's underlying type. This line is outside the try blocks, so a bad
                // value here leaves the method as an exception.
                ActionType ActionType = (ActionType)dr["action_type"];
                string Element = dr["element"].ToString();
                string Action = dr["action"].ToString();
                // Optional columns default to the NULL members of their enums when the cell holds
                // DBNull, and the switches below treat NULL as "no condition" or "current frame".
                ConditionForNextAction CondForNextAction = ConditionForNextAction.NULL;
                ElementAssociation ElementsAssociation = ElementAssociation.NULL;
                CustomLogActionType CustomLogAction = CustomLogActionType.NULL;
                if (dr["condition_for_next_action"].Equals(DBNull.Value) == false)
                    CondForNextAction = (ConditionForNextAction)dr["condition_for_next_action"];
                if (dr["Element_Association"].Equals(DBNull.Value) == false)
                    ElementsAssociation = (ElementAssociation)dr["Element_Association"];
                // The "as" cast gives null both for DBNull and for any value that is not a boxed
                // int. A null NextStep ends the loop unless a helper assigns it.
                NextStep = dr["next_action"] as int?;
                // Server_Log_Action_Type is the only column checked for existence, so tables
                // without it still work. The other columns read above must exist.
                if (dr.Table.Columns.Contains("Server_Log_Action_Type") && dr["Server_Log_Action_Type"].Equals(DBNull.Value) == false)
                    CustomLogAction = (CustomLogActionType)dr["Server_Log_Action_Type"];

                // A skipped step runs no browser action. It is logged and advanced with a "not
                // found" result, so its condition can still choose the branch.
                if (_SkipSteps.IndexOf(_NavigationStep) > -1)
                {
                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "NavigationId=" + _NavigationStep.ToString() +
                        " - SKIPPING ; ActionType=" + ((int)ActionType).ToString() + " (" + ActionType.ToString() + "); elementDef=" + Element +
                        "; Action=" + Action);

                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, false, CustomLogAction);
                    continue;
                }

                // HN (the hold state) is added to the log only when _WriteHNtoLog is set.
                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "NavigationId=" + _NavigationStep.ToString() +
                    "; ActionType=" + ((int)ActionType).ToString() + " (" + ActionType.ToString() + "); elementDef=" + Element +
                    "; Action=" + Action + "; elemAssoc=" + ElementsAssociation.ToString() + 
                    "; FrameCount=" + _FrameCount.ToString() + (_WriteHNtoLog ? "; HN=" + _HoldingNavigation.ToString() : ""));

                // On the account form this condition hands control to the user: the choose-account
                // button is enabled and the batch returns true without running this step.
                if (_Form.Name == "FormGetAccount" && CondForNextAction == ConditionForNextAction.EnableChooseAccountParameterIsNo)
                {
                    ((FormGetAccount)_Form).EnableBtnChooseAccount = true;
                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "Aborting NavigateBatchSteps, the Logout action will be triggered by button.");
                    return true;
                }

                try
                {
                    // Reset for every step, so a frame choice made by one step never carries into
                    // the next.
                    _UseCurrent_Frame = false;
                    switch (ElementsAssociation)
                    {
                        // AutoFrame searches only the current frame when the page has no frames.
                        // For example, with _FrameCount 2 the flag stays false, and any
                        // association not listed here also leaves it false.
                        case ElementAssociation.AutoFrame:
                            _UseCurrent_Frame = _FrameCount == 0;
                            break;
                        case ElementAssociation.NULL: //für Kompatibilietät
                        case ElementAssociation.InCurrentFrame:
                            _UseCurrent_Frame = true;
                            break;
                    }

                    switch (ActionType)
                    {
                        case ActionType.None:
                            // A None step does nothing in the browser. It always advances with a
                            // "found" result and also passes Action to AdvanceToNextAction.
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, null, Action, CustomLogAction);
                            break;
                        case ActionType.InvokeScript:
                        case ActionType.InvokeScriptWithDynamicParameters:
                            // Script steps report their own failure, and a false result ends the
                            // batch with false.
                            if (InvokeScriptWithDynamicParameters(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.InvokeEventsOnElementById:
                            HtmlElement elem = GetElementById(Element, _UseCurrent_Frame);
                            bool HasValue = elem != null;
                            if (HasValue)
                            {
                                // Action may hold several member names joined by SEPARATOR. Each
                                // one is invoked on the element in the order written, and empty
                                // pieces are dropped.
                                string[] splitter = Action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string actionVerb in splitter)
                                    elem.InvokeMember(actionVerb);
                            }
                            else if (CondForNextAction == ConditionForNextAction.NULL)
                                return ExecuteRestartStep(ActionType, true);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, elem != null, elem, CustomLogAction);
                            break;
                        case ActionType.GetParentElementCurrentFrame:
                            // The element found here is kept in _PrevStepElem and becomes the
                            // container for later container-based steps.
                            _PrevStepElem = GetElementById(Element, _UseCurrent_Frame);
                            if (CondForNextAction == ConditionForNextAction.NULL &&
                                _PrevStepElem == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "parent element not found in step " + _NavigationStep.ToString());
                                return ExecuteRestartStep(ActionType, true);
                            }
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, _PrevStepElem != null, _PrevStepElem, CustomLogAction);
                            break;
                        case ActionType.SetToDateByIdIframe:
                        case ActionType.SetFromDateByAttributes:
                        case ActionType.SetToDateByAttributes:
                        case ActionType.SetFromDateById:
                        case ActionType.SetToDateById:
                            // Every date-setting variant goes through NavigateDateStep, and any
                            // failure is treated as a missing element and restarts the step.
                            if (NavigateDateStep(Element, Action, ref NextStep, ActionType, CondForNextAction, CustomLogAction) == false)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "Cannot find element " + Element + "; action=" + Action + " in step " + _NavigationStep.ToString());
                                return ExecuteRestartStep(ActionType, true);
                            }
                            break;
                        case ActionType.ValidateDateAssignment:
                        case ActionType.ValidateDateAssignmentByAttributes:
                            bool gotCorrectDate = false;
                            // ValidateDateAssignment returns false for a hard failure, which ends
                            // the batch. Otherwise gotCorrectDate becomes the found flag that
                            // AdvanceToNextAction uses to choose the branch.
                            if (ValidateDateAssignment(ActionType, Element, Action, ref gotCorrectDate) == false)
                                return false;

                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, gotCorrectDate, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.ValidateAndReAssignDateByContainer:
                            // This step relies on a container set by an earlier step. Without one,
                            // the process stops with NavigationException, and the log names the
                            // previous step as the one that failed.
                            if (_PrevStepElem == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "Parent element not found in step " + (_NavigationStep - 1).ToString() + ".");
                                _ReturnCode = ReturnCode.NavigationException;
                                return StopProcess();
                            }

                            bool fromDateFound = false;
                            // Element is split on SEPARATOR and on "=" into one flat token list. A
                            // single name=value definition gives two tokens, a name and a value.
                            string[] HTMLAttributesArr = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            HtmlElement FromDateElem = null;

                            // Only the children of the previously found element are searched here,
                            // and a miss is not an error for this action type.
                            ArrayList alElem = GetElementByAttributes(_PrevStepElem.Children, HTMLAttributesArr, ref fromDateFound, true, ElementAssociation.PrevStepElemAny);
                            
                            if (fromDateFound == false)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.None, "Element not found. No date correction needed.");
                            }
                            else
                            {
                                // When several elements match, only the first match is checked and
                                // corrected.
                                FromDateElem = (HtmlElement)alElem[0];

                                // Hidden date fields and rows with an empty Action leave the date
                                // untouched. Only a visible field with an Action is passed to
                                // CorrectDate.
                                if (IsVisible(FromDateElem))
                                {
                                    if (string.IsNullOrEmpty(Action))
                                        _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning, "No action specified. Could not validate date assignment.");
                                    else
                                        CorrectDate(FromDateElem, Action, ActionType);
                                }
                                else
                                {
                                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "Element " + Element + " not visible. No date correction needed.");
                                }
                            }

                            // Whether the date element was found becomes the branch result, so a
                            // row can branch on whether a correction was possible.
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, fromDateFound, FromDateElem, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.ValidateAndReAssignDate:
                            // Unlike the container variant, this looks the element up by id. A
                            // missing element is logged at level None and is not treated as a
                            // failure.
                            HtmlElement FrmDateElem = GetElementById(Element, true, false);
                            if (FrmDateElem == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.None, "Element " + Element + " not found. No date correction needed.");
                            }
                            else if (IsVisible(FrmDateElem))
                            {
                                if (string.IsNullOrEmpty(Action))
                                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning, "No action specified. Could not validate date assignment.");
                                else
                                    CorrectDate(FrmDateElem, Action, ActionType);
                            }
                            else
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "Element " + Element + " not visible. No date correction needed.");
                            }

                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, FrmDateElem != null, FrmDateElem, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.GetElementByAttributes:
                            string[] htmlAttributesArr = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool found = false;
                            // The match becomes _PrevStepElem, so later container steps search
                            // under it.
                            _PrevStepElem = GetElementByAttributes(htmlAttributesArr, ref found, ElementsAssociation);
                            if (!found && ElementsAssociation == ElementAssociation.NULL && !_UseCurrent_Frame)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "retried GetElementByAttributes in current frame");
                                _PrevStepElem = GetElementByAttributes(htmlAttributesArr, ref found, true);
                            }
                            if (found)
                            {
                                if (!AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found, CustomLogAction))
                                    return false;
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);
                            break;
                        case ActionType.GetElementByParentAndAttributes:
                            string[] htmlAttributesEPArr = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool foundEP = false;
                            // The previous step's element must be set, because its Children are
                            // dereferenced here. A null throws and is handled by the outer catch
                            // as ErrorGettingPages.
                            ArrayList alResultOfFind = GetElementByAttributes(_PrevStepElem.Children, htmlAttributesEPArr, ref foundEP, true, ElementsAssociation);
                            if (foundEP)
                            {
                                if (!AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, foundEP, CustomLogAction))
                                    return false;
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);
                            // _PrevStepElem changes to the first child match only after
                            // AdvanceToNextAction has run, so that call still sees the parent
                            // element.
                            _PrevStepElem = (HtmlElement)alResultOfFind[0];
                            break;
                        case ActionType.InvokeEventsOnElementByContainer:
                            // The container step reports failure itself, and any false result
                            // restarts the step.
                            if (NavigateStepByContainer(_PrevStepElem, Element, Action, ref NextStep, ActionType, CondForNextAction, CustomLogAction) == false)
                                return ExecuteRestartStep(ActionType, false);
                            break;
                        case ActionType.InvokeEventsOnElementByAttributes:
                        case ActionType.InvokeEventsOnElementByAttributesIframe:
                            string[] htmlAttributesElemArr = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            HtmlElement htmlElem = null;
                            bool foundElem = false;

                            // An empty Element, for example "", gives zero tokens, so the action
                            // acts on the element kept from the previous step instead of
                            // searching.
                            if (htmlAttributesElemArr.Length == 0)
                            {
                                htmlElem = _PrevStepElem;
                                foundElem = true;
                            }
                            else if (ElementsAssociation == ElementAssociation.PrevStepElemDirect ||
                                ElementsAssociation == ElementAssociation.PrevStepElemAny)
                            {
                                ArrayList foundElemArr = GetElementByAttributes(_PrevStepElem.Children, htmlAttributesElemArr, ref foundElem, true, ElementsAssociation);
                                if (foundElem)
                                    htmlElem = (HtmlElement)foundElemArr[0];
                            }
                            else
                                htmlElem = GetElementByAttributes(htmlAttributesElemArr, ref foundElem, _UseCurrent_Frame);

                            // Unlike the by-id variant, a missing element always restarts the
                            // step, whatever the row's condition.
                            if (foundElem)
                            {
                                string[] splitter = Action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string actionVerb in splitter)
                                    htmlElem.InvokeMember(actionVerb);
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, foundElem, htmlElem, CustomLogAction);
                            break;
                        case ActionType.SubmitForm:
                            HtmlElement Form = GetElementById(Element, false);
                            if (Form != null)
                            {
                                // The element's DOM object is cast to the MSHTML form interface.
                                // An element that is not a form fails this cast and is handled by
                                // the outer catch.
                                HTMLFormElement HTMLForm = (HTMLFormElement)Form.DomElement;
                                try
                                {
                                    HTMLForm.submit();
                                }
                                catch (Exception ex)
                                {
                                    // A failed submit stops the whole process with
                                    // NavigationException instead of restarting the step.
                                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "Submitting form " + Element + " in step " +
                                        _NavigationStep.ToString() + " failed. exception details: " + ex.Message);
                                    _ReturnCode = ReturnCode.NavigationException;
                                    return StopProcess();
                                }
                            }
                            else
                                return ExecuteRestartStep(ActionType, true);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, Form != null, Form, CustomLogAction);
                            break;
                        case ActionType.SelectOptionByIdAndSetValue:
                        case ActionType.SelectOptionByIdAndSetValueIframe:
                        case ActionType.SelectOptionByAttributesAndSetValue:
                            // Select steps do their own advancing, and their result is not checked
                            // here.
                            NavigateSelectStep(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            break;
                        case ActionType.ValidateSelectOptionById:
                            HtmlElement SelectedOption = GetElementById(Element, false);
                            if (SelectedOption != null)
                            {
                                // The option's VALUE attribute must equal Action exactly, using
                                // case-sensitive string equality. A mismatch restarts the step,
                                // while a missing element restarts it with the other flag.
                                if (SelectedOption.GetAttribute("VALUE") != Action)
                                    return ExecuteRestartStep(ActionType, false);
                                if (!AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction))
                                    return false;
                            }
                            else
                                return ExecuteRestartStep(ActionType, true);
                            break;
                        case ActionType.SelectAccountById:
                        case ActionType.SelectAccountByIdIframe:
                        case ActionType.SelectCCByAttributes:
                            // When account choice is off, the select step is not run. The step
                            // advances with a "not found" result, so a condition can branch past
                            // the account selection.
                            if (_EnableChooseAccount)
                                NavigateSelectStep(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            else
                                if (!AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, false, CustomLogAction))
                                return false;
                            break;
                        case ActionType.WaitForElementToDisappear:
                        case ActionType.WaitMilliseconds:
                        case ActionType.WaitByFactor:
                        case ActionType.WaitCycles:
                        case ActionType.WaitForElementToAppear:
                        case ActionType.WaitForElementToReappear:
                        case ActionType.WaitForParentElementToPopulate:
                        case ActionType.WaitForBrowserRefresh:
                        case ActionType.WaitForPageURL:
                        case ActionType.WaitForElementToDisappearCurrentFrame:
                        case ActionType.WaitForElementToAppearCurrentFrame:
                        case ActionType.WaitForElementToReappearCurrentFrame:
                        case ActionType.WaitForContentsToChange:
                            // All wait variants share NavigateStepByWaiting, and only its false
                            // result ends the batch here.
                            if (NavigateStepByWaiting(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.InvokeEventsOnParentOfElementByElementId:
                            // This looks the id up directly in the top-level document, ignoring
                            // the per-step frame flag and the GetElementById helper.
                            HtmlElement htmlElemX = _WebBrowser.Document.GetElementById(Element);
                            if (htmlElemX == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "element not found in step " + _NavigationStep.ToString());
                                return ExecuteRestartStep(ActionType, true);
                            }
                            // Events go to the parent of the found element, not to the element
                            // itself.
                            htmlElemX = htmlElemX.Parent;
                            string[] splitterX = Action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string actionVerb in splitterX)
                                htmlElemX.InvokeMember(actionVerb);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction);
                            break;
                        case ActionType.AdvanceAccordingToElementByAttributes:
                        case ActionType.AdvanceAccordingToElementByAttributesIframe:
                        case ActionType.AdvanceAccordingToElementByAttributesContainingDatePart:
                            bool found3 = false;
                            // Element must be exactly empty to use the previous element. Its
                            // presence becomes the branch result, and only the date-part variant
                            // also passes Action.
                            if (Element == "")
                            {
                                found3 = _PrevStepElem != null;
                                if (ActionType == ActionType.AdvanceAccordingToElementByAttributesContainingDatePart)
                                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found3, _PrevStepElem, Action, CustomLogAction);
                                else
                                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found3, _PrevStepElem, CustomLogAction);
                            }
                            else
                            {
                                string[] htmlAttributesArrX = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                                HtmlElement htmElem = null;
                                ArrayList alResultOfFind2 = null;

                                switch (ElementsAssociation)
                                {
                                    case ElementAssociation.AutoFrame:
                                        // AutoFrame searches the current frame only when the page
                                        // has no frames, which gives the same value that
                                        // _UseCurrent_Frame was set to above.
                                        htmElem = GetElementByAttributes(htmlAttributesArrX, ref found3, _FrameCount == 0);
                                        break;
                                    case ElementAssociation.NULL: //für Kompatibilietät
                                    case ElementAssociation.InCurrentFrame:
                                    case ElementAssociation.InAnyFrame:
                                        // NULL and InCurrentFrame search the current frame,
                                        // because the flag was set to true for them above.
                                        // InAnyFrame left the flag false.
                                        htmElem = GetElementByAttributes(htmlAttributesArrX, ref found3, _UseCurrent_Frame);
                                        break;
                                    case ElementAssociation.PrevStepElemDirect:
                                    case ElementAssociation.PrevStepElemAny:
                                        // Only the date-part variant asks the child search to
                                        // allow date parts. An empty or null result restarts the
                                        // step, even when the row has a condition.
                                        bool MayContainDpart = ActionType == ActionType.AdvanceAccordingToElementByAttributesContainingDatePart;
                                        alResultOfFind2 = GetElementByAttributes(_PrevStepElem.Children, htmlAttributesArrX, ref found3, MayContainDpart, ElementsAssociation);
                                        if (alResultOfFind2 == null || alResultOfFind2.Count == 0)
                                        {
                                            _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                                "element not found in step " + _NavigationStep.ToString());
                                            return ExecuteRestartStep(ActionType, true);
                                        }
                                        htmElem = (HtmlElement)alResultOfFind2[0];
                                        break;
                                }

                                // Any association not listed above leaves htmElem null and found3
                                // false, so this overload receives Action and the (possibly null)
                                // result list.
                                if (htmElem == null)
                                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found3, Action, alResultOfFind2, CustomLogAction);
                                else if (ActionType == ActionType.AdvanceAccordingToElementByAttributesContainingDatePart)
                                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found3, htmElem, Action, CustomLogAction);
                                else
                                    AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found3, htmElem, CustomLogAction);
                            }

                            if (found3)
                            {
                                // A found element ends this call's loop by clearing NextStep and
                                // restarting _Timer, so the batch does not go on to the next row
                                // in this call.
                                NextStep = null;
                                _Timer.Start();
                            }
                            break;
                        case ActionType.AdvanceAccordingToElementByIdIframe:
                        case ActionType.AdvanceAccordingToElementByIdContainingDate:
                        case ActionType.AdvanceAccordingToElementById:
                            // By-id variants follow the same pattern as the attribute ones. The
                            // element's presence is the branch result, and only the date variant
                            // passes Action.
                            HtmlElement htmlElem2 = GetElementById(Element, _UseCurrent_Frame, false);
                            if (ActionType == ActionType.AdvanceAccordingToElementByIdContainingDate)
                                AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, htmlElem2 != null, htmlElem2, Action, CustomLogAction);
                            else
                                AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, htmlElem2 != null, htmlElem2, CustomLogAction);

                            if (htmlElem2 != null)
                            {
                                // As with the attribute variants, a found element clears NextStep
                                // and restarts _Timer, so no further row runs in this call.
                                NextStep = null;
                                _Timer.Start();
                            }
                            break;
                        case ActionType.CheckAccountBoxByContainerInnerText:
                            // These account and combo-box helpers advance by themselves, and their
                            // results are not checked here.
                            CheckAccountBoxByContainerInnerText(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            break;
                        case ActionType.SelectComboBoxOptionByContainerInnerText:
                            SelectComboBoxOptionByContainerInnerText(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            break;
                        case ActionType.SelectAccountByIdIndexAndInnerTextIframe:
                            SelectAccountByIdIndexAndInnerText(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            break;
                        case ActionType.GetParentElementByContainer:
                            HtmlElement htmlContainerElem = GetElementById(Element, false);
                            // A missing container restarts the step only when no condition is set;
                            // with a condition a missing container gives no element and the
                            // condition picks the branch.
                            if (CondForNextAction == ConditionForNextAction.NULL && htmlContainerElem == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "parent element not found in step " + _NavigationStep.ToString());
                                return ExecuteRestartStep(ActionType, true);
                            }

                            // Action is read as space-separated key=value pairs. For example,
                            // "tagName=td index=2" gives the tokens ["tagName","td","index","2"],
                            // so tag td and index 2 are used.
                            string[] htmlElemAttrArr = Action.Split(new char[] { ' ', '=' });
                            string tagName = "";
                            int index = -1;
                            // Tokens are read two at a time, so an odd trailing key without a
                            // value is ignored. Int32.Parse throws on a non-numeric index, and the
                            // outer catch handles it.
                            for (int i = 0; i < htmlElemAttrArr.Length - 1; i++, i++)
                            {
                                if (htmlElemAttrArr[i] == "tagName")
                                    tagName = htmlElemAttrArr[i + 1];
                                else if (htmlElemAttrArr[i] == "index")
                                    index = Int32.Parse(htmlElemAttrArr[i + 1]);
                            }
                            // The index is zero-based over the container's elements with that tag,
                            // so index 2 selects the third td.
                            _PrevStepElem = htmlContainerElem == null ? null : htmlContainerElem.GetElementsByTagName(tagName)[index];

                            // As with the container check above, a missing element is an error
                            // only when the row has no condition.
                            if (CondForNextAction == ConditionForNextAction.NULL && _PrevStepElem == null)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "parent element not found in step " + _NavigationStep.ToString());
                                return ExecuteRestartStep(ActionType, true);
                            }
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, _PrevStepElem != null, _PrevStepElem, CustomLogAction);
                            break;
                        case ActionType.InvokeEventsOnElementByContainerAndCCId:
                            InvokeEventsOnElementByContainerAndCCId(ref NextStep, ActionType, Element, Action, CondForNextAction, CustomLogAction);
                            break;
                        case ActionType.SetElementInnerTextByAccountIframe:
                            // These two account steps need an element from an earlier step.
                            // Without one, the whole process restarts, not just this step.
                            if (_PrevStepElem == null)
                                return RestartProcess();
                            SetElementTextByAccount(Element, Action);
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.SetElementAttributesByIfAccountIframe:
                            if (_PrevStepElem == null)
                                return RestartProcess();
                            SetElementAttributesByIfAccount(Element, Action);
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.SetElementValueByStartDate:
                        case ActionType.SetElementValueByEndDate:
                        case ActionType.SetElementValueByStartDateList:
                        case ActionType.SelectElementByDate:
                            HtmlElement elemToFill2 = null;
                            // A single token is taken as an element id. More tokens are taken as
                            // attribute pairs, searched with the row's association. For example,
                            // "name=x" gives two tokens.
                            string[] HTMLAttributesArr2 = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (HTMLAttributesArr2.Length == 1)
                            {
                                elemToFill2 = GetElementById(Element, _UseCurrent_Frame);
                            }
                            else
                            {
                                bool HtmlElem2Found = false;
                                elemToFill2 = GetElementByAttributes(HTMLAttributesArr2, ref HtmlElem2Found, ElementsAssociation);
                            }
                            // Only the element decides success here. The found flag from the
                            // attribute search is not consulted.
                            if (elemToFill2 != null)
                            {
                                // Start dates are offsets from today. For example,
                                // _DaysForStartDate of -30 gives the date thirty days before
                                // today.
                                DateTime newDate = DateTime.Today.AddDays(_DaysForStartDate);
                                switch (ActionType)
                                {
                                    case ActionType.SetElementValueByStartDate:
                                        if (SetElementValueByDate(Action, elemToFill2, newDate) == false)
                                            return ExecuteRestartStep(ActionType, false);
                                        break;
                                    case ActionType.SetElementValueByEndDate:
                                        DateTime endDate = DateTime.Today.AddDays(_DaysForEndDate);
                                        if (SetElementValueByDate(Action, elemToFill2, endDate) == false)
                                            return ExecuteRestartStep(ActionType, false);
                                        break;
                                    case ActionType.SetElementValueByStartDateList:
                                        if (SetElementValueByStartDateList(Action, elemToFill2, newDate) == false)
                                            return ExecuteRestartStep(ActionType, false);
                                        break;

                                    case ActionType.SelectElementByDate:
                                        DateTime wantedDate = DateTime.Today;
                                        // The wanted date is chosen by a marker inside Action: the
                                        // start offset, the end offset, or today when neither
                                        // marker appears.
                                        if (Action.Contains("&BankNavigationSeparator StartDate"))
                                            wantedDate = wantedDate.AddDays(_DaysForStartDate);
                                        else if (Action.Contains("&BankNavigationSeparator EndDate"))
                                            wantedDate = wantedDate.AddDays(_DaysForEndDate);
                                        if (SelectElementByDate(Action, elemToFill2, wantedDate) == false)
                                        {
                                            // When SelectElementByDate has set
                                            // CannotFindStartDate, the batch ends with false
                                            // instead of retrying the step.
                                            if (_ReturnCode == ReturnCode.CannotFindStartDate)
                                                return false;

                                            return ExecuteRestartStep(ActionType, false);
                                        }
                                        break;
                                }
                                if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                    return false;
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);

                            break;
                        case ActionType.GetElementByParentAndIndex:
                            // Element has the form kind, value, path, split on "=" and SEPARATOR.
                            // At least three tokens are needed, otherwise the process stops.
                            string[] htmlAttributesEPArrX = Element.Split(new string[] { "=", SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                            
                            if (htmlAttributesEPArrX.Length < 3)
                            {
                                Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "invalid \"element\" for GetElementByParentAndIndex");
                                return StopProcess();
                            }
                            
                            int argIndexer = 0;
                            switch (htmlAttributesEPArrX[0])
                            {
                                // For id and uniqueTagname, the path is at token 2. uniqueTagname
                                // takes the first element with that tag in the top-level document.
                                case "id":
                                    argIndexer = 2;
                                    _PrevStepElem = GetElementById(htmlAttributesEPArrX[1]);
                                    break;
                                case "uniqueTagname":
                                    argIndexer = 2;
                                    _PrevStepElem = _WebBrowser.Document.GetElementsByTagName(htmlAttributesEPArrX[1])[0];
                                    break;
                                case "uniqueAttribute":
                                    bool found4 = false;
                                    // The tokens are copied so that the trimmed copy can serve as
                                    // the attribute list while the original keeps the path at its
                                    // last token. A non-empty Msg from either call restarts the
                                    // process.
                                    string[] resArr = new string[htmlAttributesEPArrX.Length];
                                    htmlAttributesEPArrX.CopyTo(resArr, 0);
                                    string Msg = "";
                                    FileManager.RemoveArrayMembers(ref resArr, resArr.Length - 1, 1, ref Msg);
                                    FileManager.RemoveArrayMembers(ref resArr, 0, 1, ref Msg);
                                    if (Msg != "")
                                    {
                                        Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error, Msg);
                                        return RestartProcess();
                                    }
                                    _PrevStepElem = GetElementByAttributes(resArr, ref found4, _UseCurrent_Frame);

                                    // A parent that cannot be found restarts the whole process.
                                    // The log shows the last remaining token of the trimmed list.
                                    if (found4 == false)
                                    {
                                        Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                            "cannot find parent element (" + resArr[resArr.Length - 1] + ")");
                                        return RestartProcess();
                                    }
                                    argIndexer = htmlAttributesEPArrX.Length - 1;
                                    break;
                            }
                            if (_PrevStepElem != null)
                            {
                                // The path is a comma-separated list of tag[selector] entries. For
                                // example, "div[2],span[x]" gives the pairs (div, 2) and (span,
                                // x). Splitting on the brackets must yield exactly two parts for
                                // each entry, otherwise the process stops.
                                string[] allArgs = htmlAttributesEPArrX[argIndexer].Split(new char[] { ',' });
                                ArrayList AllTags = new ArrayList(allArgs.Length);
                                ArrayList AllTagsClasses = new ArrayList(allArgs.Length);
                                foreach (string pathEntry in allArgs)
                                {
                                    string[] tagAndSelector = pathEntry.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (tagAndSelector.Length == 2)
                                    {
                                        AllTags.Add(tagAndSelector[0]);
                                        AllTagsClasses.Add(tagAndSelector[1]);
                                    }
                                    else
                                    {
                                        Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "invalid \"element\" for GetElementByParentAndIndex");
                                        return StopProcess();
                                    }
                                }
                                int i = 0;
                                int indexOfIndex = 0;
                                // Each entry walks one level down from the current element. A
                                // numeric selector picks a child by index, and any other selector
                                // picks by class name. Only a failed class-name lookup breaks the
                                // walk early.
                                foreach (string tag in AllTags)
                                {
                                    int j = 0;
                                    if (int.TryParse(AllTagsClasses[i].ToString(), out j))
                                    {
                                        _PrevStepElem = GetElementByParentAndIndex(_PrevStepElem, tag, j);
                                    }
                                    else
                                    {
                                        _PrevStepElem = GetElementByParentAndClassName(_PrevStepElem, tag,AllTagsClasses[i].ToString());
                                        if (_PrevStepElem == null)
                                            break;
                                    }

                                    // i and indexOfIndex move together. When the walk breaks on
                                    // the second entry, indexOfIndex is 1, which is the count of
                                    // entries that succeeded before the failure.
                                    i++;
                                    indexOfIndex++;
                                }
                                if (_PrevStepElem == null)
                                {
                                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "GetElementByParentAndIndex cannot find element. error at iteration #" + indexOfIndex.ToString());
                                    return ExecuteRestartStep(ActionType, true);
                                }

                                if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                    return false;
                            }
                            else
                                return ExecuteRestartStep(ActionType, true);
                            break;
                        case ActionType.SetElementAttributesByAttributes:
                            string[] htmlAttributesArrElem = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool found5 = false;
                            // This action always searches the current frame, overriding the
                            // association-based choice made above.
                            _UseCurrent_Frame = true;
                            HtmlElement foundElement = null;
                            foundElement = GetElementByAttributes(htmlAttributesArrElem, ref found5, _UseCurrent_Frame);
                            if (found5)
                            {
                                // A false result from SetElementAttributes, like a missing
                                // element, restarts the step.
                                if (!SetElementAttributes(Action, foundElement))
                                    return ExecuteRestartStep(ActionType, false);
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found5, foundElement, CustomLogAction);
                            break;
                        case ActionType.ValidateElementAttributesByAttributes:
                            string[] htmlAttributesArrElemVA = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool found6 = false;
                            // Searches the current frame only when the page has no frames.
                            // ValidateElementAttributes' outcome is not used, and only the find
                            // result drives the branch.
                            _UseCurrent_Frame = _FrameCount < 1;
                            HtmlElement foundElement2 = GetElementByAttributes(htmlAttributesArrElemVA, ref found6, _UseCurrent_Frame);
                            if (found6)
                            {
                                ValidateElementAttributes(Action, foundElement2);
                            }
                            else
                                return ExecuteRestartStep(ActionType, false);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found6, foundElement2, CustomLogAction);
                            break;
                        case ActionType.InvokeEventsOnElementByDynamicId:
                            // Same flow as the by-id event step: a miss with no condition restarts
                            // the step, and a miss with a condition advances with a "not found"
                            // result.
                            HtmlElement foundElement3 = GetElementByDynamicId(Element);
                            if (foundElement3 != null)
                            {
                                string[] splitter = Action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string actionVerb in splitter)
                                    foundElement3.InvokeMember(actionVerb);
                            }
                            else if (CondForNextAction == ConditionForNextAction.NULL)
                                return ExecuteRestartStep(ActionType, true);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, foundElement3 != null, foundElement3, CustomLogAction);
                            break;
                        case ActionType.InvokeEventsOnElementByAttributesAndAccount:
                            string[] htmlAttributesArrElemAcc = Element.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                            bool found7 = false;
                            HtmlElement foundElement4 = GetElementByAttributesAndAccount(htmlAttributesArrElemAcc, ref found7, _UseCurrent_Frame);

                            if (found7)
                            {
                                string[] splitter1 = Action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string actionVerb in splitter1)
                                    foundElement4.InvokeMember(actionVerb);
                            }
                            else
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    Element + " does not contain the account number (" + _AccountNumber +
                                    "). Cannot select the required account.");
                                // A missing account is treated as final. The process records
                                // CannotFindAccount, shows a modal right-to-left error box that
                                // includes the account number, and then stops.
                                _ReturnCode = ReturnCode.CannotFindAccount;
                                MessageBox.Show("לא נמצא החשבון המבוקש (" + _AccountNumber +
                                    ").\nיש להגדיר מספר חשבון בנק בריווחית בדיוק כפי שהוא מוגדר בבנק.",
                                    _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign);
                                return StopProcess();
                            }
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, found7, foundElement4, CustomLogAction);
                            break;
                        case ActionType.SendKeys:
                            // SendWait sends Action, written in SendKeys syntax, to the active
                            // window and waits for it to be processed before advancing.
                            System.Windows.Forms.SendKeys.SendWait(Action);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction);
                            break;
                        case ActionType.NavigateRelativeOrAbsoluteURL:
                            Uri UriToNavigateTo = null;
                            // With an empty Action, Element is used as the URI as it stands,
                            // whether relative or absolute.
                            if (string.IsNullOrEmpty(Action))
                            {
                                UriToNavigateTo = new Uri(Element, UriKind.RelativeOrAbsolute);
                            }
                            else if (Action == "Host=Current")
                            {
                                // "Host=Current" joins Element with only the current page's scheme
                                // and host, so the current path, query and any non-default port
                                // are not kept. A failed join stops the process.
                                if (Uri.TryCreate(new Uri(_WebBrowser.Url.Scheme + "://" + _WebBrowser.Url.Host), Element, out UriToNavigateTo) == false)
                                {
                                    _Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error, "Cannot navigate to " + Element);
                                    return StopProcess();
                                }
                            }

                            _Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "Navigating to " + UriToNavigateTo.ToString());
                            // The navigation is started and the step advances at once. The loop
                            // does not wait for the page to load.
                            _WebBrowser.Navigate(UriToNavigateTo);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction);
                            break;
                        case ActionType.InvokeEventsOnElementByContainerAndDate:

                            // A failure here stops the process with the value -1, unlike the
                            // restart used by the other container steps.
                            if (InvokeEventsOnElementByContainerAndDate(_PrevStepElem, Action, Element) == false)
                                return StopProcess(-1);
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction);
                            break;
                        case ActionType.GetTransElementsReadingDefinitions:
                        case ActionType.GetTransTableReadingDefinitions:
                            // The parameters are rebuilt from this row alone. Element is split at
                            // its first "=", so "key=a=b" gives the key "key" and the value "a=b".
                            _TableParameters = new Dictionary<string, string>();
                            int sep = Element.IndexOf('=');
                            // sep is -1 when there is no "=" and 0 when the text starts with "=".
                            // In both cases there is no key, and the process stops.
                            if (sep <= 0)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                    "Cannot get table parameters in step " + _NavigationStep.ToString() + 
                                    ". \"element\" must be formed as a key-value pair separated by '='.");
                                _ReturnCode = ReturnCode.NavigationException;
                                return StopProcess();
                            }
                            _TableParameters.Add(Element.Substring(0, sep), Element.Substring(sep + 1));

                            // Only the table variant marks transactions as read from an HTML
                            // table, which SortTransactions checks later.
                            _TransactionsInHtmlTable = ActionType == ActionType.GetTransTableReadingDefinitions;

                            // Row selection parameters are loaded once and reused by later
                            // definition steps. An empty result after loading stops the process.
                            if (_RowSelectParameters == null || _RowSelectParameters.Count == 0)
                            {
                                _RowSelectParameters = new RowSelectParametersDictionary(_Service, _BankId, _LoginUrlId);
                                if (_RowSelectParameters.Count == 0)
                                {
                                    _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Error,
                                        "Cannot get row selection parameters in step " + _NavigationStep.ToString());
                                    _ReturnCode = ReturnCode.NavigationException;
                                    return StopProcess();
                                }
                            }
                            else
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "row selection parameters already exists");

                            if ( _CellPositions == null || _CellPositions.Count == 0)
                            {
                                if (_CellPositions == null || _CellPositions.Count == 0)
                                {
                                    bool CellNavigationTableRequired = false;
                                    // A failure to get cell positions restarts the process with
                                    // the value 1. When the result says a cell navigation table is
                                    // required, that table is loaded as well.
                                    if (GetCellPositions(ref CellNavigationTableRequired) == false)
                                        return RestartProcess(1);

                                    if (CellNavigationTableRequired)
                                        GetCellNavigationTable();
                                }
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "Got CellPositions");
                            }
                            else
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Information, "_CellPositions already exists");

                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.ReadTableOnce:
                            // A single read replaces any rows collected so far with this page's
                            // rows and takes the page balance when one was found.
                            _PageCounter++;
                            _BankPagesResultList = GetDataFromTablePage();
                            if (_CurrentBalance.gotBalance)
                                balance = _CurrentBalance.balance;
                            ProcessingPages = false;
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.ReadTableRepeatedly:
                            _PageCounter++;
                            // Repeated reads append each page to the list instead of replacing it,
                            // so _BankPagesResultList must already exist from an earlier step.
                            _BankPagesResultList.AddRange(GetDataFromTablePage());
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.SortTransactions:
                            // Sorting is refused for bank accounts whose transactions come from an
                            // HTML table. The step returns false after a warning.
                            if (_IsCreditCard == false && _TransactionsInHtmlTable)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning,
                                    "ActionType " + ((int)ActionType).ToString() + " should be applied only if sorting on site is unavailable!");
                                return false;
                            }
                            // ArrayList.Sort orders the rows through their own IComparable
                            // implementation.
                            _BankPagesResultList.Sort();
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        case ActionType.RecalculateBalance:
                            if (_IsCreditCard == true)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning,
                                    "ActionType " + ((int)ActionType).ToString() + " applies to bank transactions only!");
                                return false;
                            }
                            // Recalculation applies only to bank accounts with at least one row.
                            // Either refusal ends the batch with false.
                            if (_BankPagesResultList.Count == 0)
                            {
                                _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning, "No transactions to process!");
                                return false;
                            }
                            InterRowDataOperations.RecalculateBalance(_BankPagesResultList, _Logger);
                            // After recalculation, the last row's balance becomes the current
                            // balance and is also copied to balance.
                            _CurrentBalance.balance = ((RowData)_BankPagesResultList[_BankPagesResultList.Count - 1]).Balance.Value;
                            balance = _CurrentBalance.balance;
                            if (AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, true, CustomLogAction) == false)
                                return false;
                            break;
                        // Unknown action types only log a warning and are advanced through like
                        // a skipped step, with a "not found" result.
                        default:
                            _Logger.Log("Navigation.NavigateBatchSteps", LoggingEventLevel.Warning,
                                "Unsupported ActionType! (" + ((int)ActionType).ToString() + ")");
                            AdvanceToNextAction(ref NextStep, ActionType, CondForNextAction, false, CustomLogAction);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown while a step runs is logged and recorded as
                    // ErrorGettingPages. When RestartProcess returns true, the loop goes on with
                    // whatever NextStep and _NavigationStep now hold.
                    _Logger.Log( "Navigation.NavigateBatchSteps", LoggingEventLevel.Error, ex.Message);
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                    if (RestartProcess() == false)
                        return false;
                }
            }
            // Reached when the loop ends normally, either because a step cleared NextStep or
            // because the step index became -1.
            return true;
        }

    }
}
