// Types the C# compiler needs for init-only setters and ^ indexes, which .NET Framework 4.8 does not have.

namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit
    {
    }
}

namespace System
{
    internal readonly struct Index
    {
        private readonly int _value;

        public Index(int value, bool fromEnd = false)
        {
            _value = fromEnd ? ~value : value;
        }

        public int GetOffset(int length)
        {
            return _value < 0 ? length + _value + 1 : _value;
        }
    }
}
