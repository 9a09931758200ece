/*
 * Holds the display and identity data of a part: name, drawn and empty colours, 3D file path, size
 * and a list of batch names. NodeSize and BatchList each have a comma-separated text form that
 * their parsing members read back, so a size or a batch list can be kept as one string.
 * PartDetailInfo is a separate holder with its own defaults.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using Simulation.Engine;
using System.Text;

namespace Jalvatia.Model.Base
{
    public class PartData
    {
        /// <summary>
        /// The default size is 1440 wide, 1440 deep and 230 high, the same size PartDetailInfo
        /// starts with.
        /// </summary>
        private NodeSize _partSize = new NodeSize(1440, 1440, 230);

        private BatchList<string> _batchList = new BatchList<string>();

        private Color _partColor = Color.Orange;
        private Color _emptyColor = Color.White;


        private string _partName;
        private uint _partCnt;
        private PART_TYPE _ptype;
        private ANODE _isAnode;



        private string _partObjPath = string.Empty;

        /// <summary>
        /// 최초 SET함수는 그려지는 Part의 색을 나타낸다.
        /// </summary>
        public Color PartColor
        {
            get { return _partColor; }
            set { _partColor = value; }
        }

        /// <summary>
        /// 해당 파트에 virtual 파트가 와서 자기 색을 보여주지 않는 경우
        /// 보여줘야할 색
        /// </summary>
        public Color EmptyColor
        {
            get { return _emptyColor; }
            set { _emptyColor = value; }
        }


        [ReadOnly(true)]
        public String PartName
        {
            get { return this._partName; }
            set { _partName = value; }
        }

        [Obsolete("삭제 예정 변수입니다 ~")]
        [Browsable(false)]
        public PART_TYPE PartType
        {
            get { return this._ptype; }
            set { _ptype = value; }
        }

        [Obsolete("삭제 예정 변수입니다 ~")]
        [Browsable(false)]
        public uint PartCount
        {
            get { return this._partCnt; }
            set { _partCnt = value; }
        }


        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NodeSize NodeSize
        {
            get { return _partSize; }
            set { _partSize = value; }
        }

        [Obsolete("삭제 예정 변수입니다 ~")]
        [Browsable(false)]
        public ANODE IsAnode
        {
            get { return this._isAnode; }
            set { _isAnode = value; }
        }

        [DisplayName("3D File Path")]
        public string PartOBJPath
        {
            get { return this._partObjPath; }
            set { _partObjPath = value; }
        }

        [Obsolete("삭제 예정 변수입니다 ~")]
        [Browsable(false)]
        public string LstBatch
        {
            // Comma-joined view of the batch list, for example "B1,B2". It is an empty string when
            // no batch was added.
            get { return _batchList.ToString();  }
        }

        public PartData()
        {
        }

        public PartData(PartType part)
        {
            part.ToString();
        }

        /// <summary>
        /// Stores the given size object itself, so a change made to partsize through another
        /// reference also changes this part's size.
        /// </summary>
        public PartData(String partname, uint partcnt, NodeSize partsize, PART_TYPE type, ANODE isAnode)
        {
            _partName = partname;
            _partCnt = partcnt;
            _ptype = type;
            _partSize = partsize;
            _isAnode = isAnode;
        }

        /// <summary>
        /// Returns the live list, not a copy, so items added through it show up in LstBatch.
        /// </summary>
        public BatchList<String> GetBatchLst()
        {
            return _batchList;
        }
    }

    public class NodeSize
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public double Height { get; set; }


        public NodeSize(double width, double depth, double height)
        {
            Width = width;
            Depth = depth;
            Height = height;
        }
        /// <summary>
        /// Parses the form ToString writes: "1440,1440,230" gives width 1440, depth 1440 and height
        /// 230. Fewer than three pieces throws IndexOutOfRangeException, and any pieces after the
        /// third are ignored.
        /// </summary>
        public NodeSize(string nodeSize)
        {
            string[] nodeSizeArr = nodeSize.Split(',');

            Width = Double.Parse(nodeSizeArr[0]);
            Depth = Double.Parse(nodeSizeArr[1]);
            Height = Double.Parse(nodeSizeArr[2]);
        }

        /// <summary>
        /// Writes width, depth and height in the order the string constructor reads them.
        /// </summary>
        public override string ToString()
        {
            StringBuilder size = new StringBuilder(32);

            size.Append(Width);
            size.Append(",");
            size.Append(Depth);
            size.Append(",");
            size.Append(Height);

            return size.ToString();
        }
    }

    public class BatchList<T> : List<T>
    {
        /// <summary>
        /// Puts a comma between items but none after the last: ["A","B","C"] gives "A,B,C", and an
        /// empty list gives an empty string. Each item's ToString is called, so a null item throws.
        /// </summary>
        public override string ToString()
        {
            StringBuilder batch = new StringBuilder(32);

            for (int i = 0; i < this.Count; i++)
            {
                if (i == Count - 1)
                {
                    batch.Append(this[i].ToString());
                }
                else
                {
                    batch.Append(this[i].ToString());
                    batch.Append(",");
                }
            }

            return batch.ToString();
        }

        /// <summary>
        /// Splits on commas and adds each non-empty piece, so "A,,B," adds "A" and "B". Each piece
        /// is cast through object to T, so T must be a type a string converts to, such as string;
        /// any other T throws InvalidCastException.
        /// </summary>
        public void AddWithSplit(string str)
        {
            string[] arr = str.ToString().Split(',');

            for (int i = 0; i < arr.Length; i++)
            {
                if (!string.IsNullOrEmpty( arr[i]))
                {
                    this.Add((T)(object)arr[i]);
                }
            }
        }

        /// <summary>
        /// Replaces every element equal to oldValue, not just the first. Null elements are skipped,
        /// so a null oldValue never matches.
        /// </summary>
        public void Replace(T oldValue, T newValue)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i] != null)
                {
                    if (this[i].Equals(oldValue))
                    {
                        this[i] = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// Removes all elements equal to itemToRemove. Null elements stay even when itemToRemove is
        /// null.
        /// </summary>
        public void RemoveItem(T itemToRemove)
        {
            RemoveAll(x => x != null && x.Equals(itemToRemove));
        }
    }

    /// <summary>
    /// Holds a part's 3D path, colours and size. Unlike PartData, its empty colour defaults to
    /// LightGray.
    /// </summary>
    public class PartDetailInfo
    {
        public string FilePath3D { get; set; } = string.Empty;
        public Color Color { get; set; } = Color.White;
        public Color EmptyColor { get; set; } = Color.LightGray;
        public NodeSize Size { get; set; } = new NodeSize(1440, 1440, 230);

    }
}
