// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString and ObscuredInt: values that convert to and from
// string and int; here they hold the value as it is.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		readonly string value;
		ObscuredString(string value) { this.value = value; }

		public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
		public static implicit operator string(ObscuredString value) => value?.value;
		public static bool operator ==(ObscuredString a, ObscuredString b) => a?.value == b?.value;
		public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
		public bool Equals(ObscuredString other) => other?.value == value;
		public override bool Equals(object obj) => obj is ObscuredString o ? Equals(o) : obj is string s && s == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value;
	}

	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		readonly int value;
		ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.value;
		public bool Equals(ObscuredInt other) => other.value == value;
		public override bool Equals(object obj) => obj is ObscuredInt o && o.value == value;
		public override int GetHashCode() => value;
		public override string ToString() => value.ToString();
		public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
	}
}
