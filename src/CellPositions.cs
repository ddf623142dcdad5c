using System;
using System.Data;

namespace DorraLix
{
    /// <summary>
    /// Where one field of a transaction row is read: one row of getCellPositions, indexed by
    /// Table_Data_id, with the cell navigation rows that amend it.
    /// </summary>
    public class CellPositions
    {
        private int _cellPosition;
        private int _alternateCellPosition;
        private AlternateCellsOperator _alternateCellsOp;
        private string _alternateCellsCustomJoiner;
        private EmptyCellActionType _emptyCellActionType;
        private string _amendPrevDesc;
        private DataTable _navigation;

        /// <summary>
        /// A null Cell_position (a cell found only by navigation) reads as -1; a null alternate
        /// is the cell itself, meaning no alternate.
        /// </summary>
        public CellPositions(DataRow row, DataTable navigation)
        {
            _cellPosition = row["Cell_position"] == DBNull.Value ? -1 : (int)row["Cell_position"];
            _alternateCellPosition = row["Alternate_Cell_position"] == DBNull.Value ? _cellPosition : (int)row["Alternate_Cell_position"];
            _alternateCellsOp = row["Alternate_Cells_Operator"] == DBNull.Value ? AlternateCellsOperator.Replace : (AlternateCellsOperator)(int)row["Alternate_Cells_Operator"];
            _alternateCellsCustomJoiner = row["Alternate_Cells_Custom_Joiner"].ToString();
            _emptyCellActionType = row["Empty_Cell_Action_Type"] == DBNull.Value ? EmptyCellActionType.Abort : (EmptyCellActionType)(int)row["Empty_Cell_Action_Type"];
            _amendPrevDesc = row["Amend_Prev_Desc"].ToString();
            _navigation = navigation;
        }

        public int CellPosition
        {
            get { return _cellPosition; }
        }

        public int AlternateCellPosition
        {
            get { return _alternateCellPosition; }
        }

        public AlternateCellsOperator AlternateCellsOp
        {
            get { return _alternateCellsOp; }
        }

        public string AlternateCellsCustomJoiner
        {
            get { return _alternateCellsCustomJoiner; }
        }

        public EmptyCellActionType EmptyCellActionType
        {
            get { return _emptyCellActionType; }
        }

        public string AmendPrevDesc
        {
            get { return _amendPrevDesc; }
        }

        public DataTable Navigation
        {
            get { return _navigation; }
        }
    }
}
