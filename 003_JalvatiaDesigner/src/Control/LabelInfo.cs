/*
 * Value type grouping a label's text with a THREE color and a THREE 3D position; the constructor
 * assigns all three fields directly.
 */
using OpenTK;

namespace Jalvatia.Designer
{
    public struct LabelInfo
    {
        public string Label;
        public THREE.Color Color;
        public THREE.Vector3 Position;

        public LabelInfo(string label, THREE.Color color, THREE.Vector3 position)
        {
            this.Label = label;
            this.Color = color;
            this.Position = position;
        }
    }

}
