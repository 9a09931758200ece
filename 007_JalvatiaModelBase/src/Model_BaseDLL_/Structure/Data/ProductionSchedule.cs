/*
 * Describes one production order: which product is released at which input node, how many, at what
 * interval, and its due and creation times. IDs come from the static _creationID counter that all
 * instances share. The generating constructors raise the counter and use the new value, and the
 * constructors that take an explicit id only push the counter past that id. The copy constructor
 * leaves the counter alone. GetStringValues and GetObjectValues flatten a schedule into six
 * display strings.
 */
using System;
using System.Collections.Generic;
using Simulation.Engine;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Jalvatia.Model.Base.Structure
{
    [JsonObject(MemberSerialization.Fields)]
    public class ProductionSchedule
    {
        /// <summary>
        /// The field is public and static, so every schedule in the process shares it and any code
        /// can assign it. Nothing in this class lowers it.
        /// </summary>
        public static uint _creationID = 0;

        private uint _id;
        protected uint _productID;
        protected uint _inputNodeID;
        private uint _manufactureQty;
        private uint _unitValue;
        private Time _limitTime;
        private Time _creationTime;
        private Time _intervalTime;

        [Browsable(false)]
        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Browsable(true)]
        [DisplayName("Production site(Source)")]
        [Description("투입 Node ID")]
        public virtual uint InputNodeID
        {
            get { return _inputNodeID; }
            set { _inputNodeID = value; }
        }

        [Browsable(true)]
        [Description("Unit Value")]
        [DisplayName("Unit Value")]
        public uint UnitValue 
        { 
            get { return _unitValue; } 
            set { _unitValue = value; } 
        }

        [Browsable(false)]
        [DisplayName("Unit Quantity")]
        [Description("투입량")]
        public uint ManufactureQty
        {
            get { return _manufactureQty; }
            set { _manufactureQty = value; }
        }

        [Browsable(false)]
        [DisplayName("Limit time")]
        [Description("생산 납기")]
        public Time LimitTime
        {
            get { return _limitTime; }
            set { _limitTime = value; }
        }

        [Browsable(false)]
        [DisplayName("Creation Time")]
        [Description("만들어진 날자")]
        public Time CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        [Browsable(false)]
        [DisplayName("Product ID")]
        [Description("제품 ID")]
        public virtual uint ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        [Browsable(false)]
        [DisplayName("Interval Time")]
        [Description("투입 시점의 간격")]
        public Time IntervalTime
        {
            get { return _intervalTime; }
            set { _intervalTime = value; }
        }

        /// <summary>
        /// The counter goes up first, so if it is at 9 the new schedule's Id is 10. _productID
        /// stays 0. The interval, limit and creation times get defaults converted into Time.
        /// </summary>
        public ProductionSchedule()
        {
            _creationID++;

            _id = _creationID;
            _inputNodeID = 0;
            _manufactureQty = 1;
            _intervalTime = 60.0f; // default value = 60
            _limitTime = double.MaxValue;
            _creationTime = Time.MinValue;
            _unitValue = 0;
        }

        public ProductionSchedule(uint inputSourceID, uint productId, uint manufactureQty, Time limitTime, Time creationTime, Time intervalTime)
        {
            // Does not set UnitValue, so it stays 0.
            _creationID++;

            _id = _creationID;
            _inputNodeID = inputSourceID;
            _productID = productId;
            _manufactureQty = manufactureQty;
            _limitTime = limitTime;
            _creationTime = creationTime;
            _intervalTime = intervalTime;
        }

        public ProductionSchedule(uint id, uint inputSourceID, uint productId, uint manufactureQty, Time limitTime, Time creationTime, Time intervalTime)
        {
            // With the counter at 5 and id 10, the counter becomes 11 and the next generated Id is
            // 12. When id is at or below the counter, the counter is left as it is, because later
            // generated Ids are already above id.
            if (id > _creationID)
            {
                _creationID = id + 1;
            }

            _id = id;
            _inputNodeID = inputSourceID;
            _productID = productId;
            _manufactureQty = manufactureQty;
            _limitTime = limitTime;
            _creationTime = creationTime;
            _intervalTime = intervalTime;
        }

        /// <summary>
        /// Does the same as the constructor above and also sets UnitValue.
        /// </summary>
        public ProductionSchedule(uint id, uint inputSourceID, uint productId, uint manufactureQty, Time limitTime, Time creationTime, Time intervalTime, uint unitValue)
        {
            if (id > _creationID)
            {
                _creationID = id + 1;
            }

            _id = id;
            _inputNodeID = inputSourceID;
            _productID = productId;
            _manufactureQty = manufactureQty;
            _limitTime = limitTime;
            _creationTime = creationTime;
            _intervalTime = intervalTime;
            _unitValue = unitValue;
        }

        /// <summary>
        /// Keeps the source's Id and does not touch the counter, so the copy and the source share
        /// an Id.
        /// </summary>
        public ProductionSchedule(ProductionSchedule productionScheduleData)
        {
            _id = productionScheduleData.Id;
            _inputNodeID = productionScheduleData.InputNodeID;
            _productID = productionScheduleData.ProductID;
            _manufactureQty = productionScheduleData.ManufactureQty;
            _limitTime = productionScheduleData.LimitTime;
            _creationTime = productionScheduleData.CreationTime;
            _intervalTime = productionScheduleData.IntervalTime;
            _unitValue = productionScheduleData.UnitValue;
        }

        /// <summary>
        /// Returns Id, ProductID, InputNodeID, ManufactureQty and the two times, in that order.
        /// UnitValue and IntervalTime are left out. Both times are formatted with the "yyyy-MM-dd
        /// HH:mm:ss" pattern.
        /// </summary>
        public List<string> GetStringValues()
        {
            return new List<string>
            {
                Id.ToString(),
                ProductID.ToString(),
                InputNodeID.ToString(),
                ManufactureQty.ToString(),
                LimitTime.ToString("yyyy-MM-dd HH:mm:ss"),
                CreationTime.ToString("yyyy-MM-dd HH:mm:ss"),
            };
        }

        /// <summary>
        /// Holds the same six strings as GetStringValues, typed as object. The items are therefore
        /// strings, not the raw numbers.
        /// </summary>
        public List<object> GetObjectValues()
        {
            return new List<object>
            {
                Id.ToString(),
                ProductID.ToString(),
                InputNodeID.ToString(),
                ManufactureQty.ToString(),
                LimitTime.ToString("yyyy-MM-dd HH:mm:ss"),
                CreationTime.ToString("yyyy-MM-dd HH:mm:ss"),
            };
        }
    }
}
