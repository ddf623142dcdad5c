extern alias swf;

using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DorraLix.Tests
{
    /// <summary>
    /// Navigation's steps that read an action and change the page shown in the browser stand-in.
    /// </summary>
    public class NavigationActionTests
    {
        /// <summary>
        /// The steps log to tempLog.txt and temp-00.txt by relative name, so each test needs a
        /// fresh folder.
        /// </summary>
        public NavigationActionTests()
        {
            JobTests.NewWorkFolder();
        }

        [Fact]
        public void SetElementAttributesByIfAccountGivesTheAccountsRowTheTrueValueAndTheOthersTheFalseValue()
        {
            using (PageNavigation page = new PageNavigation("<html><body><table id=\"t\"><tr class=\"acc\"><td class=\"no\">111</td></tr>"
                + "<tr class=\"acc\"><td class=\"no\">222</td></tr></table></body></html>"))
            {
                // The action works from the element the previous step found.
                page.Set("_PrevStepElem", page.Document.GetElementById("t"));
                page.Set("_AccountNumber", "222");
                // Each row with class acc is compared through its child with class "no". The
                // matching row gets "yes" and every other row gets "no".
                Assert.Equal(true, page.Call("SetElementAttributesByIfAccount", "className=acc", "title=If(child.className.no=accountNumber,yes,no)"));
                HtmlElementCollection rows = page.Document.GetElementsByTagName("tr");
                Assert.Equal("no", rows[0].GetAttribute("title"));
                Assert.Equal("yes", rows[1].GetAttribute("title"));
            }
        }

        [Fact]
        public void InvokeScriptWithDynamicParametersSubstitutesTheParametersAfterAReturnSpec()
        {
            using (PageNavigation page = new PageNavigation("<html><body><input id=\"d\" value=\"09/12/2009\"></body></html>"))
            {
                object[] args = { 5, ActionType.InvokeScriptWithDynamicParameters, "show(@date@)",
                    "return=true param=GetElementById(\"d\",true,true).GetAttribute(\"value\")", ConditionForNextAction.NULL, CustomLogActionType.NULL };
                Assert.Equal(true, page.Call("InvokeScriptWithDynamicParameters", args));
                Assert.Contains("show(new Date(2009, 11, 9)) evaluated.", File.ReadAllText("tempLog.txt"));
            }
        }

        [Theory]
        [InlineData("(\"yyyy-MM-dd\")", "2020-01-01", "2024-03-05")]
        [InlineData(null, "", "05/03/2024")]
        public void SetDateFieldValueWritesTheDateInTheActionsFormatOrTheDefaultOne(string action, string fieldValue, string expected)
        {
            using (PageNavigation page = new PageNavigation("<html><body><input id=\"d\" value=\"" + fieldValue + "\"></body></html>"))
            {
                HtmlElement field = page.Document.GetElementById("d");
                // Both cases expect 5 March from 4 March, one day later: in the action's format,
                // or else day/month/year.
                Assert.Equal(true, page.Call("SetDateFieldValue", new DateTime(2024, 3, 4), 1, action, field, null, true));
                Assert.Equal(expected, field.GetAttribute("value"));
            }
        }

        [Fact]
        public void GetElementByIdLooksPastACrossDomainFrame()
        {
            // The frame is on another origin, so its document cannot be read. The search has to
            // step past it and still find "d".
            using (PageNavigation page = new PageNavigation("<html><body><iframe src=\"http://127.0.0.1:1/\"></iframe><input id=\"d\"></body></html>"))
            {
                Assert.Equal(page.Document.GetElementById("d"), page.Call("GetElementById", "d", false, true));
            }
        }

        [Fact]
        public void SelectElementByDateTakesTheOptionAMonthOnWhenTheInitialOptionsDayIsPastTheMonthsEnd()
        {
            using (PageNavigation page = new PageNavigation("<html><body><select id=\"s\"><option>31/03/24</option><option>30</option>"
                + "<option>60</option></select></body></html>"))
            {
                HtmlElement select = page.Document.GetElementById("s");
                // The parts are joined with SEPARATOR: the value to set, the initial option with
                // its date format, and the other options.
                string action = "value=\"S\" " + Navigation.SEPARATOR + "Init[0](\"dd/MM/yy\") " + Navigation.SEPARATOR + "Others={\"30\",\"60\"}";
                // The initial option's day is 31 but February 2024 has 29 days, so the option one
                // month on, "30", gets the value.
                Assert.Equal(true, page.Call("SelectElementByDate", action, select, new DateTime(2024, 2, 15)));
                Assert.Equal("S", select.Children[1].GetAttribute("value"));
            }
        }

        [Theory]
        [InlineData("list", "1 January 2000", false)]
        [InlineData("none", "", false)]
        [InlineData("list", null, true)]
        public void SetElementValueByStartDateListFailsWhenNoListItemHasTheStartDate(string listId, string item, bool expected)
        {
            // A null item becomes this month's name and year, the text the list must hold for the
            // start date DateTime.Now.
            item = item ?? DateTime.Now.ToString("MMMM yyyy");
            using (PageNavigation page = new PageNavigation("<html><body><ul id=\"list\"><li>x</li><li>" + item + "</li></ul><input id=\"d\"></body></html>"))
            {
                HtmlElement field = page.Document.GetElementById("d");
                Assert.Equal(expected, page.Call("SetElementValueByStartDateList", listId + " " + Navigation.SEPARATOR + "(\"MMMM yyyy\")", field, DateTime.Now));
                // The matching item is the second li. After success the field holds "1", and after
                // failure it stays empty.
                Assert.Equal(expected ? "1" : "", field.GetAttribute("value"));
            }
        }

        [Theory]
        [InlineData(true, "")]
        [InlineData(false, "b")]
        public void SaveElementsAsTextWritesTheChosenElementsAfterThePage(bool parentDescendants, string tagName)
        {
            using (PageNavigation page = new PageNavigation("<html><body><div id=\"p\"><b>one</b></div></body></html>"))
            {
                page.Set("_PrevStepElem", page.Document.GetElementById("p"));
                page.Call("SaveElementsAsText", "test", LoggingEventLevel.Information, true, true, parentDescendants, tagName);
                // The file starts with the page's own text, which also contains <b>one</b>. Only
                // the part after it is searched.
                Assert.Contains("<b>one</b>", File.ReadAllText("temp-00.txt").Substring(page.Browser.DocumentText.Length));
            }
        }
    }
}
