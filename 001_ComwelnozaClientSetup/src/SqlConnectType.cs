/*
 * Chooses SQL login or Windows authentication when Step2 runs osql.
 */
namespace Com._welnoza.ClientSetup
{
    /// <summary>
    /// 数据库连接方式
    /// </summary>
    public enum SqlConnectType
    {
        SQL = 1,
        Windows = 2
    }
}
