/*
 * Gathers factory state for transfer-time records. Initialize gives each tool-group and bay name
 * of the port equipment a dense index, sizes a WIP vector, a bay-to-bay matrix and a per-bay
 * four-quadrant STB table, and tags buffers next to branch stations with a bay and a quadrant. The
 * Update methods change these counters under one lock. When an AI_Data is built, it copies them
 * through Snapshot; StoreT1Data keeps it by MR ID until PopT1Snapshot removes it, adds the T2 and
 * T3 durations and inserts one row into the AMHS_AI table. Initialize must run first: before it,
 * the update methods throw and the snapshot matrices are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// AI_Data에 넣을 값을 계산 및 관리하는 하는 클래스
    /// </summary>
    public class AIDataManager
    {
        /// <summary>
        /// Created lazily on first access to Instance and then reused.
        /// </summary>
        private static AIDataManager _instance;
        /// <summary>
        /// Guards the three counter arrays and the index lookups used by Snapshot and the Update
        /// methods.
        /// </summary>
        private readonly object _sync = new object();

        // ---- 1) Bay 인덱스 ----
        // "bay → 정수 인덱스"
        private readonly Dictionary<string, int> _bayIndexByName;
        // "장비 ID → bay 인덱스"
        private readonly Dictionary<uint, int> _bayIndexByEqp;

        // ---- 2) ToolGroup 인덱스 ----
        // "ToolGroup명 → 정수 인덱스"
        private readonly Dictionary<string, int> _tgIndexByName;
        // "장비 ID → ToolGroup 인덱스"
        private readonly Dictionary<uint, int> _tgIndexByEqp;


        // ---- 3) 2D 배열 ----
        // bay-to-bay 전송량을 저장하는 2D 배열
        private int[,] _bayMatrix;      
        
        // ToolGroup별 WIP 수를 저장하는 1D 배열
        private int[] _tgWipVector;

        // stb에 get한 tray의 수
        private int[,] _stbVector;

        // WayPoint ID 저장소
        private Dictionary<uint, string> _wayPointStore;

        // T1 저장소
        private readonly ConcurrentDictionary<uint, AI_Data> _t1Store;

        public static AIDataManager Instance
        {
            get
            {
                // The null check and the assignment are not under a lock.
                if (_instance == null)
                    _instance = new AIDataManager();
                return _instance;
            }
        }


        // mr이 발송요청 받을때 스냅샷
        public (int[] tgWipVector, int[,] bayMatrix, int[,] stbVector, int TotalTransferring) Snapshot()
        {
            // Clone copies every int, so later updates do not change the snapshot.
            // TotalTransferring is read inside the same lock, so its sum matches the copied
            // matrix.
            lock (_sync)
            {
                // 얕은 복사
                var tgWip = (int[])_tgWipVector?.Clone();
                var bayMat = (int[,])_bayMatrix?.Clone();
                var stbVec = (int[,])_stbVector?.Clone();
                var ttt = TotalTransferring;
                return (tgWip, bayMat, stbVec, ttt);
            }
        }

        // 생성자에서 初기화
        private AIDataManager()
        {
            // Ordinal comparison matches names by exact characters, with no case or culture
            // folding.
            _tgIndexByName = new Dictionary<string, int>(StringComparer.Ordinal);
            _tgIndexByEqp = new Dictionary<uint, int>();
            // An empty array makes TotalWip return 0 before Initialize.
            _tgWipVector = new int[0];

            _bayIndexByName = new Dictionary<string, int>(StringComparer.Ordinal);
            _bayIndexByEqp = new Dictionary<uint, int>();

            _wayPointStore = new Dictionary<uint, string>();

            _t1Store = new ConcurrentDictionary<uint, AI_Data>();
        }


        /// <summary>
        /// equipment 순회하며 
        /// (1) toolgroup 이름을 인덱스로 등록 
        /// (2) bay 이름을 인덱스로 등록  
        /// (3) 등록된 수만큼 배열 할당, bayvector, bay matrix, stbvector, t1store
        /// </summary>
        public void Initialize()
        {
            FactoryManager.Instance.MES.GenAIData = true;
            //============================================================================================
            // 1) 이름 → 정수 인덱스 매핑 만들기
            //============================================================================================
            foreach (var item in FactoryManager.Instance.MES.DicEquipments.Values)
            {
                // Only PortEquipment is indexed; any other equipment gets no tool-group or bay
                // index, and UpdateToolGroupWip throws for it.
                if (item is PortEquipment pe)
                {
                    string tgName = pe.ToolGroupName;
                    int tgIdx;
                    if (!_tgIndexByName.TryGetValue(tgName, out tgIdx))
                    {
                        // The new index equals the count before adding, so indexes run 0, 1, 2 in
                        // first-seen order. Tool groups A, B, A map to 0, 1, 0.
                        tgIdx = _tgIndexByName.Count;  // 고유 인덱스 생성
                        _tgIndexByName.Add(tgName, tgIdx);
                    }
                    // The indexer overwrites rather than throws, so a repeated equipment ID keeps
                    // its last mapping.
                    _tgIndexByEqp[pe.ID] = tgIdx;

                    // 각 장비(Equipment)마다 Bay 인덱스 매핑
                    string bayName = pe.BayName;
                    int bayIdx;
                    if (!_bayIndexByName.TryGetValue(bayName, out bayIdx))
                    {
                        bayIdx = _bayIndexByName.Count;
                        _bayIndexByName.Add(bayName, bayIdx);
                    }
                    _bayIndexByEqp[pe.ID] = bayIdx;
                }
            }

            // 2) ToolGroupIndex 배열만큼 할당
            _tgWipVector = new int[_tgIndexByName.Count];

            // 3) BayIndex 배열만큼 할당
            int n = _bayIndexByName.Count;
            // Row is the source bay and column the destination bay, both by index. A repeat call
            // to Initialize keeps the existing indexes but allocates new arrays, which start at
            // zero.
            _bayMatrix = new int[n, n];
            // One row per bay and one column per quadrant index 0 to 3 from GetQuadrant.
            _stbVector = new int[n, 4];

            //============================================================================================
            // 4) 빠른 사분면 판별용 매핑
            // Bay별로 "분기점 bounding box"(최소/최대 X,Y) 계산
            //============================================================================================
            var bayBounds = new Dictionary<string, (double minX, double minY, double maxX, double maxY)>(StringComparer.Ordinal);

            // “내가 몇 Bay?” 알기 위해, 각 Bay에 속한 분기점(Station) 리스트도 모아 두기
            var lineStationsByBay = new Dictionary<string, List<Station>>(StringComparer.Ordinal);

            // 1) Bay 경계 계산
            foreach (OhtRailLine line in ModelManager.Instance.SimNodes.Values.OfType<OhtRailLine>())
            {
                foreach (var station in line.LineStations)
                {
                    // Only stations with exactly one bay and exactly three incoming links are
                    // treated as branch points. Only these set the bay bounds and get quadrant
                    // tags.
                    if (station.LstBay.Count == 1 && station.InLinkNodes.Count == 3)
                    {
                        string bayKey = station.LstBay[0];
                        var pos = station.PosVec3;

                        // Dictionary에 (minX, minY, maxX, maxY) 형태로 저장
                        if (!bayBounds.TryGetValue(bayKey, out var b))
                            b = (double.PositiveInfinity, double.PositiveInfinity,
                                 double.NegativeInfinity, double.NegativeInfinity);

                        double x = pos.X, y = pos.Y;
                        // x, y min/max 갱신
                        if (x < b.minX) b.minX = x;
                        if (y < b.minY) b.minY = y;
                        if (x > b.maxX) b.maxX = x;
                        if (y > b.maxY) b.maxY = y;
                        // The tuple is a value copy, so the updated bounds must be written back
                        // into the dictionary.
                        bayBounds[bayKey] = b;

                        //---------------------------------------------------------------
                        // 분기점 리스트에도 추가해 두어, 나중에 “각 InputPort에 Bay/Quadrant 지정” 시 사용
                        // station.LstBay[0]로 bay 이름을 표시
                        //---------------------------------------------------------------
                        if (!lineStationsByBay.TryGetValue(bayKey, out var stList))
                            lineStationsByBay[bayKey] = stList = new List<Station>();
                        stList.Add(station);
                    }
                }
            }

            // 2) 각 Bay별 중심 좌표(cx, cy) 구하기
            var bayCenter = new Dictionary<string, (double cx, double cy)>(StringComparer.Ordinal);
            foreach (var kv in bayBounds)
            {
                var b = kv.Value;
                // The center is the midpoint of the bounding box, not the mean of the points: x
                // values 0, 2 and 10 give cx 5.
                double cx = (b.minX + b.maxX) / 2.0;
                double cy = (b.minY + b.maxY) / 2.0;
                bayCenter[kv.Key] = (cx, cy);
            }


            //
            // 3) 분기점별 Quadrant index 계산 및 지정
            //    수학적 좌표계(x오른쪽+, y위쪽+) 기준으로 0(오른쪽 위),1(왼쪽 위),2(왼쪽 아래),3(오른쪽 아래)
            //
            foreach (var bayKey in bayCenter.Keys)
            {
                var (cx, cy) = bayCenter[bayKey];

                // 각 Bay의 분기점에서 Station(InputPort)에 Bay와 Quadrant를 설정해 준다
                if (!lineStationsByBay.TryGetValue(bayKey, out var stationsInBay))
                    continue;

                foreach (var station in stationsInBay)
                {
                    // Each station's quadrant is measured from its own bay's center.
                    int q = GetQuadrant((cx, cy), (station.PosVec3.X, station.PosVec3.Y));

                    // 분기점의 InLinkNodes 중 Buffer(포트)에 Bay와 Quadrant 지정
                    foreach (var cand in station.InLinkNodes)
                    {
                        // Only Buffer in-links are tagged. A buffer linked to several branch
                        // stations keeps the bay and quadrant from the last one visited.
                        if (cand is Buffer ib)
                        {
                            // This bay name comes from the station, not from the port-equipment
                            // index, so UpdateStbVector throws if no port equipment uses this
                            // name.
                            ib.Bay = bayKey;
                            ib.QuadrantIdx = q;
                        }
                    }
                }
            }
        }
        //============================================================================================
        // 4) 빠른 사분면 판별 함수 
        //============================================================================================
        private int GetQuadrant((double cx, double cy) c, (double px, double py) p)
        {
            double dx = p.px - c.cx;
            double dy = p.py - c.cy;

            // Points on an axis go to the side that includes zero: the center itself gives 0, dx 0
            // with dy below 0 gives 3, and dx below 0 with dy 0 gives 1. Center (5,5) and point
            // (2,8) give dx -3 and dy 3, so the result is 1.
            if (dx >= 0 && dy >= 0) return 0;  // 오른쪽 상단
            if (dx < 0 && dy >= 0) return 1;  // 왼쪽 상단
            if (dx < 0 && dy < 0) return 2;  // 왼쪽 하단
            return 3;                        // 오른쪽 하단
        }

        // 1-1) ToolGroup별 WIP vector 갱신
        //     - MR이 장비에 적재/해제될 때 호출
        public void UpdateToolGroupWip(PortEquipment eqp, int delta)
        {
            lock (_sync)
            {
                int idx;
                // Throws for equipment not indexed in Initialize, which covers everything before
                // it runs.
                if (!_tgIndexByEqp.TryGetValue(eqp.ID, out idx))
                    throw new KeyNotFoundException($"Unknown Tg: {eqp.Name}");

                // The delta is added as given, so a negative value lowers the count.
                _tgWipVector[idx] += delta;
            }
        }

        // 2-1) Bay-to-bay 전송량 갱신
        //     - EqDrive가 MR 출발 또는 도착 이벤트마다 호출
        //     - fromBayName / toBayName 을 모두 명시해서 호출해야 함
        public void UpdateBayFlow(string fromBayName, string toBayName, int delta)
        {
            lock (_sync)
            {
                int bi;
                if (!_bayIndexByName.TryGetValue(fromBayName, out bi))
                    throw new KeyNotFoundException($"Unknown bay: {fromBayName}");

                int bj;
                if (!_bayIndexByName.TryGetValue(toBayName, out bj))
                    throw new KeyNotFoundException($"Unknown bay: {toBayName}");

                // Each call moves one cell. A departure of +1 and a later arrival of -1 on the
                // same pair return it to its earlier value.
                _bayMatrix[bi, bj] += delta;
            }
        }

        public void AddWayPoint(uint wpID, string fromBay)
        {
            // Dictionary.Add throws ArgumentException if the ID is already stored.
            _wayPointStore.Add(wpID, fromBay);
        }

        public string GetWayPointBay(uint wpID)
        {
            string bayName;
            if (_wayPointStore.TryGetValue(wpID, out bayName))
            {
                // The lookup is one-shot: the entry is removed, so a second call for the same ID
                // returns an empty string.
                _wayPointStore.Remove(wpID);
                return bayName;
            }
            else
            {
                return String.Empty;
            }
        }

        public void UpdateStbVector(string bayName, int quadrantIdx, int delta)
        {
            lock (_sync)
            {
                int bi;
                if (!_bayIndexByName.TryGetValue(bayName, out bi))
                    throw new KeyNotFoundException($"Unknown bay: {bayName}");

                // quadrantIdx must be 0 to 3, or the array access throws IndexOutOfRangeException.
                _stbVector[bi, quadrantIdx] += delta;

            }

        }

        public int TotalWip
        {
            get
            {
                // Copying the reference first means the loop sums a single array, even if
                // Initialize swaps it in the meantime.
                var wip = _tgWipVector;
                if (wip == null)
                    return 0;
                int sum = 0;
                for (int i = 0; i < wip.Length; i++)
                    sum += wip[i];
                return sum;
            }
        }

        public int TotalTransferring
        {
            get
            {
                if (_bayMatrix == null)
                    return 0;
                int sum = 0;
                // Sums every cell, so the result is the net of all deltas passed to UpdateBayFlow.
                for (int i = 0; i < _bayMatrix.GetLength(0); i++)
                    for (int j = 0; j < _bayMatrix.GetLength(1); j++)
                        sum += _bayMatrix[i, j];
                return sum;
            }
        }

        public void StoreT1Data(AI_Data data)
        {
            // TryAdd keeps the first record for an MR ID and ignores later ones with the same ID.
            _t1Store.TryAdd(data.MR_ID, data);
        }

        public void PopT1Snapshot(uint mrID, double T2, double T3)
        {
            AI_Data data;
            // With no stored record, the method only logs and returns, and no row is written.
            if (!_t1Store.TryRemove(mrID, out data))
            {
                Console.WriteLine($"[AIDataManager] T1 data not found for MR_ID: {mrID}");
                return;
            }
            data.SetT2T3(T2, T3);


            List<object> aIdata = MakeAIDBData(data);

            // Writes one row through the simulation database connection; the values go in the list
            // order built by MakeAIDBData.
            SQLiteDB.Instance.Insert(SimDBManager.Instance.Conn, "AMHS_AI", aIdata);
          
        }

        private List<object> MakeAIDBData(AI_Data aiData)
        {
            // The position of each value is what matches it to a column, so reordering this list
            // shifts data into other columns. From_Bay and To_Bay are null unless SetBay was
            // called.
            return new List<object>
            {
                aiData.ID,
                aiData.Predrive,
                aiData.Maindrive,
                aiData.Total,
                aiData.From_ID,
                aiData.To_ID,
                aiData.From_Bay,
                aiData.To_Bay,
                aiData.Transfer_Count,
                SerializeMatrix(aiData.StbVectorSnapshot),
                SerializeVector(aiData.TgWipSnapshot),
                SerializeMatrix(aiData.BayMatrixSnapshot)
            };
                
        }

        private string SerializeVector(int[] v)
        {
            if (v == null) return null;
            // Null gives null and an empty array gives an empty string, so the database can tell
            // them apart. [3,0,5] gives "3,0,5".
            if (v.Length == 0) return string.Empty;

            var sb = new StringBuilder(v.Length * 3);
            sb.Append(v[0]);
            for (int i = 1; i < v.Length; i++)
            {
                sb.Append(',').Append(v[i]);
            }
            return sb.ToString();
        }

        public string SerializeMatrix(int[,] m)
        {
            if (m == null) return null;
            int R = m.GetLength(0), C = m.GetLength(1);
            if (R == 0 || C == 0) return string.Empty;

            // The capacity is only a starting-size hint for the builder.
            var sb = new StringBuilder(R * C * 3);
            for (int i = 0; i < R; i++)
            {
                // Rows are joined with ';' and cells with ',': [[1,2],[3,4]] gives "1,2;3,4".
                if (i > 0) sb.Append(';');
                sb.Append(m[i, 0]);
                for (int j = 1; j < C; j++)
                {
                    sb.Append(',').Append(m[i, j]);
                }
            }
            return sb.ToString();
        }

    }

    public class AI_Data
    {
        /// <summary>
        /// Shared by every instance; the post-increment in the constructor gives IDs 0, 1, 2 in
        /// construction order.
        /// </summary>
        private static uint _currentDataID = 0;

        // mr 발송 요청시 mr_id와 data만 만들어 놨다가 이동 완료되었을 때 꺼내어 ai_data 완성
        public uint ID { get; }
        public uint MR_ID { get; }

        // 1) 요청 시점에 스냅샷
        private string _fromBay, _toBay;
        public int Transfer_Count { get; }
        public int[] TgWipSnapshot { get; }
        public int[,] BayMatrixSnapshot { get; }
        public int[,] StbVectorSnapshot { get; }

        // 2) 완료 시점에서 증가 시간 계산
        public double T1 { get; }
        public int From_ID { get; }
        public int To_ID { get; }
        public string From_Bay => _fromBay;
        public string To_Bay => _toBay;
        public double? Predrive { get; private set; }
        public double? Maindrive { get; private set; }
        public double? Total { get; private set; }
        

        /// <summary>
        /// The counters are copied when the request is made, so the record shows the factory state
        /// at T1, not at completion.
        /// </summary>
        public AI_Data(double t1, int from, int to, uint mrID)
        {
            ID = _currentDataID++;
            MR_ID = mrID;

            // T1
            T1 = t1;

            // From & To port ID
            From_ID = from;
            To_ID = to;

            // snap shot
            (int[] tgWip, int[,] bayMatrix, int[,] stbMatrix,int TotalTransferring) = AIDataManager.Instance.Snapshot();

            TgWipSnapshot = tgWip;
            BayMatrixSnapshot = bayMatrix;
            StbVectorSnapshot = stbMatrix;
            // The count is the sum of the bay matrix at snapshot time, or 0 if Initialize has not
            // run.
            Transfer_Count = TotalTransferring;
        }

        // 목적지에 버퍼에 넣을 때 T2, T3를 넣고 T1과 계산
        public void SetT2T3(double t2, double t3)
        {
            // Example: T1 10, T2 25 and T3 70 give a Predrive of 15, a Maindrive of 45 and a Total
            // of 60; Predrive plus Maindrive always equals Total.
            Predrive = t2 - T1;
            Maindrive = t3 - t2;
            Total = t3 - T1;
        }

        // 이미 발송요청이 없거나 도착위치가 없을 때 bay를 지정
        public void SetBay(string fromBay, string toBay)
        {
            _fromBay = fromBay;
            _toBay = toBay;
        }
    }

}
