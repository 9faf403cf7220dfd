namespace EZBrain.HashExport
{
    /// <summary>Bosa Nova's movements file (LRec256.txt, as LRec256.PRM describes it): records of 256 characters (reference 10, date 10 dd/MM/yyyy, details 50, debit 15, credit 15, amount 15, VAT 15, then blanks).</summary>
    public class CBosaNova : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            return Fixed(Fixed(m.iRef.ToString(), 10, true, '0') + m.dtDate.ToString("dd/MM/yyyy") + Fixed(m.sDetails, 50, false, ' ') +
                Fixed(m.sAccDebit, 15, false, ' ') + Fixed(m.sAccCredit, 15, false, ' ') + Money(m.cAmount, 15) + Money(m.cVat, 15), 256, false, ' ');
        }
    }
}
