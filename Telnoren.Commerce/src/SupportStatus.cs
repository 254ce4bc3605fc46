/*
 * Ticket states numbered 0 to 3; Created is 0, the default value.
 */
namespace Telnoren.Commerce
{
    /// <summary>
    /// 状态分类
    /// </summary>
    public enum SupportStatus
    {
        Created = 0,
        InProgress = 1,
        Closed = 2,
        GivenUp = 3
    }
}
