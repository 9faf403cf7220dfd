namespace EZBrain
{
    /// <summary>What changed in an order, so that its paid marks (Orders.bPaid, Reservations.bPaid) are worked out again.</summary>
    public enum eResPaidMark_WhatChanged_t
    {
        HasInvoices = 0,
        OrderAddTrx = 1,
        ResAddTrx = 2
    }
}
