namespace EZBrain.HashExport
{
    /// <summary>How the clients' accounts are numbered in the export: by the client, or by the bank account with 12 or 16 digits.</summary>
    public enum eClientAcc_Mode_t
    {
        eByClient = 0,
        eBankAcc_as_ClientAcc12 = 1,
        eBankAcc_as_ClientAcc16 = 2
    }
}
