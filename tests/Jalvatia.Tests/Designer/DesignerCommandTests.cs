/*
 * Drives the model designer as a user would and checks what its commands leave behind: drawing,
 * undo, merge, delete, tool placement, and a save followed by a reopen. DrawLine hands world
 * points straight to a tool's mouse handlers. Gesture converts metre coordinates to pixels through
 * the orthographic camera and raises the view's own mouse handlers, so the designer's event wiring
 * runs. Layout flattens every node into one string, so two whole layouts compare with a single
 * equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
            // These are the IDs present before drawing. The new line is the one T whose ID is not
            // among them, whatever nodes the designer started with.
            var before = designer.NodeReferenceByID.Keys.ToList();
            var tool = designer.CreateShape(shape);
            foreach (var pos in new[] { from, to })
            {
                var click = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                // Down, move and up at one position make a click without a drag. The first pass
                // places the start point; the second places the end point and the line.
                tool.MouseDown(designer, click, pos, designer.DESIGNER.sm);
                tool.MouseMove(designer, click, pos, designer.DESIGNER.sm);
                tool.MouseUp(designer, click, pos, designer.DESIGNER.sm);
            }
            // Single throws unless exactly one new node is a T. The two new points are not lines,
            // so for RefAgvRailLine only the line matches.
            return designer.NodeReferenceByID.Values.OfType<T>().Single(x => !before.Contains(x.ID));
        }

        /// <summary>
        /// 3D 뷰에서 버튼 button 으로 (x1, y1) 에서 눌러 (x2, y2) 에서 뗀다 (m). 뷰의 마우스 이벤트가 광선과 도형을 움직인다.
        /// </summary>
        internal static void Gesture(ModelDesigner designer, MouseButtons button, float x1, float y1, float x2, float y2)
        {
            var view = designer.DESIGNER.glControl;
            var camera = (OrthographicCamera)designer.DESIGNER._camera;
            // To get the pixel x, take the fraction of the width measured from Left and multiply
            // by the view width. For y, measure down from Top, because screen y grows downwards.
            // With Left -50, Right 50 and a view 1000 pixels wide, x = 10 gives 60 / 100 × 1000 =
            // 600.
            MouseEventArgs At(MouseButtons b, float x, float y) => new MouseEventArgs(b, 1, (int)Math.Round((x - camera.Left) / (camera.Right - camera.Left) * view.Width),
                (int)Math.Round((camera.Top - y) / (camera.Top - camera.Bottom) * view.Height), 0);
            // Control's OnMouse methods are protected, so reflection invokes them; they fire the
            // GL control's mouse events as a real mouse would.
            void Raise(string name, MouseEventArgs e) => typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { e });
            designer.CreateControl();
            Raise("OnMouseMove", At(MouseButtons.None, x1, y1));
            Raise("OnMouseDown", At(button, x1, y1));
            // Moving through the midpoint with the button held makes this a drag. When start and
            // end are equal, every move lands on one pixel and the gesture stays a click.
            Raise("OnMouseMove", At(button, (x1 + x2) / 2, (y1 + y2) / 2));
            Raise("OnMouseMove", At(button, x2, y2));
            Raise("OnMouseUp", At(button, x2, y2));
        }

        [Fact]
        public void AddTwoPointsAndALine_ThenUndo_LeavesTheLayoutAsBefore()
        {
            var designer = new ModelDesigner();
            var before = designer.NodeReferenceByID.Keys.ToList();
            int treeBefore = designer.insertedNodeDataSource.Count;

            // Ten view metres make a Distance of 1000. Other tests undo this factor of 100 by
            // dividing node positions by 100.
            var line = DrawLine<RefAgvRailLine>(designer, new Vector3(0, 0, 0), new Vector3(10, 0, 0));
            Assert.Equal(1000, line.Distance, 3);
            Assert.Equal(2, designer.NodeReferenceByID.Values.OfType<RefAgvRailPoint>().Count());

            // A single Undo must take back the points and the line together, so drawing them
            // counts as one step.
            designer.RunFunction(functionList.Undo);

            Assert.Equal(before, designer.NodeReferenceByID.Keys.ToList());
            Assert.Equal(treeBefore, designer.insertedNodeDataSource.Count);
        }

        /// <summary>
        /// 편집기의 배치: 노드마다 (종류, 그룹, 선의 두 점, 점의 들어오고 나가는 선, 그룹의 자식, 트리의 부모)
        /// </summary>
        private static List<string> Layout(ModelDesigner designer)
        {
            // Builds one string per node, ordered by ID. It holds the ID, type, parent, position,
            // a line's from>to points, a point's incoming|outgoing lines, the sorted coupled model
            // IDs, and the tree parent's SimID, or "-" when there is none.
            return designer.NodeReferenceByID.Values.OrderBy(x => x.ID).Select(x => string.Join(" ", x.ID, x.GetType().Name, x.ParentID, x.Position,
                x is RefLine l ? $"{l.FromPointID}>{l.ToPointID}" : "",
                x is RefPoint p ? string.Join(",", p.FromLine.Select(y => y.ID)) + "|" + string.Join(",", p.ToLine.Select(y => y.ID)) : "",
                string.Join(",", x.CoupledModels.Select(y => y.ID).OrderBy(y => y)),
                designer.treeSourceBysimId.TryGetValue(x.ID, out var item) && designer.treeSourceByTreeId.TryGetValue(item.ParentID, out var parent) ? parent.SimID.ToString() : "-")).ToList();
        }

        [Fact]
        public void MergeTwoCrossingLines_ThenUndo_RestoresTheLayout()
        {
            var designer = new ModelDesigner();
            foreach (var (x1, y1, x2, y2) in new[] { (-20f, 0f, 20f, 0f), (0f, -20f, 0f, 20f) })
            {
                // Each line gets a new tool, because further clicks on one tool go on from its
                // last point. The three clicks of the conveyor test below make two conveyors this
                // way.
                designer.CreateShape("AgvRailLines");
                Gesture(designer, MouseButtons.Left, x1, y1, x1, y1);
                Gesture(designer, MouseButtons.Left, x2, y2, x2, y2);
            }
            var before = Layout(designer);

            designer.UpdateSelect(designer.NodeReferenceByID.Values.OfType<RefAgvRailLine>().Select(x => x.ID).ToList());
            designer.RunFunction(functionList.Merge);
            // The four line ends plus one point made where the two lines cross.
            Assert.Equal(5, designer.NodeReferenceByID.Values.OfType<RefAgvRailPoint>().Count());
            designer.RunFunction(functionList.Undo);

            Assert.Equal(before, Layout(designer));
        }

        [Fact]
        public void DeleteTheFirstConveyorOfALine_RemovesIt_AndKeepsTheNext()
        {
            var designer = new ModelDesigner();
            designer.CreateShape("ConveyorLines");
            foreach (var x in new[] { 0f, 20f, 40f })
                Gesture(designer, MouseButtons.Left, x, 0, x, 0);
            var conveyors = designer.NodeReferenceByID.Values.OfType<RefConveyor>().OrderBy(x => x.Position.X).ToList();
            Assert.Equal(2, conveyors.Count);

            designer.UpdateSelect(new List<uint> { conveyors[0].ID });
            designer.RunFunction(functionList.Delete);

            // The sequence must be exactly the second conveyor's ID: deleting the first removes no
            // other conveyor.
            Assert.Equal(new[] { conveyors[1].ID }, designer.NodeReferenceByID.Values.OfType<RefConveyor>().Select(x => x.ID));
        }

        [Fact]
        public void RightAndMiddleButtonTools_PlaceTheirNodes_AfterAnEmptyCustomEQP()
        {
            var designer = new ModelDesigner();
            designer.CreateShape("CustomEQP"); // 크기 없는 설비
            // A middle-button press and release at one point gives the equipment no extent. The
            // tools used after it must still work.
            Gesture(designer, MouseButtons.Middle, -30, 30, -30, 30);
            designer.CreateShape("ConveyorLines");
            Gesture(designer, MouseButtons.Left, 0, 0, 0, 0);
            Gesture(designer, MouseButtons.Left, 0, 20, 0, 20);
            var conveyor = designer.NodeReferenceByID.Values.OfType<RefConveyor>().Single();

            designer.CreateShape("IROCV");
            // Positions are stored at 100 times view metres, so dividing by 100 right-clicks on
            // the conveyor itself.
            Gesture(designer, MouseButtons.Right, conveyor.Position.X / 100, conveyor.Position.Y / 100, conveyor.Position.X / 100, conveyor.Position.Y / 100);
            designer.CreateShape("EQP");
            // A middle-button drag over 15 by 15 m. The 15 m become about 1500 in Width; the range
            // allows for pixel rounding.
            Gesture(designer, MouseButtons.Middle, 20, 0, 35, 15);

            Assert.Equal(conveyor.ID, designer.NodeReferenceByID.Values.OfType<RefIROCV>().Single().BufferConvID);
            Assert.InRange(designer.NodeReferenceByID.Values.OfType<RefEQP>().Max(x => x.Width), 1450, 1550);
        }

        /// <summary>Setting > Schedule > Configure Children on a part's configuration: a quantity changed and then cancelled leaves the configuration as it was.</summary>
        [Fact]
        public void ConfigureChildren_ChangedThenCancelled_LeavesTheConfigurationAsItWas()
        {
            var config = new Jalvatia.Model.Base.ChildPartConfig("B", 2);
            using (var form = new ChildPartConfigForm("A", new List<string> { "B" }, config))
                form.Controls.OfType<DevExpress.XtraEditors.SpinEdit>().Single().Value = 5;

            // The quantity is still 2, so the form did not write its edit back into the
            // configuration it was given.
            Assert.Equal(2, config.Quantity);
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
            // The reopened point must hold the same link object found by ID. This shows links are
            // wired back into their nodes on load, not only stored.
            Assert.Contains(openedLink, opened.NodeReferenceByID[end.ID].ToLinked);
        }
    }
}
