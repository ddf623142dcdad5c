/*
 * Finds, fills and selects elements on pages shown in a WinForms WebBrowser, matching them by a
 * date offset from today or by the account number, and dumps page HTML to text files through the
 * logger. Element definitions and actions arrive as strings split on SEPARATOR and "=" into
 * alternating name and value parts. Several methods rewrite those parts, by dropping a date pair
 * or filling an account mask, before handing them to lookup helpers such as
 * GetElementsByAttributes, GetElementByAttributes, GetInnerElement and GetElementById. Shared
 * state includes _PrevStepElem as the search root, _AccountNumber, the _DaysForStartDate and
 * _DaysForEndDate offsets, the cached _BankPagesStartDate and _ReturnCode. Most methods catch
 * exceptions, log them and report false instead of throwing.
 */
namespace DorraLix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Globalization;
    using System.Data.OleDb;
    using System.Security.AccessControl;
    using System.Web.Services.Protocols;
    using System.Web;
    using System.Text.RegularExpressions;

    public partial class Navigation
    {
        /// <summary>
        /// Finds the element whose date matches today plus the StartDate or EndDate offset, then
        /// invokes on it every event named in pAction. StartDate is checked first, so a definition
        /// naming both uses StartDate. On no match it logs, shows a message box and sets
        /// _ReturnCode to CannotFindStartDate for either date kind.
        /// </summary>
        private bool InvokeEventsOnElementByContainerAndDate(HtmlElement pContainer, string pAction, string pElementDef)
        {
            HtmlElement DateElem = null;
            bool result = false;
            DateTime Date = new DateTime();
            string DateValue = "";
            string DateValueFormat = "";
            if (pElementDef.Contains("StartDate"))
            {
                DateValue = "StartDate";
                // The format is the text between StartDate(" and the next "), so a definition
                // holding StartDate("dd/MM/yyyy") yields dd/MM/yyyy, and Date becomes today plus
                // _DaysForStartDate days.
                DateValueFormat = pElementDef.Substring(pElementDef.IndexOf("StartDate(\"") + "StartDate(\"".Length, pElementDef.IndexOf("\")", pElementDef.IndexOf("StartDate(\"") + "StartDate(\"".Length) - pElementDef.IndexOf("StartDate(\"") - "StartDate(\"".Length);
                Date = DateTime.Now.AddDays(_DaysForStartDate);
            }
            else if (pElementDef.Contains("EndDate"))
            {
                DateValue = "EndDate";
                DateValueFormat = pElementDef.Substring(pElementDef.IndexOf("EndDate(\"") + "EndDate(\"".Length, pElementDef.IndexOf("\")", pElementDef.IndexOf("EndDate(\"") + "EndDate(\"".Length) - pElementDef.IndexOf("EndDate(\"") - "EndDate(\"".Length);
                Date = DateTime.Now.AddDays(_DaysForEndDate);
            }
            string dateAttribute;
            // For a definition tagname=TD SEPARATOR title=StartDate("dd/MM/yyyy") this gives
            // [tagname, TD, title, StartDate("dd/MM/yyyy")], names at even indexes and values at
            // odd ones.
            string[] stepParts = pElementDef.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            dateAttribute = "";
            int skipIndex = -1;
            int skipStep = 1;
            int j = 0;
            foreach (string i in stepParts)
            {
                if (i.StartsWith(DateValue))
                {
                    // Decides whether the date part is a value, so its name goes with it, or a
                    // lone part. At j = 3, (3 - 1) % 2 is 0 and skipStep is 2, dropping indexes 2
                    // and 3. At j = 2 the remainder is 1 and skipStep is 1, dropping index 2 only.
                    // At j = 0 the C# remainder of -1 is -1, so skipStep is 3 and removal starts
                    // at index 0.
                    skipStep = 2 - ((j - 1) % 2);
                    if (skipStep == 2)
                    {
                        skipIndex = j - 1;
                        // The attribute name paired with the date is kept in dateAttribute, so the
                        // tag-name branch below can compare that attribute with the formatted date.
                        dateAttribute = stepParts[j - 1];
                    }
                    else
                    {
                        skipIndex = j;
                    }
                    break;
                }
                j += 1;
            }
            // When a date part was found, the definition is rebuilt without it so the remaining
            // parts can be matched as plain name/value pairs.
            if (skipIndex > -1)
            {
                string errorMessage = "";
                // stepParts is passed by ref with skipIndex and skipStep, and the definition below
                // is rebuilt from whatever it holds afterwards.
                FileManager.RemoveArrayMembers(ref stepParts, skipIndex, skipStep, ref errorMessage);
                pElementDef = "";
                string pathSep = SEPARATOR;
                // Joins the parts as name=value pairs divided by SEPARATOR: [tagname, TD] becomes
                // "tagname=" then "tagname=TD" plus SEPARATOR, and the trailing separator is cut
                // off at the end.
                foreach (string i in stepParts)
                {
                    if (pathSep == SEPARATOR)
                    {
                        pathSep = "=";
                    }
                    else
                    {
                        pathSep = SEPARATOR;
                    }
                    pElementDef += i + pathSep;
                }
                pElementDef = pElementDef.Substring(0, pElementDef.Length - pathSep.Length);
            }
            // Direct scan is used only when the remaining definition starts with tagname and the
            // date was a value; each element of that tag inside pContainer is then compared on
            // dateAttribute with the formatted date, and the first equal one wins.
            if (stepParts[0].ToLower() == "tagname" && dateAttribute != "")
            {
                HtmlElementCollection nextStepElemsByTagName = pContainer.GetElementsByTagName(stepParts[1]);
                foreach (HtmlElement i in nextStepElemsByTagName)
                {
                    if (i.GetAttribute(dateAttribute) == Date.ToString(DateValueFormat))
                    {
                        result = true;
                        DateElem = i;
                        break;
                    }
                }
            }
            else
            {
                // Otherwise GetInnerElement gets the rebuilt definition and the formatted date;
                // DateElem is still null at this point, so that is what it receives as its element
                // argument.
                HtmlElement nextDateElem = GetInnerElement(pElementDef, DateElem, Date.ToString(DateValueFormat));
                if (nextDateElem != null)
                {
                    result = true;
                    DateElem = nextDateElem;
                }
            }
            if (result)
            {
                // pAction may list several event names divided by SEPARATOR, and they are invoked
                // in that order on the matched element.
                string[] nextActionEvents = pAction.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string i in nextActionEvents)
                {
                    DateElem.InvokeMember(i);
                }
            }
            else
            {
                // The log and the message box always show the date as dd/MM/yyyy, whatever format
                // was used for matching.
                _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "No data available for date " + Date.ToString("dd/MM/yyyy"));
                MessageBox.Show("לא נמצאו נתונים לתאריך המבוקש (" + Date.ToString("dd/MM/yyyy") + ").", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                _ReturnCode = ReturnCode.CannotFindStartDate;
            }
            return result;
        }

        /// <summary>
        /// Joins the ToString of each row on its own line with no trailing newline, so two rows
        /// give "a" + NewLine + "b". A null or empty list gives "". Each item is cast to RowData by
        /// the foreach, so any other item type throws InvalidCastException.
        /// </summary>
        private string BuildResultString(ArrayList pData)
        {
            if (pData == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(pData.Count);
            foreach (RowData j in pData)
            {
                sb.AppendLine(j.ToString());
            }
            if (sb.Length > 0)
            {
                // AppendLine ends every row with Environment.NewLine; the final one is removed.
                if (sb.ToString().EndsWith(Environment.NewLine))
                {
                    return sb.ToString().Remove(sb.ToString().Length - Environment.NewLine.Length);
                }
                else
                {
                    return sb.ToString();
                }
            }
            return "";
        }

        private HtmlElement GetElementByAttributesAndAccount(string[] attributes, ref bool found, bool currentFrame)
        {
            HtmlElement result = null;
            bool hasAccount = false;
            for (int attributeCounter = 0; attributeCounter < attributes.Length; attributeCounter++)
            {
                // Only odd indexes are checked because attributes alternate name, value, name,
                // value.
                if (attributeCounter % 2 != 0)
                {
                    string attribute = attributes[attributeCounter];
                    if (attribute.StartsWith("@AccountNumber(\"") && attribute.EndsWith("\")"))
                    {
                        int arrPos = attribute.IndexOf('(');
                        if (arrPos == -1)
                        {
                            _Logger.Log("Navigation.GetElementByAttributesAndAccount", LoggingEventLevel.Error, "could not find '(' in attribute: " + attribute);
                            return null;
                        }
                        hasAccount = true;
                        int arrEndPos = attribute.IndexOf(')', arrPos);
                        // Takes the mask between (" and "): for @AccountNumber("branch-00-0000"),
                        // arrPos is 14 and the mask is branch-00-0000.
                        string accountMask = attribute.Substring(arrPos + 2, arrEndPos - 1 - (arrPos + 2));
                        int accountMaskLength = accountMask.Length;
                        // Each mask part that starts with a digit is filled from the account part
                        // at the same position counted from the right end. With _AccountNumber
                        // 12-3456, offset 3 - 2 = 1, so 00 takes 12 and 0000 takes 3456, giving
                        // branch-12-3456. The account part is the format string and the mask part
                        // its argument, so without braces the account part comes back unchanged.
                        // An empty mask part, as from "--", makes char.IsNumber throw.
                        string[] accountMasks = _AccountNumber.Split(new char[2] { '-', ' ' });
                        string[] inAttrAccountPart = accountMask.Split(new char[1] { '-' });
                        string accountSubstring = "";
                        int inAttrAccountPartCounter = 0;
                        attribute = "";
                        foreach (string inAttrAccountSubPart in inAttrAccountPart)
                        {
                            if (char.IsNumber(inAttrAccountSubPart, 0))
                            {
                                if (inAttrAccountPartCounter >= inAttrAccountPart.Length - accountMasks.Length)
                                {
                                    // An account part longer than its mask part cannot fit, so the
                                    // lookup is given up with null.
                                    if (accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length].Length > inAttrAccountSubPart.Length)
                                    {
                                        _Logger.Log("Navigation.GetElementByAttributesAndAccount", LoggingEventLevel.Error, "account number is not in correct format!");
                                        return null;
                                    }
                                    // A shorter account part shrinks the final length: mask part
                                    // 000000 with account part 3456 removes 2 from
                                    // accountMaskLength, so the joined text is cut to the real
                                    // width.
                                    if (accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length].Length < inAttrAccountSubPart.Length)
                                    {
                                        accountMaskLength -= (inAttrAccountSubPart.Length - accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length].Length);
                                        accountSubstring = inAttrAccountSubPart.Substring(0, accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length].Length);
                                        attribute += string.Format(accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length], accountSubstring) + '-';
                                    }
                                    else
                                    {
                                        attribute += string.Format(accountMasks[inAttrAccountPartCounter - inAttrAccountPart.Length + accountMasks.Length], inAttrAccountSubPart) + '-';
                                    }
                                }
                                else
                                {
                                    attribute += inAttrAccountSubPart + '-';
                                }
                            }
                            else
                            {
                                attribute += inAttrAccountSubPart + '-';
                            }
                            inAttrAccountPartCounter++;
                        }
                        // Cutting at accountMaskLength also drops the '-' that each part appended:
                        // branch-12-3456- cut at 14 gives branch-12-3456.
                        attribute = attribute.Remove(accountMaskLength);
                        // The caller's array is changed in place, so it keeps the resolved account
                        // text after this call.
                        attributes[attributeCounter] = attribute;
                    }
                }
            }
            ArrayList collected = GetElementsByAttributes(attributes, currentFrame);
            if (hasAccount && collected.Count == 1)
            {
                found = true;
                result = (HtmlElement)collected[0];
                return result;
            }
            // Reached when no account value was given, or when the lookup returned zero or several
            // elements; result stays null if no text contains the account.
            foreach (HtmlElement i in collected)
            {
                if (i.InnerText.Contains(_AccountNumber))
                {
                    found = true;
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an element id from a definition of the form
        /// &amp;Navigation...@AccountNumber("mask") and looks it up with GetElementById. Mask parts
        /// starting with a digit are filled from the right-aligned account parts as in
        /// GetElementByAttributesAndAccount, but without any length check. A definition not of this
        /// form leaves newId empty for the lookup.
        /// </summary>
        private HtmlElement GetElementByDynamicId(string elementDef, bool inCurrentFrame, bool writeWarningToLog)
        {
            string newId = "";
            // The '@' is searched from index 10, inside the "&Navigation" prefix; with no '@',
            // IndexOf gives -1 and Substring(0) is the whole string, which fails the AccountNumber
            // test.
            if (elementDef.StartsWith("&Navigation") && elementDef.Substring(elementDef.IndexOf("@", 10) + 1).StartsWith("AccountNumber(\"") && elementDef.EndsWith("\")"))
            {
                int arrPos = elementDef.IndexOf('(');
                if (arrPos > -1)
                {
                    int arrEndPos = elementDef.IndexOf(')', arrPos);
                    string idPart = elementDef.Substring(arrPos + 2, arrEndPos - 1 - (arrPos + 2));
                    string[] accountMasks = _AccountNumber.Split(new char[2] { '-', ' ' });
                    string[] idAccountParts = idPart.Split(new char[1] { '-' });
                    int idAccountPartCounter = 0;
                    foreach (string idAccSubPart in idAccountParts)
                    {
                        if (char.IsNumber(idAccSubPart, 0))
                        {
                            if (idAccountPartCounter >= idAccountParts.Length - accountMasks.Length)
                            {
                                // With _AccountNumber 12-3456 and mask row-00-0000 the id becomes
                                // row-12-3456, since each account part used as a format string
                                // without braces comes back as itself.
                                newId += string.Format(accountMasks[idAccountPartCounter - idAccountParts.Length + accountMasks.Length], idAccSubPart) + '-';
                            }
                            else
                            {
                                newId += idAccSubPart + '-';
                            }
                        }
                        else
                        {
                            newId += idAccSubPart + '-';
                        }
                        idAccountPartCounter++;
                    }
                    // Drops the '-' appended after the last part.
                    newId = newId.Remove(newId.Length - 1);
                }
            }
            return GetElementById(newId, inCurrentFrame, writeWarningToLog);
        }

        //
        // Saves the document text and its frames to a text file.
        // returns the text file name where data was written
        //
        private string SaveDocumentText(string pCallerId, LoggingEventLevel pLogLevel, bool pReplace)
        {
            // The file holds the main document text followed, for each frame of the main window,
            // by a header line with the frame's name and title and then the frame's HTML element
            // markup.
            StringBuilder txt = new StringBuilder(_WebBrowser.DocumentText);
            foreach (HtmlWindow i in _WebBrowser.Document.Window.Frames)
            {
                txt.AppendLine("Frame name: " + i.Name + "; Frame doc title: " + i.Document.Title);
                txt.AppendLine(i.Document.GetElementsByTagName("HTML")[0].OuterHtml);
            }
            // The logger picks the file name; pReplace is passed through to it, and the name is
            // returned to the caller.
            string filename = _Logger.SaveToTextFile(txt.ToString(), pReplace);
            return filename;
        }

        /// <summary>
        /// Writes the page text and then the outer HTML of a chosen set of elements to a file, and
        /// logs the file name under pCallerId at pLogLevel. pParentDescendants takes priority: with
        /// a tag name it takes the tag's elements under _PrevStepElem, and without one only
        /// _PrevStepElem's direct children. A tag name with inCurrentFrame uses the current
        /// document. Any other case falls through to all elements, from the current document or
        /// from each frame.
        /// </summary>
        private void SaveElementsAsText(string pCallerId, LoggingEventLevel pLogLevel, bool pReplace, bool inCurrentFrame, bool pParentDescendants, string pTagName)
        {
            StringBuilder txt = new StringBuilder(_WebBrowser.DocumentText);
            HtmlElementCollection documentElements = null;
            if (!string.IsNullOrEmpty(pTagName))
            {
                if (pParentDescendants)
                {
                    documentElements = _PrevStepElem.GetElementsByTagName(pTagName);
                }
                else if (inCurrentFrame)
                {
                    documentElements = _WebBrowser.Document.GetElementsByTagName(pTagName);
                }
            }
            else if (pParentDescendants)
            {
                documentElements = _PrevStepElem.Children;
            }
            // documentElements is still null when a tag name is given with neither
            // pParentDescendants nor inCurrentFrame, and also when neither flag nor tag name is
            // given; the tag name, if any, is then applied per frame.
            if (documentElements == null)
            {
                // Not (parent descendants or document elements by tag name)
                if (inCurrentFrame)
                {
                    // All document elements (regardless of tag name)
                    documentElements = _WebBrowser.Document.All;
                    foreach (HtmlElement i in documentElements)
                    {
                        if (i != null && !string.IsNullOrEmpty(i.OuterHtml))
                        {
                            txt.AppendLine(i.OuterHtml);
                        }
                    }
                }
                else
                {
                    // All nested frame document elements
                    foreach (HtmlWindow j in _WebBrowser.Document.Window.Frames)
                    {
                        txt.AppendLine("Frame name: " + j.Name + "; Frame doc title: " + j.Document.Title);
                        if (string.IsNullOrEmpty(pTagName))
                        {
                            // Frame document elements
                            documentElements = j.Document.All;
                        }
                        else
                        {
                            // Frame document elements by tag name
                            documentElements = j.Document.GetElementsByTagName(pTagName);
                        }
                        foreach (HtmlElement i in documentElements)
                        {
                            if (i != null && !string.IsNullOrEmpty(i.OuterHtml))
                            {
                                txt.AppendLine(i.OuterHtml);
                            }
                        }
                    }
                }
            }
            else
            {
                // The chosen collection: parent descendants, or document elements by tag name
                foreach (HtmlElement i in documentElements)
                {
                    // Elements with null or empty outer HTML are skipped so the file holds no
                    // blank lines for them.
                    if (i != null && !string.IsNullOrEmpty(i.OuterHtml))
                    {
                        txt.AppendLine(i.OuterHtml);
                    }
                }
            }
            string filename = _Logger.SaveToTextFile(txt.ToString(), pReplace);
            _Logger.Log(pCallerId, pLogLevel, "Saved elements to file " + filename);
        }

        /// <summary>
        /// Finds the single element matching elementDef among _PrevStepElem's children and sets its
        /// text from the account. An empty action writes _AccountNumber itself. Otherwise action is
        /// the id of a list whose first OPTION child with a value starting with _AccountNumber
        /// supplies the text. Returns found; exceptions are logged and give false.
        /// </summary>
        private bool SetElementTextByAccount(string elementDef, string action)
        {
            string[] pathParts = elementDef.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            bool found = false;
            try
            {
                ArrayList elements = GetElementByAttributes(_PrevStepElem.Children, pathParts, ref found, true, ElementAssociation.PrevStepElemAny);
                HtmlElement accountEntry = null;
                // Only one exact match is used; with several matches accountEntry stays null and
                // nothing is written.
                if (found && elements.Count == 1)
                {
                    accountEntry = (HtmlElement)elements[0];
                }
                if (accountEntry != null)
                {
                    if (string.IsNullOrEmpty(action))
                    {
                        // Set value as account number
                        accountEntry.InnerText = _AccountNumber;
                    }
                    else
                    {
                        // Set value by account match
                        found = false;
                        HtmlElement accountsParent = GetElementById(action, false, true);
                        if (accountsParent != null)
                        {
                            foreach (HtmlElement i in accountsParent.Children)
                            {
                                if (i.TagName.ToUpper() == "OPTION" && i.GetAttribute("value").StartsWith(_AccountNumber))
                                {
                                    accountEntry.InnerText = i.InnerText;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SetElementTextByAccount", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return found;
        }

        /// <summary>
        /// Sets one attribute on every element matched by elementDef under _PrevStepElem to a true
        /// or false value, depending on whether a child of that element holds text starting with
        /// _AccountNumber. Returns true only if at least one element got the true value. An element
        /// with no matching child stops the method with false, leaving attributes already set on
        /// earlier elements in place.
        /// </summary>
        private bool SetElementAttributesByIfAccount(string elementDef, string action)
        {
            string[] pathParts = elementDef.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
            bool found = false;
            try
            {
                // action has the form attr=If(child.name.value=accountNumber,true,false). The
                // attribute is the text before the first '='; the condition before the first ','
                // holds the path to a child of each element and, after its '=', the value.
                string toAttribute = action.Substring(0, action.IndexOf('='));
                // For disabled=If(child.name.value=accountNumber,on,off), toAttribute is disabled
                // and value starts as child.name.value=accountNumber,on,off).
                string value = action.Substring(action.IndexOf('(') + 1);
                string trueValue = value.Substring(value.IndexOf(',') + 1, value.LastIndexOf(',') - value.IndexOf(',') - 1);
                string falseValue = value.Substring(value.LastIndexOf(',') + 1, value.IndexOf(')') - value.LastIndexOf(',') - 1);
                // value becomes the text between the first '=' and the first ',', accountNumber in
                // the example; only that literal turns on the comparison below.
                value = value.Substring(value.IndexOf('=') + 1, value.IndexOf(',') - value.IndexOf('=') - 1);
                ArrayList elements = GetElementByAttributes(_PrevStepElem.Children, pathParts, ref found, false, ElementAssociation.PrevStepElemAny);
                // found is reset so it reflects the per-element child lookups rather than the
                // outer lookup.
                found = false;
                // The condition path, child.name.value in the example, splits on '.' and '"' into
                // [child, name, value].
                string[] formParts = action.Substring(action.IndexOf('(') + 1, action.IndexOf('=', action.IndexOf('(')) - action.IndexOf('(') - 1).Split(new char[] { '.', '"' }, StringSplitOptions.RemoveEmptyEntries);
                string[] pathPartsPerElement = new string[] { };
                int i = 0;
                bool valid = false;
                // The name/value pairs after "child" find the child that holds the account.
                if (formParts[0].StartsWith("child"))
                {
                    // Drops the leading child part, leaving [name, value] as the name/value pair
                    // that locates each element's account child.
                    pathPartsPerElement = new string[formParts.Length - 1];
                    Array.Copy(formParts, 1, pathPartsPerElement, 0, pathPartsPerElement.Length);
                }
                HtmlElement setElement = null;
                ArrayList elementsPerSet = new ArrayList();
                foreach (HtmlElement j in elements)
                {
                    setElement = j;
                    i += 1;
                    // Each element's own children are searched, so the account child is tied to
                    // the element whose attribute is set.
                    elementsPerSet = GetElementByAttributes(setElement.Children, pathPartsPerElement, ref found, true, ElementAssociation.NULL);
                    if (elementsPerSet.Count == 0)
                    {
                        _Logger.Log("Navigation.SetElementAttributesByIfAccount", LoggingEventLevel.Error, "No match for " + elementDef + " found");
                        return false;
                    }
                    
                    // Only the first child match is compared with the account.
                    HtmlElement accEntry = (HtmlElement)elementsPerSet[0];
                    if (found && value == "accountNumber")
                    {
                        if (accEntry.InnerText.StartsWith(_AccountNumber))
                        {
                            setElement.SetAttribute(toAttribute, trueValue);
                            valid = true;
                        }
                        else
                        {
                            setElement.SetAttribute(toAttribute, falseValue);
                        }
                    }
                }
                // The loop has no break and every early exit returns, so i equals elements.Count
                // here and the result is true exactly when some element got trueValue.
                found = valid && i == elements.Count;
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SetElementAttributesByIfAccount", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return found;
        }

        /// <summary>
        /// Writes a date into the element's Value attribute in a form chosen by action. Empty
        /// action writes pDateForAssignmt as yyyy-MM-dd. A quoted action swaps a date inside the
        /// current value. A (unit n) ("format") action writes a month-shifted date. Another
        /// parenthesised name writes the date into that attribute in the format detected from the
        /// current value. Any exception, such as too short a value, is logged and gives false.
        /// </summary>
        private bool SetElementValueByDate(string action, HtmlElement pElem, DateTime pDateForAssignmt)
        {
            string currentDate;
            DateTime originalDate;
            string dateFormat = "";
            string toAttribute = "";
            try
            {
                currentDate = pElem.GetAttribute("Value");
                if (!string.IsNullOrEmpty(action))
                {
                    if (action.StartsWith("\""))
                    {
                        // The action text marks where the old date sits: the 10 characters after
                        // its first occurrence in the current value are parsed as a date using the
                        // current culture.
                        originalDate = DateTime.Parse(currentDate.Substring(currentDate.IndexOf(action) + action.Length, 10));
                        // Every copy of the old date, in both yyyy-MM-dd and dd/MM/yyyy form, is
                        // replaced by the new date, leaving the rest of the value as it was.
                        currentDate = currentDate.Replace(originalDate.ToString("yyyy-MM-dd"), pDateForAssignmt.ToString("yyyy-MM-dd"));
                        currentDate = currentDate.Replace(originalDate.ToString("dd/MM/yyyy"), pDateForAssignmt.ToString("dd/MM/yyyy"));
                    }
                    else if (action.StartsWith("("))
                    {
                        int directiveNumber = 0;
                        // The number sits between the first space and the first ')': for (MM -1)
                        // ("MMM") it is -1. For (Value) there is no space, so the text read is
                        // (Value and the parse fails.
                        if (int.TryParse(action.Substring(action.IndexOf(' ') + 1, action.IndexOf(")") - action.IndexOf(' ') - 1), out directiveNumber))
                        {
                            dateFormat = action.Substring(action.LastIndexOf("(\"") + 2, action.LastIndexOf("\")") - action.LastIndexOf("(\"") - 2);
                            // Only the MM unit is handled; with any other unit currentDate keeps
                            // the element's value as read.
                            if (action.Substring(1, action.IndexOf(' ') - 1) == "MM")
                            {
                                // action = "(MM -1) (\"MMM\")"
                                currentDate = pDateForAssignmt.AddMonths(directiveNumber).ToString(dateFormat);
                            }
                        }
                        else
                        {
                            // action = "(Value)"
                            toAttribute = action.Substring(action.IndexOf("(") + 1, action.IndexOf(")") - action.IndexOf("(") - 1);
                            dateFormat = "";
                            // The format follows the current value: slashes at indexes 2 and 5
                            // give dd/MM/ plus one y per remaining character, so a 10-character
                            // value gives dd/MM/yyyy and an 8-character one dd/MM/yy. Dashes at 4
                            // and 7 give yyyy-MM-dd. Otherwise the format stays empty and ToString
                            // uses the general date format.
                            if (currentDate[2] == '/' && currentDate[5] == '/')
                            {
                                dateFormat = "dd/MM/" + new string('y', currentDate.Length - 6);
                            }
                            else if (currentDate[4] == '-' && currentDate[7] == '-')
                            {
                                dateFormat = "yyyy-MM-dd";
                            }
                            pElem.SetAttribute(toAttribute, pDateForAssignmt.ToString(dateFormat));
                        }
                    }
                    // currentDate holds the rewritten text for the quoted and MM forms and the
                    // element's Value as read for every other form.
                    pElem.SetAttribute("Value", currentDate);
                    _Logger.Log("Navigation.SetElementValueByDate", LoggingEventLevel.Information, currentDate);
                }
                else
                {
                    pElem.SetAttribute("Value", pDateForAssignmt.ToString("yyyy-MM-dd"));
                    _Logger.Log("Navigation.SetElementValueByDate", LoggingEventLevel.Information, pDateForAssignmt.ToString("yyyy-MM-dd"));

                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SetElementValueByDate", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks, from a list element named in action, the LI whose text equals today plus
        /// _DaysForStartDate in the given format, and writes that LI's zero-based index into
        /// pElem's Value. Non-LI children are skipped and not counted, so with LI texts A, B, C a
        /// match on C writes 2. Returns false when the list or a matching LI is missing, and true
        /// without setting anything when action is empty or has no SEPARATOR.
        /// </summary>
        private bool SetElementValueByStartDateList(string action, HtmlElement pElem, DateTime pDateForAssignmt)
        {
            string targetDateJS;
            HtmlElement targetElem;
            int targetSetNum;
            try
            {
                pElem.GetAttribute("Value");
                if (!string.IsNullOrEmpty(action) && action.Contains(SEPARATOR))
                {
                    // action = "listId &BankNavigationSeparator (\"MMMM yyyy\")" => set value to the index of the LI whose text is the start date in that format
                    targetDateJS = action.Substring(action.IndexOf("(\"") + "(\"".Length, action.IndexOf("\")", action.IndexOf("(\"")) - action.IndexOf("(\"") - "(\"".Length);
                    // The format string from inside (" ") is replaced by the formatted start date
                    // itself.
                    targetDateJS = DateTime.Now.AddDays(_DaysForStartDate).ToString(targetDateJS);
                    // The list id is the trimmed text before the first SEPARATOR.
                    targetElem = GetElementById(action.Substring(0, action.IndexOf(SEPARATOR)).Trim(), true, true);
                    if (targetElem != null)
                    {
                        targetSetNum = 0;
                        foreach (HtmlElement i in targetElem.Children)
                        {
                            if (i.TagName.ToUpper() == "LI")
                            {
                                if (i.InnerText == targetDateJS)
                                {
                                    pElem.SetAttribute("Value", targetSetNum.ToString());
                                    Logger.Log("Navigation.SetElementValueByStartDateList", LoggingEventLevel.Information, "Set value " + targetSetNum.ToString() + " as index of LI where found " + targetDateJS);
                                    return true;
                                }
                                targetSetNum += 1;
                            }
                        }
                    }
                    // No list, or no LI with the start date: nothing was set.
                    return false;
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SetElementValueByStartDateList", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks one OPTION of the select pElem with the attribute pair at the start of action,
        /// chosen by comparing option texts with pDateForAssignmt, then fires onchange. With
        /// Init[n], option n holds a date read with the format, and options listed under Others are
        /// chosen by day gaps of 30 and 60. Otherwise an option is chosen whose text equals the
        /// date in the given format. With no match it logs, shows a message box, sets _ReturnCode,
        /// calls StopProcess(-1) and returns false.
        /// </summary>
        private bool SelectElementByDate(string action, HtmlElement pElem, DateTime pDateForAssignmt)
        {
            string regexPattern;
            Regex regex;
            string[] pathParts;
            bool hasInitialIndex;
            int initialIndex = 0;
            string initialDateFormat;
            string[] othersStr;
            string othersDates;
            DateTime otherDateObj, dateObj;
            TimeSpan diff;
            int i;
            try
            {
                // this action is based on the premise that the menu option's text has some date value which we can interpret
                regexPattern = "^\\w+=\"\\w+\"";
                // The pattern needs a word, '=', and a quoted word at the very start, such as
                // value="S"; spaces around '=' fail it.
                regex = new Regex(regexPattern);
                // action = 'value="S" &BankNavigationSeparator Init[0]("dd/MM/yy") &BankNavigationSeparator Others={"30","60"}'
                if (!regex.IsMatch(action))
                {
                    _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "expecting action to start with an attribute definition in \"x=y\" syntax");
                    return false;
                }
                // The part before the first SEPARATOR must be a single attr="value" pair, read
                // without its quotes. It is what marks the chosen option.
                pathParts = action.Substring(0, action.IndexOf(SEPARATOR)).Split(new char[] { '=', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (pathParts.Length != 2)
                {
                    _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "expecting action to start with an attribute definition in \"x=y\" syntax");
                    return false;
                }
                // Three or more SEPARATOR parts, as in the example with Init and Others, switch on
                // the initial-index mode.
                hasInitialIndex = action.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries).Length > 2;
                if (hasInitialIndex)
                {
                    // need initial index
                    if (!action.Contains("Init[") || !action.Contains("(\""))
                    {
                        _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "expecting action to have an initial format definition in 'Init[n](\"dd/MM/yy\")' syntax");
                        return false;
                    }
                    // The index is the integer between Init[ and the next ]; Init[0] gives 0.
                    if (!int.TryParse(action.Substring(action.IndexOf("Init[") + "Init[".Length, action.IndexOf("]", action.IndexOf("Init[")) - action.IndexOf("Init[") - "Init[".Length), out initialIndex))
                    {
                        _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "expecting action to have an initial index definition in \"Init[n]\" syntax");
                        return false;
                    }
                    // Both branches take the text inside the first (" "), so in the example with
                    // Init[0]("dd/MM/yy") the format is dd/MM/yy.
                    initialDateFormat = action.Substring(action.IndexOf("(\"") + "(\"".Length, action.IndexOf("\")", action.IndexOf("(\"")) - action.IndexOf("(\"") - "(\"".Length);
                }
                else
                {
                    initialDateFormat = action.Substring(action.IndexOf("(\"") + "(\"".Length, action.IndexOf("\")", action.IndexOf("(\"")) - action.IndexOf("(\"") - "(\"".Length);
                }
                if (initialDateFormat == string.Empty)
                {
                    _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "expecting action to have an initial format definition in '(\"dd/MM/yy\")' syntax");
                    return false;
                }
                othersStr = null;
                othersDates = "";
                diff = new TimeSpan();
                i = 0;
                if (hasInitialIndex)
                {
                    // Others={"30","60"} yields the text 30","60, split on quotes and commas into
                    // [30, 60]; fewer than two entries make othersStr[1] throw when reached, which
                    // gives false.
                    regexPattern = action.Substring(action.IndexOf("Others={\"") + "Others={\"".Length, action.IndexOf("\"}", action.IndexOf("Others={\"")) - action.IndexOf("Others={\"") - "Others={\"".Length);
                    othersStr = regexPattern.Split(new char[2] { '"', ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                // i counts every child, not only OPTIONs, and break skips its increment, so after
                // the loop i is the matched child's index; with no match it equals Children.Count.
                foreach (HtmlElement j in pElem.Children)
                {
                    if (j.TagName.ToUpper() == "OPTION")
                    {
                        // The attribute is cleared on each option examined, up to and including
                        // the matched one, before it may be set again; options after the match are
                        // not touched.
                        j.SetAttribute(pathParts[0], "");
                        othersDates += j.InnerText + ", ";
                        if (hasInitialIndex)
                        {
                            // initialIndex is compared with i, so it counts non-OPTION children
                            // too.
                            if (i == initialIndex)
                            {
                                // check it out according to general date pattern (our "format" replaced with numbers)
                                regexPattern = initialDateFormat.Replace('M', 'd').Replace('y', 'd');
                                regexPattern = regexPattern.Replace("d", "\\d");
                                regex = new Regex(regexPattern);
                                Match matchedPattern = regex.Match(j.InnerText);
                                if (matchedPattern.Success)
                                {
                                    // The matched text is parsed exactly with the format under the
                                    // culture named by _culture.
                                    otherDateObj = DateTime.ParseExact(matchedPattern.Value, initialDateFormat, CultureInfo.CreateSpecificCulture(_culture).DateTimeFormat);
                                    // The option's day, or the month's last day if shorter, is
                                    // placed in the assignment date's year and month. diff is then
                                    // the gap between the option date and the wanted date.
                                    dateObj = new DateTime(pDateForAssignmt.Year, pDateForAssignmt.Month, Math.Min(otherDateObj.Day, DateTime.DaysInMonth(pDateForAssignmt.Year, pDateForAssignmt.Month)));
                                    // If the option's date lies 30 days after dateObj, diff.Days
                                    // is 30; zero selects this option at once. diff stays as
                                    // computed here and is read by the Others checks on later
                                    // options.
                                    diff = otherDateObj - dateObj;
                                    if (diff.Days == 0)
                                    {
                                        j.SetAttribute(pathParts[0], pathParts[1]);
                                        break;
                                    }
                                }
                            }
                            else if (j.InnerText == othersStr[0] && FileManager.RoundOff(diff.Days) == 30)
                            {
                                j.SetAttribute(pathParts[0], pathParts[1]);
                                break;
                            }
                            else if (j.InnerText == othersStr[1] && FileManager.RoundOff(diff.Days) == 60)
                            {
                                j.SetAttribute(pathParts[0], pathParts[1]);
                                break;
                            }
                        }
                        else
                        {
                            // A format holding a culture, as in ("MMMM yyyy","fr-FR"), is the text
                            // MMMM yyyy","fr-FR and splits into the format and the culture name.
                            string[] dateFormatParts = initialDateFormat.Split(new string[] { "\",\"" }, StringSplitOptions.RemoveEmptyEntries);
                            if (dateFormatParts.Length == 1)
                            {
                                if (initialDateFormat == "yyyy")
                                {
                                    // year option => list it with the word for year in front
                                    othersDates = othersDates.Replace(j.InnerText, "שנת " + j.InnerText);
                                }
                                // single format is used
                                if (j.InnerText == pDateForAssignmt.ToString(initialDateFormat))
                                {
                                    j.SetAttribute(pathParts[0], pathParts[1]);
                                    break;
                                }
                            }
                            else    // date format has a specific culture info (second value of split)
                            {
                                if (j.InnerText == pDateForAssignmt.ToString(dateFormatParts[0], CultureInfo.CreateSpecificCulture(dateFormatParts[1])))
                                {
                                    j.SetAttribute(pathParts[0], pathParts[1]);
                                    break;
                                }
                            }
                        }
                    }
                    i += 1;
                }
                // A value below Children.Count means a break happened, so an option was marked.
                if (i < pElem.Children.Count)
                {
                    Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Information, "Selected option " + i.ToString() + " by date");
                    pElem.InvokeMember("onchange");
                }
                else
                {
                    // The trailing ", " is trimmed off the option list.
                    Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, "No matching option for date " + pDateForAssignmt.ToString("dd/MM/yyyy") + ". Available options: " + othersDates.TrimEnd(',', ' '));
                    MessageBox.Show("לא נמצאה בחירה המתאימה לתאריך המבוקש (" + pDateForAssignmt.ToString("dd/MM/yyyy") + ").\nאפשרויות הבחירה הן:\n" + othersDates.TrimEnd(',', ' ') + ".", _Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    _ReturnCode = ReturnCode.CannotFindStartDate;
                    StopProcess(-1);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SelectElementByDate", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true whenever no exception occurs, even when an odd count other than one leaves
        /// pElem untouched.
        /// </summary>
        private bool SetElementAttributes(string pAction, HtmlElement pElem)
        {
            // pAction is several assignments of value to attributes
            // separated by equal (=) => left side of equality is attribute,
            // right side of equality is value to be assigned to attribute
            // different assignments are separated from each other by SEPARATOR
            string[] AttrsAndValues;
            int i;
            try
            {
                // AttrsAndValues contains odd indexes = values
                AttrsAndValues = pAction.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                // now action has attributes and values => count should be even
                if (AttrsAndValues.Length % 2 == 0)
                {
                    // set attributes with even indexes as attribute names, and odd indexes as attribute values
                    for (i = 0; i < AttrsAndValues.Length - 1; i += 2)
                    {
                        pElem.SetAttribute(AttrsAndValues[i], AttrsAndValues[i + 1]);
                    }
                    _Logger.Log("Navigation.SetElementAttributes", LoggingEventLevel.Information, pAction);
                }
                else if (AttrsAndValues.Length == 1)
                {
                    // single entry "StartDate" or "EndDate": set the date value in the format of the element's current value
                    string elemValue = pElem.GetAttribute("value");
                    string dateFormat = "";
                    int dateFormatLength = elemValue.Length;
                    if (AttrsAndValues[0].EndsWith("Date"))
                    {
                        // Length 8 gives dd?MM?yy using the characters at 2 and 5 as separators;
                        // length 14 takes three-character separators at 2 to 4 and 7 to 9 with a
                        // four-digit year; any other length gives dd?MM?yyyy. A '/' taken into the
                        // format stands for the current culture's date separator when formatting.
                        switch (dateFormatLength)
                        {
                            case 8:
                                dateFormat = "dd" + elemValue.Substring(2, 1) + "MM" + elemValue.Substring(5, 1) + "yy";
                                break;
                            case 14:
                                dateFormat = "dd" + elemValue.Substring(2, 3) + "MM" + elemValue.Substring(7, 3) + "yyyy";
                                break;
                            default:
                                dateFormat = "dd" + elemValue.Substring(2, 1) + "MM" + elemValue.Substring(5, 1) + "yyyy";
                                break;
                        }
                        if (AttrsAndValues[0] == "StartDate")
                        {
                            // The start date is formatted once, in the first field's format, and
                            // reused for every later StartDate field.
                            if (string.IsNullOrEmpty(_BankPagesStartDate))
                            {
                                _BankPagesStartDate = DateTime.Now.AddDays(_DaysForStartDate).ToString(dateFormat);
                            }
                            pElem.SetAttribute("value", _BankPagesStartDate);
                        }
                        if (AttrsAndValues[0] == "EndDate")
                        {
                            // The end date is recomputed on every call; an entry ending in Date
                            // that is neither name sets nothing but is still logged.
                            pElem.SetAttribute("value", DateTime.Now.AddDays(_DaysForEndDate).ToString(dateFormat));
                        }
                        _Logger.Log("Navigation.SetElementAttributes", LoggingEventLevel.Information, "Changed date value on " + (string.IsNullOrEmpty(pElem.Id) ? "element" : pElem.Id) + " from " + elemValue + " to " + pElem.GetAttribute("value"));
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Log("Navigation.SetElementAttributes", LoggingEventLevel.Error, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs the element's current values for the attribute names in action, joined by
        /// SEPARATOR, then logs action itself, so the two can be compared in the log; nothing is
        /// compared or changed here. With fewer than two parts, values stays empty, LastIndexOf
        /// gives -1 and Substring throws, which is caught and logged.
        /// </summary>
        private void ValidateElementAttributes(string action, HtmlElement pElem)
        {
            try
            {
                string values = "";
                string[] AttrsAndValues = action.Split(new string[] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                // Only even indexes are read, since they hold the attribute names; the required
                // values at odd indexes appear only in the second log line.
                for (int i = 0; i < AttrsAndValues.Length - 1; i += 2)
                {
                    values += pElem.GetAttribute(AttrsAndValues[i]) + SEPARATOR;
                }
                values = values.Substring(0, values.LastIndexOf(SEPARATOR));
                _Logger.Log("Navigation.ValidateElementAttributes", LoggingEventLevel.Information, "result=" + values);
                _Logger.Log("Navigation.ValidateElementAttributes", LoggingEventLevel.Information, "requir=" + action);
            }
            catch (Exception ex)
            {
                _Logger.Log("ValidateElementAttributes", LoggingEventLevel.Error, ex.Message);
            }
        }
    }
}
