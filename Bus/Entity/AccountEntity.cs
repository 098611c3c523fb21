/*
 * Holds one account row as settable properties: customer and price ids, meter number and serial,
 * amounts, counters, status flags, twelve numbered user amounts and three dates.
 */
using System;

namespace Bus.Entity
{
	/// <summary>
	/// 账户实体: one Account row, a customer's meter under a price.
	/// </summary>
	public sealed class AccountEntity
	{
		public int Id { get; set; }
		public int UserId { get; set; }
		public int PriceId { get; set; }
		public int MeterNo { get; set; }
		/// <summary>
		/// MeterSn is the only string property, so it stays null until it is set.
		/// </summary>
		public string MeterSn { get; set; }
		public double StartCode { get; set; }
		public int Enabled { get; set; }
		public int MotStatus { get; set; }
		public int OverFlat { get; set; }
		public int Electric { get; set; }
		public int UserFlag { get; set; }
		public double ChargeAmount { get; set; }
		public double TotalAmount { get; set; }
		public double LeaveAmount { get; set; }
		public double CardLeave { get; set; }
		public int StallStatus { get; set; }
		public int MagneticStatus { get; set; }
		public int MagneticCount { get; set; }
		public int LowTensionCount { get; set; }
		public int DecimalBit { get; set; }
		public int BrushFlag { get; set; }
		public DateTime BrushDate { get; set; }
		public int SavingNo { get; set; }
		public int UpdateNo { get; set; }
		public double OverflatAmount { get; set; }
		public double TotalUserTon { get; set; }
		public double MeterCode { get; set; }
		public DateTime LastSaveDate { get; set; }
		/// <summary>
		/// UserAmount1 to UserAmount12 are separate properties, not an array, so code that handles
		/// them has to name each one.
		/// </summary>
		public double UserAmount { get; set; }
		public double UserAmount1 { get; set; }
		public double UserAmount2 { get; set; }
		public double UserAmount3 { get; set; }
		public double UserAmount4 { get; set; }
		public double UserAmount5 { get; set; }
		public double UserAmount6 { get; set; }
		public double UserAmount7 { get; set; }
		public double UserAmount8 { get; set; }
		public double UserAmount9 { get; set; }
		public double UserAmount10 { get; set; }
		public double UserAmount11 { get; set; }
		public double UserAmount12 { get; set; }
		/// <summary>
		/// DeviceNo is the only long property, while the other counters and flags are int.
		/// </summary>
		public long DeviceNo { get; set; }
		public int DeviceAddress { get; set; }
		public int MachineId { get; set; }
		public int OtherFlag { get; set; }
		public int EleLevel { get; set; }
		public int SetFlag { get; set; }
		/// <summary>
		/// These three dates start at the moment the entity is constructed rather than at
		/// DateTime.MinValue. An entity saved without setting them therefore carries its creation
		/// time, while every other property keeps its type default of 0 or null.
		/// </summary>
		public DateTime OpenDate { get; set; } = DateTime.Now;
		public DateTime BeginDate { get; set; } = DateTime.Now;
		public DateTime EndDate { get; set; } = DateTime.Now;
	}
}
