using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Animation
{
    public static class UtillFunction
    {
        /// <summary>
        /// 3D 모델 파일 폴더 (실행 폴더/3D_File)
        /// </summary>
        public static string Get3DFolderPath()
        {
            return Path.Combine(Application.StartupPath, "3D_File");
        }

        /// <summary>
        /// 두 꼭짓점 (p1, p2) 으로 정한 XY 평면 사각형
        /// </summary>
        public static Rectangle CreateRectangle(Vector3 p1, Vector3 p2)
        {
            return Rectangle.FromLTRB((int)Math.Min(p1.X, p2.X), (int)Math.Min(p1.Y, p2.Y), (int)Math.Max(p1.X, p2.X), (int)Math.Max(p1.Y, p2.Y));
        }

        /// <summary>
        /// value 를 type 으로 바꿀 수 있으면 바꾸고 true
        /// </summary>
        public static bool IsSameTypeNConverting(ref object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return true;

            try
            {
                if (type.IsEnum)
                    value = Enum.Parse(type, value.ToString());
                else
                    value = Convert.ChangeType(value, type);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
