namespace Bus.Meter
{
    /// <summary>
    /// 表类型: QA830, sold by the rules of the YA846 family it belongs to.
    /// </summary>
    public sealed class Meter_QA830 : Meter_YA846
    {
    }
}
