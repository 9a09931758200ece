/*
 * Keeps a value for each 15-degree band of a full turn in a dictionary keyed by the band's start
 * angle, and converts all the values to and from one comma-separated string. Each DegreeXtoY
 * property reads or writes the entry at key X, so Degree15to30 is the value under key 15. The
 * constructor adds 25 keys, 0 through 360, but the properties reach only the first 24; the string
 * methods still write out and read back key 360.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;

namespace Jalvatia.Model.Base
{
    public class PartDegreeClass
    {
        /// <summary>
        /// If this dictionary is replaced by one that lacks a band's key, that band's property
        /// throws KeyNotFoundException.
        /// </summary>
        public Dictionary<uint, uint> DegreeDictionary { get; set; }
        public uint Degree0to15 { get => DegreeDictionary[0]; set => DegreeDictionary[0] = value; }
        public uint Degree15to30 { get => DegreeDictionary[15]; set => DegreeDictionary[15] = value; }
        public uint Degree30to45 { get => DegreeDictionary[30]; set => DegreeDictionary[30] = value; }
        public uint Degree45to60 { get => DegreeDictionary[45]; set => DegreeDictionary[45] = value; }
        public uint Degree60to75 { get => DegreeDictionary[60]; set => DegreeDictionary[60] = value; }
        public uint Degree75to90 { get => DegreeDictionary[75]; set => DegreeDictionary[75] = value; }
        public uint Degree90to105 { get => DegreeDictionary[90]; set => DegreeDictionary[90] = value; }
        public uint Degree105to120 { get => DegreeDictionary[105]; set => DegreeDictionary[105] = value; }
        public uint Degree120to135 { get => DegreeDictionary[120]; set => DegreeDictionary[120] = value; }
        public uint Degree135to150 { get => DegreeDictionary[135]; set => DegreeDictionary[135] = value; }
        public uint Degree150to165 { get => DegreeDictionary[150]; set => DegreeDictionary[150] = value; }
        public uint Degree165to180 { get => DegreeDictionary[165]; set => DegreeDictionary[165] = value; }
        public uint Degree180to195 { get => DegreeDictionary[180]; set => DegreeDictionary[180] = value; }
        public uint Degree195to210 { get => DegreeDictionary[195]; set => DegreeDictionary[195] = value; }
        public uint Degree210to225 { get => DegreeDictionary[210]; set => DegreeDictionary[210] = value; }
        public uint Degree225to240 { get => DegreeDictionary[225]; set => DegreeDictionary[225] = value; }
        public uint Degree240to255 { get => DegreeDictionary[240]; set => DegreeDictionary[240] = value; }
        public uint Degree255to270 { get => DegreeDictionary[255]; set => DegreeDictionary[255] = value; }
        public uint Degree270to285 { get => DegreeDictionary[270]; set => DegreeDictionary[270] = value; }
        public uint Degree285to300 { get => DegreeDictionary[285]; set => DegreeDictionary[285] = value; }
        public uint Degree300to315 { get => DegreeDictionary[300]; set => DegreeDictionary[300] = value; }
        public uint Degree315to330 { get => DegreeDictionary[315]; set => DegreeDictionary[315] = value; }
        public uint Degree330to345 { get => DegreeDictionary[330]; set => DegreeDictionary[330] = value; }
        public uint Degree345to360 { get => DegreeDictionary[345]; set => DegreeDictionary[345] = value; }

        public PartDegreeClass()
        {
            DegreeDictionary = new Dictionary<uint, uint>()
            {
                {0, 0},
                {15,0 },
                {30,0 },
                {45,0 },
                {60,0 },
                {75,0 },
                {90,0 },
                {105,0 },
                {120,0 },
                {135,0 },
                {150,0 },
                {165,0 },
                {180,0 },
                {195,0 },
                {210,0 },
                {225,0 },
                {240,0 },
                {255,0 },
                {270,0 },
                {285,0 },
                {300,0 },
                {315,0 },
                {330,0 },
                {345,0 },
                {360,0 },
            };
        }

        /// <summary>
        /// Writes one value per key in the dictionary's enumeration order. A fresh instance gives
        /// 25 zeros separated by commas.
        /// </summary>
        public string GetDegreeValuesAsString()
        {
            StringBuilder sb = new StringBuilder();

            // DegreeDictionary의 모든 값을 문자열로 연결
            foreach (var value in DegreeDictionary.Values)
            {
                sb.Append(value).Append(",");  // 값을 구분자 ','로 연결
            }

            // 마지막 구분자 ',' 제거
            if (sb.Length > 0)
            {
                sb.Length--;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads the values back in the same key order GetDegreeValuesAsString writes them. The
        /// string therefore needs exactly as many pieces as the dictionary has keys, which is 25
        /// for a fresh instance; any other count leaves every value unchanged.
        /// </summary>
        public void SetDegreeValuesFromString(string values)
        {
            // 문자열을 ','로 분리
            var splitValues = values.Split(',');

            // 분리된 값의 수가 딕셔너리의 키 수와 같을 경우에만 변환
            if (splitValues.Length != DegreeDictionary.Count)
            {
                return; // 값의 수가 일치하지 않으면 종료
            }

            int index = 0;
            // The keys are copied to a list first, so the writes below do not change the
            // collection being enumerated.
            foreach (var key in DegreeDictionary.Keys.ToList())
            {
                // A piece that is not a valid uint throws here after the earlier keys have already
                // been overwritten, so a bad string can leave the values half updated.
                DegreeDictionary[key] = uint.Parse(splitValues[index]); // 문자열 값을 uint로 변환
                index++;
            }
        }
    }
}
