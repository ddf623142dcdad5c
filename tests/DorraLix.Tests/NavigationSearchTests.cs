/*
 * Reaches private members of Navigation through PageNavigation's reflection on a small fixed page.
 * The tests cover attribute matching, table path lookup, setting up cell positions from the
 * service's table, and the batch step loop, including its ranges. The constructor gives each test
 * a fresh work folder and resets the static _ReturnCode to Success, because an earlier test may
 * leave it set to a failure.
 */
extern alias swf;

using System;
using System.Collections;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using DorraLix.QuadazaBankPagesWebService;
using Xunit;

namespace DorraLix.Tests
{
    /// <summary>
    /// How Navigation finds elements, tables and cell positions on a page, and how its steps move
    /// on when an element or an action is missing.
    /// </summary>
    public class NavigationSearchTests
    {
        /// <summary>
        /// The page holds a div "list" with two "row" paragraphs and one "other" paragraph, and a
        /// one-row table whose first cell has a title and whose second cell has the class
        /// "merchant".
        /// </summary>
        private const string Page = "<html><body>"
            + "<div id='list'><p id='p1' class='row'>a</p><p id='p2' class='row'>b</p><p class='other'>c</p></div>"
            + "<table id='t'><tr id='r'><td id='d' title='Grand Total'>01/01</td><td class='merchant'>Shop</td></tr></table>"
            + "</body></html>";

        public NavigationSearchTests()
        {
            JobTests.NewWorkFolder();
            // _ReturnCode is static, so without this reset one test's failure code would carry
            // into the next.
            Navigation._ReturnCode = ReturnCode.Success;
        }

        /// <summary>
        /// p2, the second "row" paragraph, matches index [1], and p1 does not match [2]. The row
        /// "r" matches through its child cell's class, and the cell "d" matches on part of its
        /// title.
        /// </summary>
        [Theory]
        [InlineData("p1", "className,row,[2]", false)]
        [InlineData("p2", "className,row,[1]", true)]
        [InlineData("r", "childClassName,^merch", true)]
        [InlineData("d", "title,Total", true)]
        public void AnElementMatchesItsAttributes(string id, string attributes, bool matches)
        {
            using (PageNavigation page = new PageNavigation(Page))
            {
                // The comma-split attribute list goes in as a single string[] argument, followed
                // by the element to test.
                Assert.Equal(matches, page.Call("MatchElementAttributes", attributes.Split(','), page.Document.GetElementById(id)));
            }
        }

        /// <summary>
        /// The search starts from the div "list", which contains no div, so each path fails at its
        /// first step.
        /// </summary>
        [Theory]
        [InlineData("table", "div[0],table[0]")]
        [InlineData("ul", "div[0],ul[0]")]
        public void APathStepThatFindsNothingFailsTheTablePage(string key, string path)
        {
            using (PageNavigation page = new PageNavigation(Page))
            {
                page.Set("_TableParameters", new System.Collections.Generic.Dictionary<string, string> { { key, path } });
                page.Set("_PrevStepElem", page.Document.GetElementById("list"));
                // A failed path gives an empty list and sets the static code to ErrorGettingPages.
                Assert.Empty((ArrayList)page.Call("GetDataFromTablePage"));
                Assert.Equal(ReturnCode.ErrorGettingPages, Navigation._ReturnCode);
            }
        }

        /// <summary>
        /// Bank 2 has cell navigation for cell 3 and finds cell 4 by its class "merchant", here in a
        /// table of one row.
        /// </summary>
        [Fact]
        public void CellPositionsTakeEachCellsNavigationAndTheClassesOfAOneRowTable()
        {
            using (PageNavigation page = new PageNavigation(Page))
            {
                // The bank and login URL ids select which cell table the service returns, and the
                // table is found by the id "t".
                page.Set("_BankId", 2);
                page.Set("_LoginUrlId", 2);
                page.Set("_TransactionsInHtmlTable", true);
                page.Set("_TableParameters", new System.Collections.Generic.Dictionary<string, string> { { "id", "t" } });
                // A select table with only the Parameter_Type column and no rows means there are
                // no row-select parameters.
                DataTable select = new DataTable();
                select.Columns.Add("Parameter_Type");
                page.Set("_RowSelectParameters", new RowSelectParametersDictionary(select));
                DataTable cells = ((BankPagesService)page.Get("_Service")).getCellPositions(2, 2);
                // Marks the third row of the service's table as having its own navigation. The
                // assert then finds one navigation row in slot 3.
                cells.Rows[2]["Navigation_Specified"] = true;
                // The array is passed as it is, so that a ref or out parameter could be written
                // back into it.
                object[] args = { cells, false };
                Assert.True((bool)page.Call("GetCellPositions", args));
                ArrayList positions = (ArrayList)page.Get("_CellPositions");
                Assert.Equal(1, ((CellPositions)positions[3]).Navigation.Rows.Count);
                // The merchant cell is the second cell of the row, so slot 4 gets position 1.
                Assert.Equal(1, ((CellPositions)positions[4]).CellPosition);
            }
        }

