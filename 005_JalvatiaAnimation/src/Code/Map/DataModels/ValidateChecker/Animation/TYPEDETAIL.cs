/*
 * Holds the Korean-language message texts for animation map data validation as compile-time
 * constants, one per failure category such as route reachability, missing part inputs, link
 * counts, line overlap, bay and settings.
 */
namespace Jalvatia.Animation
{
    public static class TYPEDETAIL
    {
		/// <summary>
		/// Because these are const, their text is copied into calling code at compile time, so
		/// edits reach other assemblies only after they are rebuilt.
		/// </summary>
		public const string ROUTE = "출발지로부터 도착지까지 도달할 수 없습니다.";
        public const string GENSHAFTPART = "GenShaftPart을 입력하지 않았습니다.";
        public const string GENPARTTYPE = "GenPartType을 입력하지 않았습니다.";
        public const string CNTBYMODEL = "CntByModel 을 입력하지 않았습니다.";
        /// <summary>
        /// Reports a wrong interval value, unlike the preceding messages, which report a value that
        /// was never entered.
        /// </summary>
        public const string PART_INTERVAL = "interval 값이 잘못 되었습니다.";
        public const string DISPENSER = "Dispensor가 존재하지 않습니다.";
        public const string MAGAZINE = "Magazine이 존재하지 않습니다.";
		public const string LINKINVALID = "허용 불가 링크가 있습니다.";
		public const string LINKOVER = "링크 개수가 허용 기준을 초과했습니다.";
        public const string INLINK = "in Link가 없습니다.";
        public const string OUTLINK = "out Link가 없습니다.";
        public const string LINK = "연결된 링크가 없습니다.";
        public const string LINEOVERLAP = "라인이 겹쳐있습니다.";
        public const string OCU = "교차점에 OCU가 없습니다.";
		/// <summary>
		/// Short labels such as this, TWOWAY, NODEEXIST and SETTING are plain phrases rather than
		/// full sentences.
		/// </summary>
		public const string LINEISOLATION = "고립된 포인트";
		public const string RECIPE = "레시피 순서가 올바르게 연결되지 않습니다.";
		public const string BAY = "BAY 가 설정되지 않거나 등록되지 않은 BAY 입니다.";
		public const string TWOWAY = "양방향 설정 오류";
		public const string NODEEXIST = "노드 미존재";
		public const string VALUE = "값이 지정되지 않았습니다.";
		public const string INVALID_STOP_RESET = "Stop/Reset의 설정이 유효하지 않습니다.";
		public const string SETTING = "설정 오류";
	}
}
