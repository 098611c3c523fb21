/*
 * Writes detail records to the Detail table of the server database through DBOper.Server, so the
 * caller supplies the id.
 */
using System;
using Fra.DBServer;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 明细实体控制
	/// </summary>
	public sealed class DetailEntityCtr
	{
		/// <summary>
		/// Saves a new detail row, dated now.
		/// </summary>
		public static void Insert(DetailEntity d)
		{
			// The column and value arrays pair by position, 26 of each, so a new column must get
			// its value at the same index. D_HappenDate always receives the local time of the
			// call.
			ServerFactory.CreateDbOperate(DBOper.Server).InsertRecord("Detail",
				new string[] { "D_Id", "D_AccountId", "D_KindId", "D_OperatorId", "D_HappenDate", "D_SavingNo", "D_TotalSavingNo",
					"D_ChargeAmount", "D_ChargeMoney", "D_BaseMoney", "D_OtherMoney1", "D_OtherMoney2", "D_PriceRateMoney",
					"D_LastBalance", "D_Balance", "D_CardUpdateNo", "D_PriceUpdateNo", "D_BrushFlag", "D_BeginDate", "D_EndDate",
					"D_OldCode", "D_NewCode", "D_OldMeterSn", "D_NewMeterSn", "D_Remark", "D_CTRate" },
				new object[] { d.Id, d.AccountId, d.KindId, d.OperatorId, DateTime.Now, d.SavingNo, d.TotalSavingNo,
					d.ChargeAmount, d.ChargeMoney, d.BaseMoney, d.OtherMoney1, d.OtherMoney2, d.PriceRateMoney,
					d.LastBalance, d.Balance, d.CardUpdateNo, d.PriceUpdateNo, d.BrushFlag, d.BeginDate, d.EndDate,
					d.OldCode, d.NewCode, d.OldMeterSn, d.NewMeterSn, d.Remark, d.CTRate });
		}
	}
}
