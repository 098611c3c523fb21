using System;

namespace Bus.Entity
{
	/// <summary>
	/// 卡实体: everything one IC card holds. A sale card carries four meter blocks; each block has
	/// what the office writes for the meter and what the meter writes back.
	/// </summary>
	public sealed class CardEntity
	{
		/// <summary>Card kind: 0 new (blank), 1 user card, others are tool cards (COM_CARD).</summary>
		public int m_iCardKind;
		public int m_iMeterNo;
		/// <summary>The meter block (1-4) this card's sale goes to.</summary>
		public int m_iOperateBlock;
		public int m_intMeterType;
		public int m_intPara;
		public int m_intDemoAmount;
		public SystemPara m_clsSystemPara = new SystemPara();
		public TimePara m_clsTimePara = new TimePara();
		public TimeSalePara m_clsTimeSalePara = new TimeSalePara();
		public DatePara m_clsDatePara = new DatePara();
		public MeterPara m_clsMeterPara1 = new MeterPara();
		public MeterPara m_clsMeterPara2 = new MeterPara();
		public MeterPara m_clsMeterPara3 = new MeterPara();
		public MeterPara m_clsMeterPara4 = new MeterPara();

		/// <summary>
		/// 系统参数
		/// </summary>
		public sealed class SystemPara
		{
			public int m_iSysCode;
			public int m_iSysPsw;
			public int m_iMeterKind;
			public double m_dLimitAmount;
			public double m_dMaxAmount;
			public double m_dOverFlat;
			public double m_dStoredAmount;
			public double m_dStrongPrompt;
			public double m_dWeakPrompt;
		}

		/// <summary>
		/// 时间参数
		/// </summary>
		public sealed class TimePara
		{
			public int m_iYear;
			public int m_iMonth;
			public int m_iDay;
			public int m_iHour;
			public int m_iMinute;
			public int m_iSecond;
		}

		/// <summary>
		/// 计时售卡参数: the last day a time sale covers (two-digit year).
		/// </summary>
		public sealed class TimeSalePara
		{
			public int m_iEndYear;
			public int m_iEndMonth;
			public int m_iEndDay;
		}

		/// <summary>
		/// 日期参数
		/// </summary>
		public sealed class DatePara
		{
			public DateTime m_dtEndDate = DateTime.Now;
		}

		/// <summary>
		/// One meter block: the sale written for the meter, the readings the meter writes back,
		/// and the flag (1) the meter sets when it has taken the sale and written its readings.
		/// </summary>
		public sealed class MeterPara
		{
			public int m_iReturnFlag;
			public WritePara m_clsWritePara = new WritePara();
			public ReadPara m_clsReadPara = new ReadPara();
		}

		/// <summary>
		/// 写卡参数
		/// </summary>
		public sealed class WritePara
		{
			public double m_dAmount;
			public int m_iSavingNo;
		}

		/// <summary>
		/// 回读参数
		/// </summary>
		public sealed class ReadPara
		{
			public double m_dLeaveAmount;
			public double m_dOverflatAmount;
			public double m_dTotalAmount;
			public double m_dTotalUserTon;
			public int m_iElectric;
			public int m_iMotStatus;
			public int m_iOtherFlag;
			public int m_iOverFlat;
			public int m_iSavingNo;
		}
	}
}
