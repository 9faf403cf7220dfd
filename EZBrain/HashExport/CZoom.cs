namespace EZBrain.HashExport
{
    /// <summary>Zoom's movements file (LOADFNC): a line a movement, its fields separated by commas (reference, date dd/MM/yyyy, details, debit, credit, amount, VAT).</summary>
    public class CZoom : BCBookKeepingExport
    {
        protected override string FormatMove(CMove m)
        {
            return string.Join(",", new string[] { m.iRef.ToString(), m.dtDate.ToString("dd/MM/yyyy"), m.sDetails.Replace(",", " "),
                m.sAccDebit, m.sAccCredit, Money(m.cAmount, 0), Money(m.cVat, 0) });
        }
    }
}
