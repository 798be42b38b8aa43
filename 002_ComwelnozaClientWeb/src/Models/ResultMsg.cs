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

    /// <summary>
    /// A result with three payloads (e.g. a price, its price unit and the material's technics).
    /// </summary>
    public class ResultMsg<TCode, TData, TData2, TData3> : ResultMsg<TCode, TData, TData2>
    {
        public ResultMsg(TCode code, TData data, TData2 data2, TData3 data3) : base(code, data, data2)
        {
            Data3 = data3;
        }

        public TData3 Data3 { get; set; }
    }
}
