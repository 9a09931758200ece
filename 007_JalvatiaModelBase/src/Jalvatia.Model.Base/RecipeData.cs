/*
 * Collects per-recipe statistics: counts of parts that passed, waited or were present, minimum and
 * maximum part counts, summed stay and wait times, the nodes on its route and the ids of parts
 * that passed. Every number starts at zero, and the class changes none of them itself.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class RecipeData
    {
        private uint _passByRecipeCnt;
        private uint _partCnt;
        private double _sumstayTime;

        private double _sumWaitPartTime;
        private uint _waitPartCnt;
        private uint _maxPartCnt;
        private uint _minPartCnt;


        /// <summary>
        /// Receipe가 Hold상태로 있을때 해당 Recipe을 지나가는 Part의 수
        /// </summary>
        public UInt32 WaitPartCnt
        {
            get { return this._waitPartCnt; }
            set { this._waitPartCnt = value; }
        }

        public UInt32 PassByRecipeCnt
        {
            get { return this._passByRecipeCnt; }
            set { this._passByRecipeCnt = value; }
        }

        public UInt32 PartCnt
        {
            get { return this._partCnt; }
            set { this._partCnt = value; }
        }

        public uint MaxPartCnt
        {
            get { return this._maxPartCnt; }
            set { this._maxPartCnt = value; }
        }
        public uint MinPartCnt
        {
            get { return this._minPartCnt; }
            set { this._minPartCnt = value; }
        }

        public Double SumWaitPartTime
        {
            get { return this._sumWaitPartTime; }
            set { this._sumWaitPartTime = value; }
        }

        private List<TXNode> _routeList;
        /// <summary>
        /// Exposes the list created in the constructor. There is no setter, so callers fill and
        /// clear this same instance.
        /// </summary>
        public List<TXNode> RouteList { get { return _routeList; } }

        private List<UInt32> _passPartList;
        /// <summary>
        /// Like RouteList, this list is built once and only its contents are changed from outside.
        /// </summary>
        public List<UInt32> PassPartList { get { return _passPartList; } }

        public RecipeData()
        {
            _sumWaitPartTime = 0;
            _waitPartCnt = 0;
            _passByRecipeCnt = 0;
            _sumstayTime = 0;
            _partCnt = 0;
            _maxPartCnt = 0;
            _minPartCnt = 0;
            this._routeList = new List<TXNode>();
            this._passPartList = new List<UInt32>();
        }

        public Double SumStayTime
        {
            get { return this._sumstayTime; }
            set { this._sumstayTime = value; }
        }
    }
}
