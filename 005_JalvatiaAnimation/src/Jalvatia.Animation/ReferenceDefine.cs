/*
 * Constant names of stocker assembly blocks, plus the roller spacing of a straight conveyor in
 * millimetres.
 */
namespace Jalvatia.Animation
{
    /// <summary>
    /// 조립 블록 이름과 컨베이어 간격
    /// </summary>
    public static class ReferenceDefine
    {
        /// <summary>
        /// These are const values, so any assembly that references them takes a copy when it is
        /// built, and changing one means rebuilding those assemblies.
        /// </summary>
        public const string RackBlockName = "Stocker_Rack";
        public const string RailBlockName = "Stocker_Rail";
        public const string Stocker_rm_frame = "Stocker_rm_frame";
        public const string Stocker_rm_1_elevator = "Stocker_rm_1_elevator";
        public const string Stocker_rm_1_2_right_1 = "Stocker_rm_1_2_right_1";
        public const string Stocker_rm_1_2_right_2 = "Stocker_rm_1_2_right_2";
        public const string Stocker_rm_1_2_left_1 = "Stocker_rm_1_2_left_1";
        public const string Stocker_rm_1_2_left_2 = "Stocker_rm_1_2_left_2";
        public const string Stocker_rm_1_2_zig = "Stocker_rm_1_2_zig";

        // 직선 컨베이어 롤러 간격 (mm)
        public const double StraightConveyorInterver = 100;
    }
}
