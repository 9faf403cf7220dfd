namespace EZBrain.HashExport
{
    /// <summary>Next ERP's cash file (KUPAnnn.txt, as KUPA_MOV.PRM describes it): a line a movement, its fields separated by tabs (reference, date dd/MM/yyyy, details, debit, credit, amount, VAT).</summary>
    public class CNextERP : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            return string.Join("\t", new string[] { m.iRef.ToString(), m.dtDate.ToString("dd/MM/yyyy"), m.sDetails.Replace("\t", " "),
                m.sAccDebit, m.sAccCredit, Money(m.cAmount, 0), Money(m.cVat, 0) });
        }
    }
}
