/*
 * Generic outcome wrapper: Success sets IsSuccess and Data, Fail sets Msg, and the field that is
 * not set keeps its default.
 */
namespace EvroNix.Partner.Model
{
    /// <summary>
    /// 操作结果：成功时带数据，失败时带原因
    /// </summary>
    public class ResultModel<T>
    {
        public bool IsSuccess { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }

        public static ResultModel<T> Success(T data) => new ResultModel<T> { IsSuccess = true, Data = data };

        public static ResultModel<T> Fail(string msg) => new ResultModel<T> { IsSuccess = false, Msg = msg };
    }
}
