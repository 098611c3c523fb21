/*
 * Maps an integer meter kind code to a new instance of the matching Meter_Base subclass, throwing
 * for any code without a case.
 */
using System;

namespace Bus.Meter
{
	public sealed class MeterFactoty
	{
		public static Meter_Base Create(int iMeterKind)
		{
			switch (iMeterKind )
			{
				case 1:
					return new Meter_YA846();
				case 2:
					return new Meter_DAE10();
				case 3:
					return new Meter_QA830();
				case 4:
					return new Meter_YA858();
				case 9:
					return new Meter_WLHD();
				case 5:
					return new Meter_R74X_YKT();
				case 71:
					return new Meter_JWXComp();
				default:
					// Unlisted codes such as 0, 6 or 10 end up here.
					throw new Exception("Error Kinds of Meter!");
			}		
		}	
}
}