        /// <summary>
        /// The first step goes on to the last one, which ends the run.
        /// </summary>
        [Theory]
        [InlineData(ActionType.GetParentElement, "", ConditionForNextAction.NULL)]
        [InlineData(ActionType.GetParentElementByContainer, "tagName=td index=0", ConditionForNextAction.ElementExists)]
        public void AStepWithoutItsElementOrActionGoesOn(ActionType type, string action, ConditionForNextAction condition)
        {
            using (PageNavigation page = new PageNavigation(Page))
            {
                // Step table: the first row has an element id, "missing", that the page lacks, and
                // a next_action of 1. The second row is a None step that ends the run.
                DataTable steps = new DataTable();
                foreach (string column in new[] { "action_type", "condition_for_next_action", "Element_Association", "next_action" })
                    steps.Columns.Add(column, typeof(int));
                steps.Columns.Add("element");
                steps.Columns.Add("action");
                steps.Rows.Add((int)type, (int)condition, DBNull.Value, 1, "missing", action);
                steps.Rows.Add((int)ActionType.None, DBNull.Value, DBNull.Value, DBNull.Value, "", "");
                page.Set("_NavigationTable", steps);
                // Two steps in the table.
                page.Set("_NavigationSteps", 2);
                // StepForm supplies the form interface without opening any window.
                page.Set("_Form", new StepForm());
                page.Set("_SkipSteps", new ArrayList());
                page.Set("_CurrentBalance", new Balance());
                page.Set("_BankPagesResultList", new ArrayList());
                Exception error = null;
                // The steps run on their own thread, so a step that never ends can be cut off. Any
                // exception is caught there and asserted on the test thread.
                Thread run = new Thread(() => { try { page.Call("NavigateBatchSteps"); } catch (Exception e) { error = e; } });
                // A background thread does not keep the process alive if it hangs.
                run.IsBackground = true;
                run.Start();
                // Waits at most 10 seconds; a thread still running after that is aborted and the
                // test fails.
                bool ended = run.Join(TimeSpan.FromSeconds(10));
                if (!ended)
                    run.Abort();
                Assert.True(ended);
                Assert.Null(error);
                // The run stopped at step index 1, the None step, and is no longer processing
                // pages.
                Assert.Equal(1, page.Get("_NavigationStep"));
                Assert.False(page.Navigation.ProcessingPages);
            }
        }

        [Fact]
        public void AStepBeforeTheFirstRangeLeavesTheRanges()
        {
            using (PageNavigation page = new PageNavigation(Page))
            {
                // The only range starts at step 5, while the current step is 2, before it.
                Range range = new Range(5, 12);
                page.Set("_NavigationRanges", new ArrayList { range });
                page.Set("_CurrentNavigationRange", range);
                page.Set("_NavigationStep", 2);
                page.Call("ExecuteNavigateBatchSteps", true);
                // Running a step before the first range clears the current range.
                Assert.Null(page.Get("_CurrentNavigationRange"));
            }
        }

        /// <summary>
        /// A minimal FormsInterface: it reports itself as FormWB, initialized and without a visible
        /// browser. HideWB returns true, and the other methods do nothing.
        /// </summary>
        private sealed class StepForm : FormsInterface
        {
            public int NavigationStep { get; set; }
            public bool Initialized { get { return true; } }
            public bool ShowWB { get { return false; } }
            public string Text { get { return "FormWB"; } }
            public string Name { get { return "FormWB"; } }
            public string ProductVersion { get { return "1.0.0"; } }
            public swf::System.Windows.Forms.FormWindowState WindowState { get; set; }
            public System.Drawing.Size Size { get; set; }
            public bool HideWB() { return true; }
            public void Activate() { }
            public void InitializeProcess() { }
            public void SendLogToQuadaza(int skip) { }
        }
    }
}
