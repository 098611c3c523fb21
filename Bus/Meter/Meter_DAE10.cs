namespace Bus.Meter
{
    /// <summary>
    /// 表类型: DAE10, sold by the rules of the YA846 family it belongs to.
    /// </summary>
    public sealed class Meter_DAE10 : Meter_YA846
    {
    }
}
