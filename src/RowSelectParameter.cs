using System;
using System.Collections.Generic;
using System.Data;
using DorraLix;
using DorraLix.QuadazaBankPagesWebService;

namespace DorraLix
{
    /// <summary>
    /// Represents one Row Select Parameter
    /// </summary>
    public class RowSelectParameter
    {
        private bool definesADataRow;
        private RowSelectParameterActionType action;
        private string value;

        public RowSelectParameter(string val,RowSelectParameterActionType act, bool defines)
        {
            this.value = val;
            this.action = act;
            this.definesADataRow = defines;
        }

        /// <summary>
        /// The value that the parameter will be tested against in determining its action
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
        /// <summary>
        /// The RowSelectAction that will be taken over tables if value is equal to the values of the parameter
        /// </summary>
        public RowSelectParameterActionType Action
        {
            get { return action; }
            set { action = value; }
        }
        public bool DefinesADataRow
        {
            get { return definesADataRow; }
            set { definesADataRow = value; }
        }
    }
    /// <summary>
    /// Keyed by Parameter_Type; duplicate types in the table make Add throw.
    /// </summary>
    public class RowSelectParametersDictionary : Dictionary<string, RowSelectParameter>
    {
        public RowSelectParametersDictionary(BankPagesService service, int bankId, int loginUrlId)
        {
            DataTable rspTable = service.getRowSelectParameters(bankId, loginUrlId);
            // A null table from the service leaves the dictionary empty.
            if (rspTable != null)
                populateDictionary(rspTable);
        }

        /// <summary>
        /// Populates the dictionary according to a data table with its columns (used for intrabank transfers)
        /// </summary>
        /// <param name="pDT">a data table with its columns: "Parameter_Type", "Parameter_value", "Parameter_Action", "Defines_a_Data_Row"</param>
        public RowSelectParametersDictionary(DataTable pDT)
        {
            populateDictionary(pDT);
        }

        private void populateDictionary(DataTable dt)
        {
            RowSelectParameter rsp;
            foreach (DataRow dr in dt.Rows)
            {
                rsp = new RowSelectParameter(dr["Parameter_value"].ToString(),
                    (RowSelectParameterActionType)(int)dr["Parameter_Action"],
                    (int)dr["Defines_a_Data_Row"] == 1);
                this.Add(dr["Parameter_Type"].ToString(), rsp);
            }
        }

        /// <summary>
        /// Returns the first pair that defines a data row in enumeration order; with none, RSP and
        /// key keep the caller's values.
        /// </summary>
        public void GetRowDefiningPair(ref RowSelectParameter RSP, ref string key)
        {
            foreach (KeyValuePair<string, RowSelectParameter> KVP in this)
            {
                if (KVP.Value.DefinesADataRow)
                {
                    RSP = KVP.Value;
                    key = KVP.Key;
                    break;
                }
            }
        }
    }
}
