namespace Bus.Meter
{
    /// <summary>
    /// 表类型: YA858, sold by the rules of the YA846 family it belongs to.
    /// </summary>
    public sealed class Meter_YA858 : Meter_YA846
    {
    }
}
