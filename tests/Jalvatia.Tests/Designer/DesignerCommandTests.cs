using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using THREE;
using System.Windows.Forms;
using Xunit;
using Shape = Jalvatia.Designer.Shape;

namespace Jalvatia.Tests.Designer
{
    // Windows Forms under Mono must not build two windows at once.
    [CollectionDefinition("DesignerWindow", DisableParallelization = true)]
    public class DesignerWindowCollection
    {
    }

    [Collection("DesignerWindow")]
    public class DesignerCommandTests
    {
        /// <summary>
        /// 선 그리기 도구(shape)로 from 에서 to 까지 클릭해 두 점과 그 사이의 선(T)을 그린다.
        /// </summary>
        internal static T DrawLine<T>(ModelDesigner designer, Vector3 from, Vector3 to, string shape = "AgvRailLines") where T : NodeReference
        {
            var before = designer.NodeReferenceByID.Keys.ToList();
            var tool = designer.CreateShape(shape);
            foreach (var pos in new[] { from, to })
            {
                var click = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                tool.MouseDown(designer, click, pos, designer.DESIGNER.sm);
                tool.MouseMove(designer, click, pos, designer.DESIGNER.sm);
                tool.MouseUp(designer, click, pos, designer.DESIGNER.sm);
            }
            return designer.NodeReferenceByID.Values.OfType<T>().Single(x => !before.Contains(x.ID));
        }

        [Fact]
        public void AddTwoPointsAndALine_ThenUndo_LeavesTheLayoutAsBefore()
        {
            var designer = new ModelDesigner();
            var before = designer.NodeReferenceByID.Keys.ToList();
            int treeBefore = designer.insertedNodeDataSource.Count;

            var line = DrawLine<RefAgvRailLine>(designer, new Vector3(0, 0, 0), new Vector3(10, 0, 0));
            Assert.Equal(1000, line.Distance, 3);
            Assert.Equal(2, designer.NodeReferenceByID.Values.OfType<RefAgvRailPoint>().Count());

            designer.RunFunction(functionList.Undo);

            Assert.Equal(before, designer.NodeReferenceByID.Keys.ToList());
            Assert.Equal(treeBefore, designer.insertedNodeDataSource.Count);
        }

        [Fact]
        public void SavedLayout_OpensAgainWithTheSameNodesAndLinks()
        {
            var designer = new ModelDesigner();
            var line = DrawLine<RefAgvRailLine>(designer, new Vector3(0, 0, 0), new Vector3(10, 0, 0));
            var other = DrawLine<RefAgvRailLine>(designer, new Vector3(0, 5, 0), new Vector3(10, 5, 0));
            var end = designer.NodeReferenceByID[line.ToPointID];
            var link = new RefLink { FromNode = end, ToNode = designer.NodeReferenceByID[other.FromPointID] };
            end.ToLinked.Add(link);
            link.ToNode.FromLinked.Add(link);
            new Shape(designer.DESIGNER.sm) { ParentID = -1 }.CreatesComplete(designer, new Dictionary<Object3D, NodeReference> { { new Mesh { Position = new Vector3(10, 2.5f, 0) }, link } });
            string path = Path.Combine(Path.GetTempPath(), "designer_" + Path.GetRandomFileName() + ".xml");

            Assert.True(designer.SaveModel(path));
            var opened = new ModelDesigner();
            opened.OpenModel(path);

            Assert.Equal(designer.NodeReferenceByID.Values.Select(x => (x.ID, x.Name, x.GetType())).OrderBy(x => x.ID),
                opened.NodeReferenceByID.Values.Select(x => (x.ID, x.Name, x.GetType())).OrderBy(x => x.ID));
            var openedLine = (RefLine)opened.NodeReferenceByID[line.ID];
            Assert.Equal((line.FromPointID, line.ToPointID), (openedLine.FromPointID, openedLine.ToPointID));
            var openedLink = (RefLink)opened.NodeReferenceByID[link.ID];
            Assert.Equal((end.ID, other.FromPointID), (openedLink.FromNode.ID, openedLink.ToNode.ID));
            Assert.Contains(openedLink, opened.NodeReferenceByID[end.ID].ToLinked);
        }
    }
}
