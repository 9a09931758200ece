using System.Drawing;
using System.Text;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 스토커 랙의 구역 (면, 열/단 범위, 색, 파트)
    /// </summary>
    public class ZoneClass
    {
        public string Side { get; set; } = "Both";

        public int StartX { get; set; } = 1;

        public int StartY { get; set; } = 1;

        public int EndX { get; set; } = 1;

        public int EndY { get; set; } = 1;

        public Color SetColor { get; set; } = Color.Transparent;

        public string Part { get; set; } = "None";

        /// <summary>
        /// "면,시작열,시작단,끝열,끝단,파트,색;" 을 이은 문자열 (RackSizeClass 와 같은 꼴)
        /// </summary>
        public static string GetValuesAsString(List<ZoneClass> zoneList)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var zone in zoneList)
            {
                // Each zone becomes seven comma-separated fields ending in ';', with the colour
                // stored as a signed ARGB int. Side and Part must not contain ',' or ';' or the
                // string no longer splits back the same way.
                sb.Append($"{zone.Side},{zone.StartX},{zone.StartY},{zone.EndX},{zone.EndY},{zone.Part},{zone.SetColor.ToArgb()};");
            }

            return sb.ToString();
        }

        /// <summary>
        /// GetValuesAsString 이 만든 문자열을 구역 목록으로 되돌린다
        /// </summary>
        public static List<ZoneClass> SetValuesFromString(string values)
        {
            // Empty entries are dropped, so "" or a trailing ';' gives no extra zone. A record
            // with fewer than seven fields throws IndexOutOfRangeException, and a non-numeric
            // field throws FormatException.
            return values.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(','))
                .Select(z => new ZoneClass { Side = z[0], StartX = int.Parse(z[1]), StartY = int.Parse(z[2]), EndX = int.Parse(z[3]), EndY = int.Parse(z[4]), Part = z[5], SetColor = Color.FromArgb(int.Parse(z[6])) })
                .ToList();
        }
    }
}
