/*
 * Post-processes a parsed list of RowData rows in place. CheckRows folds dateless discount rows of
 * a credit card statement into the row before them. RecalculateBalance rewrites the running
 * balance of each row that follows the first row carrying a balance. Both methods report failure
 * by returning false.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DorraLix
{
    public static class InterRowDataOperations
    {
        public static bool CheckRows(ArrayList pList, Logger pLogger, bool pIsCreditCard, ArrayList pCellPositions)
        {
            // Starts at index 1 because a matching row is merged into the row before it, so row 0
            // is never examined.
            for (int i = 1; i < pList.Count; i++)
            {
                RowData thisRow = (RowData)pList[i];
                string amendPrevDesc = ((CellPositions)pCellPositions[RowData.DATECELL]).AmendPrevDesc;

                if (((CellPositions)pCellPositions[RowData.DATECELL]).EmptyCellActionType == EmptyCellActionType.SkipWithAmendPrevByDesc
                    && thisRow.ValueDate == DateTime.MinValue)
                {
                    // Only for credit cards: a dateless row whose description equals the date
                    // cell's AmendPrevDesc becomes a discount on the previous row, given as Debit
                    // minus Credit with the description cell's AmendPrevDesc prefixed by a space.
                    if (pIsCreditCard && thisRow.Description == amendPrevDesc)
                    {
                        string mainDescPart = " " + ((CellPositions)pCellPositions[RowData.DESCRIPTIONCELL]).AmendPrevDesc;
                        if (!((RowData)pList[i - 1]).SetDiscount(thisRow.Debit - thisRow.Credit, mainDescPart, pLogger))
                            return false;
                        // Removing the merged row shifts the next row into index i, so i is
                        // decremented to examine that row on the next pass.
                        pList.RemoveAt(i);
                        i--;
                    }
                }
            }

            return true;
        }

        public static bool RecalculateBalance(ArrayList pList, Logger pLogger)
        {
            if (pList.Count == 0)
                return false;
            // True while no anchor balance has been found yet.
            bool balanceNotFound = true;
            decimal balance = 0;
            for (int i = 0; i < pList.Count; i++)
            {
                if (balanceNotFound)
                {
                    // The first non-null Balance becomes the anchor and is not itself rewritten;
                    // rows before it are left untouched.
                    if (((RowData)pList[i]).Balance != null)
                    {
                        balance = (decimal)((RowData)pList[i]).Balance;
                        balanceNotFound = false;
                    }
                }
                else
                {
                    RowData thisRow = (RowData)pList[i];
                    // For example, an anchor of 100 followed by a row with Credit 20 and Debit 5
                    // gives 115, which is stored and carried forward.
                    balance += thisRow.Credit - thisRow.Debit;
                    thisRow.Balance = balance;
                }
            }
            if (balanceNotFound)
            {
                pLogger.Log("InterRowDataOperations.RecalculateBalance", LoggingEventLevel.Warning, "No balance in results to recalculte by");
                return false;
            }
            return true;
        }
    }
}
