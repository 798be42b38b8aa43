namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>Payment state of a customer or outsourced order, stored as the number in text form.</summary>
    public enum PaymentStatus
    {
        UnPaid = OrderPaymentStatus.未支付,
        PaidPartial = OrderPaymentStatus.部分支付,
        PaidFullAmount = OrderPaymentStatus.已支付
    }

    /// <summary>Payment state of a goods receipt, stored as a number.</summary>
    public enum PaymentStatus2 : short
    {
        UnPaid = SupplierPaymentStatus.未支付,
        PaidPartial = SupplierPaymentStatus.部分支付,
        PaidFullAmount = SupplierPaymentStatus.已支付
    }

    /// <summary>Whether an account title books income or expense.</summary>
    public enum AccountTitleType
    {
        In,
        Out
    }
}
