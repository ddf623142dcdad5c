/*
 * Matches browser elements against name/value attribute lists and reads the rows of an HTML table,
 * table section or list into RowData objects for one page. GetDataFromTablePage locates the
 * container from _TableParameters, maps each MSHTML row back to its WinForms HtmlElement with
 * GetRowAsHtmlElement, and hands it to GetDataFromTableRow. That method applies the row-select
 * parameters, builds the RowData, amends cells through AmmendRow and reads the balance. A row
 * check can raise a flag that clears every row gathered earlier on the page, and a false row
 * result stops reading but keeps what was gathered. Failures found by these checks are logged and
 * reported by setting _ReturnCode to ErrorGettingPages.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using mshtml;

namespace DorraLix
{
    public partial class Navigation
    {
        /// <summary>
        /// Returns true when elem satisfies every name/value pair in attributes, a flat array read
        /// two entries at a time, so { "className", "row", "id", "^t" } holds two pairs. Testing
        /// stops at the first pair that fails, and an array with no pairs returns false. An
        /// odd-length array must end in a bracketed zero-based index such as "[2]". With that
        /// index, elem must be the third element, among same-tag elements under its parent, that
        /// passes the same pairs.
        /// </summary>
        private bool MatchElementAttributes(string[] attributes, HtmlElement elem)
        {
            bool matchedAttribute = false;
            int elemIndex = 0;
            // The odd entry out must be the trailing index; anything else logs an error and
            // rejects the element before any pair is tested.
            if (attributes.Length % 2 == 1)
            {
                if (attributes[attributes.Length - 1].StartsWith("[") && attributes[attributes.Length - 1].EndsWith("]"))
                {
                    string elemIndexStr = attributes[attributes.Length - 1].Substring(1, attributes[attributes.Length - 1].Length - 2);
                    switch (elemIndexStr)
                    {
                        // "[]" yields an empty index string and is rejected here; non-numeric
                        // content such as "[a]" gets past this switch and makes int.Parse throw.
                        case "":
                           _Logger.Log("Navigation.MatchElementAttributes", LoggingEventLevel.Error, "square parenthesis in last attribute " + attributes[attributes.Length - 1] + " must contain an index indicator");
                           return false;
                    }
                    elemIndex = int.Parse(attributes[attributes.Length - 1].Substring(1, attributes[attributes.Length - 1].Length - 2));
                }
                else
                {
                    _Logger.Log("Navigation.MatchElementAttributes", LoggingEventLevel.Error, "Non-even number of attributes and last attribute (" + attributes[attributes.Length - 1] + ") not denoting index");
                    return false;
                }
                string errorString = "";
                // The index entry is dropped from the local array so that the pair loop below and
                // the recursive sibling check see only name/value pairs; an error reported through
                // errorString rejects the element.
                FileManager.RemoveArrayMembers(ref attributes, attributes.Length - 1, 1, ref errorString);
                if (errorString != "")
                {
                    _Logger.Log("Navigation.MatchElementAttributes", LoggingEventLevel.Error, errorString);
                    return false;
                }
            }
            string compareType = "";
            // The bound Length - 1 with a step of two visits each pair's name at i and its value
            // at i + 1.
            for (int i = 0; i < attributes.Length - 1; i++, i++)
            {
                // The value's form picks the comparison. "%text%" is a substring test on inner
                // text with the percent signs stripped. A value starting with "^" or ending with
                // "$" is a lower-cased regular expression match. Anything else is a
                // case-insensitive equality test on the named attribute. compareType records the
                // choice for the childClassName and fallback steps below.
                if (attributes[i + 1].StartsWith("%") && attributes[i + 1].EndsWith("%"))
                {
                    compareType = "InnerText Contains";
                    // For childClassName the element itself is not tested here; its children are
                    // tested further down, using the comparison chosen in this step.
                    if (attributes[i] != "childClassName")
                    {
                        matchedAttribute = elem.InnerText.Contains(attributes[i + 1].Substring(1, attributes[i + 1].Length - 2));
                    }
                }
                else if (attributes[i + 1].StartsWith("^") || attributes[i + 1].EndsWith("$"))
                {
                    compareType = "Match";
                    if (attributes[i] != "childClassName")
                    {
                        matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(elem.GetAttribute(attributes[i]).ToLower(), attributes[i + 1].ToLower());
                    }
                }
                else
                {
                    compareType = "Equals";
                    // visible is skipped as well, because it is decided by IsVisible below, which
                    // overrides anything computed here.
                    if (attributes[i] != "childClassName" && attributes[i] != "visible")
                    {
                        matchedAttribute = elem.GetAttribute(attributes[i]).ToLower().Equals(attributes[i + 1].ToLower());
                    }
                }
                if (attributes[i] == "childClassName")
                {
                    // Children are tried in order and the first one that passes ends the search;
                    // the Match and Equals forms test the child's className, while the contains
                    // form tests its inner text.
                    foreach (HtmlElement child in elem.Children)
                    {
                        switch (compareType)
                        {
                            case "InnerText Contains":
                                matchedAttribute = child.InnerText.Contains(attributes[i + 1].Substring(1, attributes[i + 1].Length - 2));
                                break;
                            case "Match":
                                matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(child.GetAttribute("className").ToLower(), attributes[i + 1].ToLower());
                                break;
                            case "Equals":
                                matchedAttribute = child.GetAttribute("className").ToLower().Equals(attributes[i + 1].ToLower());
                                break;
                        }
                        if (matchedAttribute)
                        {
                            break;
                        }
                    }
                }
                if (attributes[i] == "visible")
                {
                    // The expected value is compared with the lower-cased boolean text, so "true",
                    // "True" and "TRUE" all mean visible.
                    matchedAttribute = IsVisible(elem).ToString().ToLower() == attributes[i + 1].ToLower();
                }
                else if (!matchedAttribute && attributes[i] != "value" && !attributes[i].EndsWith("className") && elem.OuterHtml != null)
                {
                    // For a regular expression, the text compared is whatever sits between the
                    // first and second "=" after the first occurrence of the name in the outer
                    // HTML. Example: for outer HTML <td class=x id=y> and the name "class", the
                    // remaining text is "=x id=y>". The two "=" are at 0 and 5, endIndex is 5 - 0
                    // - 1 = 4, and the regex is matched against "x id". With no second "=",
                    // endIndex is negative and the pair stays unmatched.
                    if (compareType == "Match" && elem.OuterHtml.IndexOf(attributes[i]) > -1)
                    {
                        string attributeClass = elem.OuterHtml.Substring(elem.OuterHtml.IndexOf(attributes[i]) + attributes[i].Length);
                        if (attributeClass.IndexOf("=") > -1)
                        {
                            int endIndex = attributeClass.IndexOf("=", attributeClass.IndexOf("=") + 1) - attributeClass.IndexOf("=") - 1;
                            if (endIndex > 0)
                            {
                                attributeClass = attributeClass.Substring(attributeClass.IndexOf("=") + 1, attributeClass.IndexOf("=", attributeClass.IndexOf("=") + 1) - attributeClass.IndexOf("=") - 1);
                                matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(attributeClass.ToLower(), attributes[i + 1].ToLower());
                            }
                        }
                    }
                    else if (attributes[i].ToLower() == "innertext")
                    {
                        // Null inner text fails the pair. A regular expression is matched against
                        // trimmed, lower-cased text, while any other value is a case-sensitive
                        // substring test against the trimmed text.
                        if (elem.InnerText == null)
                        {
                            matchedAttribute = false;
                        }
                        else if (compareType == "Match")
                        {
                            matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(elem.InnerText.Trim().ToLower(), attributes[i + 1].ToLower());
                        }
                        else
                        {
                            matchedAttribute = elem.InnerText.Trim().Contains(attributes[i + 1]);
                        }
                    }
                    else
                    {
                        compareType = "OuterHtml Contains";
                        // The last fallback passes when the attribute name appears in the
                        // lower-cased outer HTML before the first occurrence of the value, both
                        // lower-cased too.
                        matchedAttribute = elem.OuterHtml.ToLower().Contains(attributes[i].ToLower()) && elem.OuterHtml.ToLower().IndexOf(attributes[i].ToLower()) < elem.OuterHtml.ToLower().IndexOf(attributes[i + 1].ToLower());
                    }
                }
                if (!matchedAttribute)
                {
                    break;
                }
            }
            // A zero index, whether written as "[0]" or absent, skips the sibling check, so the
            // first passing element is accepted.
            if (matchedAttribute && elemIndex > 0)
            {
                // GetElementsByTagName on the parent returns all of its descendants with elem's
                // tag, not only direct children; if fewer than elemIndex + 1 exist, the requested
                // position cannot be reached.
                HtmlElementCollection sibling = elem.Parent.GetElementsByTagName(elem.TagName);
                if (sibling == null)
                {
                    return false;
                }
                if (sibling.Count - 1 < elemIndex)
                {
                    return false;
                }
                // Each candidate is tested with the trimmed pairs, so the recursive call sees no
                // index entry, and sibCount counts passing candidates from zero. Example: with
                // "[1]", the second passing candidate stops the loop, and elem is accepted only if
                // it is that very element.
                int sibCount = -1;
                foreach (HtmlElement matchingSibling in sibling)
                {
                    if (MatchElementAttributes(attributes, matchingSibling))
                    {
                        ++sibCount;
                        if (sibCount == elemIndex)
                        {
                            _Logger.Log("Navigation.MatchElementAttributes", LoggingEventLevel.Information, "in siblings loop. " + sibCount + "th matching sibling. innertext=" + matchingSibling.InnerText);
                            matchedAttribute = (matchingSibling == elem);
                            break;
                        }
                    }
                }
                // Fewer matches than the index requires: the n-th match does not exist.
                if (sibCount < elemIndex)
                {
                    return false;
                }
            }
            return matchedAttribute;
        }
        /// <summary>
        /// Applies the same pair test to a raw MSHTML element. It supports only regular expression
        /// and equality values: there is no trailing index and no handling of "%text%",
        /// childClassName or visible. The fallback exclusion applies only to the exact name
        /// className rather than to every name ending in it.
        /// </summary>
        private bool MatchElementAttributes(string[] attributes, mshtml.IHTMLElement elem)
        {
            bool matchedAttribute = false;
            string compareType = "";
            for (int i = 0; i < attributes.Length - 1; i++, i++)
            {
                if (attributes[i + 1].StartsWith("^") || attributes[i + 1].EndsWith("$"))
                {
                    compareType = "Match";
                    // getAttribute with flag 0 is the MSHTML case-insensitive lookup; its result
                    // is turned into text with ToString before lower-casing.
                    matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(elem.getAttribute(attributes[i], 0).ToString().ToLower(), attributes[i + 1].ToLower());
                }
                else
                {
                    compareType = "Equals";
                    matchedAttribute = elem.getAttribute(attributes[i], 0).ToString().ToLower().Equals(attributes[i + 1].ToLower());
                }
                if (!matchedAttribute && attributes[i] != "value" && attributes[i] != "className" && elem.outerHTML != null)
                {
                    // The fallbacks mirror the HtmlElement overload: text between the first two
                    // "=" after the name for regular expressions, trimmed inner text for
                    // innertext, and otherwise the name appearing before the value in lower-cased
                    // outer HTML.
                    if (compareType == "Match" && elem.outerHTML.IndexOf(attributes[i]) > -1)
                    {
                        string attributeClass = elem.outerHTML.Substring(elem.outerHTML.IndexOf(attributes[i]) + attributes[i].Length);
                        if (attributeClass.IndexOf("=") > -1)
                        {
                            int endIndex = attributeClass.IndexOf("=", attributeClass.IndexOf("=") + 1) - attributeClass.IndexOf("=") - 1;
                            if (endIndex > 0)
                            {
                                attributeClass = attributeClass.Substring(attributeClass.IndexOf("=") + 1, attributeClass.IndexOf("=", attributeClass.IndexOf("=") + 1) - attributeClass.IndexOf("=") - 1);
                                matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(attributeClass.ToLower(), attributes[i + 1].ToLower());
                            }
                        }
                    }
                    else if (attributes[i].ToLower() == "innertext")
                    {
                        if (elem.innerText == null)
                        {
                            matchedAttribute = false;
                        }
                        else if (compareType == "Match")
                        {
                            matchedAttribute = System.Text.RegularExpressions.Regex.IsMatch(elem.innerText.Trim().ToLower(), attributes[i + 1].ToLower());
                        }
                        else
                        {
                            matchedAttribute = elem.innerText.Trim().Contains(attributes[i + 1]);
                        }
                    }
                    else
                    {
                        compareType = "Contains";
                        matchedAttribute = elem.outerHTML.ToLower().Contains(attributes[i].ToLower()) && elem.outerHTML.ToLower().IndexOf(attributes[i].ToLower()) < elem.outerHTML.ToLower().IndexOf(attributes[i + 1].ToLower());
                    }
                }
                if (!matchedAttribute)
                {
                    break;
                }
            }
            return matchedAttribute;
        }

        /// <summary>
        /// Reads one page of rows into a list of RowData. The first key found in _TableParameters,
        /// checked in the order id, TableSection, className, table, ul, decides how the container
        /// is located. Each row is then mapped to an HtmlElement and passed to GetDataFromTableRow.
        /// A missing or empty container sets _ReturnCode to ErrorGettingPages and returns an empty
        /// list; with none of these keys, the list is returned empty and the return code is left
        /// untouched.
        /// </summary>
        private ArrayList GetDataFromTablePage()
        {
            HtmlElement tableElem = null;
            ArrayList result = new ArrayList();
            int rowCounter = 0;
            // Set by GetDataFromTableRow when a row check reports the flag that restarts
            // collection; every row gathered before it on this page is then dropped.
            bool discardPrecedingRows = false;
            if (_TableParameters.ContainsKey("id"))
            {
                // Looks the table up by id, honouring _UseCurrent_Frame; the TableSection path
                // below always passes false for that argument. The DOM element is cast to an
                // MSHTML table so its rows collection, which includes rows inside sections, can be
                // walked.
                tableElem = GetElementById(_TableParameters["id"], _UseCurrent_Frame, true);
                if (tableElem != null && tableElem.InnerHtml != String.Empty)
                {
                    HTMLTable tableClass = (HTMLTable)tableElem.DomElement;
                    foreach (IHTMLElement row in ((DispHTMLTable)tableClass).rows)
                    {
                        HtmlElement rowElem=null;
                        try
                        {
                            // If the row is not an MSHTML table row or the mapping fails, the
                            // exception is logged, ErrorGettingPages is set and the rows collected
                            // so far are returned.
                            HTMLTableRowClass tableRow = (HTMLTableRowClass)row;
                            rowElem = GetRowAsHtmlElement(tableElem, row, 0);
                        }
                        catch (Exception e)
                        {
                            _Logger.Log("Navigation.GetDataFromTablePage", LoggingEventLevel.Error, e.Message);
                            _ReturnCode = ReturnCode.ErrorGettingPages;
                            return result;
                        }
                        ++rowCounter;
                        RowData rowData = null;
                        // A false result ends reading of the table but keeps the rows already
                        // gathered. The row id has the form "[page 3 row 7]", built from
                        // _PageCounter and the 1-based rowCounter.
                        if (!GetDataFromTableRow(rowElem, out rowData, "[page " + _PageCounter.ToString() + " row " + rowCounter.ToString() + "]", ref discardPrecedingRows))
                        {
                            break;
                        }
                        // The clear happens before the current row is added, so the row that
                        // raised the flag becomes the first entry of the remaining list when it
                        // produced data.
                        if (discardPrecedingRows)
                        {
                            result.Clear();
                            discardPrecedingRows = false;
                        }
                        if (rowData != null)
                        {
                            result.Add(rowData);
                        }
                    }
                }
                else
                {
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                }
            }
            else if (_TableParameters.ContainsKey("TableSection"))
            {
                tableElem = GetElementById(_TableParameters["TableSection"], false, true);
                if (tableElem != null && tableElem.InnerHtml != String.Empty)
                {
                    // Here the element is a table section such as a body or head, and its rows
                    // collection holds only that section's rows.
                    HTMLTableSectionClass tableClass = (HTMLTableSectionClass)tableElem.DomElement;
                    foreach (IHTMLElement row in tableClass.rows)
                    {
                        HTMLTableRowClass tableRow = (HTMLTableRowClass)row;
                        ++rowCounter;
                        HtmlElement rowElem=null;
                        rowElem = GetRowAsHtmlElement(tableElem, row, 0);
                        RowData rowData = null;
                        if (!GetDataFromTableRow(rowElem, out rowData, "[page " + _PageCounter.ToString() + " row " + rowCounter.ToString() + "]", ref discardPrecedingRows))
                        {
                            break;
                        }
                        if (discardPrecedingRows)
                        {
                            result.Clear();
                            discardPrecedingRows = false;
                        }
                        if (rowData != null)
                        {
                            result.Add(rowData);
                        }
                    }
                }
                else
                {
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                }
            }
            else if (_TableParameters.ContainsKey("className"))
            {
                string[] attributes = new string[] { "className", _TableParameters["className"] };
                bool matched=false;
                // Only table tags in the main document are searched, using a single className
                // pair; an empty result is logged as an error that includes the class value.
                ArrayList found = GetElementByAttributes(_WebBrowser.Document.GetElementsByTagName("table"), attributes, ref matched, true, ElementAssociation.NULL);
                if (found.Count == 0)
                {
                    _Logger.Log("Navigation.GetDataFromTablePage", LoggingEventLevel.Error, "No matches for " + _TableParameters["className"].ToString());
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                    return result;
                }
                // Rows are read from the first match only when matched is set. When it is
                // not set, nothing is read and no error code is set.
                if (matched)
                {
                    tableElem = (HtmlElement)found[0];
                    HTMLTable tableClass = (HTMLTable)tableElem.DomElement;
                    foreach (IHTMLElement row in ((DispHTMLTable)tableClass).rows)
                    {
                        HTMLTableRowClass tableRow = (HTMLTableRowClass)row;
                        ++rowCounter;
                        HtmlElement rowElem = null;
                        rowElem = GetRowAsHtmlElement(tableElem, row, 0);
                        RowData rowData = null;
                        if (!GetDataFromTableRow(rowElem, out rowData, "[page " + _PageCounter.ToString() + " row " + rowCounter.ToString() + "]", ref discardPrecedingRows))
                        {
                            break;
                        }
                        if (discardPrecedingRows)
                        {
                            result.Clear();
                            discardPrecedingRows = false;
                        }
                        if (rowData != null)
                        {
                            result.Add(rowData);
                        }
                    }
                }
            }
            else if (_TableParameters.ContainsKey("table"))
            {
                // The table is reached by walking a tag-and-index path from _PrevStepElem; see
                // GetTableByParentAndIndex for the parameter format.
                tableElem = GetTableByParentAndIndex();
                if (tableElem != null && tableElem.InnerHtml != String.Empty)
                {
                    HTMLTable tableClass = (HTMLTable)tableElem.DomElement;
                    foreach (IHTMLElement row in ((DispHTMLTable)tableClass).rows)
                    {
                        try
                        {
                            HTMLTableRowClass tableRow = (HTMLTableRowClass)row;
                        }
                        catch (Exception e)
                        {
                            _Logger.Log("Navigation.GetDataFromTablePage", LoggingEventLevel.Error, e.Message);
                            _ReturnCode = ReturnCode.ErrorGettingPages;
                            return result;
                        }
                        ++rowCounter;
                        HtmlElement rowElem = null;
                        rowElem = GetRowAsHtmlElement(tableElem, row, 0);
                        RowData rowData = null;
                        if (!GetDataFromTableRow(rowElem, out rowData, "[page " + _PageCounter.ToString() + " row " + rowCounter.ToString() + "]", ref discardPrecedingRows))
                        {
                            break;
                        }
                        if (discardPrecedingRows)
                        {
                            result.Clear();
                            discardPrecedingRows = false;
                        }
                        if (rowData != null)
                        {
                            result.Add(rowData);
                        }
                    }
                }
                else
                {
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                }
            }
            else if (_TableParameters.ContainsKey("ul"))
            {
                // For a list, each direct child element is treated as a row and passed on as it
                // is, with no DOM-to-HtmlElement mapping.
                HtmlElement listElem = GetListByParentAndIndex(_TableParameters["ul"]);
                if (listElem != null && listElem.InnerHtml != String.Empty)
                {
                    foreach (HtmlElement row in listElem.Children)
                    {
                        ++rowCounter;
                        RowData rowData = null;
                        // The flag is reset before each item here, whereas the table paths rely on
                        // the reset after clearing; the outcome is the same.
                        discardPrecedingRows = false;
                        if (!GetDataFromTableRow(row, out rowData, "[page " + _PageCounter.ToString() + " row " + rowCounter.ToString() + "]", ref discardPrecedingRows))
                        {
                            break;
                        }
                        if (discardPrecedingRows)
                        {
                            result.Clear();
                            discardPrecedingRows = false;
                        }
                        if (rowData != null)
                        {
                            result.Add(rowData);
                        }
                    }
                }
                else
                {
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                }
            }
            return result;
        }
        /// <summary>
        /// Finds the WinForms HtmlElement wrapping domRow by comparing DomElement with each direct
        /// child of table. Rows usually sit inside a section element, so when nothing matches and
        /// _TransactionsInHtmlTable is set, the search descends one more level. Starting at level
        /// 0, the first call raises it to 1 and may recurse; the recursive calls raise it to 2 and
        /// stop. Returns null when the row is not found within those two levels.
        /// </summary>
        private HtmlElement GetRowAsHtmlElement(HtmlElement table, IHTMLElement domRow, int level)
        {
            HtmlElement result = null;
            foreach (HtmlElement row in table.Children)
            {
                if (domRow == row.DomElement)
                {
                    result = row;
                    break;
                }
            }
            ++level;
            if (result == null && _TransactionsInHtmlTable && level < 2)
            {
                foreach (HtmlElement child in table.Children)
                {
                    HtmlElement rowElem = GetRowAsHtmlElement(child, domRow, level);
                    if (rowElem != null)
                    {
                        return rowElem;
                    }
                }
            }
            return result;
        }

        private HtmlElement GetTableByParentAndIndex()
        {
            // The parameter is a comma-separated path of tag[index] steps; for example,
            // "div[0],table[2]" gives the tags div and table with indexes 0 and 2. A step such as
            // "div", "div[]" or "div[0][1]" does not split into exactly two parts, so it logs an
            // error, sets ErrorGettingPages and returns null. A non-numeric index makes int.Parse
            // throw.
            string[] tableParams = _TableParameters["table"].Split(new char[1] { ',' });
            ArrayList tagNames = new ArrayList(tableParams.Length);
            ArrayList indexes = new ArrayList(tableParams.Length);
            HtmlElement elem;
            for (int i = 0; i < tableParams.Length; ++i)
            {
                string[] tagAndIndex = tableParams[i].Split(new char[2] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if (tagAndIndex.Length != 2)
                {
                    this.Logger.Log("Navigation.GetTableByParentAndIndex", LoggingEventLevel.Error, "invalid \"element\" for GetTableReadingDefinitions");
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                    return null;
                }
                tagNames.Add(tableParams[i].Substring(0, tableParams[i].IndexOf('[')));
                indexes.Add(int.Parse(tagAndIndex[1]));
            }
            // The walk starts from _PrevStepElem; each step selects the index-th direct child with
            // that tag under the element reached so far.
            elem = _PrevStepElem;
            int j = 0;
            foreach (string tag in tagNames)
            {
                // A step that finds nothing ends the path with null; the caller sets the error.
                elem = GetElementByParentAndIndex(elem, tag, (int)indexes[j]);
                if (elem == null)
                {
                    break;
                }
                ++j;
            }
            return elem;
        }
        /// <summary>
        /// Returns the pIndex-th (zero-based) element with tag pTagName whose parent is pParent,
        /// skipping the deeper descendants that GetElementsByTagName also returns; null when there
        /// are too few. With a negative index, no child can equal it, and the first direct child
        /// ends the search with null.
        /// </summary>
        private HtmlElement GetElementByParentAndIndex(HtmlElement pParent, string pTagName, int pIndex)
        {
            HtmlElementCollection elements = pParent.GetElementsByTagName(pTagName);
            int i = 0;
            foreach (HtmlElement elem in elements)
            {
                if (elem.Parent == pParent)
                {
                    if (i == pIndex)
                    {
                        return elem;
                    }
                    else
                    {
                        ++i;
                        if (i > pIndex)
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first direct child of pParent whose classname attribute equals pClassName
        /// exactly, case included, or null when none does.
        /// </summary>
        private HtmlElement GetElementByParentAndClassName(HtmlElement pParent, string pTagName, string pClassName)
        {
            foreach (HtmlElement child in pParent.Children)
            {
                if (child.GetAttribute("classname") == pClassName)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Decides what one row contributes. Each row-select parameter is checked in key order
        /// through CheckRowByParameter, which can fill rowData, set matched and change rowAction.
        /// The return value tells the caller whether to keep reading rows: false stops the table,
        /// while true continues whether or not rowData ends up set.
        /// </summary>
        private bool GetDataFromTableRow(HtmlElement row, out RowData rowData, string rowId, ref bool discardPrecedingRows)
        {
            bool matched = false;
            RowActionType rowAction = RowActionType.GetTransAndBalance;
            rowData = null;
            foreach (string key in _RowSelectParameters.Keys)
            {
                // Failure stops the table; Cancelled accepts the row as it stands, without the
                // steps below; FlagFound asks the caller to drop earlier rows. Any other code
                // moves on to the next parameter.
                switch (CheckRowByParameter(row, rowId, ref matched, ref rowAction, ref rowData, key))
                {
                    case CheckRowReturnCode.Failure:
                        return false;
                    case CheckRowReturnCode.Cancelled:
                        return true;
                    case CheckRowReturnCode.FlagFound:
                        discardPrecedingRows = true;
                        return true;
                }
            }
            // When no parameter matched, a "default" entry decides. The loop stops at the first
            // key that is not "default", so that entry counts only when it comes first in
            // enumeration. An Ignore action returns true before any RowData is built here, leaving
            // the row out unless a check already supplied data.
            if (!matched)
            {
                foreach (string key in _RowSelectParameters.Keys)
                {
                    if (key != "default")
                    {
                        break;
                    }
                    if (_RowSelectParameters[key].Action == RowSelectParameterActionType.Ignore)
                    {
                        _Logger.Log("Navigation.GetDataFromTableRow", LoggingEventLevel.Information, rowId + " was rejected. rows are ignored by default if not explicitly defined as relevant");
                        return true;
                    }
                }
            }
            // Built from the row's cells using _CellPositions unless a parameter check already
            // supplied it; rowAction keeps the value the checks left, GetTransAndBalance by
            // default.
            if (rowData == null)
            {
                rowData = new RowData(row, this._CellPositions, _Logger, rowId, rowAction, _IsCreditCard);
            }
            // An empty row is logged only when RowData reports an error: with no inner text, just
            // the row id is logged; otherwise at most the first 14 characters are logged at the
            // confidential level, so 40 characters of text are cut to 14. The method then returns
            // the negation of this object's ErrorGettingPages, and rowData stays set, so the
            // caller still adds the empty row.
            if (rowData.Empty)
            {
                if (rowData.ErrorGettingPages)
                {
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                    int rowtextLength = row.InnerText == null ? 0 : row.InnerText.Length;
                    if (rowtextLength == 0)
                    {
                        _Logger.Log("Navigation.GetDataFromTableRow", LoggingEventLevel.Error, rowId);
                    }
                    else
                    {
                        if (rowtextLength > 14)
                        {
                            rowtextLength=14;
                        }
                        _Logger.Log("Navigation.GetDataFromTableRow", LoggingEventLevel.ConfidentialError, rowId + ": " + row.InnerText.Substring(0, rowtextLength) + "...");
                    }
                }
                return !ErrorGettingPages;
            }
            else
            {
                // Cells are amended only when a cell navigation table with rows is loaded; a
                // failed amendment stops the table.
                if (_CellNavigationTable != null && _CellNavigationTable.Rows.Count > 0)
                {
                    if (!AmmendRow(rowData))
                    {
                        return false;
                    }
                }
            }
            // GetBalance still sees a row whose action is None, although the caller then receives
            // null and adds nothing for it.
            if (!_IsCreditCard)
            {
                GetBalance(rowData);
            }
            if (rowAction == RowActionType.None)
            {
                rowData = null;
            }
            return true;
        }

        /// <summary>
        /// Uses the same path format and walk as GetTableByParentAndIndex but reads the path from
        /// the given parameter; the element reached serves as the list container.
        /// </summary>
        private HtmlElement GetListByParentAndIndex(string parameter)
        {
            string[] tableParams = parameter.Split(new char[1] { ',' });
            ArrayList tagNames = new ArrayList(tableParams.Length);
            ArrayList indexes = new ArrayList(tableParams.Length);
            HtmlElement elem;
            for (int i = 0; i < tableParams.Length; ++i)
            {
                string[] tagAndIndex = tableParams[i].Split(new char[2] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if (tagAndIndex.Length != 2)
                {
                    this.Logger.Log("Navigation.GetListByParentAndIndex", LoggingEventLevel.Error, "invalid \"element\" for GetTableReadingDefinitions");
                    _ReturnCode = ReturnCode.ErrorGettingPages;
                    return null;
                }
                tagNames.Add(tableParams[i].Substring(0, tableParams[i].IndexOf('[')));
                indexes.Add(int.Parse(tagAndIndex[1]));
            }
            elem = _PrevStepElem;
            int j = 0;
            foreach (string tag in tagNames)
            {
                elem = GetElementByParentAndIndex(elem, tag, (int)indexes[j]);
                if (elem == null)
                {
                    break;
                }
                ++j;
            }
            return elem;
        }

        /// <summary>
        /// Fills cells that need a second lookup. For each cell position with a Navigation table,
        /// each navigation row names a cell through Table_Data_id and an action. Only
        /// Details_GetTextByContainerCell is supported: it finds an element among the cell's
        /// children and writes that element's inner text into the cell. A miss or an unsupported
        /// action fails the whole row when Table_Data_id is below 4 and is only logged otherwise.
        /// </summary>
        private bool AmmendRow(RowData pRowData)
        {
            foreach (CellPositions cellPosition in _CellPositions)
            {
                if (cellPosition.Navigation != null)
                {
                    foreach (DataRow row in cellPosition.Navigation.Rows)
                    {
                        HTMLTableCell cell = null;
                        int tableData_id = (int)row["Table_Data_id"];
                        int cellPos = pRowData.GetCellPosition(tableData_id);
                        switch ((ActionType)row["Action_Type"])
                        {
                            case ActionType.Details_GetTextByContainerCell:
                                // cellPos comes from RowData.GetCellPosition for the navigation
                                // row's Table_Data_id, and the cell is taken from the MSHTML row's
                                // cells collection at that position.
                                cell = (HTMLTableCell)pRowData.Row.cells.item(cellPos, 0);
                                IHTMLElementCollection cellChildrenCollection = (IHTMLElementCollection)((DispHTMLTableCell)cell).children;
                                // Element holds name/value pairs joined by SEPARATOR and "=".
                                // Splitting on both, with empty entries removed, gives a flat
                                // name, value array; for example, "className=amount" becomes {
                                // "className", "amount" }.
                                string[] attributes = row["Element"].ToString().Split(new string[2] { SEPARATOR, "=" }, StringSplitOptions.RemoveEmptyEntries);
                                bool found = false;
                                IHTMLElement elem = GetElementByAttributes(cellChildrenCollection, attributes, ref found);
                                // The value is written only when the found flag comes back set;
                                // in every other case the cell is treated as not found.
                                if (found)
                                {
                                    pRowData.SetValue(elem.innerText, cellPos, _Logger, _IsCreditCard);
                                }
                                else
                                {
                                    _Logger.Log("Navigation.AmmendRow", LoggingEventLevel.Error, "Element not found. Cell No. " + cellPos.ToString() + " in row " + pRowData.RowId + " not ammended");
                                    if (tableData_id < 4)
                                    {
                                        return false;
                                    }
                                }
                                break;
                            default:
                                _Logger.Log("Navigation.AmmendRow", LoggingEventLevel.Warning, "Unsupported ActionType! (" + (int)row["Action_Type"] + ") in navigation action No. " + row["Navigate_Id"]);
                                if (tableData_id < 4)
                                {
                                    return false;
                                }
                                break;
                        }
                    }
                }
            }
            return true;
        }
    }
}
