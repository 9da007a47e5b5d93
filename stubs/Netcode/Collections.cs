// Stand-in for Unity.Collections: FixedString128Bytes holds a plain string; LowLevel.Unsafe is only imported.
using System;

namespace Unity.Collections
{
    [Serializable]
    public struct FixedString128Bytes : IEquatable<FixedString128Bytes>
    {
        /// <summary>
        /// Unlike Unity's FixedString128Bytes, which holds at most 125 bytes of UTF-8, this stub
        /// keeps a string of any length.
        /// </summary>
        string value;
        public FixedString128Bytes(string source) { value = source; }
        public static implicit operator FixedString128Bytes(string s) => new FixedString128Bytes(s);
        public static implicit operator string(FixedString128Bytes s) => s.ToString();
        public bool Equals(FixedString128Bytes other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is FixedString128Bytes f && Equals(f);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => value ?? "";
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    internal static class NamespaceHolder { }
}
