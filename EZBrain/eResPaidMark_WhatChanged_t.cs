namespace EZBrain
{
    /// <summary>Why a reservation's paid mark is looked at again: it got invoices, or new charges on the order or on a line.</summary>
    public enum eResPaidMark_WhatChanged_t
    {
        HasInvoices = 1,
        OrderAddTrx = 2,
        ResAddTrx = 3
    }
}
