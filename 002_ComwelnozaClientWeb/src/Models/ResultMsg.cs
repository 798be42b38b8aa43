namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// The reply of a JSON action: a result code (0 for success unless the action says otherwise)
    /// and up to two values, such as a message or the data asked for.
    /// </summary>
    public class ResultMsg<TCode>
    {
        public ResultMsg(TCode code)
        {
            Code = code;
        }

        public TCode Code { get; set; }
    }

    public class ResultMsg<TCode, TData> : ResultMsg<TCode>
    {
        public ResultMsg(TCode code, TData data) : base(code)
        {
            Data = data;
        }

        public TData Data { get; set; }
    }

    public class ResultMsg<TCode, TData, TData2> : ResultMsg<TCode, TData>
    {
        public ResultMsg(TCode code, TData data, TData2 data2) : base(code, data)
        {
            Data2 = data2;
        }

        public TData2 Data2 { get; set; }
    }
}
