/*
 * Represents a network node that carries a second ID, OriID, besides its own, plus a list of the
 * IDs of TXNodes added to it. It also holds four collections of NWNode references keyed or listed
 * by uint. The constructor creates every collection and sets AssignCnt to 0, so each list and
 * dictionary starts empty rather than null. DicOriIn and DicOriOut have no setter, so callers fill
 * the instances made in the constructor, while the other collections can be swapped out through
 * their setters. AddNode records each TXNode ID at most once.
 */
namespace Jalvatia.Model.Base
{
    using Simulation.Engine;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class NWNode : TXNode
    {
        /// <summary>
        /// Starts at 0 in the constructor; nothing in this class changes it afterwards.
        /// </summary>
        public int AssignCnt { get; set; }

        #region Field
        uint _oriId;
        List<uint> _lstNodes;
        uint _linkID;
        private Dictionary<uint, NWNode> _dicOriIn;
        private Dictionary<uint, NWNode> _dicOriOut;
        private Dictionary<uint, NWNode> _dicSameFromToNW;
        private List<NWNode> _lstSameConvNW;
        #endregion

        #region Property

        public uint OriID
        {
            get
            {
                return _oriId;
            }

            set
            {
                _oriId = value;
            }
        }

        public uint LinkID
        {
            get
            {
                return _linkID;
            }

            set
            {
                _linkID = value;
            }
        }

        public Dictionary<uint, NWNode> DicOriIn
        {
            get
            {
                return _dicOriIn;
            }
        }

        public Dictionary<uint, NWNode> DicOriOut
        {
            get
            {
                return _dicOriOut;
            }
        }

        public Dictionary<uint, NWNode> DicSameFromToNW
        {
            get
            {
                return _dicSameFromToNW;
            }

            set
            {
                _dicSameFromToNW = value;
            }
        }

        public List<NWNode> LstSameConvNW
        {
            get
            {
                return _lstSameConvNW;
            }

            set
            {
                _lstSameConvNW = value;
            }
        }

        public List<uint> LstNodes
        {
            get
            {
                return _lstNodes;
            }

            set
            {
                _lstNodes = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// id goes to the base node, while oriID is stored separately as OriID.
        /// </summary>
        public NWNode(uint id, uint oriID, string name) : base(id, name)
        {
            _oriId = oriID;
            _lstNodes = new List<uint>();
            _dicOriIn = new Dictionary<uint, NWNode>();
            _dicOriOut = new Dictionary<uint, NWNode>();
            _dicSameFromToNW = new Dictionary<uint, NWNode>();
            _lstSameConvNW = new List<NWNode>();
            AssignCnt = 0;
        }
        #endregion

        /// <summary>
        /// Skips duplicates with a linear Contains check, so adding the same TXNode twice keeps a
        /// single entry. Only the node's ID is stored, not the node itself.
        /// </summary>
        public void AddNode(TXNode txNode)
        {
            if (!_lstNodes.Contains(txNode.ID))
            {
                _lstNodes.Add(txNode.ID);
            }
        }
    }
}
