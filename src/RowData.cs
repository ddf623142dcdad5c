/*
 * Turns one HTML table row of a bank or credit-card statement into a transaction record holding a
 * value date, debit, credit, reference, description and balance. The constructor maps field slots
 * to column indexes, then copies each cell's trimmed text into _cells. It reads the cells either
 * from an mshtml table row or from a WinForms HtmlElement's children. It then applies the
 * alternate-cell rules and cleans the date text, and calls the setters in a fixed order, each
 * reading _cells through _positions. Failures caught while parsing are logged and set
 * _errorGettingPages, and further parsing stops. SetValue lets a caller overwrite one column later
 * and rerun the setter that reads it, and CompareTo orders rows by value date.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace DorraLix
{
    #region RowData Class
    /// <summary>
    /// Describes a table row with a set of specific cells
    /// </summary>
    public class RowData : System.IComparable
    {

        #region Members

        /// <summary>
        /// Six field slots indexed by the constants below: date, debit, credit, reference,
        /// description and balance, each giving a column index into _cells. A slot stays null when
        /// its supplied position is negative, and the reference, description and balance setters
        /// then do nothing.
        /// </summary>
        private CellPositions[] _positions = new CellPositions[6];
        private System.DateTime _valueDate = System.DateTime.MinValue;
        private decimal _debit;
        private decimal _credit;
        private string _description = "";
        private string _reference = "";
        /// <summary>
        /// Null means no balance was read; SetBalance also stores null when the parsed sum is zero,
        /// so a balance of exactly zero cannot be told apart from a missing one.
        /// </summary>
        private System.Nullable<decimal> _balance = null;
        /// <summary>
        /// Trimmed text of every column in row order, sized to the row's cell count; an entry stays
        /// null when the cell's inner text was null. Alternate-cell rules and date cleanup rewrite
        /// entries in place before the setters parse them.
        /// </summary>
        private string[] _cells;
        /// <summary>
        /// Slot indices into _positions; the caller's cellPositions list is copied into the slots
        /// in this order, the k-th entry going to slot k.
        /// </summary>
        private const uint DATECELL1 = 0;
        private const uint DEBITCELL = 1;
        private const uint CREDITCELL = 2;
        private const uint REFERENCECELL = 3;
        private const uint DESCRIPTIONCELL1 = 4;
        private const uint BALANCECELL = 5;
        /// <summary>
        /// Same indices as DATECELL1 and DESCRIPTIONCELL1, but public and static, so assigning them
        /// changes which slot every instance reads for the date and for OrgDescription.
        /// </summary>
        public static int DATECELL = 0;
        public static int DESCRIPTIONCELL = 4;
        /// <summary>
        /// Descriptions longer than this are cut to their first 80 characters in SetDescription;
        /// SetDiscount appends without applying the limit.
        /// </summary>
        private const int MAXDESCRIPTIONLEN = 80;
        /// <summary>
        /// Written by ToString as its first and last tab-separated columns.
        /// </summary>
        private int _leadingZero;
        private int _trailingZero;
        /// <summary>
        /// Default until the constructor copies its argument in, which happens only after all cells
        /// were read; a row that fails earlier keeps this value, so Empty then applies the
        /// transaction test.
        /// </summary>
        private RowActionType _rowActionType = RowActionType.GetTransAndBalance;
        private bool _errorGettingPages = false;
        private string _rowId = "";
        /// <summary>
        /// At most one of _row and _rowElement is set by InitializeCellPositions, depending on
        /// whether the DOM element is an mshtml table row; the constructor reads cells through
        /// whichever is set.
        /// </summary>
        private mshtml.HTMLTableRowClass _row = null;
        private System.Windows.Forms.HtmlElement _rowElement = null;
        /// <summary>
        /// Culture whose abbreviated day names are stripped from the date cell before parsing; the
        /// date parse itself uses the thread's current culture.
        /// </summary>
        private string _culture = "he-IL";
        #endregion

        #region Properties

        /// <summary>
        /// The value date of the transaction
        /// </summary>
        public System.DateTime ValueDate
        {
            get { return _valueDate; }
        }

        /// <summary>
        /// The value of the transaction in a negative number
        /// </summary>
        public decimal Debit
        {
            get { return _debit; }
        }

        /// <summary>
        /// The value of the transaction in a positive number
        /// </summary>
        public decimal Credit
        {
            get { return _credit; }
        }

        /// <summary>
        /// The description of the transaction as provided by the bank
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// The description of the transaction as provided by the bank
        /// before formatting
        /// </summary>
        public string OrgDescription
        {
            // Returns the description column as held in _cells, after any alternate-cell
            // replacement or join but without the quote removal, line-break replacement and
            // truncation applied to Description. It reads _cells, so it throws on a row that
            // failed before the cells were built.
            get { return (string)_cells.GetValue(_positions[DESCRIPTIONCELL].CellPosition); }
        }

        /// <summary>
        /// The balance in the account after this transaction
        /// </summary>
        public System.Nullable<decimal> Balance
        {
            get { return _balance; }
            // Lets a caller overwrite the parsed balance; nothing else in the object is
            // recomputed.
            set { _balance = value; }
        }

        /// <summary>
        /// Is "true" ifn error occured while building data row
        /// </summary>
        public bool ErrorGettingPages
        {
            // Set by any caught failure during construction or in the setters that SetValue
            // reruns, and never cleared back to false.
            get { return _errorGettingPages; }
        }

        /// <summary>
        /// htmlelement of the row reflected by this data item
        /// </summary>
        public mshtml.HTMLTableRowClass Row
        {
            // Null when the row's DOM element is not an mshtml table row; the cells then come from
            // the HtmlElement children instead.
            get { return _row; }
        }

        /// <summary>
        /// An id that the caller may supply to this class, to identify the row reflected by this data item
        /// </summary>
        public string RowId
        {
            get { return _rowId; }
        }

        /// <summary>
        /// Is true if a data row has no values (further to success of initialization)
        /// </summary>
        public bool Empty
        {
            get
            {
                // For balance-only rows only the balance counts, so a row whose balance parsed as
                // zero (stored as null) also reports empty.
                if (_rowActionType == RowActionType.GetBalanceOnly)
                {
                    return _balance == null;
                }
                else
                {
                    // Any transaction field differing from its default makes the row non-empty;
                    // the balance is not looked at here. A row skipped because both amount cells
                    // were blank keeps all five defaults and so reports empty.
                    return (_valueDate == System.DateTime.MinValue
                        && _debit == 0
                        && _credit == 0
                        && _reference == ""
                        && _description == "");
                }
            }
        }

        #endregion
        /// <summary>
        /// Steps: map positions, copy cell texts, skip rows with no amounts, apply alternate cells,
        /// clean the date text, parse date, amounts, reference and description, then the balance. A
        /// failing step logs, sets _errorGettingPages and returns, leaving later fields at their
        /// defaults.
        /// </summary>
        public RowData(System.Windows.Forms.HtmlElement row, System.Collections.ArrayList cellPositions, Logger logger, string rowId, RowActionType rowActionType, bool isCreditCard)
        {
            InitializeCellPositions(row, cellPositions, logger, rowId, isCreditCard);
            // Returns here only when the cellPositions count check failed, since that check runs
            // before either row reference is stored.
            if (_errorGettingPages && _row == null && _rowElement == null)
            {
                return;
            }

            int i = 0;
            // The same type test as in InitializeCellPositions picks the source, so _row is set on
            // this branch and _rowElement on the other.
            if (row.DomElement.GetType() == typeof(mshtml.HTMLTableRowClass))
            {
                foreach (mshtml.HTMLTableCellClass cell in _row.cells)
                {
                    // A cell with null inner text leaves its _cells entry null, while i still
                    // advances so every entry stays at its column index.
                    if (cell.innerText != null)
                    {
                        try
                        {
                            _cells.SetValue(cell.innerText.Trim(), i);
                        }
                        catch (System.Exception e)
                        {
                            logger.Log("RowData.RowData", LoggingEventLevel.Error, rowId + ", cell init:  " + e.Message);
                            _errorGettingPages = true;
                            return;
                        }
                    }
                    i++;
                }
            }
            else
            {
                foreach (HtmlElement cell in _rowElement.Children)
                {
                    if (cell.InnerText != null)
                    {
                        try
                        {
                            _cells.SetValue(cell.InnerText.Trim(), i);
                        }
                        catch (System.Exception e)
                        {
                            logger.Log("RowData.RowData", LoggingEventLevel.Error, rowId + ", cell init:  " + e.Message);
                            _errorGettingPages = true;
                            return;
                        }
                    }
                    i++;
                }
            }

            _rowActionType = rowActionType;
            //Check row
            if (_rowActionType != RowActionType.GetBalanceOnly)
            {
                try
                {
                    // Runs before the alternate-cell step, so a transaction row is dropped when
                    // both raw amount cells are blank even if an alternate cell would fill them.
                    // This return is not an error: the row just stays empty.
                    if (this.IsCellEmpty(_positions[DEBITCELL].CellPosition)
                        && this.IsCellEmpty(_positions[CREDITCELL].CellPosition))
                    {
                        return;
                    }
                }
                catch (System.Exception e)
                {
                    logger.Log("RowData.RowData", LoggingEventLevel.Error, rowId + ", row validation:  " + e.Message);
                    _errorGettingPages = true;
                    return;
                }
            }

            //Check alternate cells
            try
            {
                // For each slot whose alternate column differs from its main column, the chosen
                // operator rewrites the main column's text in _cells; later steps read only the
                // main column.
                for (i = 0; i < _positions.Length; i++)
                {
                    if (_positions[i] != null
                        && _positions[i].AlternateCellPosition != _positions[i].CellPosition)
                    {
                        switch (_positions[i].AlternateCellsOp)
                        {
                            case AlternateCellsOperator.Replace:
                                // Replace copies the alternate text over the main one when the
                                // alternate is non-blank. The row-type test allows every slot for
                                // transaction-and-balance rows, only the balance slot for
                                // balance-only rows, and every slot but balance for
                                // transaction-only rows.
                                if (!this.IsCellEmpty(_positions[i].AlternateCellPosition)  //Bank of Israel online
                                    && (_rowActionType == RowActionType.GetTransAndBalance
                                    || (_rowActionType == RowActionType.GetBalanceOnly && i == BALANCECELL) //row 101 contains no refreence to the actual balance mark, so we use the reference number
                                    || (_rowActionType == RowActionType.GetTransOnly && i != BALANCECELL))) //in this case we DO need the correct valueDate for matching
                                {
                                    _cells.SetValue(_cells.GetValue(_positions[i].AlternateCellPosition), _positions[i].CellPosition);
                                }
                                break;
                            case AlternateCellsOperator.ReplaceEmptyOnly:
                                // Same row-type test as Replace, but the copy happens only when
                                // the main cell is blank, so existing main text wins.
                                if (this.IsCellEmpty(_positions[i].CellPosition)  //FirstInternationalBank
                                    && (_rowActionType == RowActionType.GetTransAndBalance
                                    || (_rowActionType == RowActionType.GetBalanceOnly && i == BALANCECELL) //row 101 contains no refreence to the actual balance mark, so we use the reference number
                                    || (_rowActionType == RowActionType.GetTransOnly && i != BALANCECELL))) //in this case we DO need the correct valueDate for matching
                                {
                                    _cells.SetValue(_cells.GetValue(_positions[i].AlternateCellPosition), _positions[i].CellPosition);
                                }
                                break;
                            case AlternateCellsOperator.CustomJoinExclusive:
                            case AlternateCellsOperator.CustomJoin:
                                // Joins main and alternate text when the alternate is not null; a
                                // null main cell makes ToString throw, and the catch below marks
                                // the row as failed.
                                if (_cells.GetValue(_positions[i].AlternateCellPosition) != null)
                                {
                                    string v1 = _cells.GetValue(_positions[i].CellPosition).ToString(); ;
                                    string v2 = _cells.GetValue(_positions[i].AlternateCellPosition).ToString(); ;

                                    // The joiner's first character goes between the texts after a
                                    // space, and any remaining characters close the join: a joiner
                                    // of "()" with main "Fee" and alternate "123" gives "Fee
                                    // (123)". The joiner needs at least one character, since
                                    // Substring(0, 1) throws on an empty one.
                                    string lJoiner = " " + _positions[i].AlternateCellsCustomJoiner.Substring(0, 1);// keep the blanks! to break tokens when parsed in PMO
                                    string rJoiner = "";
                                    if (_positions[i].AlternateCellsCustomJoiner.Length > 1)
                                    {
                                        rJoiner = _positions[i].AlternateCellsCustomJoiner.Substring(1);
                                    }

                                    if (_positions[i].AlternateCellsOp == AlternateCellsOperator.CustomJoinExclusive)
                                    {
                                        // The exclusive form skips the join when either text
                                        // contains the other, so main "Transfer 123" with
                                        // alternate "123" stays "Transfer 123"; an empty alternate
                                        // likewise leaves the main text alone.
                                        if (v1.Contains(v2) || v2.Contains(v1))
                                        {
                                            v2 = string.Empty;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(v2))
                                    {
                                        _cells.SetValue(
                                            (v1 + lJoiner + v2 + rJoiner)
                                            , _positions[i].CellPosition);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // i is below the slot count when the failure came inside the loop, so that slot's
                // column and the row's cell count are added to the log.
                if (i < _positions.Length)
                {
                    logger.Log("RowData.RowData", LoggingEventLevel.Error, rowId + ", positions[" + i.ToString() + "].CellPosition : "
                        + _positions[i].CellPosition.ToString() + ", cells.Length : " + _cells.Length.ToString() + "  " + e.Message);
                }
                else
                {
                    logger.Log("RowData.RowData", LoggingEventLevel.Error, rowId + "  " + e.Message);
                }
                _errorGettingPages = true;
                return;
            }

            //Value date
            try
            {
                if (_rowActionType != RowActionType.GetBalanceOnly)
                {
                    // A null date cell fails the row for bank accounts but is let through for
                    // credit cards; SetValueDate then decides by the slot's EmptyCellActionType.
                    if (_cells.GetValue(_positions[DATECELL].CellPosition) == null)
                    {
                        if (!isCreditCard)
                        {
                            throw new System.Exception("null cell value on cell #" + _positions[DATECELL].CellPosition.ToString());
                        }
                    }
                    else
                    {
                        // Builds a space-separated list of the culture's abbreviated day names.
                        // Splitting it on spaces and on the literal day prefix gives the tokens
                        // removed from the date text, so a weekday written before the date is
                        // dropped.
                        System.Globalization.DateTimeFormatInfo hebrewDateInfo = System.Globalization.CultureInfo.CreateSpecificCulture(_culture).DateTimeFormat;
                        System.Text.StringBuilder dayNames = new System.Text.StringBuilder();
                        for (System.DayOfWeek day = System.DayOfWeek.Sunday; day <= System.DayOfWeek.Saturday; day++)
                        {
                            dayNames.Append(hebrewDateInfo.GetAbbreviatedDayName(day) + " ");
                        }
                        string[] uselessDateTokens = dayNames.ToString().Split(new string[] { " ", "יום\u00A0" }, System.StringSplitOptions.RemoveEmptyEntries);
                        foreach (string uselessToken in uselessDateTokens)
                        {
                            _cells.SetValue(_cells.GetValue(_positions[DATECELL].CellPosition).ToString().Replace(uselessToken, ""), _positions[DATECELL].CellPosition);
                        }

                        // Apostrophes are removed and the text trimmed, so the length test below
                        // counts only date characters.
                        _cells.SetValue(_cells.GetValue(_positions[DATECELL].CellPosition).ToString().Replace("'", "").Trim(), _positions[DATECELL].CellPosition);

                        // Text of one to seven characters is taken as day and month without a
                        // year. The month is read from character 3 onward, so the text must start
                        // with a two-digit day and a separator, as in "dd/MM".
                        if (_cells[_positions[DATECELL].CellPosition].Length > 0 && _cells[_positions[DATECELL].CellPosition].Length < 8) //FIBI add missing year
                        {
                            // A month not later than the current one gets this year, a later month
                            // gets last year: in March, "15/11" gets the previous year appended
                            // while "15/02" gets the current year.
                            if (System.Int16.Parse(_cells.GetValue(_positions[DATECELL].CellPosition).ToString().Substring(3)) <= System.DateTime.Now.Month)
                            {
                                _cells.SetValue(_cells.GetValue(_positions[DATECELL].CellPosition)
                                    + "/" + System.DateTime.Now.Year.ToString(), _positions[DATECELL].CellPosition);
                            }
                            else
                            {
                                _cells.SetValue(_cells.GetValue(_positions[DATECELL].CellPosition)
                                    + "/" + (System.DateTime.Now.Year - 1).ToString(), _positions[DATECELL].CellPosition);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                logger.Log("RowData.RowData", LoggingEventLevel.Error, "Error handling valueDate on " + rowId + ":  " + e.Message);
                _errorGettingPages = true;
                return;
            }

            if (_rowActionType != RowActionType.GetBalanceOnly)
            {
                SetValueDate(logger, _positions[DATECELL].EmptyCellActionType);
                if (_errorGettingPages)
                {
                    return;
                }
                SetDebitCredit(logger, isCreditCard);
                // SetReference runs before the error check that follows SetDebitCredit, so a
                // failed amount still lets the reference be read before the constructor returns.
                SetReference(logger);
                if (_errorGettingPages)
                {
                    return;
                }
                SetDescription(logger);
                if (_errorGettingPages)
                {
                    return;
                }
            }

            // Reached only when no earlier step failed; transaction-only rows skip the balance.
            if (_rowActionType != RowActionType.GetTransOnly)
            {
                SetBalance(logger); // GetBalanceOnly//GetTransAndBalance
            }
        }

        /// <summary>
        /// Checks the counts, stores the row reference, sizes _cells and copies the caller's
        /// positions into the six slots. On a short list or a short row it logs and sets
        /// _errorGettingPages rather than throwing.
        /// </summary>
        private void InitializeCellPositions(HtmlElement row, ArrayList cellPositions, Logger logger, string rowId, bool isCreditCard)
        {
            // Bank rows need all six positions; credit-card rows may supply fewer, and slots past
            // the end of the list stay null.
            if (cellPositions.Count < 6 && !isCreditCard)
            {
                logger.Log("RowData.InitializeCellPositions", LoggingEventLevel.Error, rowId + ": Counted " + cellPositions.Count.ToString() + " cellPositions");
                _errorGettingPages = true;
                return;
            }

            int cellCount = 0;
            if (row.DomElement.GetType() == typeof(mshtml.HTMLTableRowClass))
            {
                _row = (mshtml.HTMLTableRowClass)row.DomElement;
                cellCount = _row.cells.length;
            }
            else
            {
                _rowElement = row;
                cellCount = _rowElement.Children.Count;
            }

            // A bank row needs at least six cells and a credit-card row at least five. _rowId is
            // stored only after this check, so a row failing here or above logs with the caller's
            // id but keeps an empty RowId.
            if ((!isCreditCard && cellCount < 6)
                || (isCreditCard && cellCount < 5))
            {
                logger.Log("RowData.InitializeCellPositions", LoggingEventLevel.Error, rowId + " contains only " + cellCount.ToString() + " cells");
                _errorGettingPages = true;
                return;
            }

            _cells = new string[cellCount];
            _rowId = rowId;
            CellPositions cp = null;
            int j = 0;
            foreach (System.Object o in cellPositions)
            {
                cp = (CellPositions)o;
                // A negative position disables the field: the slot stays null but j still
                // advances, so each later entry still lands in its own slot.
                if (cp.CellPosition < 0)
                {
                    j++;
                    continue;
                }
                _positions.SetValue(o, j);
                j++;
            }
        }

        /// <summary>
        /// Parses the date cell into _valueDate. A null cell fails only under
        /// EmptyCellActionType.Abort and otherwise leaves the date unchanged; text that does not
        /// parse as a whole is retried on the span from its first to its last digit.
        /// </summary>
        private void SetValueDate(Logger logger, EmptyCellActionType pEmptyCellActionType)
        {
            try
            {
                if (_cells.GetValue(_positions[DATECELL].CellPosition) == null)
                {
                    if (pEmptyCellActionType == EmptyCellActionType.Abort)
                    {
                        throw new System.Exception("null cell value on cell #" + _positions[DATECELL].CellPosition.ToString());
                    }
                    else
                    {
                        return;
                    }
                }

                // DateTime.TryParse uses the current culture, and a failed attempt sets _valueDate
                // to DateTime.MinValue through the out argument.
                if (!System.DateTime.TryParse(_cells.GetValue(_positions[DATECELL].CellPosition).ToString(), out _valueDate))
                {
                    int digit = 0;
                    int firstDigitIndex = 0;
                    int lastDigitIndex = 0;
                    int i = 0;
                    // Drops surrounding non-digit text: for "on 12/03/2021 (x)" the first digit is
                    // at index 3 and the last at index 12, so the retry parses "12/03/2021".
                    char[] cArr = _cells.GetValue(_positions[DATECELL].CellPosition).ToString().ToCharArray();
                    for (i = 0; i < cArr.Length; i++)
                    {
                        if (int.TryParse(cArr[i].ToString(), out digit))
                        {
                            firstDigitIndex = i;
                            break;
                        }
                    }
                    for (i = cArr.Length - 1; i > firstDigitIndex; i--)
                    {
                        if (int.TryParse(cArr[i].ToString(), out digit))
                        {
                            lastDigitIndex = i;
                            break;
                        }
                    }
                    // lastDigitIndex stays 0 when there is no digit after firstDigitIndex, so fewer
                    // than two digits means the text cannot be a date.
                    if (lastDigitIndex > firstDigitIndex)
                    {
                        if (!System.DateTime.TryParse(_cells.GetValue(_positions[DATECELL].CellPosition).ToString().Substring(firstDigitIndex, lastDigitIndex - firstDigitIndex + 1), out _valueDate))
                        {
                            throw new System.Exception(
                                    "cannot parse cell value as a valid date. "+ _cells.GetValue(_positions[DATECELL].CellPosition).ToString().Substring(firstDigitIndex, lastDigitIndex - firstDigitIndex + 1));
                        }
                    }
                    else
                    {
                        throw new System.Exception(
                                "cannot parse cell value as a valid date. " + _cells.GetValue(_positions[DATECELL].CellPosition).ToString());
                    }
                }

            }
            catch (System.Exception e)
            {
                logger.Log("RowData.SetValueDate", LoggingEventLevel.Error, "Error assigning valueDate on " + _rowId + ":  " + e.Message);
                // The raw cell text goes to a separate ConfidentialError entry, apart from the
                // error message, and only when the cell is not null.
                if (_cells.GetValue(_positions[DATECELL].CellPosition) != null)
                {
                    logger.Log("RowData.SetValueDate", LoggingEventLevel.ConfidentialError, _rowId + ", valueDate cell value:  " + _cells.GetValue(_positions[DATECELL].CellPosition).ToString());
                }
                _errorGettingPages = true;
            }
        }

        /// <summary>
        /// Fills _debit and _credit from their cells through GetSum. When both slots share one
        /// column the sign decides which field is set. With separate columns the debit sum is
        /// stored as computed, and a blank credit cell gives zero.
        /// </summary>
        private void SetDebitCredit(Logger logger, bool pIsCreditCard)
        {
            string cellName = "credit";
            // cellName and cellidx are changed before each parse, so the error log names the cell
            // that failed.
            uint cellidx = CREDITCELL;
            try
            {
                decimal dval = 0;
                if (!this.IsCellEmpty(_positions[DEBITCELL].CellPosition))
                {
                    dval = GetSum(_positions[DEBITCELL].CellPosition);
                    if (pIsCreditCard)
                    {
                        // Credit-card sums are negated: in a shared column a card charge of 250
                        // becomes -250 and is stored as a debit of 250, while in separate columns
                        // the negated value goes into _debit as it is.
                        dval *= -1;
                    }
                }
                // Shared column: a sum of -80 sets _debit to 80 and leaves _credit untouched, a
                // sum of 80 sets _credit to 80 and leaves _debit untouched.
                if (_positions[DEBITCELL].CellPosition == _positions[CREDITCELL].CellPosition) // Bank of Israel online
                {
                    if (dval < 0)
                    {
                        cellName = "debit";
                        cellidx = DEBITCELL;
                        _debit = System.Math.Abs(dval);
                    }
                    else
                    {
                        _credit = dval;
                    }
                }
                else
                {
                    // A blank debit cell leaves dval at zero, so _debit becomes 0 here.
                    cellName = "debit";
                    cellidx = DEBITCELL;
                    _debit = dval;
                    if (this.IsCellEmpty(_positions[CREDITCELL].CellPosition))
                    {
                        _credit = 0;
                    }
                    else
                    {
                        cellName = "credit";
                        cellidx = CREDITCELL;
                        dval = GetSum(_positions[CREDITCELL].CellPosition);
                        _credit = dval;
                    }
                }
            }
            catch (System.Exception e)
            {
                logger.Log("RowData.SetDebitCredit", LoggingEventLevel.Error, "Error assigning " + cellName + " on " + _rowId + ":  " + e.Message);
                if (_cells.GetValue(_positions[cellidx].CellPosition) != null)
                {
                    logger.Log("RowData.SetDebitCredit", LoggingEventLevel.ConfidentialError, _rowId + ", " + cellName + " cell value:  " + _cells.GetValue(_positions[cellidx].CellPosition).ToString());
                }
                _errorGettingPages = true;
            }
        }

        private void SetReference(Logger
            logger)
        {
            // Skipped when the reference position was negative or absent; a null cell below only
            // logs a warning and gives an empty reference.
            if (_positions[REFERENCECELL] == null)
            {
                return;
            }
            try
            {
                string referenceText = "";
                if (_cells.GetValue(_positions[REFERENCECELL].CellPosition) == null)
                {
                    logger.Log("RowData.RowData", LoggingEventLevel.Warning, "Missing reference on " + _rowId + ":  null cell value");
                }
                else
                {
                    referenceText = _cells.GetValue(_positions[REFERENCECELL].CellPosition).ToString();
                }
                // Only the last ten characters are kept, and all-digit text is then stored in
                // numeric form: "AB000123456789" becomes "0123456789" and then "123456789". Text
                // that is not a whole number is stored as those ten characters.
                if (referenceText.Length > 10)
                {
                    referenceText = referenceText.Substring(referenceText.Length - 10, 10);
                }
                long lv = 0;
                if (long.TryParse(referenceText, out lv))
                {
                    _reference = lv.ToString();
                }
                else
                {
                    _reference = referenceText;
                }
            }
            catch (System.Exception e)
            {
                logger.Log("RowData.SetReference", LoggingEventLevel.Error, "Error assigning _reference on " + _rowId + ":  " + e.Message);
                if (_cells.GetValue(_positions[REFERENCECELL].CellPosition) != null)
                {
                    logger.Log("RowData.SetReference", LoggingEventLevel.ConfidentialError, _rowId + ", Reference cell value:  " + _cells.GetValue(_positions[REFERENCECELL].CellPosition).ToString());
                }
                _errorGettingPages = true;
            }
        }

        /// <summary>
        /// Reads the balance column when the slot exists and the cell is not blank; a blank cell
        /// leaves _balance as it was, null by default.
        /// </summary>
        private void SetBalance(Logger logger)
        {
            if (_positions[BALANCECELL] == null)
            {
                return;
            }
            try
            {
                if (!this.IsCellEmpty(_positions[BALANCECELL].CellPosition))
                {
                    decimal dval = GetSum(_positions[BALANCECELL].CellPosition);
                    // A parsed sum of zero is stored as null, the same as no balance.
                    if (dval != 0)
                    {
                        _balance = dval;
                    }
                    else
                    {
                        _balance = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                logger.Log("RowData.SetBalance", LoggingEventLevel.Error, "Error assigning _balance on " + _rowId + ":  " + e.Message);
                if (_cells.GetValue(_positions[BALANCECELL].CellPosition) != null)
                {
                    logger.Log("RowData.SetBalance", LoggingEventLevel.ConfidentialError, _rowId + ", Balance cell value:  " + _cells.GetValue(_positions[BALANCECELL].CellPosition).ToString());
                }
                _errorGettingPages = true;
            }
        }

        /// <summary>
        /// Builds Description from the description column: double quotes removed, CR-LF pairs
        /// turned into spaces, control characters rendered by FileManager, then cut to
        /// MAXDESCRIPTIONLEN. The rendering and truncation also run when the cell is blank, on
        /// whatever _description already holds.
        /// </summary>
        private void SetDescription(Logger logger)
        {
            if (_positions[DESCRIPTIONCELL1] == null)
            {
                return;
            }

            try
            {
                if (!this.IsCellEmpty(_positions[DESCRIPTIONCELL1].CellPosition))
                {
                    _description = _cells.GetValue(_positions[DESCRIPTIONCELL1].CellPosition).ToString();
                    _description = _description.Replace("\"", "").Replace("\r\n", " ");
                }
                string renderMessage = "";
                _description = FileManager.RenderUnicodeControlCharacters(_description, ref renderMessage);
                // A non-empty renderMessage is a report from the rendering call, logged as a warning;
                // it does not fail the row.
                if (renderMessage != "")
                {
                    logger.Log("RowData.SetDescription", LoggingEventLevel.Warning,
                        (renderMessage.StartsWith("Exception") ? "FileManager.RenderUnicodeControlCharacters " : "FileManager.RenderUnicodeControlCharacters reported: ")
                        + renderMessage);
                }
                if (_description.Length > MAXDESCRIPTIONLEN)
                {
                    _description = _description.Substring(0, MAXDESCRIPTIONLEN);
                }
            }
            catch (System.Exception e)
            {
                logger.Log("RowData.SetDescription", LoggingEventLevel.Error, "Error assigning _description on " + _rowId + ":  " + e.Message);
                if (_cells.GetValue(_positions[DESCRIPTIONCELL1].CellPosition) != null)
                {
                    logger.Log("RowData.SetDescription", LoggingEventLevel.ConfidentialError, _rowId + ", Description cell value:  " + _cells.GetValue(_positions[DESCRIPTIONCELL1].CellPosition).ToString());
                }
                _errorGettingPages = true;
            }
        }

        /// <summary>
        /// Splits the cell text on single spaces and returns the first token
        /// FileManager.TryParseDecimal accepts, so an amount among other words is still found. If
        /// none is accepted it returns what the last attempt left in dval. A null cell throws, so
        /// callers check IsCellEmpty first.
        /// </summary>
        private decimal GetSum(int cellindex)
        {
            decimal dval = 0;
            string[] tokens = _cells.GetValue(cellindex).ToString().Split(' ');              //BambiBank      Extracting ('money value').<multiple tokens>
            foreach (string token in tokens)
            {
                if (FileManager.TryParseDecimal(token, out dval))
                {
                    return dval;
                }
            }
            return dval;
        }

        private bool IsCellEmpty(int index)
        {
            // Blank means null or exactly empty; cells were trimmed when read, so whitespace-only
            // text also counts as blank. An index outside _cells throws, and every caller's catch
            // turns that into a row error.
            return (_cells[index] == null || _cells[index] == "");
        }

        /// <summary>
        /// Returns the column for slot pIndex; a slot left null by a negative or missing position
        /// throws NullReferenceException.
        /// </summary>
        public int GetCellPosition(int pIndex)
        {
            return _positions[pIndex].CellPosition;
        }

        /// <summary>
        /// Overwrites one column and reparses the field that reads it. The slot is found by column;
        /// when several slots share a column the lowest wins, and both amount slots lead to
        /// SetDebitCredit anyway. A column no slot reads gives -1, and nothing is reparsed.
        /// </summary>
        public void SetValue(object pValue, int pPosition, Logger pLogger, bool pIsCreditCard)
        {
            // _cells is a string array, so Array.SetValue throws InvalidCastException unless
            // pValue is a string or null.
            _cells.SetValue(pValue, pPosition);
            // pPosition is a cell position; the field to set again is the first slot that reads
            // that cell.
            switch (Array.FindIndex(_positions, p => p != null && p.CellPosition == pPosition))
            {
                case (int)DATECELL1:
                    SetValueDate(pLogger, _positions[DATECELL].EmptyCellActionType);
                    break;
                case (int)DEBITCELL:
                case (int)CREDITCELL:
                    SetDebitCredit(pLogger, pIsCreditCard);
                    break;
                case (int)REFERENCECELL:
                    SetReference(pLogger);
                    break;
                case (int)DESCRIPTIONCELL1:
                    SetDescription(pLogger);
                    break;
                case (int)BALANCECELL:
                    SetBalance(pLogger);
                    break;
            }
        }

        #region Override object methods
        /// <summary>
        /// Adds pDebit to the debit and appends pDescription with no separator and without the
        /// length limit. Decimal addition that overflows throws OverflowException, which is logged
        /// and returned as false with debit and description unchanged.
        /// </summary>
        public bool SetDiscount(decimal pDebit, string pDescription, Logger pLogger)
        {
            try
            {
                this._debit += pDebit;
                this._description += pDescription;
            }
            catch (System.Exception e)
            {
                pLogger.Log("RowData.SetDiscount", LoggingEventLevel.Error, e.Message);
                return false;
            }
            return true;
        }
        public override string ToString()
        {
            // Tab-separated line: leading value, date as day/month/four-digit year, debit and
            // credit with two decimals, reference, description, trailing value. "##0.00" keeps at
            // least one integer digit, so 0 prints as 0.00 and 1234.5 as 1234.50; the balance is
            // not written.
            return
                _leadingZero.ToString() + "\t" +
                this._valueDate.ToString("dd/MM/yyyy") + "\t" +
                this._debit.ToString("##0.00") + "\t" +
                this._credit.ToString("##0.00") + "\t" +
                this._reference + "\t" +
                this._description + "\t" +
                _trailingZero.ToString();
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Orders rows by ValueDate only, so rows with no parsed date (DateTime.MinValue) sort
            // first. obj must be a RowData: another type throws InvalidCastException and null
            // throws NullReferenceException.
            return DateTime.Compare(this.ValueDate, ((RowData)obj).ValueDate);
        }
        #endregion
    }
    #endregion RowData Class

}
