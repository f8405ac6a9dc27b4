namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 待发邮件状态
    /// </summary>
    public enum SendMailStatus { Create, Sending, Success, Fail }

    /// <summary>
    /// 邮件正文类型
    /// </summary>
    public enum SendMailBodyType { Text }
}
