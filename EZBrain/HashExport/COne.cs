namespace EZBrain.HashExport
{
    /// <summary>One's movements file (KALTA212.txt): records of 212 characters (reference 10, date 8 ddMMyyyy, details 50, debit 15, credit 15, amount 15, VAT 15, then blanks).</summary>
    public class COne : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            return Fixed(Fixed(m.iRef.ToString(), 10, true, '0') + m.dtDate.ToString("ddMMyyyy") + Fixed(m.sDetails, 50, false, ' ') +
                Fixed(m.sAccDebit, 15, false, ' ') + Fixed(m.sAccCredit, 15, false, ' ') + Money(m.cAmount, 15) + Money(m.cVat, 15), 212, false, ' ');
        }
    }
}
