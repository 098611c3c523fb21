namespace Bus.Meter
{
    /// <summary>
    /// 表类型: WLHD, sold by the rules of the YA846 family it belongs to.
    /// </summary>
    public sealed class Meter_WLHD : Meter_YA846
    {
    }
}
