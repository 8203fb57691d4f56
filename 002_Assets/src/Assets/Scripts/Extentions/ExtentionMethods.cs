/*
 * Shared extension helpers: delegate calls guarded against null, float comparison within a
 * tolerance, setting UI alpha, reading an Observable, and converting a weapon to a death type.
 */
using System;
using Assets.Scripts.Player.Weapons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Extentions
{
	public static class ExtentionMethods
	{
		private const float DefaultTolerance = 0.0001f;

		/// <summary>
		/// The SafeInvoke overloads let callers raise events or callbacks that may have no
		/// subscribers, with no null check of their own.
		/// </summary>
		public static void SafeInvoke(this Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		public static void SafeInvoke<T>(this Action<T> action, T arg)
		{
			if (action != null)
			{
				action(arg);
			}
		}

		public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
		{
			if (action != null)
			{
				action(arg1, arg2);
			}
		}

		public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
		{
			if (action != null)
			{
				action(arg1, arg2, arg3);
			}
		}

		public static bool IsEqual(this float a, float b, float tolerance = DefaultTolerance)
		{
			// The bound is inclusive, so a difference exactly equal to the tolerance counts as
			// equal.
			return Math.Abs(a - b) <= tolerance;
		}

		public static void SetAlpha(this Graphic graphic, float alpha)
		{
			// Color is a struct, so it is read, changed and written back; assigning
			// graphic.color.a directly would not compile.
			var color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}

		public static T Get<T>(this Observable<T> observable)
		{
			return observable.Value;
		}

		public static DeathType ToDeathType(this WeaponType weaponType)
		{
			// Works only because DeathType reuses the WeaponType numbers; WeaponType.Axe (5)
			// becomes DeathType.Axe.
			return (DeathType) (int) weaponType;
		}
	}
}
