/*
 * Wraps a value so that listeners hear only of real changes. Setting Value compares old and new
 * with an overridable equality test and returns early when they match. Otherwise it raises
 * Changing with the old and new values before storing, then Changed with the new value. Sealed
 * subclasses swap in type-specific equality for SecureInt32, float, Vector2, Vector3 and
 * Quaternion. The two-parameter variant also passes an owner object to every handler.
 */
using System;
using Assets.Scripts.Extentions.SecureTypes;
using UnityEngine;

namespace Assets.Scripts.Extentions
{
	public class Observable<T>
	{
		#region Inner Fields

		private T _value;

		#endregion

		#region Constructors

		public Observable()
		{
			_value = default(T);
		}

		public Observable(T value)
		{
			_value = value;
		}

		#endregion

		#region Inner Proeprties

		public event Action<T,T> Changing;
		public event Action<T> Changed;

		public T Value
		{
			get { return _value; }
			set
			{
				// Equal values raise no events, so assigning the same value twice notifies only
				// once.
				if (AreValuesEquals(_value, value))
				{
					return;
				}

				Changing.SafeInvoke(_value, value);

				_value = value;

				Changed.SafeInvoke(_value);
			}
		}
		#endregion

		#region Operators

		/// <summary>
		/// Reads the stored value directly without raising events; a null observable throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator T(Observable<T> observable)
		{
			return observable._value;
		}

		#endregion

		#region Methods for Virtual

		protected virtual bool AreValuesEquals(T a, T b)
		{
			return Equals(a, b);
		}
		#endregion
	}

	public sealed class ObservableSecureInt32 : Observable<SecureInt32>
	{
		public ObservableSecureInt32()
		{
		}

		public ObservableSecureInt32(SecureInt32 value) : base(value)
		{
		}

		protected override bool AreValuesEquals(SecureInt32 a, SecureInt32 b)
		{
			return a == b;
		}

		/// <summary>
		/// Goes through Value and then SecureInt32's own conversion to int.
		/// </summary>
		public static implicit operator int(ObservableSecureInt32 observable)
		{
			return observable.Value;
		}
	}

	public sealed class ObservableSingle : Observable<float>
	{
		public ObservableSingle()
		{
		}

		public ObservableSingle(float value) : base(value)
		{
		}

		/// <summary>
		/// Uses the IsEqual extension instead of the default Equals.
		/// </summary>
		protected override bool AreValuesEquals(float a, float b)
		{
			return a.IsEqual(b);
		}
	}

	public sealed class ObservableVector2 : Observable<Vector2>
	{
		public ObservableVector2()
		{
		}

		public ObservableVector2(Vector2 value) : base(value)
		{
		}

		protected override bool AreValuesEquals(Vector2 a, Vector2 b)
		{
			return a == b;
		}
	}

	public sealed class ObservableVector3 : Observable<Vector3>
	{
		public ObservableVector3()
		{
		}

		public ObservableVector3(Vector3 value) : base(value)
		{
		}

		protected override bool AreValuesEquals(Vector3 a, Vector3 b)
		{
			return a == b;
		}
	}

	public sealed class ObservableQuaternion : Observable<Quaternion>
	{
		public ObservableQuaternion()
		{
		}

		public ObservableQuaternion(Quaternion value) : base(value)
		{
		}

		protected override bool AreValuesEquals(Quaternion a, Quaternion b)
		{
			return a == b;
		}
	}

	public class Observable<TOwner, TValue>
	{
		#region Inner Fields

		/// <summary>
		/// Fixed at construction and passed as the first argument to every handler.
		/// </summary>
		private readonly TOwner _owner;

		private TValue _value;

		#endregion

		#region Constructors

		public Observable(TOwner owner)
		{
			_owner = owner;
			_value = default(TValue);
		}

		public Observable(TOwner owner, TValue value)
		{
			_owner = owner;
			_value = value;
		}

		#endregion

		#region Inner Proeprties

		public event Action<TOwner, TValue, TValue> Changing;
		public event Action<TOwner, TValue> Changed;

		public TOwner Owner
		{
			get { return _owner; }
		}

		public TValue Value
		{
			get { return _value; }
			set
			{
				if (AreValuesEqual(_value, value))
				{
					return;
				}

				Changing.SafeInvoke(_owner, _value, value);
				
				_value = value;
				
				Changed.SafeInvoke(_owner, _value);
			}
		}

		#endregion

		#region Operators

		public static implicit operator TValue(Observable<TOwner, TValue> observable)
		{
			return observable._value;
		}

		#endregion

		#region Methods for Virtual

		protected virtual bool AreValuesEqual(TValue a, TValue b)
		{
			return Equals(a, b);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets Value without notifying callback: it is unsubscribed, the value is set, then it is
		/// subscribed again. Other handlers and Changing still fire. If callback was not subscribed
		/// beforehand, it ends up subscribed. If it was subscribed twice, one copy remains during
		/// the set and still runs.
		/// </summary>
		public void ChangeValueIgnoringCallback(TValue value, Action<TOwner, TValue> callback)
		{
			Changed -= callback;

			Value = value;

			Changed += callback;
		}
		#endregion
	}
}
