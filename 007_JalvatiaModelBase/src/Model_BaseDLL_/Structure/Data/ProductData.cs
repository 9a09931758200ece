/*
 * Describes one product of the factory model: its ID and name, the IDs of the steps it goes
 * through, its production schedules, its count along each axis and its physical size. A new
 * product takes its ID from the shared counter in FactoryManager.Instance. The copy constructor
 * reuses the source's ID and leaves that counter alone. CheckIntegrity reports a product that has
 * no steps or no schedules. JSON serialization goes through the fields.
 */
using System;
using System.Collections.Generic;
using Simulation.Engine;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Jalvatia.Model.Base.Structure
{
    [JsonObject(MemberSerialization.Fields)]
    public class ProductData
    {
        private List<uint> _idsOfStep = new List<uint>();
        private List<ProductionSchedule> _productionSchedule = new List<ProductionSchedule>();

        private uint _productID;
        private string _productName;
        private string _displayedRefName;

        [Browsable(true)]
        [Description("Product ID")]
        [DisplayName("01. Product ID")]
        public uint ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        [Browsable(true)]
        [Description("Product Name")]
        [DisplayName("02. Product Name")]
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }


        [Browsable(false)]
        public string DisplayedReferenceName
        {
            get { return _displayedRefName; }
            set { _displayedRefName = value; }
        }

        [Browsable(false)]
        public string ReferenceName
        {
            // Builds the name each time it is read by putting "Ref" in front, so "Foup" becomes
            // "RefFoup". A null DisplayedReferenceName gives just "Ref".
            get { return "Ref" + _displayedRefName; }
        }

        [Browsable(false)]
        public List<uint> IdsOfStep
        {
            // Returns the live list, so a caller that adds to it changes this product. The setter
            // replaces the list as a whole.
            get { return _idsOfStep; }
            set { _idsOfStep = value; }
        }

        [Browsable(false)]
        public string StringIdsOfStep
        {
            get
            {
                // Every ID is followed by ", ", including the last one. Steps 3 and 7 give "3, 7,
                // ", and no steps give an empty string.
                string ids = string.Empty;
                foreach (uint id in IdsOfStep)
                {
                    ids += id.ToString() + ", ";
                }
                return ids;
            }
        }

        [Browsable(false)]
        public List<ProductionSchedule> ProductionSchedules
        {
            get { return _productionSchedule; }
            set { _productionSchedule = value; }
        }

        [Browsable(true)]
        [Description("X-dimension")]
        [DisplayName("03. X-dimension")]
        public uint Xdimension { get; set; }

        [Browsable(true)]
        [Description("Y-dimension")]
        [DisplayName("04. Y-dimension")]
        public uint Ydimension { get; set; }

        [Browsable(true)]
        [Description("Z-dimension")]
        [DisplayName("05. Z-dimension")]
        public uint Zdimension { get; set; }

        [Browsable(true)]
        [Description("Size-X")]
        [DisplayName("06. Size-X")]
        public double SizeX { get; set; }

        [Browsable(true)]
        [Description("Size-Y")]
        [DisplayName("07. Size-Y")]
        public double SizeY { get; set; }

        [Browsable(true)]
        [Description("Size-Z")]
        [DisplayName("08. Size-Z")]
        public double SizeZ { get; set; }




        public ProductData(ProductData manufacturedGoodsData)
        {
            _productID = manufacturedGoodsData.ProductID;
            _productName = manufacturedGoodsData.ProductName;
            _displayedRefName = manufacturedGoodsData.DisplayedReferenceName;
            // New lists are created, so adding or removing entries on the copy leaves the source
            // unchanged. The ProductionSchedule objects inside are still the same instances in
            // both lists.
            _idsOfStep = new List<uint>(manufacturedGoodsData.IdsOfStep);
            _productionSchedule = new List<ProductionSchedule>(manufacturedGoodsData.ProductionSchedules);
            Xdimension = manufacturedGoodsData.Xdimension;
            Ydimension = manufacturedGoodsData.Ydimension;
            Zdimension = manufacturedGoodsData.Zdimension;
            SizeX = manufacturedGoodsData.SizeX;
            SizeY = manufacturedGoodsData.SizeY;
            SizeZ = manufacturedGoodsData.SizeZ;
        }

        public ProductData()
        {
            // The shared counter is raised before it is read. If it stood at 4, this product gets
            // ID 5 and the name "Product_5". Every product built this way advances the counter,
            // even one that is later thrown away.
            FactoryManager.Instance.CurrentCreateProductID++;

            _productID = FactoryManager.Instance.CurrentCreateProductID;
            _productName = "Product_" + _productID.ToString();
            Xdimension = 1;
            Ydimension = 1;
            Zdimension = 1;

            _displayedRefName = "Foup";
            SizeX = 478.820;
            SizeY = 309.230;
            SizeZ = 375.26;
        }

        /// <summary>
        /// Returns an empty list when the product has at least one step and at least one schedule.
        /// Otherwise it adds one log entry for each missing part, so there are at most two. Each
        /// entry takes its detail text from IntegrityErrors.Details, keyed by the error name. The
        /// method is virtual, so a derived product type can override it to add checks.
        /// </summary>
        public virtual List<FactoryIntegrityLog> CheckIntegrity()
        {
            List<FactoryIntegrityLog> checkedList = new List<FactoryIntegrityLog>();

            if (_idsOfStep.Count == 0)
            {
                checkedList.Add(new FactoryIntegrityLog()
                {
                    DataType = this.GetType().Name,
                    ID = _productID,
                    Name = _productName,
                    ErrorType = IntegrityErrors.Type.PRODUCT_DOES_NOT_HAVE_STEP.ToString(),
                    LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.PRODUCT_DOES_NOT_HAVE_STEP.ToString()]
                });
            }

            if (_productionSchedule.Count == 0)
            {
                checkedList.Add(new FactoryIntegrityLog()
                {
                    DataType = this.GetType().Name,
                    ID = _productID,
                    Name = _productName,
                    ErrorType = IntegrityErrors.Type.PRODUCT_DOES_NOT_HAVE_SCHEDULE.ToString(),
                    LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.PRODUCT_DOES_NOT_HAVE_SCHEDULE.ToString()]
                });
            }

            return checkedList;
        }
    }
}
