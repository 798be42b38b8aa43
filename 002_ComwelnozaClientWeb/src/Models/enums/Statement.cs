namespace Com._welnoza.ClientWeb.Models.enums
{
    /// <summary>
    /// 报表（记录单）类别
    /// </summary>
    public enum Statement
    {
        面业加工检验记录17
    }
}
