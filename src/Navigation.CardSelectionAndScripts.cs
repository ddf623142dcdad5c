/*
 * Private helpers of the Navigation class that act on the page in the hosted WebBrowser for one
 * navigation step. ValidateDateAssignment checks a date input's value against _BankPagesStartDate
 * and can ask the user to confirm it. InvokeEventsOnElementByContainerAndCCId looks inside
 * _PrevStepElem for the card or account element and invokes members on it.
 * InvokeScriptWithDynamicParameters fills @type@ placeholders in the script text with values built
 * from "param=" specs, evaluates the script and tests the result. Most failures set _ReturnCode
 * and call StopProcess; a rejected value calls ExecuteRestartStep instead, and the two invoke
 * methods finish through AdvanceToNextAction.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;
using mshtml;
using System.Text.RegularExpressions;

#endregion

namespace DorraLix
{
	public partial class Navigation
	{
        #region Private Helper Functions
        /// <summary>
        /// Finds the date input by id or by attributes and sets found to true when it exists. When
        /// no element is located it still returns true, so callers must read found to tell that
        /// case apart. It returns false only when an exception is caught, such as the cast below
        /// failing.
        /// </summary>
        private bool ValidateDateAssignment(ActionType actionType, string elementDef, string action, ref bool found)
        {
            HtmlElement elem = null;
            switch (actionType)
            {
                case ActionType.ValidateDateAssignment:
                    elem = GetElementById(elementDef, false, true);
                    break;
                case ActionType.ValidateDateAssignmentByAttributes:
                    // The attribute definition is split on '=', so "name=fromDate" becomes
                    // {"name", "fromDate"} for GetElementByAttributes.
                    string[] args = elementDef.Split(new char[] { '=' });
                    elem = GetElementByAttributes(args, ref found, false);
                    break;
            }
            if (elem != null)
            {
                found = true;
                try
                {
                    // The cast throws when the element is not a text input; the catch logs the
                    // error and returns false.
                    HTMLInputTextElement domElem = (HTMLInputTextElement)elem.DomElement;
                    // The check is skipped when _BankPagesStartDate is empty; a mismatch means the
                    // corrected value did not stick, so the step is restarted.
                    if (_BankPagesStartDate != string.Empty && domElem.value != _BankPagesStartDate)
                    {
                        _Logger.Log("Navigation.ValidateDateAssignment", LoggingEventLevel.Error, "The action in step " + _NavigationStep + " was Setting the date value in " + elementDef + ". The action raised "
                            + "a validation message in the page, the value was corrected to " + _BankPagesStartDate + " but subsequently its value was found to be " + domElem.value + ".");

                        return ExecuteRestartStep(actionType, false);
                    }

                    // With the "prompt" action the user sees a Yes/No box showing the current
                    // value; No restarts the step, and Yes logs the comparison and falls through
                    // to return true.
                    if (action == "prompt")
                    {
                        if (MessageBox.Show("האם זהו התאריך המבוקש, " + domElem.value + "?", "וידוא השמת התאריך בשדה מ:", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign) == DialogResult.No)
                        {
                            _Logger.Log("Navigation.ValidateDateAssignment", LoggingEventLevel.Error, "In step " + _NavigationStep + " the user prompted that setting the date value in " + elementDef + " failed. Element contained " + domElem.value + ".");

                            return ExecuteRestartStep(actionType, false);
                        }
                        _Logger.Log("Navigation.ValidateDateAssignment", LoggingEventLevel.OverrideAsInformation, "ValidateDateAssignment: _BankPagesStartDate=" + _BankPagesStartDate + (_BankPagesStartDate != string.Empty ? " = textElement.value=" : "(Empty); textElement.value=") + domElem.value);
                    }
                        
                }                
                catch (Exception ex)
                {
                    _Logger.Log("Navigation.ValidateDateAssignment", LoggingEventLevel.Error, ex.Message);
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Searches the element held in _PrevStepElem for the element that matches the configured
		/// card or account number, then calls each non-log action on it in order. pAction must
		/// contain ^CCNumber or ^AccountNumber; otherwise no search runs, and the default error
		/// text is logged and shown. Any exception sets CannotFindCreditCard and stops the process.
		/// </summary>
		private bool InvokeEventsOnElementByContainerAndCCId(ref int? nextAction, ActionType actionType, string elementDef, string pAction, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
		{
			try
			{
                // An empty container means no accounts were rendered, so the process stops before
                // any search.
                if (_PrevStepElem.Children.Count == 0)
                {
                    _Logger.Log("Navigation.InvokeEventsOnElementByContainerAndCCId", LoggingEventLevel.Error, "Cannot find any account elements.");
                    _ReturnCode = ReturnCode.CannotFindCreditCard;
                    StopProcess();

                    return false;
                }

                // elemDef keeps only the text after the last '>' (the whole string if there is
                // none). It is used only to read tagName= for class-name logging.
                string elemDef = elementDef.Substring(elementDef.LastIndexOf('>') + 1);

                string errorLogText = "action definition must contain =^CCNumber or =^AccountNumber";
                string cannotFindCreditCardMsg = "לא נמצא כרטיס האשראי המבוקש. לא צוין סוג הפעולה בהגדרות בשרת דפי הבנק של אקמה";
                HtmlElement creditCard = null;
                if (pAction.Contains("^CCNumber"))
                {
                    // The card search passes _CCIdentification wrapped in '%' characters, while
                    // the account search passes _AccountNumber unchanged.
                    creditCard = GetInnerElement(elementDef, _PrevStepElem, "%" + _CCIdentification + "%");
                    errorLogText = "Cannot find the CC element for " + _CCIdentification;
                    cannotFindCreditCardMsg = "לא נמצא כרטיס האשראי המבוקש" + " (" + _CCIdentification + ").\nיש להזין את הספרות האחרונות של כרטיס האשראי בהתאם לבנק/חברת האשראי בשדה המתאים בהגדרות -> חשבונות בנק.";
                }
                else if (pAction.Contains("^AccountNumber"))
                {
                    creditCard = GetInnerElement(elementDef, _PrevStepElem, _AccountNumber);
                    errorLogText = "Cannot find the account element for " + _AccountNumber;
                    cannotFindCreditCardMsg = "לא נמצא החשבון המבוקש עבור כרטיס האשראי" + " (" + _AccountNumber + ").\nיש להזין את מספר/שם החשבון בהתאם לבנק/חברת האשראי בשדה המתאים בהגדרות -> חשבונות בנק.";
                }

                if (creditCard == null)
                {
                    _Logger.Log("Navigation.InvokeEventsOnElementByContainerAndCCId", LoggingEventLevel.Error, errorLogText);
                    MessageBox.Show(cannotFindCreditCardMsg, _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign);
                    _ReturnCode = ReturnCode.CannotFindCreditCard;
                    StopProcess();

                    return false;
                }

                // Entries starting with "Log" only shape the log text; every other entry is a
                // member name passed to InvokeMember.
                string[] actions = pAction.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
				// found the credit card
				System.Text.StringBuilder logText = new System.Text.StringBuilder("Account selection made.");

                bool loggingClassesEvents = false;
                int indexStart  = -1;
                int indexEnd = -1;
				foreach (string act in actions)
				{
                    if (act.StartsWith("Log"))
                    {
                        if (act.StartsWith("LogUsingClassName="))
                        {
                            loggingClassesEvents = true;
                            // The tag name is the text between "tagName=" (8 characters) and the
                            // first SEPARATOR. With "tagName=" at index 0 and SEPARATOR at index
                            // 9, indexStart is 8 and indexEnd becomes a length of 1. A missing
                            // SEPARATOR gives a negative length, and the throw lands in the catch.
                            indexStart = elemDef.IndexOf("tagName=") + 8;
                            indexEnd = elemDef.IndexOf(SEPARATOR) - indexStart;
                            string tagName = elemDef.Substring(indexStart, indexEnd);
                            // 18 is the length of "LogUsingClassName=", so className is the rest
                            // of the entry.
                            string className = act.Substring(18);
                            // Each element with that tag whose parent has the class adds "\t<inner
                            // text>=". The matched element also gets " Selected", for example
                            // "Account selection made.\t1234=\t5678= Selected".
                            foreach (HtmlElement elem in _PrevStepElem.GetElementsByTagName(tagName))
                            {
                                if (elem.Parent.GetAttribute("className") == className)
                                {
                                    logText.Append("\t");
                                    logText.Append(elem.InnerText + "=");
                                    if (elem == creditCard)
                                    {
                                        logText.Append(" Selected");
                                    }
                                }
                            }
                        }
                        else if (loggingClassesEvents && act.Contains("LogUsingAttribute=") && logText.ToString().Contains("= Selected"))
                        {
                            // This runs only after a LogUsingClassName entry has marked a
                            // selection. indexStart + indexEnd is the position of "= Selected",
                            // and adding 10, its length, places the mark right after it. A match
                            // gives "5678= Selected!" and a failed match gives "5678= Selected?".
                            indexEnd = logText.ToString().IndexOf("= Selected");
                            indexStart = logText.ToString().Substring(0, indexEnd).LastIndexOf('\t') + 1;
                            indexEnd -= indexStart;
                            string  item = (logText.ToString().Substring(indexStart, indexEnd));
                            // The entry must split into exactly three parts: the keyword, the
                            // attribute name and the expected value. A value that contains '='
                            // produces more parts, and the check is skipped.
                            string[] args = act.Split(new char[] { '=' });
                            if (args.Length == 3)
                            {
                                // An expected value that starts with '^' or ends with '$' is
                                // matched as a regular expression; any other value must equal the
                                // attribute exactly.
                                if (args[2].StartsWith("^") || args[2].EndsWith("$"))
                                {
                                    if (Regex.IsMatch(creditCard.GetAttribute(args[1]), args[2]))
                                    {
                                        logText.Insert(indexStart + indexEnd + 10, '!');
                                    }
                                    else
                                    {
                                        logText.Insert(indexStart + indexEnd + 10, '?');
                                    }
                                }
                                else
                                {
                                    if (creditCard.GetAttribute(args[1]) == args[2])
                                    {
                                        logText.Insert(indexStart + indexEnd + 10, '!');
                                    }
                                    else
                                    {
                                        logText.Insert(indexStart + indexEnd + 10, '?');
                                    }
                                }
                            }
                        }
                        // Log entries are never invoked as members.
                        continue;
                    }

   					creditCard.InvokeMember(act);
				}

                // The selection list is logged only when a LogUsingClassName entry was processed.
                if (loggingClassesEvents)
                {
                    _Logger.Log("Navigation.InvokeEventsOnElementByContainerAndCCId", LoggingEventLevel.Information, logText.ToString());
                } 
			}
			catch (Exception ex)
			{
				_Logger.Log("Navigation.InvokeEventsOnElementByContainerAndCCId", LoggingEventLevel.Error, ex.ToString());
				_ReturnCode = ReturnCode.CannotFindCreditCard;
				StopProcess();

				return false;
			}

			return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, true, pCustomLogType);
		}

		private bool InvokeScriptWithDynamicParameters(ref int? nextAction, ActionType actionType, string pElementDef, string pAction, ConditionForNextAction conditionNextAction, CustomLogActionType pCustomLogType)
		{
			string action = pAction.Trim();
			string element = pElementDef.Trim();

			bool executeScript = true;

			string returnVariable = string.Empty;

			if (!string.IsNullOrEmpty(action))
			{

				// Without "return=", an InvokeScript action is taken whole as the return spec and
				// no parameters remain; other action types keep the action as the parameter list.
				if (action.IndexOf("return=") == -1)
				{
					if (actionType == ActionType.InvokeScript)
					{
						returnVariable = action.Trim();
						action = string.Empty;
					}
				}
				else
				{
					// "return=" anywhere other than the start is a configuration error.
					if (action.IndexOf("return=") > 0)
					{
						_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Error, "if \"action\" contains a return value it must be stated in the beginning");
						_ReturnCode = ReturnCode.NavigationException;

						return StopProcess();
					}
					else
					{
						// "return=" is at index 0, so its 7 characters are skipped. The return
						// spec runs up to "param="; if "param=" is absent, IndexOf gives -1, and
						// Substring throws here, outside any try.
						returnVariable = action.Substring(7, action.IndexOf("param=") - 7).Trim();
						// The parameters start at the first "param=".
						action = action.Substring(action.IndexOf("param=")).Trim();
					}
				}
				// Only this action type substitutes placeholders; other types evaluate the script
				// text as given.
				if (actionType == ActionType.InvokeScriptWithDynamicParameters)
				{
					string errorMessage = "actionType=" + actionType.ToString();

					try
					{
						// "param=a param=b" splits into {"a ", "b"}, because the empty piece
						// before the first "param=" is dropped.
						string[] parameters = action.Split(new string[] { "param=" }, StringSplitOptions.RemoveEmptyEntries);
						ArrayList parameterValues = new ArrayList(parameters.Length);
						ArrayList parameterTypes = new ArrayList(parameters.Length);
						
						int elemIndex1 = -1, elemIndex2 = -1;
						// Each pair of '@' characters delimits one placeholder, with both '@'
						// kept. "f(@int@, @date@)" yields {"@int@", "@date@"}; having no
						// placeholders, or an unpaired '@', stops the process.
						while (true)
						{
							elemIndex1 = element.IndexOf('@', elemIndex2 + 1);
							if (elemIndex1 < 0)
							{
								if (parameterTypes.Count == 0)
								{
									_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Warning, "no parameter specs in \"element\"");
									_ReturnCode = ReturnCode.NavigationException;

									return StopProcess();
								}
								break;
							}

							elemIndex2 = element.IndexOf('@', elemIndex1 + 1);
							if (elemIndex2 < 0)
							{
								_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Error, "cannot parse \"element\" for parameter specs");
								_ReturnCode = ReturnCode.NavigationException;

								return StopProcess();
							}

							parameterTypes.Add(element.Substring(elemIndex1, elemIndex2 - elemIndex1 + 1));
						}

						// Parameter par fills placeholder par. Each branch must add exactly one
						// value, since parameterValues[par] is read afterwards; a missing value,
						// or more params than placeholders, throws into the catch.
						for (int par = 0; par < parameters.Length; ++par)
						{
							errorMessage = "cannot parse parameter number " + par.ToString() + " in \"action\"!";
							elemIndex1 = parameters[par].IndexOf('(');
							elemIndex2 = parameters[par].IndexOf(')');
							// Empty parentheses mark the "new Date()" form. The name from index 11
							// through the last "Date" picks a day offset: with _DaysForStartDate =
							// -30, "new Date()+_DaysForStartDate" becomes "new Date()+-30". A
							// param shorter than 10 characters throws.
							if (elemIndex2 == elemIndex1 + 1)
							{
								if (parameters[par].Substring(0, 10) == "new Date()")
								{
									elemIndex2 = parameters[par].LastIndexOf("Date");
									if (elemIndex2 > elemIndex1)
									{
										switch (parameters[par].Substring(11, elemIndex2 + 4 - 11))
										{
											case "_DaysForStartDate":
												parameterValues.Add(parameters[par].Replace("_DaysForStartDate", _DaysForStartDate.ToString()));
												break;
											case "_DaysForEndDate":
												parameterValues.Add(parameters[par].Replace("_DaysForEndDate", _DaysForEndDate.ToString()));
												break;
											default:
												break;
										}
									}
								}
							}
								
							else if (parameters[par].Substring(0, elemIndex1) == "GetElementById")
							{
								// Parses a form such as
								// GetElementById("fromDate",false,true).GetAttribute("value"). The
								// id comes from the first two quotes, and the two booleans from
								// between the commas and the closing parenthesis.
								elemIndex1 = parameters[par].IndexOf('"');
								elemIndex2 = parameters[par].IndexOf('"', elemIndex1 + 1);
								int commaIndex1 = parameters[par].IndexOf(',');
								int commaIndex2 = parameters[par].IndexOf(',', commaIndex1 + 1);
								int closingParenthIndex = parameters[par].IndexOf(')', commaIndex2 + 1);
								HtmlElement elem  = GetElementById(parameters[par].Substring(elemIndex1 + 1, elemIndex2 - elemIndex1 - 1),
									Convert.ToBoolean(parameters[par].Substring(commaIndex1 + 1, commaIndex2 - commaIndex1 - 1)),
									Convert.ToBoolean(parameters[par].Substring(commaIndex2 + 1, closingParenthIndex - commaIndex2 - 1)));
								// Only a GetAttribute call after the first '.' yields a value; the
								// attribute name is the next quoted text.
								elemIndex1 = parameters[par].IndexOf('.');
								elemIndex2 = parameters[par].IndexOf('(', elemIndex1 + 1);
								switch (parameters[par].Substring(elemIndex1 + 1, elemIndex2 - elemIndex1 - 1))
								{
									case "GetAttribute":
										elemIndex1 = parameters[par].IndexOf('"', elemIndex2);
										elemIndex2 = parameters[par].IndexOf('"', elemIndex1 + 1);
										parameterValues.Add(elem.GetAttribute(parameters[par].Substring(elemIndex1 + 1, elemIndex2 - elemIndex1 - 1)));
										break;
									default:
										break;
								}
								// An optional ".year", ".month" or ".day" (any case) after the
								// last ')' replaces the value with that part of the date. For
								// example, "09/12/09" with ".month" gives "11", because months are
								// zero-based.
								elemIndex1 = parameters[par].LastIndexOf(')');
								if (parameters[par].Length > elemIndex1 + 1 && parameters[par][elemIndex1 + 1] == '.' && parameters[par].Length > elemIndex1 + 2)
								{
									_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.None, parameters[par].Substring(elemIndex1 + 2, parameters[par].Length - elemIndex1 - 2));
									switch (parameters[par].Substring(elemIndex1 + 2, parameters[par].Length - elemIndex1 - 2).ToLower())
									{
										case "year":
											errorMessage = "cannot parse date in " + parameters[par].Substring(elemIndex1 + 2, parameters[par].Length - elemIndex1 - 2);
											int year = 0;
											int month = 0;
											int day = 0;
											GetDateMembers(parameterValues[par].ToString(), out year, out month, out day);
											parameterValues[par] = year.ToString();
											break;
										case "month":
											year = 0;
											month = 0;
											day = 0;
											GetDateMembers(parameterValues[par].ToString(), out year, out month, out day);
											parameterValues[par] = month.ToString();
											break;
										case "day":
											year = 0;
											month = 0;
											day = 0;
											GetDateMembers(parameterValues[par].ToString(), out year, out month, out day);
											parameterValues[par] = day.ToString();
											break;
										default:
											break;
									}
								}
							}

							// Placeholder names are compared case-insensitively. A @date@ value
							// not built from new Date() is rewritten, so "09/12/2009" becomes "new
							// Date(2009, 11, 9)". For the offset form, "+-" is collapsed, turning
							// "new Date()+-30" into "new Date()-30".
							switch (parameterTypes[par].ToString().ToLower())
							{
								case "@int@":
									errorMessage = "cannot parse " + parameterTypes[par].ToString() + " in parameterValues[" + par.ToString() + "]";
									break;
								case "@date@":
									if (parameters[par].StartsWith("new Date()"))
									{
										parameterValues[par] = parameterValues[par].ToString().Replace("+-", "-");
										break;
									}
									errorMessage = "cannot parse Date in " + parameterValues[par].ToString();
									int year = 0, month = 0, day = 0;
									GetDateMembers(parameterValues[par].ToString(), out year, out month, out day);
									parameterValues[par] = "new Date(" + year.ToString() + ", " + month.ToString() + ", " + day.ToString() + ")";
									
									break;
								default:
									errorMessage = "cannot parse " + parameterTypes[par].ToString() + " in parameterValues[" + par.ToString() + "]";
									break;
							}
							// An empty value throws into the catch, which logs the latest
							// errorMessage.
							if (parameterValues[par].ToString() == string.Empty)
							{
								throw new Exception();
							}
							switch (parameterTypes[par].ToString().ToLower())
							{
								case "@int@":
									// The parsed number is discarded; the call only checks that
									// the value is an integer.
									int.Parse(parameterValues[par].ToString());
									break;
								default:
									break;
							}

							// Only the first remaining occurrence is replaced, so repeated
							// placeholders such as two "@int@" are filled in order. errorMessage
							// is set before Remove because a missing placeholder gives -1, and
							// Remove throws.
							elemIndex1 = element.IndexOf(parameterTypes[par].ToString());
							errorMessage = "\"element\" syntax error resulted in invalid string: " + element;
							element = element.Remove(elemIndex1, parameterTypes[par].ToString().Length);
							element = element.Insert(elemIndex1, parameterValues[par].ToString());
						} // for each parameter does

					}
					catch (Exception ex)
					{
						_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Error, "Error invoking script: " + element + " in step " + _NavigationStep.ToString() + ". " + errorMessage + ". " + ex.Message);
						_ReturnCode = ReturnCode.NavigationException;

						return StopProcess();
					}
				}
			} // if not action empty
			else
			{
				// With an empty action, the script text is evaluated unchanged.
				_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.None, "\"action\" did not supply any parameters or return values");
			}

			try
			{
				// The whole substituted text is passed as the single argument to the page's eval
				// function.
				object returnValue = _WebBrowser.Document.InvokeScript("eval", new object[] { element });
				if (returnValue == null)
				{
					_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Information, element + " evaluated.");
				}
				if (returnValue != null)
				{
					if (returnValue != null)
					{
						_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Information, element + " evaluated to " + returnValue.ToString());
					}

					if (!string.IsNullOrEmpty(returnVariable))
					{
                        // A single piece is compared with the whole return spec. Two pieces give
                        // an operator ("==" or "!=") and a value. Any other count, or an unknown
                        // operator, leaves executeScript true.
                        string[] returnSpec = returnVariable.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
						switch (returnSpec.Length)
						{
							case 1:
								executeScript = returnValue.ToString() == returnVariable;
								break;
							case 2:
								switch (returnSpec[0])
								{
									case "==":
										executeScript = (Convert.ToString(returnValue) == returnSpec[1]);
										break;
                                    case "!=":
                                        executeScript = (Convert.ToString(returnValue) != returnSpec[1]);
                                        break;
								}
								break;
						}

						// A failed match restarts the step, except when the next action depends on
						// the script's return value.
						if (conditionNextAction != ConditionForNextAction.ScriptReturnValue && !executeScript)
						{
							return ExecuteRestartStep(actionType, false);
						}
					}
					else
					{
						// Only a boolean result is used as the return-value condition; anything
						// else is just logged.
						if (conditionNextAction == ConditionForNextAction.ScriptReturnValue)
						{
							if (returnValue is bool)
								executeScript = Convert.ToBoolean(returnValue);
							else
								_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Information, "Script return value could not be converted to boolean");
						}
					} // if returnVariable empty
				} // if single return value selected
			} // try
			catch (Exception ex)
			{
				_Logger.Log("Navigation.InvokeScriptWithDynamicParameters", LoggingEventLevel.Error, "Error invoking script: " + element + " in step " + _NavigationStep.ToString() + ". Details: " + ex.Message);
				_ReturnCode = ReturnCode.NavigationException;

				return StopProcess();
			}

			// Reached when the script ran without error and no restart was triggered.
			return AdvanceToNextAction(ref nextAction, actionType, conditionNextAction, true, pCustomLogType);
		}

		// this is for the invoke script with dynamic parameters that extracts the date members from the value
		private void GetDateMembers(string pValue, out int year, out int month, out int day)
		{
			// Splits a day-first date string by its length. The month is reduced by one to match
			// the zero-based months of JavaScript Date. "09/12/09" (8) gives 2009, 11, 9; "09 / 12
			// / 2009" (14) gives 2009, 11, 9; other lengths are read as "dd/mm/yyyy". Input that
			// is too short or not numeric throws.
			switch(pValue.Length)
			{
				case 8: //"09/12/09"
					year = int.Parse(pValue.Substring(6)) + 2000;
					month = int.Parse(pValue.Substring(3, 2)) - 1;
					day = int.Parse(pValue.Substring(0, 2));
					break;
				case 14:
					year = int.Parse(pValue.Substring(10));
					month = int.Parse(pValue.Substring(5, 2)) - 1;
					day = int.Parse(pValue.Substring(0, 2));
					break;
				case 9:
				case 10:
				default:
					year = int.Parse(pValue.Substring(6));
					month = int.Parse(pValue.Substring(3, 2)) - 1;
					day = int.Parse(pValue.Substring(0, 2));
					break;
			}
		}
		#endregion
    }
}
