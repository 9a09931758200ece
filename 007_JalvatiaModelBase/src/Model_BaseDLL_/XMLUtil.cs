namespace Jalvatia.Model.Base
{
    public static class XMLUtil
    {
        /// <summary>Messages to a vehicle.</summary>
        public enum VHL_EXT_PORT { GET_ON = 430 }
    }
}
