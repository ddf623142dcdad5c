/*
 * Builds RowData objects from table rows loaded into a WebBrowser and checks how each field is
 * read. It also checks the passes InterRowDataOperations makes over lists of rows. Positions
 * builds the CellPositions table the row reader needs, one slot per field with slot i reading cell
 * i. CardPositions adapts that table to the card layout, and Row constructs each row under the
 * he-IL culture, then restores the previous one. Each test instance works in its own temporary
 * folder, which Dispose deletes after restoring the previous current directory.
 */
extern alias swf;

using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DorraLix.Tests
{
    /// <summary>
    /// RowData and InterRowDataOperations on rows of a small table loaded into the browser stand-in.
    /// Cells are written "date|debit|credit|reference|description|balance|alternate"; credit-card rows
    /// "date|debit|credit|description|other".
    /// </summary>
    public class RowDataTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can put the process's current directory back.
        /// </summary>
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// The GUID makes each instance's folder unique.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "DorraLix.RowDataTests." + Guid.NewGuid().ToString("N"));
        private readonly Logger _logger;

        public RowDataTests()
        {
            Directory.CreateDirectory(_directory);
            Environment.CurrentDirectory = _directory;
            _logger = new Logger(LoggingEventLevel.Error);
        }

        public void Dispose()
        {
            // The directory is restored first, so the folder is no longer the process's current
            // directory when it is deleted.
            Environment.CurrentDirectory = _oldDirectory;
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Loads the rows as a table into a stand-in WebBrowser, pumping messages until the page is there.
        /// </summary>
        private static HtmlElementCollection LoadRows(params string[] rows)
        {
            // Each "|" becomes a cell boundary: "a|b" gives <tr><td>a</td><td>b</td></tr>, and an
            // empty segment gives an empty cell.
            string html = "<html><body><table>";
            foreach (string row in rows)
            {
                html += "<tr><td>" + row.Replace("|", "</td><td>") + "</td></tr>";
            }
            using (WebBrowser browser = new WebBrowser())
            {
                PageNavigation.Load(browser, html + "</table></body></html>");
                // Returns every tr element of the single table, in page order.
                return browser.Document.GetElementsByTagName("tr");
            }
        }

        /// <summary>
        /// One CellPositions per field slot, slot i reading cell i unless adjust changes the table.
        /// </summary>
        private static ArrayList Positions(int count, Action<DataTable> adjust = null)
        {
            // The columns other than Cell_position are left DBNull: no alternate cell, no operator
            // or joiner, no empty-cell action and no amend text.
            DataTable table = new DataTable();
            table.Columns.Add("Cell_position", typeof(int));
            table.Columns.Add("Alternate_Cell_position", typeof(int));
            table.Columns.Add("Alternate_Cells_Operator", typeof(int));
            table.Columns.Add("Alternate_Cells_Custom_Joiner", typeof(string));
            table.Columns.Add("Empty_Cell_Action_Type", typeof(int));
            table.Columns.Add("Amend_Prev_Desc", typeof(string));
            for (int i = 0; i < count; i++)
            {
                // Slot i reads cell i; for six slots, that is cells 0 to 5.
                table.Rows.Add(i, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            }
            if (adjust != null)
            {
                // adjust runs before the CellPositions are built, so its changes reach them.
                adjust(table);
            }
            ArrayList positions = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                // Each CellPositions receives its own row together with the whole table.
                positions.Add(new CellPositions(row, table));
            }
            return positions;
        }

        /// <summary>
        /// The credit-card layout: no reference cell, the description in cell 3.
        /// </summary>
        private static ArrayList CardPositions(Action<DataTable> adjust = null)
        {
            // Of the five slots, slot 3 (the reference) is set to -1, meaning no cell, and slot 4
            // (the description) reads cell 3. A card row then reads
            // "date|debit|credit|description|other".
            return Positions(5, t =>
            {
                t.Rows[3]["Cell_position"] = -1;
                t.Rows[4]["Cell_position"] = 3;
                if (adjust != null)
                {
                    adjust(t);
                }
            });
        }

        /// <summary>
        /// Builds the row as the bank's users run it, with Israeli regional settings.
        /// </summary>
        private RowData Row(HtmlElement row, ArrayList positions, bool isCreditCard = false)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // he-IL is set so that the dates and amounts are parsed as they would be under those
            // regional settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            try
            {
                // Card rows are read with GetTransOnly, and account rows with GetTransAndBalance.
                return new RowData(row, positions, _logger, "row", isCreditCard ? RowActionType.GetTransOnly : RowActionType.GetTransAndBalance, isCreditCard);
            }
            finally
            {
                // The finally block restores the culture even when the constructor throws, so
                // other tests keep their own culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The date may come with leading text or a trailing dot, or with a two-digit year. A date
        /// with no year, marked here by 0, takes the current year.
        /// </summary>
        [Theory]
        [InlineData("15/03/2024", 2024, 3, 15)]
        [InlineData("יום ו׳ 15/03/2024", 2024, 3, 15)]
        [InlineData("Date: 15/03/24.", 2024, 3, 15)]
        [InlineData("01/01", 0, 1, 1)]
        public void ValueDateIsReadFromTheCellFormats(string cell, int year, int month, int day)
        {
            // The cells hold date, debit 100, an empty credit, reference 123, description and
            // balance 1000.
            RowData row = Row(LoadRows(cell + "|100||123|Shop|1000")[0], Positions(6));

            Assert.False(row.ErrorGettingPages);
            Assert.Equal(new DateTime(year == 0 ? DateTime.Now.Year : year, month, day), row.ValueDate);
        }

        /// <summary>
        /// "1,250" is read with its thousands separator as 1250. A card debit of 120.50 comes out
        /// as -120.50.
        /// </summary>
        [Theory]
        [InlineData("100.50", "", false, 100.50, 0)]
        [InlineData("", "1,250", false, 0, 1250)]
        [InlineData("120.50", "", true, -120.50, 0)]
        public void DebitAndCreditAreReadFromTheirCells(string debit, string credit, bool isCreditCard, double expectedDebit, double expectedCredit)
        {
            // Card rows drop the reference and balance cells and end with an extra cell.
            string cells = "15/03/2024|" + debit + "|" + credit + (isCreditCard ? "|Shop|x" : "|123|Shop|1000");
            RowData row = Row(LoadRows(cells)[0], isCreditCard ? CardPositions() : Positions(6), isCreditCard);

            Assert.False(row.ErrorGettingPages);
            Assert.Equal((decimal)expectedDebit, row.Debit);
            Assert.Equal((decimal)expectedCredit, row.Credit);
        }

        [Theory]
        [InlineData(AlternateCellsOperator.Replace, "Alt", "Alt")]
        [InlineData(AlternateCellsOperator.ReplaceEmptyOnly, "Alt", "Shop")]
        [InlineData(AlternateCellsOperator.CustomJoin, "Alt", "Shop (Alt)")]
        [InlineData(AlternateCellsOperator.CustomJoinExclusive, "Sho", "Shop")]
        public void AlternateCellIsJoinedByItsOperator(AlternateCellsOperator op, string alternate, string expected)
        {
            // The description slot gets a seventh cell (index 6) as its alternate, along with the
            // case's operator and the joiner "()".
            ArrayList positions = Positions(6, t =>
            {
                t.Rows[4]["Alternate_Cell_position"] = 6;
                t.Rows[4]["Alternate_Cells_Operator"] = (int)op;
                t.Rows[4]["Alternate_Cells_Custom_Joiner"] = "()";
            });

            // With CustomJoin the alternate goes in brackets after a space: "Shop (Alt)".
            // ReplaceEmptyOnly keeps "Shop" because the description is not empty. With the
            // alternate "Sho", CustomJoinExclusive leaves "Shop" unchanged.
            RowData row = Row(LoadRows("15/03/2024|100||123|Shop|1000|" + alternate)[0], positions);

            Assert.Equal(expected, row.Description);
        }

        [Theory]
        [InlineData(EmptyCellActionType.Abort, true)]
        [InlineData(EmptyCellActionType.Skip, false)]
        [InlineData(EmptyCellActionType.SkipWithAmendPrevByDesc, false)]
        public void EmptyDateCellFollowsItsAction(EmptyCellActionType action, bool error)
        {
            // The action applies to slot 0, the date slot.
            ArrayList positions = CardPositions(t => t.Rows[0]["Empty_Cell_Action_Type"] = (int)action);

            // The first cell, the date, is empty.
            RowData row = Row(LoadRows("|120.50||Shop|x")[0], positions, true);

            // Only Abort marks the row as an error. Under every action the date stays
            // DateTime.MinValue.
            Assert.Equal(error, row.ErrorGettingPages);
            Assert.Equal(DateTime.MinValue, row.ValueDate);
        }

        [Fact]
        public void DescriptionOverridesAreReversedBetweenTheTextAroundThem()
        {
            // U+202D opens a left-to-right override and U+202C closes it. The characters between
            // them are reversed ("5 שקל" becomes "לקש 5"), the marks are dropped, and "ab" and
            // "cd" keep their order.
            RowData row = Row(LoadRows("15/03/2024|100||123|ab\u202D5 שקל\u202Ccd|1000")[0], Positions(6));

            Assert.Equal("abלקש 5cd", row.Description);
        }

        [Fact]
        public void SetValueSetsAgainTheFieldThatReadsTheCell()
        {
            // The debit is in cell 0, the credit in cell 1 and the date in cell 2.
            ArrayList positions = Positions(6, t =>
            {
                // Cells are remapped: debit to cell 0, credit to cell 1, date to cell 2.
                t.Rows[0]["Cell_position"] = 2;
                t.Rows[1]["Cell_position"] = 0;
                t.Rows[2]["Cell_position"] = 1;
            });
            RowData row = Row(LoadRows("100||15/03/2024|123|Shop|1000")[0], positions);

            // The date's cell position is looked up and the ISO text is written through it. The
            // debit staying at 100 shows that only the field reading that cell changed.
            row.SetValue("2024-03-16", row.GetCellPosition(RowData.DATECELL), _logger, false);

            Assert.Equal(new DateTime(2024, 3, 16), row.ValueDate);
            Assert.Equal(100m, row.Debit);
        }

        [Fact]
        public void ACardLayoutWithoutABalanceCellReadsNoBalance()
        {
            // Built without Row, so the current culture applies and an ISO date is used. The card
            // layout has no balance slot, so even with GetTransAndBalance the balance stays null.
            RowData row = new RowData(LoadRows("2024-03-15|120.50||Shop|x")[0], CardPositions(), _logger, "row", RowActionType.GetTransAndBalance, true);

            Assert.False(row.ErrorGettingPages);
            Assert.Null(row.Balance);
            Assert.Equal(-120.50m, row.Debit);
        }

        [Fact]
        public void SetDiscountAddsToDebitAndDescription()
        {
            RowData row = Row(LoadRows("15/03/2024|100||123|Shop|1000")[0], Positions(6));

            // A discount of -10 brings the debit of 100 down to 90 and appends its text to the
            // description.
            Assert.True(row.SetDiscount(-10, " discount", _logger));

            Assert.Equal(90m, row.Debit);
            Assert.Equal("Shop discount", row.Description);
        }

        [Fact]
        public void CompareToOrdersByValueDate()
        {
            HtmlElementCollection rows = LoadRows("01/03/2024|100||123|Shop|1000", "15/03/2024|100||123|Shop|1000");
            RowData early = Row(rows[0], Positions(6));
            RowData late = Row(rows[1], Positions(6));

            Assert.True(early.CompareTo(late) < 0);
            Assert.True(late.CompareTo(early) > 0);
            // A row compared with itself gives 0.
            Assert.Equal(0, early.CompareTo(early));
        }

        [Fact]
        public void RecalculateBalanceRunsOnFromTheFirstBalance()
        {
            // Only the second row shows a balance (100). The first row shows none, the third is a
            // credit of 20, and the fourth shows a balance of 999.
            HtmlElementCollection cells = LoadRows("01/03/2024|5||1|Fee|", "02/03/2024|10||2|A|100", "03/03/2024||20|3|B|", "04/03/2024|5||4|C|999");
            ArrayList rows = new ArrayList();
            foreach (HtmlElement cell in cells)
            {
                rows.Add(Row(cell, Positions(6)));
            }

            // The balance runs on from the first balance shown: 100, plus the credit of 20 gives
            // 120, minus the debit of 5 gives 115, replacing the 999. The row before stays null.
            Assert.True(InterRowDataOperations.RecalculateBalance(rows, _logger));
            Assert.Equal(new decimal?[] { null, 100, 120, 115 }, Array.ConvertAll(rows.ToArray(), r => ((RowData)r).Balance));
            // A list whose only row has no balance returns false.
            Assert.False(InterRowDataOperations.RecalculateBalance(new ArrayList { rows[0] }, _logger));
        }

        [Fact]
        public void CheckRowsMergesACardDiscountRowIntoThePreviousRow()
        {
            // The date slot's empty-cell action marks a dated-less row as a discount when its
            // description matches slot 0's amend text. Slot 4's amend text is what gets appended
            // to the previous description.
            ArrayList positions = CardPositions(t =>
            {
                t.Rows[0]["Empty_Cell_Action_Type"] = (int)EmptyCellActionType.SkipWithAmendPrevByDesc;
                t.Rows[0]["Amend_Prev_Desc"] = "הנחה";
                t.Rows[4]["Amend_Prev_Desc"] = "discount";
            });
            ArrayList rows = new ArrayList();
            // Three rows: a purchase, an undated discount row of -10, and a dated purchase.
            foreach (HtmlElement cells in LoadRows("15/03/2024|120.50||Shop|x", "|-10||הנחה|x", "16/03/2024|30||Cafe|x"))
            {
                rows.Add(Row(cells, positions, true));
            }

            Assert.True(InterRowDataOperations.CheckRows(rows, _logger, true, positions));

            // The discount row is merged away, leaving two rows.
            Assert.Equal(2, rows.Count);
            // The purchase's -120.50 moves by 10 to -110.50, and its description gains "
            // discount".
            Assert.Equal(-110.50m, ((RowData)rows[0]).Debit);
            Assert.Equal("Shop discount", ((RowData)rows[0]).Description);
            Assert.Equal("Cafe", ((RowData)rows[1]).Description);
        }
    }
}
