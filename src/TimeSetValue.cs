namespace ObveVo
{
	using System;

	/// <summary>
	/// config_time.csv の1行分(タイマーセットボタン1つ分)の値
	/// </summary>
	public class TimeSetValue
	{
		//有効か(詰め物の行はfalse)
		public bool TimeSetCheck = false;
		//ボタンに表示するラベル
		public string TimeSetLabel = "";
		//ボタン画像のフルパス(未設定は"")
		public string TimeSetImage = "";
		//終了SEのファイル名
		public string TimeSetSE = "";
		//時・分・秒(CSVの文字列のまま)
		public string TimeSetH;
		public string TimeSetMin;
		public string TimeSetS;
		//合計秒数
		public int TimeSetTime = 0;

		/// <summary>
		/// 時・分・秒から合計秒数を計算
		/// </summary>
		public void TimeSetCal()
		{
			TimeSetTime = Int32.Parse(TimeSetH) * 3600 + Int32.Parse(TimeSetMin) * 60 + Int32.Parse(TimeSetS);
		}
	}
}
