/*
 * Keeps an int as the sum of the real number and a random per-instance offset, so the stored field
 * differs from the number it stands for. Every operator and override first decodes its operands
 * through the implicit int cast and works on plain ints. Arithmetic results are wrapped in a new
 * instance with a fresh offset.
 */
using UnityEngine;

namespace Assets.Scripts.Extentions.SecureTypes
{
	/// <summary>
	/// Little bit obfuscated int32. Use it if you don't want ordinary users to change variable in the memory
	/// </summary>
	public struct SecureInt32
	{
		#region Inner Fields

		/// <summary>
		/// Set once in the constructor, so each arithmetic result gets its own new offset.
		/// </summary>
		private readonly int _offset;

		private readonly int _value;

		#endregion

		#region Constructors
		public SecureInt32(int value = default(int))
		{
			_offset = Random.Range(int.MinValue, int.MaxValue);
			// Example: value 5 with offset -100 stores -95, and the int cast gives -95 - (-100) =
			// 5. Under unchecked arithmetic, a sum that wraps past the int range is wrapped back
			// by that subtraction.
			_value = value + _offset;
		}
		#endregion

		#region Operators

		#region Cast Operators

		public static implicit operator int(SecureInt32 secureValue)
		{
			// Every other member reads the number through this cast.
			return secureValue._value - secureValue._offset;
		}

		public static implicit operator SecureInt32(int value)
		{
			return new SecureInt32(value);
		}

		#endregion

		#region Arithmetic Operators

		public static SecureInt32 operator +(SecureInt32 valueA, SecureInt32 valueB)
		{
			return new SecureInt32((int)valueA + (int)valueB);
		}

		public static SecureInt32 operator -(SecureInt32 valueA, SecureInt32 valueB)
		{
			return new SecureInt32((int)valueA - (int)valueB);
		}

		public static SecureInt32 operator *(SecureInt32 valueA, SecureInt32 valueB)
		{
			return new SecureInt32((int)valueA * (int)valueB);
		}

		public static SecureInt32 operator /(SecureInt32 valueA, SecureInt32 valueB)
		{
			// A zero divisor makes the int division throw DivideByZeroException before any
			// instance is built, and the same holds for %.
			return new SecureInt32((int)valueA / (int)valueB);
		}

		public static SecureInt32 operator %(SecureInt32 valueA, SecureInt32 valueB)
		{
			return new SecureInt32((int)valueA % (int)valueB);
		}

		public static SecureInt32 operator ++(SecureInt32 value)
		{
			return new SecureInt32((int)value + 1);
		}

		public static SecureInt32 operator --(SecureInt32 value)
		{
			return new SecureInt32((int)value - 1);
		}

		#endregion

		#region Comparison Operators

		public static bool operator <(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA < (int)valueB;
		}

		public static bool operator >(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA > (int)valueB;
		}

		public static bool operator <=(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA <= (int)valueB;
		}

		public static bool operator >=(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA >= (int)valueB;
		}

		/// <summary>
		/// Compares decoded values, so instances with different offsets but the same number are
		/// equal.
		/// </summary>
		public static bool operator ==(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA == (int)valueB;
		}

		public static bool operator !=(SecureInt32 valueA, SecureInt32 valueB)
		{
			return (int)valueA != (int)valueB;
		}
		#endregion

		#endregion

		#region Overrided Methods

		public bool Equals(SecureInt32 value)
		{
			return value == this;
		}

		public override bool Equals(object obj)
		{
			return obj is SecureInt32 && (SecureInt32) obj == this;
		}

		/// <summary>
		/// Hashes the decoded value so the hash agrees with the equality above.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return ((int)this).GetHashCode();
			}
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}

		#endregion
	}
}
