/*
 * Builds tree rows from flat items. Each item gets an ID from a static counter starting at 1, and
 * ParentID points at another item's ID, or -1 at the top. Category rows come from the two- and
 * three-argument constructors, node rows from the long one. SetParentID also moves the item
 * between parents' childrenInCategory maps through the designer's treeSourceByTreeId.
 */
using System.Collections.Generic;

namespace Jalvatia.Designer.DataClass
{
    /// <summary>
    /// 편집기 노드 트리의 한 줄 (층, 분류, 노드). ID/ParentID 로 트리를 이룬다.
    /// </summary>
    public class InsertTreeItem
    {
        private static int _nextID = 1;

        public int ID { get; private set; }
        public int ParentID { get; set; } = -1;
        public string Name { get; set; }
        public string Category { get; set; }
        public uint SimID { get; set; }
        public double FloorHeight { get; set; }
        public bool IsCate { get; set; }
        public Dictionary<string, InsertTreeItem> classCategories = new Dictionary<string, InsertTreeItem>();
        public Dictionary<int, InsertTreeItem> childrenInCategory = new Dictionary<int, InsertTreeItem>();

        public InsertTreeItem(string name, int category) : this(name, category, 0)
        {
        }

        /// <summary>
        /// 분류 항목. level 0 은 최상위, 그 밖은 category 번째 분류의 아래
        /// </summary>
        public InsertTreeItem(string name, int category, int level)
        {
            // _nextID only grows, so IDs never repeat within a run.
            ID = _nextID++;
            Name = name;
            IsCate = true;
            // For a sub-category, category is the parent row's tree ID.
            ParentID = level == 0 ? -1 : category;
        }

        /// <summary>
        /// 노드 항목: parentTreeID(층 또는 그룹) 아래의 simID 노드
        /// </summary>
        public InsertTreeItem(string name, int parentTreeID, string category, double floorHeight, int level, uint simID, ModelDesigner designer)
        {
            ID = _nextID++;
            Name = name;
            Category = category;
            FloorHeight = floorHeight;
            SimID = simID;
            // Constructors set ParentID only; they add the item to no parent's childrenInCategory.
            ParentID = parentTreeID;
        }

        public void SetParentID(int parentID, ModelDesigner designer)
        {
            // If a parent ID is missing from treeSourceByTreeId, ParentID still changes but no map
            // entry is removed or added for it.
            if (designer.treeSourceByTreeId.TryGetValue(ParentID, out var oldParent))
                oldParent.childrenInCategory.Remove(ID);
            ParentID = parentID;
            if (designer.treeSourceByTreeId.TryGetValue(parentID, out var parent))
                parent.childrenInCategory[ID] = this;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
