/*
 * Records which child part names a given parent part may hold, and answers whether a name is among
 * them. The child list is never null after construction, but the property setter can set it to
 * null, so the checks below treat a null list as having no children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using static Jalvatia.Model.Base.ModelManager;

namespace Jalvatia.Model.Base
{
    public class PartHierarchy
    {
        private string _parentPartName;
        private List<string> _allowedChildPartNames;

        /// <summary>
        /// 모품 이름
        /// </summary>
        [DisplayName("Parent Part")]
        [Browsable(true)]
        public string ParentPartName
        {
            get => _parentPartName;
            set => _parentPartName = value;
        }

        /// <summary>
        /// 1개의 모품에 여러개의 자품 가능 string으로 처리
        /// </summary>
        [DisplayName("Allowed Child Parts List")]
        [Browsable(true)]
        public List<string> AllowedChildPartNames
        {
            get => _allowedChildPartNames;
            set => _allowedChildPartNames = value;
        }

        public PartHierarchy()
        {
            _parentPartName = string.Empty;
            _allowedChildPartNames = new List<string>();
        }

        public PartHierarchy(string parentPart, List<string> childParts)
        {
            _parentPartName = parentPart;
            _allowedChildPartNames = childParts ?? new List<string>();
        }

        /// <summary>
        /// 특정 하품이 자품이 될 수 있는지 확인하는 함수
        /// </summary>
        /// <param name="childPartName"></param>
        /// <returns></returns>
        public bool CanContain(string childPartName)
        {
            // Matches by exact, case-sensitive string equality. A null list gives false.
            return _allowedChildPartNames != null && _allowedChildPartNames.Contains(childPartName);
        }

        /// <summary>
        /// For parent "A" with children "B" and "C" this returns "A: B, C". With no list, or an
        /// empty one, it returns "A: (No children)".
        /// </summary>
        public override string ToString()
        {
            if (_allowedChildPartNames == null || _allowedChildPartNames.Count == 0)
            {
                return $"{_parentPartName}: (No children)";
            }
            return $"{_parentPartName}: {string.Join(", ", _allowedChildPartNames)}";
        }
    }
}
