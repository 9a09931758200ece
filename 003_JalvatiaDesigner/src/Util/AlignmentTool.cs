/*
 * Six string constants name the alignment operations. GetConstString gathers them into one array.
 */
namespace Jalvatia.Designer
{
    public static class ALIGNMENT
    {
        public const string X_LEFT = "X LEFT";
        public const string X_RIGHT = "X RIGHT";
        public const string Y_UP = "Y UP";
        public const string Y_DOWN = "Y DOWN";

        public const string ALIGN_HORIZONTALLY = "ALIGN HORIZONTALLY";
        public const string ALIGN_VERTICALLY = "ALIGN VERTICALLY";



        /// <summary>
        /// Each call builds a new array: the four edge directions first, then the two axis
        /// alignments.
        /// </summary>
        public static string[] GetConstString()
        {
            return new string[]
            {
                X_LEFT,
                X_RIGHT,
                Y_UP,
                Y_DOWN,
                ALIGN_HORIZONTALLY,
                ALIGN_VERTICALLY
            };
        }

    }
}
