/*
 * Provides the single, lazily created SettingList instance, whose display units default to seconds
 * and millimetres, plus setting-name constants.
 */
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
	/// <summary>
	/// 시간/길이 단위, 시간/길이 마칭을 설정하는 클래스
	/// </summary>
	public partial class SettingList
	{
		public const string LoadLevelString = "LoadLevel";
		public const string ScriptCodeString = "ScriptCode";
		public const string ScriptFunctionString = "ScriptFunction";

		#region 싱글톤 설정

		private static SettingList _modelMng = null;

		public static SettingList Instance
		{
			get
			{
				// Assigning through the Time and Unit properties runs their setters, so both
				// conversion factors start at 1.
				if (_modelMng == null)
				{
					_modelMng = new SettingList();
					_modelMng.Time = TIME_TYPE.Second;
					_modelMng.Unit = UNIT_TYPE.Millimeter;
				}
				return _modelMng;
			}
		}

		#endregion
	}
}
