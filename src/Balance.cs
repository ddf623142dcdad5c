namespace DorraLix
{
    /// <summary>
    /// Used in determining balance from different rows (for bank accounts)
    /// </summary>
    public class Balance
    {
        internal bool gotBalance;
        internal decimal balance;

        public Balance(decimal pBalance)
        {
            this.balance = pBalance;
            gotBalance = true;
        }

        public Balance()
        {
            balance = 0;
            gotBalance = false;
        }

        /// <summary>
        /// Adds the net of credit minus debit; gotBalance is not changed.
        /// </summary>
        public void Update(decimal credit, decimal debit)
        {
            balance += (credit - debit);
        }
    }
}
