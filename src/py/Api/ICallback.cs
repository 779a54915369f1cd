namespace py.Api
{
    /// <summary>
    /// 请求回调(Request 的 _callback 字段的类型)
    /// </summary>
    public interface ICallback
    {
    }
}
